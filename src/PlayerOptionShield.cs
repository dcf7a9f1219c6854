/*
 * Shield variant for an auxiliary unit: it finds the unit two transforms up and sends any damage
 * the shield cannot absorb to that unit's armor.
 */
using UnityEngine;

public class PlayerOptionShield : Shield
{
	//===================================================================================
	private PlayerOption m_playerOption;
	private void Start()
	{
		GameObject goRoot=	this.transform.parent.parent.gameObject;
		m_playerOption = goRoot.GetComponent<PlayerOption>();
		TriggerEnableChangedDelegate();
	}

	public override void SetLevel(int iLevel)
	{
		base.SetLevel(iLevel);
	}

	protected override void ApplyRestDamage(float fDamage, Vector3 vDamagerPos, bool bShowDamageFlash)
	{
		if (m_playerOption != null)
		{
			m_playerOption.Damage(fDamage);
		}
	}
}
