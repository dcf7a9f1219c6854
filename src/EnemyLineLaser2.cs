/*
 * Places the trail's second point 0.9 × m_fMaxLength down its local y.
 */
using UnityEngine;

public class EnemyLineLaser2 : EnemyLineLaser {

	protected override void SetupTrail()
	{
		m_simpleTrail.SetPoint2LocalPos (new Vector3 (0, -m_fMaxLength * 0.9f, 0));
	}
}
