/*
 * Straight-shot weapon that fires one upward bullet per column, with the columns spread sideways
 * by a fixed offset table chosen from the bullet count.
 */
using UnityEngine;

public class PlayerWeapon1 : PlayerWeapon 
{
	
	private float[] m_fDetX;	// 橫向分佈
	
	protected override void ShootBullet() {
		base.ShootBullet();
		
		GameObject bulletPrefab = null;
		float fBulletPower = 0;
		GetBulletPrefabAndPower(out bulletPrefab, out fBulletPower);
		
		// create
		Vector3 vPosition = Vector3.zero;
		
		bool bSound = false;
		// This loop reads m_fDetX, which only SetBulletNum assigns, and the loop count always
		// equals the table's length.
		for (int i=0; i<m_iBulletNum; i++) {
			// position : weapon - bullet-x
			vPosition = new Vector3(m_transform.position.x + m_fDetX[i], m_transform.position.y + m_vShootOffsetY, m_transform.position.z);
			
			// create bullet
			Bullet bullet = CreateBullet(bulletPrefab, vPosition, Quaternion.identity);
			if (bullet) 
			{
				bullet.SetMoveDir(Vector3.up);
				
				PlayerBullet playerBullet = bullet.GetComponent<PlayerBullet>();
				if (playerBullet != null)
				{
					// The shot sound plays once per volley, and only if at least one pooled bullet
					// carries a PlayerBullet.
					bSound = true;
					playerBullet.SetLevel(m_iLevel, false);
					playerBullet.SetPower(fBulletPower);
				}

			}		
		}
		
		if(bSound) {
			Main.g_soundManager.PlayOneShot(eSoundID.SHOOT_BULLET1, 1.0f);
		}
	}
	
	private void DetInit(int iBulletNum) {
		// limit
		if (iBulletNum<1 || iBulletNum>4)
			iBulletNum = 1;
		
		// Counts outside 1 to 4 fall back to one bullet. For example, 7 gives a single centred
		// bullet, since new float[1] holds a zero offset.
		switch (iBulletNum) {
			case 2:
				m_fDetX = new float[] {-0.25f, 0.25f};
				break;
			case 3:
				m_fDetX = new float[] {-0.45f, 0f, 0.45f};
				break;
			case 4:
				m_fDetX = new float[] {-0.65f, -0.2f, 0.2f, 0.65f};
				break;
			default:
				m_fDetX = new float[1];
				break;
		}
	
	}

	public override void SetBulletNum(int iNum)
	{
		DetInit(iNum);
		// Passing the array length keeps m_iBulletNum equal to m_fDetX.Length, so the firing loop
		// never indexes past it.
		base.SetBulletNum(m_fDetX.Length);
	}
}
