/*
 * Runs a two-phase boss as a coroutine-driven state machine. OpeningCutscene shows the boss, moves
 * the player out and back in, and then arms the boss for Phase 1. In Phase 1 the boss drifts
 * toward the player's x with a sine wobble and loops one attack clip. Phase1To2 strips parts,
 * moves into the Phase 2 range, reloads HP and switches state. Phase 2 swings x along a cosine and
 * alternates two clips. Each attack coroutine ends on its own once m_state changes.
 */
using UnityEngine;
using System.Collections;

public class EnemyBehavior1001 : EnemyBossBehavior
{
	private const float PHASE2_MOVE_RANGE = 2.0f;
	
	protected override void UpdatePosition()
	{
		// In other states, such as the cutscene or the transition, UpdatePosition does nothing, so
		// MoveTo can move the boss without interference.
		if (m_state == EState.Phasel)
		{
			Vector3 vPlayerPos = GameManager.GetInstance().GetPlayerPosition();
			
			Vector3 vSpringPos = m_transform.position;
			
			vSpringPos.x = vPlayerPos.x;
			vSpringPos.x += Mathf.Sin(m_fElapsedTime);
			
			// Moves toward the player's x plus a wobble of up to ±1, at no more than 0.75 units
			// per second.
			m_transform.position = Vector3.MoveTowards(m_transform.position, vSpringPos, 0.75f * Time.deltaTime);
		}
		else if (m_state == EState.Phase2)
		{
			Vector3 vSpringPos = m_transform.position;
			
			// Sets x directly to 2·cos(elapsed), so the boss swings between -2 and 2.
			vSpringPos.x = Mathf.Cos(m_fElapsedTime) * PHASE2_MOVE_RANGE;
			
			m_transform.position = vSpringPos;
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

		// Player Start Move Out
		GameManager.GetInstance().PlayerStartMoveOut(0.75f);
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
		// Wait a moment
		yield return new WaitForSeconds(3.0f);
		// Boss Name Off
		if (bossNameTransform != null)
		{
			bossNameTransform.gameObject.SetActive(false);
		}
		
		// Player Start Move In
		GameManager.GetInstance().PlayerStartMoveIn(0.75f);
		if (m_animation != null)
		{
			m_animation.Play("idle02");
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
		
		// Gray Alert Plane Off
		m_grayPlaneObject.SetActive(false);

		yield return new WaitForSeconds(0.5f);
		
		// Move to top
		Vector3 vStartPos = m_transform.position;
		Vector3 vDestPos = vStartPos;
		vDestPos.y -= 4.0f;
		yield return StartCoroutine(MoveTo(vStartPos, vDestPos, 1.5f));
		
		// Resetting the time here makes the Phase 1 sine wobble start from 0.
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

		// Run Attack Animation
		StartCoroutine(PlayPhase1AttackAnimationCoroutine());
		
		// Resume Game Play
		GameManager.GetInstance().PlayerStopWaitCutscene();
	}
	
	/// <summary>
	/// Left empty so that the base weapon setup never starts its own attack loop. This class's
	/// phase coroutines drive the animation instead.
	/// </summary>
	protected override void StartPlayAttackAnimation(int iAttackAnimIndex, float fInterval)
	{
	}
	
	protected IEnumerator PlayPhase1AttackAnimationCoroutine()
	{
		if (m_animation == null)
		{
			yield break;
		}
		
		// The loop checks the state only after each clip and its 1.5 second wait, so it can run
		// one extra pass after the phase ends.
		while (m_state == EState.Phasel)
		{
			m_animation.Play("atka01");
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
			
			yield return new WaitForSeconds(1.5f);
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
			m_animation.Play("atka01");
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
			yield return new WaitForSeconds(1.0f);
			
			m_animation.Play("atka02");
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
			yield return new WaitForSeconds(1.5f);
		}
	}
	
	protected override IEnumerator Phase1To2()
	{
		// Change to 2nd Phase State
		m_state = EState.Phase1To2;
		
		// Stop current playing animation
		if (m_animation != null)
		{
			m_animation.Stop();
		}
		
		// Disable All Weapons, And Destory EnemyMissile on stage.
		DeactiveAllWeapons(true);
		
		// Play Phase1Explosion Effect
		Transform tempTransform = m_transform.Find("Phase1Explosion");
		if (tempTransform != null)
		{
			tempTransform.gameObject.SetActive(true);
		}
		
		tempTransform = m_meshHolderTransform.Find("Mesh");
		if (tempTransform != null)
		{
			Transform leftTransform = tempTransform.Find("BOSS_1_Left_1");
			leftTransform.gameObject.SetActive(false);
			Transform rightTransform = tempTransform.Find("BOSS_1_Right_1");
			rightTransform.gameObject.SetActive(false);
			Transform smokeFireLightTransform = tempTransform.Find("SmokeFireLight");
			smokeFireLightTransform.gameObject.SetActive(true);
		}
		
		m_colliders[0].enabled = false;
		GameManager.GetInstance().StartCameraShakeWithDecay(0.35f, 0.9f);
		
		// Move into Phase 2 move range
		Vector3 vPos = m_transform.position;
		// Brings x inside [-2, 2] before Phase 2 begins, or just waits 1 second if it is already
		// inside.
		if (vPos.x < -PHASE2_MOVE_RANGE)
		{
			Vector3 vDestPos = vPos;
			vDestPos.x = -PHASE2_MOVE_RANGE;
			yield return StartCoroutine(MoveTo(vPos, vDestPos, 1.0f));
		}
		else if (vPos.x > PHASE2_MOVE_RANGE)
		{
			Vector3 vDestPos = vPos;
			vDestPos.x = PHASE2_MOVE_RANGE;
			yield return StartCoroutine(MoveTo(vPos, vDestPos, 1.0f));
		}
		else
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		// Picks a time whose cosine continues from the current x. For example, x = 1 gives
		// acos(0.5) ≈ 1.047, and 2·cos(1.047) = 1, so Phase 2 starts with no jump.
		m_fElapsedTime = Mathf.Acos(m_transform.position.x / PHASE2_MOVE_RANGE);	// PHASE2_MOVE_RANGE * cosTheta = x

		// Phase 2 uses the second armor value as both current and recovery maximum, and listeners
		// are then told the new ratio.
		m_fArmorHP = m_data.m_fArmorHPs[1];
		m_fArmorMaxHP = m_data.m_fArmorHPs[1];		// Set Recover Data.
		
		// HP Changed Delegate Callback
		TriggerArmorHPChangedDelegate();
		
		// Change State of Phase 2
		m_state = EState.Phase2;
		
		// Run Attack Animation
		StartCoroutine(PlayPhase2AttackAnimationCoroutine());
	}
}
