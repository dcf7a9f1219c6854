/*
 * Player's shield: it takes damage only while the player at the transform root is Playing, and
 * passes any overflow to a parent-layer shield when one is set, otherwise straight to the player.
 */
using UnityEngine;

public class PlayerShield : Shield
{
	//===================================================================================
	private Player m_player = null;
	/// <summary>
	/// Outer layer that receives overflow first; while this is null, overflow goes to the player.
	/// </summary>
	private Shield m_parentLayerShield = null;

	//
	// Unity
	private void Start()
	{
		GameObject goRoot=	this.transform.root.gameObject;
		m_player = goRoot.GetComponent<Player>();
		// Fires the callback once at start so that listeners match the initial state.
		TriggerEnableChangedDelegate();
	}

	public override void SetLevel(int iLevel)
	{
		base.SetLevel(iLevel);
	}

	protected override bool IsDamageable()
	{
		if (m_player != null && m_player.GetState() == Player.EState.Playing )
		{
			return true;
		}
		return false;
	}

	protected override void ApplyRestDamage(float fDamage, Vector3 vDamagerPos, bool bShowDamageFlash)
	{
		if (m_parentLayerShield != null)
		{
			m_parentLayerShield.Damage(fDamage, vDamagerPos, bShowDamageFlash);
		}
		else if (m_player != null)
		{
			m_player.Damage(fDamage);
		}
	}

	// public method
	public override void SetParentLayerShield(Shield parentLayerShield)
	{
		m_parentLayerShield = parentLayerShield;
	}
}
