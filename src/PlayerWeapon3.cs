/*
 * Straight-shot weapon whose bullets fly straight up from columns set 1.5 units apart, with the
 * column count chosen by SetBulletNum.
 */
using UnityEngine;

public class PlayerWeapon3 : PlayerWeapon 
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
		// m_fDetX stays null until SetBulletNum runs, so that call must come before the first
		// shot.
		for (int i=0; i<m_iBulletNum; i++) {
			// position : weapon - bullet-x
			vPosition = new Vector3(m_transform.position.x + m_fDetX[i], m_transform.position.y + m_vShootOffsetY, m_transform.position.z);
			
			// create bullet
			Bullet bullet = CreateBullet(bulletPrefab, vPosition, Quaternion.identity);
			if (bullet) 
			{
				bullet.SetMoveDir(Vector3.up);
				
				PlayerBullet playerBullet = bullet.GetComponent<PlayerBullet>();
				if (playerBullet!=null)
				{
					// The sound is flagged only when a PlayerBullet is found on a created bullet.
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
		
		// Out-of-range counts become a single centred bullet. For example, 3 gives offsets -1.5, 0
		// and 1.5.
		switch (iBulletNum) {
			case 2:
				m_fDetX = new float[] {-0.75f, 0.75f};
				break;
			case 3:
				m_fDetX = new float[] {-1.5f, 0f, 1.5f};
				break;
			case 4:
				m_fDetX = new float[] {-2.25f, -0.75f, 0.75f, 2.25f};
				break;
			default:
				m_fDetX = new float[1];
				break;
		} 

	}
	
	public override void SetBulletNum(int iNum)
	{
		DetInit(iNum);
		// The base stores the array length, so the loop count and the offset table always match.
		base.SetBulletNum(m_fDetX.Length);
	}

}
