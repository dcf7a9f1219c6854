using UnityEngine;

/// <summary>
/// Speed starts at m_fStartSpeed on each reuse and then grows by m_fAccelSpeed per second.
/// </summary>
public class EnemyAccelBullet : EnemyBullet {

	public float m_fStartSpeed = 0;
	public float m_fAccelSpeed = 5;
	
	// Use this for initialization
	protected override void ResetData ()
	{
		base.ResetData ();
		m_fMoveSpeed = m_fStartSpeed;
	}
	
	// Update is called once per frame
	protected override void UpdatePosition ()
	{
		m_fMoveSpeed += m_fAccelSpeed * Time.deltaTime;
		base.UpdatePosition ();
	}

	/// <summary>
	/// For this bullet the value a spawner passes as speed sets the acceleration, not the starting
	/// speed.
	/// </summary>
	public override void SetMoveSpeed (float fMoveSpeed)
	{
		m_fAccelSpeed = fMoveSpeed;
	}
}
