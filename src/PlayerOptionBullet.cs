/*
 * Runs a homing player bullet. ResetData targets the nearest enemy with ArmorHP above zero that is
 * not below the bullet, and starts it moving up. UpdatePosition turns toward that target by at
 * most m_fLimitAngle degrees per second. It drops the target once the target is inactive or out of
 * armor, and the bullet then keeps its last heading. Recycle clears the target and the particles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerOptionBullet : PlayerBullet {

	//angles
	public float m_fLimitAngle = 90f;

	private Transform m_targetTransform;
	private EnemyBehavior m_targetEnemyBehavior;
	private ParticleSystem m_particle;

	private void Start()
	{
		m_particle = (ParticleSystem)GetComponentInChildren<ParticleSystem> ();
	}

	protected override void ResetData ()
	{
		m_targetTransform = null;
		m_targetEnemyBehavior = null;
		List<EnemyBehavior> m_activeList = EnemyBehavior.GetActiveList ();
		if (m_activeList != null) {
			float fMin = float.MaxValue;
			foreach (EnemyBehavior enemyBehavior in m_activeList)
			{
				if (enemyBehavior.ArmorHP <= 0) {
					continue;
				}
				Transform enemy = enemyBehavior.GetTransform();
				if (enemy.position.y < m_transform.position.y )
				{
					continue;
				}
				Vector3 vSub = m_transform.position - enemy.position;
				if( vSub.magnitude < fMin ) 
				{
					fMin = vSub.magnitude;
					m_targetTransform = enemy;
					m_targetEnemyBehavior = enemyBehavior;
				}
			}
		}
		if (m_particle != null) {
			m_particle.Play();
		}
		m_vMoveDir = Vector3.up;
	}

	protected override void UpdatePosition ()
	{
		//update move direction
		if (m_targetTransform != null) {
			if (!m_targetTransform.gameObject.activeSelf || m_targetEnemyBehavior.ArmorHP <= 0) {
				m_targetTransform = null;
				m_targetEnemyBehavior = null;
			} else {
				//choose angle closer to target
				float fLimitRadian = Time.deltaTime * m_fLimitAngle * Mathf.Deg2Rad;
				float fCos = Mathf.Cos(fLimitRadian);
				float fSin = Mathf.Sin(fLimitRadian);
				Vector2 vectorToTarget = Vector2.zero;
				vectorToTarget.x = m_targetTransform.position.x - m_transform.position.x;
				vectorToTarget.y = m_targetTransform.position.y - m_transform.position.y;
				vectorToTarget.Normalize();
				Vector2 vectorLeft = Vector2.zero;
				vectorLeft.x = m_vMoveDir.x * fCos - m_vMoveDir.y * fSin;
				vectorLeft.y = m_vMoveDir.x * fSin + m_vMoveDir.y * fCos;

				Vector2 vectorRes = Vector2.zero;
				// If the target is at least as aligned with the current heading as a limit-rotated
				// heading, the bullet snaps straight onto it. Otherwise it turns the full limit
				// toward whichever rotated heading, left or right, lies closer to the target.
				if( (m_vMoveDir.x * vectorToTarget.x + m_vMoveDir.y * vectorToTarget.y) >=
				   (m_vMoveDir.x * vectorLeft.x + m_vMoveDir.y * vectorLeft.y)) {
					vectorRes = vectorToTarget;
				} else {
					Vector2 vectorRight = (Vector2)Vector3.zero;
					vectorRight.x = m_vMoveDir.x * fCos + m_vMoveDir.y * fSin;
					vectorRight.y = -m_vMoveDir.x * fSin + m_vMoveDir.y * fCos;

					if( (vectorToTarget.x * vectorLeft.x + vectorToTarget.y * vectorLeft.y) >=
					   (vectorToTarget.x * vectorRight.x + vectorToTarget.y * vectorRight.y)) {
						vectorRes = vectorLeft;
					} else {
						vectorRes = vectorRight;
					}
				}
				// The z angle comes from the heading's y: straight up (0, 1) gives 0, and a
				// positive x flips the sign, so (1, 0) gives -90.
				float fAcos = Mathf.Acos(vectorRes.y) * Mathf.Rad2Deg;
				if( vectorRes.x > 0) {
					fAcos = -fAcos;
				}
				Vector3 vAngle = new Vector3(0f,0f,fAcos);
				m_transform.eulerAngles = vAngle;

				m_vMoveDir = vectorRes;
			}
		}

		base.UpdatePosition ();
	}

	protected override void Recycle ()
	{
		m_targetTransform = null;
		m_targetEnemyBehavior = null;
		if (m_particle != null) {
			m_particle.Clear();
			m_particle.Stop();
		}
		base.Recycle ();
	}
}
