/*
 * Runs the shared behaviour of pooled enemies. Each enemy holds armor HP from EnemyData, takes
 * damage, and briefly brightens its meshes when hit. When its HP runs out it reports to
 * GameManager, drops loot, spawns an explosion and recycles itself. ResetData adds each reused
 * enemy to a static active list and OnDisable removes it, so the static helpers can damage every
 * live enemy at once. Assigning Data runs InitialParams, which for boss IDs hands weapons to a
 * looping attack animation whose events call AnimWeaponShootEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyBehavior : ReusableMover
{
	/// <summary>
	/// Enemy IDs at or above this value get the animation-driven weapon setup in InitialParams.
	/// </summary>
	public const int MIDDLE_BOSS_START_ID = 50001;
	
	private const float DAMAGE_FLASH_EFFECT_TIME = 0.075f;
	private const float DAMAGE_FLASH_COLOR_SCALE = 1.5f;
	
	protected float m_fElapsedTime;
	
	protected EnemyData m_data;
	
	
	protected float m_fArmorHP;
	
	protected GameObject m_explosionPrefab;
	
	
	private float m_fDamageFlashTime;
	private MeshRenderer[] m_meshRenderesWithColor;
	/// <summary>
	/// Original colors, indexed in step with m_meshRenderesWithColor, so a flash can scale from
	/// them and later restore them exactly.
	/// </summary>
	private Color[] m_oriMaterialColors;
	
	protected EnemyWeapon[] m_weapons;
	
	/// <summary>
	/// Static list shared by all enemies: ResetData adds each reused enemy and OnDisable removes
	/// it.
	/// </summary>
	private static List<EnemyBehavior> m_activeList = new List<EnemyBehavior>();
	
	private ArmorHPChangedDelegate m_armorHPChangedDelegate = null;
	
	protected override void Awake()
	{
		base.Awake();
		// Renderers whose material has no _Color are set to null here. SetMeshRenderesColorScale
		// then skips them, and the index still lines up with m_oriMaterialColors.
		m_meshRenderesWithColor = GetComponentsInChildren<MeshRenderer>();
		if (m_meshRenderesWithColor != null)
		{
			m_oriMaterialColors = new Color[m_meshRenderesWithColor.Length];
			for (int i = 0; i < m_meshRenderesWithColor.Length; ++i)
			{
				if (m_meshRenderesWithColor[i].material.HasProperty("_Color"))
				{
					m_oriMaterialColors[i] = m_meshRenderesWithColor[i].material.color;
				}
				else
				{
					// Has No "_Color" Property
					m_meshRenderesWithColor[i] = null;
				}
			}
		}
	}
	
	protected override void ResetData()
	{
		m_fElapsedTime = 0.0f;
		// A reused enemy may come back mid-flash, so its colors are put back before it starts
		// again.
		if (m_fDamageFlashTime > 0.0f)
		{
			SetMeshRenderesColorScale(1.0f);
			m_fDamageFlashTime = 0.0f;
		}
		
		m_activeList.Add(this);
	}
	
	protected virtual void StartPlayAttackAnimation(int iAttackAnimIndex, float fInterval)
	{
		StartCoroutine(PlayAttackAnimationCoroutine(iAttackAnimIndex, fInterval));
	}
	
	/// <summary>
	/// Waits for any current clip to finish, then plays "atka0" plus the index (index 2 gives
	/// "atka02"). After that it loops with no exit: it waits for the clip to end, waits fInterval
	/// seconds and replays it.
	/// </summary>
	protected IEnumerator PlayAttackAnimationCoroutine(int iAttackAnimIndex, float fInterval)
	{
		// MeshHolder<hierarchy> / Mesh<Animation component> ///
		Animation meshAnimation = null;
		Transform meshHolderTransform = m_transform.Find("MeshHolder");
		if (meshHolderTransform != null)
		{
			Transform tempTransform = meshHolderTransform.Find("Mesh");
			if (tempTransform != null)
			{
				meshAnimation = tempTransform.gameObject.animation;
			}
		}
		if (meshAnimation == null)
		{
			yield break;
		}
		
		while (meshAnimation.isPlaying)
		{
			yield return null;
		}
		
		string szAttackAnimName = "atka0" + iAttackAnimIndex;
		meshAnimation.Play(szAttackAnimName);
		
		while (true)
		{
			
			while (meshAnimation.isPlaying)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(fInterval);
			meshAnimation.Play(szAttackAnimName);
		}
	}
	
	public virtual float GetArmorHPRatio()
	{
		if (m_data != null)
		{
			// Divides by the first phase's HP, so 30 left out of 120 gives 0.25. It returns -1
			// before any data is set.
			return (float)m_fArmorHP / (float)m_data.m_fArmorHPs[0];
		}
		return -1.0f;
	}
	
	public void SetMaterial(Material material)
	{
		Transform meshHolderTransform = m_transform.Find("MeshHolder");
		if (meshHolderTransform != null)
		{
			// The true argument also includes inactive children, and only renderers on the enemy
			// layer get the new material.
			MeshRenderer[] meshRenderes = meshHolderTransform.GetComponentsInChildren<MeshRenderer>(true);
			if (meshRenderes != null)
			{
				for (int i = 0; i < meshRenderes.Length; ++i)
				{
					if (meshRenderes[i].gameObject.layer == GameManager.EnemyLayer)
					{
						meshRenderes[i].material = material;
					}
				}
			}
		}
	}
	
	protected virtual void OnDisable()
	{
		m_weapons = null;
		
		int iIndex = m_activeList.IndexOf(this);
		if (iIndex != -1)
		{
			m_activeList.RemoveAt(iIndex);
		}
	}
	
	protected virtual void InitialParams()
	{
		// For boss IDs, the first weapon with a nonzero TriggerAnimationIndex picks the animation.
		// That weapon and any later ones with the same index are disabled, so animation events
		// fire them instead. For example, indexes 0,2,2,3 disable the two weapons with index 2 and
		// loop "atka02", and the weapon with index 3 keeps running. For non-boss IDs m_weapons
		// stays null and AnimWeaponShootEvent does nothing.
		m_fArmorHP = m_data.m_fArmorHPs[0];
		
		TriggerArmorHPChangedDelegate();
		
		// Initial EnemyWeapon Animation Trigger
		if (m_data.m_iID >= MIDDLE_BOSS_START_ID)
		{
			m_weapons = GetComponents<EnemyWeapon>();
			int iTempTriggerAnimationIndex = 0;
			for (int i = 0; i < m_weapons.Length; ++i)
			{
				EnemyWeapon weapon = m_weapons[i];
				if (weapon.TriggerAnimationIndex > 0)
				{
					if (iTempTriggerAnimationIndex == 0)
					{
						iTempTriggerAnimationIndex = weapon.TriggerAnimationIndex;
						weapon.TemporarilyDisable();
						StartPlayAttackAnimation(weapon.TriggerAnimationIndex, weapon.m_fShootInterval);
					}
					else if (weapon.TriggerAnimationIndex == iTempTriggerAnimationIndex)
					{
						weapon.TemporarilyDisable();
					}
				}
			}
		}
	}
	
	protected void DoDamage(float fDamage)
	{
		m_fArmorHP -= fDamage;
		TriggerArmorHPChangedDelegate();
		
		ShowDamageFlash();
	}
	
	/// <summary>
	/// Returns true only when this hit drops armor to zero or below. The enemy is then reported,
	/// exploded and recycled, in that order.
	/// </summary>
	public virtual bool Damage(float fDamage)
	{
		DoDamage(fDamage);
		
		if (m_fArmorHP <= 0.0f)
		{
			// Report EnemyDown to GameManager
			GameManager gameManager = GameManager.GetInstance();
			if (gameManager != null)
			{
				gameManager.AddShootDown();
				gameManager.AddScore(m_data.m_iScore, m_transform.position);
				gameManager.AddEnemyDeathByID(m_data.m_iID);
			}
			
			// Explode
			Explode();

			// Recycle
			Recycle();
			
			return true;
		}

		return false;
	}

	protected void TriggerArmorHPChangedDelegate()
	{
		if (m_armorHPChangedDelegate != null)
		{
			m_armorHPChangedDelegate(GetArmorHPRatio());
		}
	}
	
	public void AddDelegate(ArmorHPChangedDelegate armorHPChangedDelegate)
	{
		// A new listener is called at once with the current ratio if data is already assigned.
		m_armorHPChangedDelegate += armorHPChangedDelegate;
		if (m_data != null)
		{
			TriggerArmorHPChangedDelegate();
		}
	}
	
	public void DelDelegate(ArmorHPChangedDelegate armorHPChangedDelegate)
	{
		if (m_armorHPChangedDelegate != null)
		{
			// Every listener still registered, including the one being removed, is told -1 before
			// removal.
			m_armorHPChangedDelegate(-1.0f);
		}
		m_armorHPChangedDelegate -= armorHPChangedDelegate;
	}
	
	protected void SetArmorHPVisible(bool bVisible)
	{
		GameManager gameManager = GameManager.GetInstance();
		if (gameManager != null)
		{
			gameManager.SetEnemyArmorHPVisible(this, bVisible);
		}
	}
	
	private IEnumerator ShowDamageFlashCoroutine()
	{
		// Each hit scales every tracked color by 1.5, alpha included, so (0.4, 0.4, 0.4, 1)
		// becomes (0.6, 0.6, 0.6, 1.5) for about 0.075 seconds.
		m_fDamageFlashTime = DAMAGE_FLASH_EFFECT_TIME;
		SetMeshRenderesColorScale(DAMAGE_FLASH_COLOR_SCALE);
		while (m_fDamageFlashTime > 0.0f)
		{
			m_fDamageFlashTime -= Time.deltaTime;
			if (m_fDamageFlashTime < 0.0f)
			{
				SetMeshRenderesColorScale(1.0f);
				m_fDamageFlashTime = 0.0f;
				break;
			}
			
			// During an in-game pause the countdown moves forward once per fixed step instead of
			// once per frame.
			if (GameManager.InGamePause)
			{
				yield return new WaitForFixedUpdate();
			}
			else
			{
                yield return null;
			}
		}
	}
	
	protected void ShowDamageFlash()
	{
		// A flash that is already running only has its timer refilled, so repeated hits never
		// start a second coroutine.
		if (m_fDamageFlashTime > 0.0f)
		{
			m_fDamageFlashTime = DAMAGE_FLASH_EFFECT_TIME;
		}
		else
		{
			StartCoroutine(ShowDamageFlashCoroutine());
		}
	}
	
	private void SetMeshRenderesColorScale(float fScale)
	{
		if (m_meshRenderesWithColor != null)
		{
			for (int i = 0; i < m_meshRenderesWithColor.Length; ++i)
			{
				if (m_meshRenderesWithColor[i] == null)
				{
					continue;
				}
				m_meshRenderesWithColor[i].material.color = m_oriMaterialColors[i] * fScale;
			}
		}
	}
	
	private void Update()
	{
		m_fElapsedTime += Time.deltaTime;
		
		UpdatePosition();
		// Leaving the camera view recycles the enemy without giving score or loot.
		if (!GameManager.GetInstance().IsInCameraView(m_transform.position))
		{
			Recycle();
		}
	}
	
	protected virtual void Explode()
	{
		// A positive reward ID drops the mapped item; otherwise gold drops. The explosion instance
		// is destroyed after 3 seconds.
		if (m_data.m_iRewardID > 0)
		{
			DropItem();
		}
		else
		{
			DropGold();
		}
		
		if (m_explosionPrefab != null)
		{
			GameObject tempGameObject = Instantiate(m_explosionPrefab, m_transform.position, Quaternion.identity) as GameObject;
			if (tempGameObject != null)
			{
				Destroy(tempGameObject, 3.0f);
			}
		}
	}
	
	protected void DropItem()
	{
		if (m_transform != null)
		{
			Item.EType type = DataManager.getRewardID(m_data.m_iRewardID);
			GameManager.GetInstance().DropItem((int)type, m_transform.position);
		}
	}
	
	protected void DropGold()
	{
		if (m_transform != null)
		{
			GameManager.GetInstance().DropItem((int)Item.EType.Gold, m_transform.position);
		}
	}
	
	public Transform GetTransform()
	{
		return m_transform;
	}
	
	protected virtual bool DamageByNuclearExplosion(float fDamage)
	{
		return Damage(fDamage);
	}
	
	protected virtual bool TouchedByPlayerRush()
	{
		// Deals exactly the remaining armor, which brings HP to zero and kills the enemy unless a
		// subclass overrides this.
		return Damage(m_fArmorHP);
	}
	
	public EnemyData Data
	{
		// Assigning data at once runs InitialParams. ID, Score and RewardID need it to be assigned
		// first.
		set
		{
			m_data = value;
			InitialParams();
		}
	}
	
	public int ID
	{
		get
		{
			return m_data.m_iID;
		}
	}
	
	public int Score
	{
		get
		{
			return m_data.m_iScore;
		}
	}
	
	public int RewardID
	{
		get
		{
			return m_data.m_iRewardID;
		}
	}
	
	public float ArmorHP
	{
		get
		{
			return m_fArmorHP;
		}
	}
	
	public GameObject ExplosionPrefab
	{
		set
		{
			m_explosionPrefab = value;
		}
	}

	public virtual void AnimWeaponShootEvent(int iWeaponID)
	{
		if (m_weapons != null)
		{
			// Animation events pass 1-based numbers: event 3 fires the weapon whose ID is 2. Only
			// the first match shoots.
			iWeaponID -= 1;	// Convert by animation index to 0 base weapon id.
			for (int i = 0; i < m_weapons.Length; ++i)
			{
				EnemyWeapon weapon = m_weapons[i];
				if (weapon.ID == iWeaponID)
				{
					weapon.DoShoot();
					break;
				}
			}
		}
	}
	
	public static void DamageAllByNuclearExplosion(float fDamage)
	{
		if (m_activeList != null)
		{
			for (int i = 0; i < m_activeList.Count; ++i)
			{
				EnemyBehavior enemy = m_activeList[i];
				// When an enemy dies, i steps back so that slot i is checked again. This expects
				// the dead enemy to have left the list, as OnDisable does.
				if (enemy.DamageByNuclearExplosion(fDamage))
				{
					--i;
				}
			}
		}
	}
	
	public static void CheckAllTouchedByPlayerRush(Vector3 vRushEffectPos)
	{
		if (m_activeList != null)
		{
			for (int i = 0; i < m_activeList.Count; ++i)
			{
				EnemyBehavior enemy = m_activeList[i];
				Transform enemyTransform = enemy.GetTransform();
				// Only enemies below the rush effect's y position are hit.
				if (enemyTransform.position.y < vRushEffectPos.y)
				{
					if (enemy.TouchedByPlayerRush())
					{
						--i;
					}
				}
			}
		}
	}
	
	public static List<EnemyBehavior> GetActiveList()
	{
		return m_activeList;
	}
}
