/*
 * Spread weapon in which each column fires three bullets turned -30, 0 and +30 degrees from
 * straight up. N columns therefore give 3N bullets per volley, for example 12 with four columns.
 * Column offsets come from a table chosen by bullet count, and that table is only built by
 * SetBulletNum.
 */
using UnityEngine;

// 擴散
public class PlayerWeapon2 : PlayerWeapon 
{
	
	private float[] m_fDetX;	// 橫向分佈
	
	protected override void ShootBullet() {
		base.ShootBullet();
		
		GameObject bulletPrefab = null;
		float fBulletPower = 0;
		GetBulletPrefabAndPower(out bulletPrefab, out fBulletPower);
		
		// create
		Vector3 vPosition = Vector3.zero;
		
		// angle: 30
		Vector3 vDir = Vector3.up;
		Vector3 vMoveDir = Vector3.zero;
		Vector3 vAngles = Vector3.zero;
		
		bool bSound = false;
		for (int i=0; i<m_iBulletNum; i++) {
			// position : weapon - bullet-x
			vPosition = new Vector3(m_transform.position.x + m_fDetX[i], m_transform.position.y + m_vShootOffsetY, m_transform.position.z);
			
			for (int j=0; j<3; j++) {
				
				// create bullet
				Bullet bullet = CreateBullet(bulletPrefab, vPosition, Quaternion.identity);
				if (bullet) 
				{
					// Sound is flagged for any created Bullet, even one without a PlayerBullet
					// component.
					bSound = true;
				    // direction (rotate z-axis)
					float angleZ = -30 + j * 30;
					// angleZ steps through -30, 0 and 30 for j = 0, 1 and 2.
					float fAngleRad = angleZ * Mathf.Deg2Rad;
					float fCosVal = Mathf.Cos(fAngleRad);
					float fsinVal = Mathf.Sin(fAngleRad);
					
					// Rotating up (0,1) about z gives (-sin, cos). So -30 degrees yields (0.5,
					// 0.866), tilting right, and +30 yields (-0.5, 0.866).
					vMoveDir.x = vDir.x * fCosVal - vDir.y * fsinVal;
					vMoveDir.y = vDir.x * fsinVal + vDir.y * fCosVal;
					
					bullet.SetMoveDir(vMoveDir);
					
					PlayerBullet playerBullet = bullet.GetComponent<PlayerBullet>();
					if (playerBullet!=null)
					{
						playerBullet.SetLevel(m_iLevel, false);
						playerBullet.SetPower(fBulletPower);
						
						// The bullet's z angle is set to the same value used to turn its move
						// direction.
						vAngles.z = angleZ;
						playerBullet.SetAngles(vAngles);
					}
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
		
		switch (iBulletNum) {
			case 2:
				m_fDetX = new float[] {-0.26f, 0.26f};
				break;
			case 3:
				m_fDetX = new float[] {-0.26f, 0f, 0.26f};
				break;
			case 4:
				m_fDetX = new float[] {-0.42f, -0.16f, 0.12f, 0.38f};
				break;
			default:
				m_fDetX = new float[1];
				break;
		}
		
	}
	
	public override void SetBulletNum(int iNum)
	{
		DetInit(iNum);
		// The clamped table length becomes the bullet count, so the column loop and m_fDetX always
		// agree.
		base.SetBulletNum(m_fDetX.Length);
	}
}
