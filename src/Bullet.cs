/*
 * Adds a damage value, a move-direction setter and a Bezier hook that does nothing here.
 */
using UnityEngine;

public class Bullet : ReusableMover {

	public float m_fDamage = 1.0f;

	public void SetMoveDir( Vector3 vDir )
	{
		m_vMoveDir = vDir;
	}

	public virtual void SetBezierPoints( Vector3 vP0, Vector3 vP1, Vector3 vP2, Vector3 vP3 )
	{

	}
}
