/*
 * Runs a player projectile that reacts to two trigger layers. On an enemy it damages the
 * EnemyBehavior on the collider's root and spawns a pooled explosion parented to that enemy. On an
 * undamageable object it spawns a spark parented to the object instead. In both cases it recycles
 * itself, and each effect is placed at the collider's closest bounds point and returned to the
 * pool after half a second.
 */
using UnityEngine;

public class PlayerBullet : Bullet {

	public GameObject m_explosionPrefab = null;
	public GameObject m_sparkPrefab = null;

	void OnTriggerEnter(Collider other) {
		if (!gameObject.activeSelf) {
			return;
		}
		int otherLayer = other.gameObject.layer;
		if (otherLayer == GameManager.EnemyLayer) {
			GameObject obj = other.gameObject.transform.root.gameObject;
			EnemyBehavior enemy = obj.GetComponent<EnemyBehavior>();
			if (enemy != null) {

				enemy.Damage(m_fDamage);

				if( m_explosionPrefab != null ) {
					Vector3 vPos = other.ClosestPointOnBounds(m_transform.position);
					GameObject expGo = ObjectPoolManager.CreatePooled(m_explosionPrefab,vPos
					                                                  ,Quaternion.identity);
					if( expGo != null ) {
						expGo.transform.parent = obj.transform;
						ObjectPoolManager.DestroyPooled(expGo,0.5f);
					}
				}
			}
			Recycle();
		} else if( otherLayer == GameManager.UndamagableLayer ) {
			if( m_sparkPrefab != null ) {
				Vector3 vPos = other.ClosestPointOnBounds(m_transform.position);
				// Against a rotated obstacle, the spark is pushed 0.2 units further along the
				// bullet's move direction.
				if( other.transform.eulerAngles.z != 0) {
					vPos = vPos + m_vMoveDir * 0.2f;
				}
				GameObject sparkGo = ObjectPoolManager.CreatePooled(m_sparkPrefab,vPos
				                                                  ,Quaternion.identity);
				if( sparkGo != null ) {
					sparkGo.transform.parent = other.gameObject.transform;
					ObjectPoolManager.DestroyPooled(sparkGo,0.5f);
				}
			}
			Recycle();
		}
	}

	public virtual void SetLevel( int iLevel, bool bReset = false )
	{
	}

	public virtual void SetPower( float fDemage )
	{
		m_fDamage = fDemage;
	}

	public void SetAngles( Vector3 vAngles ) {
		if (m_transform != null) {
			m_transform.eulerAngles = vAngles;
		}
	}
}
