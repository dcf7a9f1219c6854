/*
 * Drives an auxiliary unit attached under the player. On Start it finds the owning Player at the
 * transform root, sizes its armor and shield at half the player's values, attaches a shield under
 * its Mesh child, and sets its shot power and interval. While the player is Playing, it fires
 * bullets upward and trades damage with enemies it touches; when its armor cannot absorb a hit, it
 * asks the player to remove it. The shield's enable callback turns the unit's own colliders off
 * while the shield is up, so hits land on the shield first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerOption : Weapon
{
    /// <summary>
    /// Child named Mesh; the shield is parented here and the opening animation plays on it.
    /// </summary>
    private Transform m_meshTransform;
	protected Player m_player = null;
    /// <summary>
    /// Holds the unit's own colliders, which are toggled opposite to the shield state.
    /// </summary>
    private GameObject m_colliderHolder = null;
	private Shield m_shield = null;
	private float m_fArmorHP = 0;
	private float m_fArmorMaxHP = 0;
	private float m_fPower = 0;
	/// <summary>
	/// Shield max HP; Start replaces this default with half the player's base shield HP.
	/// </summary>
	private float m_fBaseShield = 30;
	private int m_iShieldLv = 1;

	/// <summary>
	/// Vertical offset of the bullet spawn from the unit; the default spawns slightly below it.
	/// </summary>
	public float m_vShootOffsetY = -0.8f;

	//=============================================================================
	// Private Methods
	//=============================================================================
	private void Start()
	{
        m_meshTransform = m_transform.Find("Mesh");
        if (m_meshTransform != null)
        {
            Transform colliderHolderTransform = m_meshTransform.Find("ColliderHolder");
            if (colliderHolderTransform != null)
            {
                m_colliderHolder = colliderHolderTransform.gameObject;
            }
        }

		GameObject goRoot=	this.transform.root.gameObject;
		m_player = goRoot.GetComponent<Player>();
		
		// armor無升級 最大生命為 角色最大生命值50%
		if(m_player != null)
		{
			m_fArmorMaxHP = m_player.ArmorMaxHP*0.5f;
			m_fArmorHP = m_fArmorMaxHP;

			m_fBaseShield = m_player.ShieldBaseHP * 0.5f;
			m_iShieldLv = m_player.ShieldLV;

			// SetLevel creates the shield on its first call, so it must run after m_fBaseShield is
			// set for the shield to get the right size.
			SetLevel(m_iShieldLv);	// 先暫時吃一個shield 初始等級 當 player 為一
			SetWeaponLevel(m_player.WeaponLevel,m_player.EngineLevel);
		}
		StartCoroutine(PlayOpeningAnimationCoroutine());
	}

    IEnumerator PlayOpeningAnimationCoroutine()
    {
        if (m_meshTransform == null)
        {
            yield break;
        }
        
        GameObject meshObject = m_meshTransform.gameObject;
        Animation openingAnimation = meshObject.animation;
        if (openingAnimation == null)
        {
            yield break;
        }
        
        // Setting the rest time to the clip length keeps the unit from shooting during its opening
        // animation.
        openingAnimation.Play();
        // set cooldown
        m_fNextShootRestTime = openingAnimation.clip.length;
    }
	public override bool DoShoot()
	{
		if (m_player == null)
		{
			return false;
		}

        if (m_player.GetState() != Player.EState.Playing)
        {
            return false;
        }

        Vector3 vBulletPos = new Vector3(m_transform.position.x,
                                         m_transform.position.y + m_vShootOffsetY,
                                         m_transform.position.z);
        // The bullet carries the power from SetWeaponLevel and travels straight up; the call
        // reports success even when no bullet was created.
        Bullet bullet = CreateBullet(
			m_bulletPrefab, vBulletPos, Quaternion.identity);
		if ( bullet != null)
		{
			bullet.m_fDamage = m_fPower;
			bullet.SetMoveDir(Vector3.up);
		}
		return true;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (m_player == null)
		{
			return;
		}

        if (m_player.GetState() != Player.EState.Playing)
        {
            return;
        }

        int iLayer = other.gameObject.layer;
        if (iLayer == GameManager.EnemyLayer)
		{
			// self damage to enemy			
			GameObject enemyObject = other.gameObject.transform.root.gameObject;
			EnemyBehavior enemyBehavior = enemyObject.GetComponent<EnemyBehavior>();
			if (enemyBehavior != null)
			{
				// Contact deals the enemy's whole remaining armor to it, and the unit takes the
				// same amount itself.
				float fDamage = enemyBehavior.ArmorHP;
				enemyBehavior.Damage(fDamage);

				// 我方傷害加成
                Damage(fDamage);


				//碰到海膽的 adjust Player effect
				Player player = GameManager.GetPlayer();
				if (player != null)
				{
					// Uses 1.0 here, while a plain shield collision uses 1.5.
					player.SetMaxMagnetResist(1.0f, 50);
				}
			}
		}
	}
	
	public void Damage(float fDamage)
	{
		if (m_player == null)
		{
			return;
		}

        if (m_player.GetState() != Player.EState.Playing)
        {
            return;
        }
        
        if (fDamage > 0)
		{
			// Armor drops only while it exceeds the hit; a hit equal to or above it, e.g. 50
			// against 50, removes the unit instead and leaves the armor value unchanged.
			if(m_fArmorHP > fDamage)
			{
				m_fArmorHP -= fDamage;
			}
			else
			{
                m_player.RemoveOption(this);
			}
		}
	}
	// 輔助槽 shield
	private void AttachShield(int iLevel)
	{
		if (m_shield != null)
		{
			// Any existing shield is destroyed first, so the unit never holds two.
			Destroy(m_shield.gameObject);
		}

		string shieldPath = "PlayerShield/PlayerOptionShield";
		GameObject shieldPref = Resources.Load(shieldPath) as GameObject;
		if (shieldPref != null && m_meshTransform != null)
		{
			GameObject shieldObject = (GameObject)Instantiate(
				shieldPref, Vector3.zero, Quaternion.identity);
			// Parenting under Mesh puts the unit two levels above the shield, which
			// PlayerOptionShield relies on to find it.
			shieldObject.transform.parent = m_meshTransform;
			shieldObject.transform.localPosition = Vector3.zero;

			m_shield = shieldObject.GetComponent<Shield>();
			if (m_shield != null)
			{
				m_shield.SetLevel(iLevel);
				m_shield.SetMaxHP(m_fBaseShield);

				// The shield's initial state reaches this callback later, when the shield's Start
				// triggers the delegate.
				m_shield.RegisterEnableChangedDelegate(ShieldEnableChanged);
			}
		}
	}

	private void ShieldEnableChanged()
	{
		if (m_colliderHolder != null)
		{
			bool bShieldEnabled = false;
			if (m_shield != null)
			{
				bShieldEnabled = m_shield.Enabled;
			}
			// Colliders stay on only while the shield is down.
			m_colliderHolder.SetActive(!bShieldEnabled);
		}
	}
	
	/// <summary>
	/// This also refills the shield, because SetMaxHP sets current HP to the max.
	/// </summary>
	public void SetLevel(int iLevel,int iEngineLv = 0)
	{
		if (m_shield != null)
		{
			m_shield.SetLevel(iLevel);
			m_shield.SetMaxHP(m_fBaseShield);
		}
		else
		{
			AttachShield(iLevel);
		}
	}
	public void SetWeaponLevel(int iLevel ,int iEngineLv = 0)
	{
		// Example: engine level 3 gives a 1.2 s interval, and weapon level 2 gives power 16.
		m_fShootInterval = 1.5f - (iEngineLv*0.1f);
		m_fPower = (iLevel * 8f);
	}

	//=============================================================================
	// Properties
	//=============================================================================
	public int ShieldHP
	{
		get
		{
			if (m_shield != null)
			{
				return m_shield.ShieldHP;
			}
			return 0;
		}
	}

	public int ShieldMaxHP
	{
		get
		{
			if (m_shield != null)
			{
				return m_shield.ShieldMaxHP;
			}
			return 0;
		}
	}

	public int ArmorHP
	{
		get
		{
			return (int)m_fArmorHP;
		}
	}

	public int ArmorMaxHP
	{
		get
		{
			return (int)m_fArmorMaxHP;
		}
	}
}
