using UnityEngine;
using System.Collections;

public class EnemyBehavior1002 : EnemyBossBehavior
{
	/// <summary>
	/// Left empty because the MoveTowardPlayer coroutine moves this boss instead.
	/// </summary>
	protected override void UpdatePosition()
	{
	}

	private IEnumerator MoveTowardPlayer(EState keepMoveState)
	{
		Vector3 vVelocity = Vector3.zero;
		while (m_state == keepMoveState)
		{
			Vector3 vTargetPos = m_transform.position;
			vTargetPos.x = GameManager.GetInstance().GetPlayerPosition().x;
			
			// Follows the player's x only, at a top speed of 0.75 units per second with a
			// smoothing time of 1 second.
			m_transform.position = Vector3.SmoothDamp(m_transform.position, vTargetPos, ref vVelocity, 1.0f, 0.75f);
			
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
	
	protected override IEnumerator OpeningCutscene()
	{
		m_state = EState.Opening_Cutscene;
		
		// Gray Alert Plane On
		m_grayPlaneObject.SetActive(true);
		
		// Wait a moment
		yield return new WaitForSeconds(0.5f);
		
		// Make visible
		SetMeshVisible(true);
		
		// Move to Bottom
		Vector3 vStartPos = m_transform.position;
		Vector3 vDestPos = vStartPos;
		vDestPos.y -= 3.5f;
		// Snaps straight to the spot with no tween.
		m_transform.position = vDestPos;
		
		// Play Entering Animation
		if (m_animation != null)
		{
			m_animation.Play("idle01");
			while (m_animation.isPlaying)
			{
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
		
		// Boss Name On
		Transform bossNameTransform = m_transform.Find("BossName");
		if (bossNameTransform != null)
		{
			bossNameTransform.gameObject.SetActive(true);
		}
		
		// Player Keep Wating
		GameManager.GetInstance().PlayerStopMoveForward();
		
		// Wait a moment
		yield return new WaitForSeconds(3.0f);
		// Boss Name Off
		if (bossNameTransform != null)
		{
			bossNameTransform.gameObject.SetActive(false);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// Player Ready to Move Forward
		GameManager.GetInstance().PlayerResumeMoveForward();
		
		// Gray Alert Plane Off
		m_grayPlaneObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		
		m_fElapsedTime = 0.0f;
		
		// Activate Main Weapon
		SetActiveWeapon(0);
		
		// Initial Armor HP
		m_fArmorHP = m_data.m_fArmorHPs[0];
		
		// Initial Armor HP Max
		m_fArmorMaxHP = m_data.m_fArmorHPs[0];	// Set Recover Data.

		// Waiting Phase 1
		m_state = EState.Phasel;
		// Active Boss HP
		SetArmorHPVisible(true);
		
		// The state is passed by value, so the loop ends once m_state leaves Phase 1.
		StartCoroutine(MoveTowardPlayer(m_state));
		
		// Run Phase1 Animation
		StartCoroutine(PlayPhase1AttackAnimationCoroutine());
		
		// Resume Game Play
		GameManager.GetInstance().PlayerStopWaitCutscene();
	}
	
	protected override void StartPlayAttackAnimation(int iAttackAnimIndex, float fInterval)
	{
	}
	
	protected IEnumerator PlayPhase1AttackAnimationCoroutine()
	{
		if (m_animation == null)
		{
			yield break;
		}
		
		EnemyWeapon laserWeapon = GetWeapon(1);
		if (laserWeapon == null)
		{
			yield break;
		}
		// The animation restarts each laser interval without waiting for the clip to end, so the
		// events stay in step with that weapon's rate.
		float fShootInterval = laserWeapon.m_fShootInterval;
		while (m_state == EState.Phasel)
		{
			m_animation.Play("atka01");
			yield return new WaitForSeconds(fShootInterval);
		}
	}
	
	protected IEnumerator PlayPhase2AttackAnimationCoroutine()
	{
		if (m_animation == null)
		{
			yield break;
		}
		
		while (m_state == EState.Phase2)
		{
			m_animation.Play("atka02");
			while (m_animation.isPlaying)
			{
				if (GameManager.InGamePause == true)
				{
					yield return new WaitForFixedUpdate();
				}
				else
				{
					yield return null;
				}
			}
			
			yield return new WaitForSeconds(0.5f);
			
			m_animation.Play("atka01");
			while (m_animation.isPlaying)
			{
				if (GameManager.InGamePause == true)
				{
					yield return new WaitForFixedUpdate();
				}
				else
				{
					yield return null;
				}
			}
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	protected override IEnumerator Phase1To2()
	{
		// Change to 2nd Phase State
		m_state = EState.Phase1To2;
		
		// Stop current playing animation
		m_animation.Stop();
		
		// Disable All Weapons, And Destory EnemyMissile on stage.
		DeactiveAllWeapons(true);
		
		// Play Phase1Explosion Effect
		Transform tempTransform = m_transform.Find("Phase1Explosion");
		if (tempTransform != null)
		{
			tempTransform.gameObject.SetActive(true);
		}
		
		// Deactive Left Right Pod Object
		tempTransform = m_meshHolderTransform.Find("Mesh");
		if (tempTransform != null)
		{
			Transform leftTransform = tempTransform.Find("Left_1");
			if (leftTransform != null)
			{
				leftTransform.gameObject.SetActive(false);
			}
			Transform rightTransform = tempTransform.Find("Right_1");
			if (rightTransform != null)
			{
				rightTransform.gameObject.SetActive(false);
			}
		}
		
		m_colliders[0].enabled = false;
		GameManager.GetInstance().StartCameraShakeWithDecay(0.35f, 0.9f);

		yield return new WaitForSeconds(1.0f);
		
		// HP is replaced only after the 1 second pause. Hits during the change land on the
		// leftover Phase 1 HP.
		m_fArmorHP = m_data.m_fArmorHPs[1];
		m_fArmorMaxHP = m_data.m_fArmorHPs[1];		// Set Recover Data.
		
		// HP Changed Delegate Callback
		TriggerArmorHPChangedDelegate();
		
		// Change State of Phase 2
		m_state = EState.Phase2;
		
		StartCoroutine(MoveTowardPlayer(m_state));
		
		// Run Phase2 Animation
		StartCoroutine(PlayPhase2AttackAnimationCoroutine());
	}
}
