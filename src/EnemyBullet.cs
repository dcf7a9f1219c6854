/*
 * Serves as the base for enemy projectiles. Each bullet joins a shared static list in ResetData
 * and leaves it on disable or through RemoveFromActiveList, and the static nuclear-explosion and
 * player-rush sweeps walk that list. When a trigger hits the player, a player option or a shield,
 * the bullet damages the struck component, passes 1 and 30 to the player's SetMaxMagnetResist and
 * recycles itself.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class EnemyBullet : Bullet {

	private static List<EnemyBullet> m_activeList = new List<EnemyBullet> ();
	private static float m_fMaxMagnetDuration = 0f;

	protected override void ResetData ()
	{
		m_activeList.Add (this);
	}

	void OnDisable()
	{
		RemoveFromActiveList ();
	}

	protected void RemoveFromActiveList()
	{
		int idx = m_activeList.IndexOf (this);
		if (idx != -1) {
			m_activeList.RemoveAt (idx);
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (!gameObject.activeSelf) {
			return;
		}
		int otherLayer = other.gameObject.layer;
		if (otherLayer == GameManager.PlayerLayer) {
			// The Player component is looked up on the root object, not on the collider that was
			// touched.
			GameObject obj = other.gameObject.transform.root.gameObject;
			Player player = obj.GetComponent<Player>();
			if (player != null) {
				player.Damage(m_fDamage);
				player.SetMaxMagnetResist(1f,30);
			}
			Recycle();
		} else if( otherLayer == GameManager.PlayerOptionLayer ) {
			GameObject opt = other.gameObject.transform.parent.gameObject;
			PlayerOption option = opt.GetComponent<PlayerOption>();
			if( option != null )
			{
				option.Damage(m_fDamage);
			}
			Player player = GameManager.GetPlayer();
			if( player != null )
			{
				player.SetMaxMagnetResist(1f,30);
			}
			Recycle();
		} else if( otherLayer == GameManager.ShieldLayer) {
			Shield shield = other.gameObject.GetComponent<Shield>();
			if( shield != null ) {
				shield.Damage( m_fDamage, m_transform.position, true);
			}

			Player player = GameManager.GetPlayer();
			if( player != null )
			{
				player.SetMaxMagnetResist(1f,30);
			}
			Recycle();
		}
	}

	public Transform GetTransform()
	{
		return m_transform;
	}

	protected virtual bool DamageByNuclearExplosion (float fDamage)
	{
		Recycle ();
		return true;
	}

	protected virtual bool TouchedByPlayerRush()
	{
		Recycle ();
		return true;
	}

	public static void DamageAllByNuclearExplosion( float fDamage )
	{
		if (m_activeList != null) {
			// An override that returns true is expected to drop the bullet from m_activeList, as
			// those calling RemoveFromActiveList do, and the i-- then revisits the slot the next
			// bullet shifted into.
			for( int i = 0; i < m_activeList.Count; i++ )
			{
				EnemyBullet bullet = m_activeList[i];
				if( bullet.DamageByNuclearExplosion( fDamage ) )
				{
					i--;
				}
			}
		}
	}

	public static void CheckAllTouchedByPlayerRush( Vector3 vRushEffectPos )
	{
		if (m_activeList != null) {
			for( int i = 0; i < m_activeList.Count; i++ )
			{
				EnemyBullet bullet = m_activeList[i];
				Transform bt = bullet.GetTransform();
				// Only bullets lower than the rush effect's y are recycled, and the rest stay in
				// the list untouched.
				if( bt.position.y < vRushEffectPos.y )
				{
					if( bullet.TouchedByPlayerRush() )
					{
						i--;
					}
				}
			}
		}
	}

	public static List<EnemyBullet> GetActiveList()
	{
		return m_activeList;
	}
}
