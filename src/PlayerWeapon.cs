/*
 * Player-side weapon base that fires only while its root Player is in the Playing state, runs the
 * reload countdown at the bike wheel rate, and flashes the player's fire light on each shot.
 * Subclasses override ShootBullet, call the base for the flash, and get prefab and power from
 * GetBulletPrefabAndPower. SetVal or SetBulletNum must run before the first shot so that the
 * subclass spread tables exist.
 */
using UnityEngine;
using System.Collections;

public class PlayerWeapon : Weapon 
{
	
	// type
	public enum EType {
		None,
		Straight,
		Spray,
		Laser,
	}
	
	protected int m_iLevel;		// 武器等級
	protected float m_fPower;	// 武器攻擊力
	
	protected int m_iBulletNum = 1;		// 子彈數
	
	protected Player m_player;
	
	public GameObject m_enhancedBulletPrefab;
	
	public float m_vShootOffsetY = 0.8f;
	
	private const float FIRELIGHT_FLASH_TIME = 0.1f;
	private const float FIRELIGHT_FLASH_HALF_TIME = 0.05f;
	protected float m_fFireLightFlashTime = 0;
	public Color m_fireLightColor = Color.white;
	
	protected virtual void Start () {
		
		// Awake in Weapon has already set m_transform. The Player is looked up on the hierarchy's
		// root, and without one DoShoot never fires.
		GameObject playerObject = m_transform.root.gameObject;
		if(playerObject != null)
		{
			m_player = playerObject.GetComponent<Player>();
		}
	}
	
	// 下次射擊剩餘時間(更新)
	protected override void UpdateNextShootRestTime(){
		float fWheelRate = Main.g_bikeInput.GetWheelRate();
		// The wheel rate scales the countdown: at rate 2 a 0.5 s interval elapses in 0.25 s, and
		// at rate 0 the weapon stops firing.
		m_fNextShootRestTime -= fWheelRate * Time.deltaTime;
	}
	
	// 武器發射
	public override bool DoShoot() {
		if (m_player == null)
		{
			return false;
		}
		
		if (m_player.GetState() != Player.EState.Playing)
		{
			return false;
		}
			
		ShootBullet();
		
		return true;
	}

	protected void GetBulletPrefabAndPower(out GameObject bulletPrefab, out float fBulletPower)
	{
		if(m_player != null && m_player.WeaponEnhanced)
		{
			bulletPrefab = m_enhancedBulletPrefab;
			// Enhanced shots double the power, so 10 becomes 20.
			fBulletPower = m_fPower * 2.0f;
		}
		else
		{
			bulletPrefab = m_bulletPrefab;
			fBulletPower = m_fPower;
		}
	}

	protected virtual void ShootBullet() {
		// Zero means no flash is running, so one coroutine is started. Otherwise, resetting the
		// timer just extends the flash that is already running.
		if(m_fFireLightFlashTime == 0)
		{
			m_fFireLightFlashTime = FIRELIGHT_FLASH_TIME;
			StartCoroutine(FireLightFlashCoroutine());
			
		}
		else
		{
			m_fFireLightFlashTime = FIRELIGHT_FLASH_TIME;
		}
	}


	IEnumerator FireLightFlashCoroutine()
	{
		// enabled
		Transform fireLightTransform = m_player.FireLightTransform;
		GameObject fireLightObject = fireLightTransform.gameObject;
		fireLightObject.SetActive(true);
		
		MeshRenderer meshRenderer = fireLightObject.GetComponent<MeshRenderer>();
		if(meshRenderer == null)
		{
			yield break;
		}
		
		Vector3 vOriFireLightScale = fireLightTransform.localScale;
		Material material = meshRenderer.material;
		Color color = m_fireLightColor;
		float fAlpha = 0;
		
		while (true)
		{
			m_fFireLightFlashTime -= Time.deltaTime;
			if(m_fFireLightFlashTime < 0)
			{
				m_fFireLightFlashTime = 0;
				break;
			}
			
		    // flick for 0.75 - 1.0 of the original
		    float fRandom = 0.25f * Random.value + 0.75f;
		    fireLightTransform.localScale = vOriFireLightScale * fRandom;
			
			// color
			if(m_fFireLightFlashTime >= FIRELIGHT_FLASH_HALF_TIME)
			{
				// Alpha rises from 0 to 1 over the first half and falls back over the second. With
				// 0.08 s left, alpha is (0.1-0.08)/0.05 = 0.4; with 0.02 s left, it is 0.02/0.05 =
				// 0.4.
				fAlpha = (FIRELIGHT_FLASH_TIME - m_fFireLightFlashTime) / FIRELIGHT_FLASH_HALF_TIME;
			}
			else
			{
				fAlpha = m_fFireLightFlashTime / FIRELIGHT_FLASH_HALF_TIME;
			}
			color.a = fAlpha;
			material.SetColor("_TintColor", color);
			
			yield return null;
		}
		
		fireLightTransform.localScale = vOriFireLightScale;
		fireLightObject.SetActive(false);
	}	
	
	// set info
	public void SetLevel(int iLevel) {
		m_iLevel = iLevel;
	}

	public void SetPower(float fPower) {
		m_fPower = fPower;
	}
	public float GetPower() {
		return m_fPower;
	}
	
	public void SetShootSec(float fSec) {
		m_fShootInterval = fSec;
	}

	// 子彈數
	public virtual void SetBulletNum(int iNum) {
		m_iBulletNum = iNum;
	}

	public virtual void SetVal(int iLevel, float fPower, float fSec, int iNum) {
		SetLevel(iLevel);
		SetPower(fPower);
		SetShootSec(fSec);
		SetBulletNum(iNum);
	}

}
