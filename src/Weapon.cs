/*
 * Base timed weapon. Update counts down a rest timer and calls DoShoot once it runs out, resetting
 * to the shoot interval only when a shot happens. Subclasses change the countdown and the shot and
 * create bullets from the object pool.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	
	
	protected float m_fNextShootRestTime;		// 下次射擊剩餘時間
	public GameObject m_bulletPrefab;			// 子彈類型
	public float	m_fShootInterval = 1.0f;	// 射擊間格時間
	
	protected Transform m_transform;

	protected virtual void Awake () {
		m_transform = gameObject.transform;
		m_fNextShootRestTime = m_fShootInterval;
	}
	
	// Update is called once per frame
	private void  Update () {
		// 剩餘時間減少
		if (m_fNextShootRestTime>0) 
		{	
			UpdateNextShootRestTime();
		}
	    // 發射
		if (m_fNextShootRestTime<=0 && DoShoot()) 
		{
			// Resetting to the full interval drops any overshoot, so -0.02 becomes 1.0 with a 1.0
			// interval. A false DoShoot leaves the timer expired, so the shot is retried every
			// frame.
			m_fNextShootRestTime = m_fShootInterval;
		}
	}
	
	// 下次射擊剩餘時間(更新)
	protected virtual void UpdateNextShootRestTime(){
		m_fNextShootRestTime -= Time.deltaTime;
	}
	
	protected virtual Bullet CreateBullet(GameObject bulletPrefab, Vector3 vPosition, Quaternion rotation) {
		// z
		vPosition.z = 0;
		
		// Bullets always spawn at z 0, whatever the weapon's depth.
		GameObject bulletObject = ObjectPoolManager.CreatePooled(bulletPrefab, vPosition, rotation);
		if(bulletObject != null)
		{
			Bullet bullet = bulletObject.GetComponent<Bullet>();
			if(bullet != null)
			{
				return bullet;
			}
		}
		return null;
	}
	
	// 武器發射，return false: 未射擊
	public virtual bool DoShoot() {
		return false;
	}
	
}
