/*
 * Renders a regenerating shield bubble that absorbs damage and forwards the rest. Damage first
 * drains shield HP, then passes any remainder to ApplyRestDamage, which subclasses route to their
 * owner; IsDamageable lets them block damage entirely. Every HP change goes through UpdateShiled,
 * which fades the bubble by HP ratio and turns its collider and renderer off at 0 HP, firing the
 * registered callback only when that state flips. A coroutine keeps adding HP once per second, so
 * an emptied shield turns back on as it recovers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shield : MonoBehaviour
{
    const float DAMAGE_FLASH_START_SIZE = 0.025f;
    /// <summary>
    /// Flashes shrink by their start size each second, so each one lasts about one second.
    /// </summary>
    const float DAMAGE_FLASH_SHRINK_RATE = DAMAGE_FLASH_START_SIZE;

    /// <summary>
    /// Serves both as the base regeneration amount and as the tick interval in seconds.
    /// </summary>
    const float SHIELD_RECOVER_RATE = 1.0f;

	private	Transform		m_transform = null;
	/// <summary>
	/// Read from the sphere collider; hit flashes are placed at this distance from the center.
	/// </summary>
	private float m_fRadius = 0;
	private	SphereCollider	m_sphereCollider = null;

	// HP
	protected float m_fShieldHP = 0;
	protected float m_fShieldMaxHP = 0;

	/// <summary>
	/// HP added per tick; SetLevel sets it to level + 1, e.g. level 2 gives 3 HP per second.
	/// </summary>
	private float m_fRecoverHp = SHIELD_RECOVER_RATE;

	private	Renderer		m_shieldRenderer = null;
    private List<GameObject> m_damageFlashList = new List<GameObject>();

	private bool					m_bEnabled = true;
	private ShieldEnableChangedDelegate m_enableChangedDelegate = null;

	//===================================================================================
	// unity
	private void Awake()
	{
		m_transform = transform;
		m_shieldRenderer = GetComponentInChildren<Renderer>();

		m_sphereCollider = GetComponent<SphereCollider>();
        if (m_sphereCollider != null)
        {
            m_fRadius = m_sphereCollider.radius;
        }

		StartCoroutine(RecoverHP());
	}

	IEnumerator RecoverHP()
	{
		while (true)
		{
			if (m_fShieldHP < m_fShieldMaxHP)
			{
				AddShieldHP(m_fRecoverHp);
			}
			yield return new WaitForSeconds(SHIELD_RECOVER_RATE);
		}
	}

	public void AddShieldHP(float fAddValue)
	{
		m_fShieldHP += fAddValue;
		if (m_fShieldHP > m_fShieldMaxHP)
		{
			m_fShieldHP = m_fShieldMaxHP;
		}

		UpdateShiled();
	}

	protected void UpdateShiled()
	{
		// reset alphaValue based on remain hp
		if (m_shieldRenderer != null)
		{
			Color col = m_shieldRenderer.material.GetColor( "_TintColor" );
			// Alpha runs from 0.07 when empty to 0.77 when full; e.g. 15 of 30 HP gives 0.42.
			col.a = 0.07f + 0.7f * ( m_fShieldHP / m_fShieldMaxHP );
			m_shieldRenderer.material.SetColor( "_TintColor", col );
		}

		bool bEnabled = true;
		if (m_fShieldHP <= 0)
		{
			bEnabled = false;
		}

		// Collider, renderer and callback change only on a transition, not on every HP update.
		if (m_bEnabled != bEnabled)
		{
			m_bEnabled = bEnabled;
			if (m_sphereCollider != null)
			{
				m_sphereCollider.enabled = m_bEnabled;
			}
			if (m_shieldRenderer != null)
			{
				m_shieldRenderer.enabled = m_bEnabled;
			}
			TriggerEnableChangedDelegate();
		}		
	}

	void Update()
	{
		if (m_damageFlashList.Count > 0)
		{
			GameObject flashObject;
			Transform flashTransform;
			Vector3 vCurFlashScale;
			float fFlashScaleOffset = DAMAGE_FLASH_SHRINK_RATE * Time.deltaTime;
			Vector3 vFlashScaleOffset = new Vector3(fFlashScaleOffset, fFlashScaleOffset, fFlashScaleOffset);
			for (int iFlashIdx = 0; iFlashIdx < m_damageFlashList.Count; iFlashIdx++)
			{
				flashObject = m_damageFlashList[iFlashIdx];
				flashTransform = flashObject.transform;
				vCurFlashScale = flashTransform.localScale;
				vCurFlashScale -= vFlashScaleOffset;
				flashTransform.localScale = vCurFlashScale;
				
				if (vCurFlashScale.x <= 0.001f)
				{
					ObjectPoolManager.DestroyPooled(flashObject);
					// Stepping the index back after RemoveAt keeps the next flash from being
					// skipped.
					m_damageFlashList.RemoveAt(iFlashIdx);
					iFlashIdx--;
				}
			}
		}
	}

	// 碰到enemy bullet 不用抵銷掉
	private void OnTriggerEnter(Collider other)
	{
		int iLayer = other.gameObject.layer;
		if (iLayer == GameManager.EnemyLayer)
		{
			GameObject otherGameObject = other.gameObject.transform.root.gameObject;
			EnemyBehavior enemyBehavior = otherGameObject.GetComponent<EnemyBehavior>();
			if (enemyBehavior != null)
			{
				float fDamage = enemyBehavior.ArmorHP;	// 取得對方的生命
				enemyBehavior.Damage(fDamage);			// 將扣掉對方的生命

				Damage(fDamage, otherGameObject.transform.position, true);	//扣掉自己的生命
				//碰到海膽的 adjust Player effect
				Player player = GameManager.GetPlayer();
				if (player != null)
				{
					player.SetMaxMagnetResist(1.5f, 50);
				}
			}
		}
	}

	protected void TriggerEnableChangedDelegate()
	{
		if (m_enableChangedDelegate != null)
		{
			m_enableChangedDelegate();
		}
	}

    public void Damage(float fDamage, Vector3 vDamagerPos, bool bShowDamageFlash = true)
    {
		if (!IsDamageable())
		{
			return;
		}
	
		// Example: 10 HP against 25 damage leaves 0 HP and forwards 15; when the shield is already
		// at 0, the whole hit is forwarded.
		if (m_fShieldHP > 0f)
		{
			if (fDamage > m_fShieldHP)
			{
				fDamage -= m_fShieldHP;
				m_fShieldHP = 0;
			}
			else
			{
				m_fShieldHP -= fDamage;
				fDamage = 0;
			}
		}
		UpdateShiled();
		
        // No flash is shown once the shield is broken.
        if (bShowDamageFlash && m_fShieldHP > 0)
        {
            GameObject flashPref = (GameObject)Resources.Load("Others/Flash_blue");
            if (flashPref != null)
            {
                GameObject flashObject = ObjectPoolManager.CreatePooled(
                    flashPref, Vector3.zero, Quaternion.identity);
                if (flashObject != null)
                {
                    Transform flashTransform = flashObject.transform;
                    flashTransform.parent = m_transform;
					
					Vector3 vDirDist = vDamagerPos - m_transform.position;
					// Zeroing Z puts the flash on the rim in the XY plane, in the direction of the
					// damager.
					vDirDist.z = 0f;
					Vector3 vDamageShieldPos = vDirDist.normalized * m_fRadius;
                    flashTransform.localPosition = vDamageShieldPos;
					
					float fDamageFlashStartSize = DAMAGE_FLASH_START_SIZE;
                    flashTransform.localScale = new Vector3(fDamageFlashStartSize, fDamageFlashStartSize, fDamageFlashStartSize);
                    m_damageFlashList.Add(flashObject);
                }
            }
        }

        if (fDamage > 0f)
        {
			ApplyRestDamage(fDamage, vDamagerPos, bShowDamageFlash);
        }
    }

	public virtual void SetMaxHP(float fVal)
	{
		// Also refills current HP to the new max.
		m_fShieldHP = fVal;
		m_fShieldMaxHP = fVal;
		UpdateShiled();
	}

	public virtual void SetLevel(int iLevel)
	{
		m_fRecoverHp = iLevel + SHIELD_RECOVER_RATE;
	}

	protected virtual bool IsDamageable()
	{
		return true;
	}

	//sub class
	protected virtual void ApplyRestDamage(float fDamage, Vector3 vDamagerPos, bool bShowDamageFlash)
	{
	}

	// public method
	public virtual void SetParentLayerShield(Shield parentLayerShield)
	{
	}

	// Register/Unregister EnableChanedDelegate
	//===================================================================================	
	public void RegisterEnableChangedDelegate(ShieldEnableChangedDelegate enableChangedDelegate)
	{
		// Delegates combine, so registering the same method twice calls it twice.
		m_enableChangedDelegate += enableChangedDelegate;
	}

	public void UnregisterEnableChangedDelegate(ShieldEnableChangedDelegate enableChangedDelegate)
	{
		m_enableChangedDelegate -= enableChangedDelegate;
	}

	public float Radius
	{
		get
		{
			return m_fRadius;
		}
	}

	public bool Enabled
	{
		get
		{
			return m_bEnabled;
		}
	}

	public int ShieldHP
	{
		get
		{
			return (int)m_fShieldHP;
		}
	}

	public int ShieldMaxHP
	{
		get
		{
			return (int)m_fShieldMaxHP;
		}
	}
}
