/*
 * Drives a boss enemy through a fixed sequence held in m_state. ResetData starts a coroutine chain
 * that waits for the player to enter its cutscene wait state, shows the warning, and then runs
 * OpeningCutscene, which is virtual and empty here, as is Phase1To2. Hits only count in Phasel and
 * Phase2. Emptying armor in Phasel starts Phase1To2, while emptying it in Phase2 awards score and
 * runs the explosion sequence. That sequence slows time with a radial blur, drops gold for ten
 * seconds, fades the looping explosion audio and finally recycles the boss.
 */
using System.Collections;
using UnityEngine;

public class EnemyBossBehavior : EnemyBehavior
{
    protected enum EState
    {
        Initial,
        Warning,
        Opening_Cutscene,
        Phasel,
        Phase1To2,
        Phase2,
        Explosion
    }

    private const float EXPLOSION_DROPGOLD_TIME = 10f;

    private const float EXPLOSION_DROPGOLD_INTERVAL = 0.1f;

    protected Camera m_mainCamera;

    protected Transform m_meshHolderTransform;

    protected Animation m_animation;

    protected GameObject m_grayPlaneObject;

    protected EState m_state;

    /// <summary>
    /// Awake fills these from the ColliderHolder children Collider1 and Collider2. A slot stays
    /// null if its child is missing, and SetMeshVisible skips null slots.
    /// </summary>
    protected Collider[] m_colliders = new Collider[2];

    protected float m_fArmorMaxHP;

    protected override void Awake()
    {
        base.Awake();
        m_mainCamera = Camera.main;
        m_meshHolderTransform = m_transform.Find("MeshHolder");
        if (m_meshHolderTransform != null)
        {
            // The animation comes from the MeshHolder child named Mesh, or from one named BOSS
            // when Mesh is absent. With neither, m_animation stays null.
            Transform transform = m_meshHolderTransform.Find("Mesh");
            if (transform != null)
            {
                m_animation = transform.gameObject.animation;
            }
            if (transform == null)
            {
                transform = m_meshHolderTransform.Find("BOSS");
                if (transform != null)
                {
                    m_animation = transform.gameObject.animation;
                }
            }
        }
        Transform transform2 = m_transform.Find("GrayPlane");
        if (transform2 != null)
        {
            m_grayPlaneObject = transform2.gameObject;
            m_grayPlaneObject.SetActive(false);
        }
        transform2 = m_transform.Find("ColliderHolder");
        if (transform2 != null)
        {
            for (int i = 0; i < 2; i++)
            {
                string name = "Collider" + (i + 1);
                Transform transform3 = transform2.Find(name);
                if (transform3 != null)
                {
                    m_colliders[i] = transform3.gameObject.GetComponent<Collider>();
                }
            }
        }
    }

    protected override void ResetData()
    {
        m_state = EState.Initial;
        // Starts the chain WaitPlayerForCutscene, Warning, OpeningCutscene after the state is back
        // to Initial, so Damage ignores hits until a phase begins.
        StartCoroutine(WaitPlayerForCutscene());
        base.ResetData();
    }

    protected override void InitialParams()
    {
        base.InitialParams();
        // The boss starts with weapons paused and with its mesh and colliders hidden, so it can
        // neither shoot nor be hit before the fight.
        DeactiveAllWeapons(true);
        SetMeshVisible(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // ExplosionEffectCoroutine lowers Time.timeScale. If the boss is disabled before that
        // coroutine restores 1, this puts normal speed back.
        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }
        SetArmorHPVisible(false);
    }

    public override float GetArmorHPRatio()
    {
        // Phasel maps armor to 1..2 and Phase2 maps it to 0..1. For example, 300 of 600 armor
        // gives 1.5 in Phasel and 0.5 in Phase2. The transition reports exactly 1, and every other
        // state reports -1.
        switch (m_state)
        {
            case EState.Phasel:
                return 1f + m_fArmorHP / m_fArmorMaxHP;
            case EState.Phase2:
                return m_fArmorHP / m_fArmorMaxHP;
            case EState.Phase1To2:
                return 1f;
            default:
                return -1f;
        }
    }

    /// <summary>
    /// Enables only the first weapon whose ID matches. Other weapons keep their state, and an
    /// unmatched ID does nothing.
    /// </summary>
    protected void SetActiveWeapon(int iID)
    {
        if (m_weapons == null)
        {
            return;
        }
        for (int i = 0; i < m_weapons.Length; i++)
        {
            EnemyWeapon enemyWeapon = m_weapons[i];
            if (enemyWeapon.ID == iID)
            {
                enemyWeapon.enabled = true;
                break;
            }
        }
    }

    /// <summary>
    /// True calls TemporarilyDisable on each weapon; false turns each weapon component off.
    /// </summary>
    protected void DeactiveAllWeapons(bool bTemporary)
    {
        if (m_weapons == null)
        {
            return;
        }
        for (int i = 0; i < m_weapons.Length; i++)
        {
            EnemyWeapon enemyWeapon = m_weapons[i];
            if (bTemporary)
            {
                enemyWeapon.TemporarilyDisable();
            }
            else
            {
                enemyWeapon.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns the first weapon with the given ID, or null when none matches or there are no
    /// weapons.
    /// </summary>
    protected EnemyWeapon GetWeapon(int iID)
    {
        if (m_weapons != null)
        {
            for (int i = 0; i < m_weapons.Length; i++)
            {
                EnemyWeapon enemyWeapon = m_weapons[i];
                if (enemyWeapon.ID == iID)
                {
                    return enemyWeapon;
                }
            }
        }
        return null;
    }

    private IEnumerator WaitPlayerForCutscene()
    {
        GameManager.GetInstance().PlayerStartWaitCutscene();
        // Polls every frame until the player reports the wait state, waiting on fixed updates
        // instead while the game is paused.
        while (!GameManager.GetInstance().IsPlayerInWaitCutsceneState())
        {
            if (GameManager.InGamePause)
            {
                yield return new WaitForFixedUpdate();
                continue;
            }
            yield return null;
        }
        StartCoroutine(Warning());
    }

    private IEnumerator Warning()
    {
        m_state = EState.Warning;
        Main.g_soundManager.PlayOneShot(eSoundID.WARNING, 1f);
        GameManager mgr = GameManager.GetInstance();
        if (mgr != null)
        {
            // The UI returns how long its warning shows. The cutscene starts after that time, or
            // at once when no GameManager exists.
            float fWarningTime = mgr.ShowUIWarning();
            yield return new WaitForSeconds(fWarningTime);
        }
        StartCoroutine(OpeningCutscene());
    }

    protected void SetMeshVisible(bool bVisible)
    {
        if (m_meshHolderTransform != null)
        {
            m_meshHolderTransform.gameObject.SetActive(bVisible);
        }
        // Colliders follow visibility, so a hidden boss cannot be hit.
        for (int i = 0; i < 2; i++)
        {
            if (m_colliders[i] != null)
            {
                m_colliders[i].enabled = bVisible;
            }
        }
    }

    protected virtual IEnumerator OpeningCutscene()
    {
        yield break;
    }

    public override bool Damage(float fDamage)
    {
        // Hits outside the two fight phases, including during the warning, the transition and the
        // explosion, are rejected without damage.
        if (m_state != EState.Phasel && m_state != EState.Phase2)
        {
            return false;
        }
        DoDamage(fDamage);
        if (m_fArmorHP <= 0f)
        {
            if (m_state == EState.Phasel)
            {
                // This path returns false; only the Phase2 kill returns true.
                StartCoroutine(Phase1To2());
            }
            else
            {
                GameManager gameManager = GameManager.GetInstance();
                if (gameManager != null)
                {
                    gameManager.AddShootDown();
                    gameManager.AddScore(m_data.m_iScore, m_transform.position);
                }
                Explode();
                return true;
            }
        }
        return false;
    }

    protected virtual IEnumerator Phase1To2()
    {
        yield break;
    }

    protected override void Explode()
    {
        // Replaces the base explosion: it turns off the pause button and then runs the long
        // explosion sequence.
        GUIProtoTypeGame guiGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;
        if (guiGame != null)
        {
            guiGame.DisablePauseButton();
        }
        StartCoroutine(ExplosionDropGoldCoroutine());
    }

    private IEnumerator ExplosionDropGoldCoroutine()
    {
        // Setting Explosion first makes Damage reject any further hits.
        m_state = EState.Explosion;
        Transform tempTransform = m_transform.Find("Phase1Explosion");
        if (tempTransform != null)
        {
            tempTransform.gameObject.SetActive(false);
        }
        // False switches the weapons off outright instead of pausing them.
        DeactiveAllWeapons(false);
        SetMeshVisible(false);
        float fExplosionTime = 10f;
        float fShakeIntensity = 0.25f;
        // The shake starts at 0.25 with a decay of 0.025, a tenth of the intensity.
        GameManager.GetInstance().StartCameraShakeWithDecay(fShakeIntensity, fShakeIntensity / 10f);
        AudioSource audioSource = null;
        GameObject explosionObject = null;
        if (m_explosionPrefab != null)
        {
            explosionObject = (Object.Instantiate(m_explosionPrefab, m_transform.position, Quaternion.identity) as GameObject);
            if (explosionObject != null)
            {
                audioSource = explosionObject.audio;
                audioSource.loop = true;
            }
        }
        // Waits out the slow-motion phase, which lasts 6 real seconds, before any gold drops.
        yield return StartCoroutine(ExplosionEffectCoroutine(0.25f, 0.65f, 6f));
        if (audioSource != null)
        {
            // The fade starts together with the gold loop and ends as the loop finishes.
            StartCoroutine(FadeoutExplosionAudio(audioSource, fExplosionTime));
        }
        // Each drop waits 0.1 seconds, so the ten-second loop drops gold about 100 times.
        // timeScale is back to 1 by now, so scaled and real seconds match.
        float fEndTime = Time.time + fExplosionTime;
        while (Time.time <= fEndTime)
        {
            DropGold();
            yield return new WaitForSeconds(EXPLOSION_DROPGOLD_INTERVAL);
        }
        if (explosionObject != null)
        {
            Object.Destroy(explosionObject);
        }
        // After the explosion object is destroyed, a further 3.5 seconds pass before the death is
        // recorded and the boss is recycled.
        yield return new WaitForSeconds(3.5f);
        GameManager gameManager = GameManager.GetInstance();
        if (gameManager != null)
        {
            gameManager.AddEnemyDeathByID(m_data.m_iID);
        }
        Recycle();
    }

    private IEnumerator ExplosionEffectCoroutine(float fStartTimeScale, float fStartBlurAmount, float fEffectTime)
    {
        // The end time uses real time because timeScale changes below. WaitForSeconds counts
        // scaled time: 5 seconds times 0.25 gives 1.25 scaled seconds, which take 5 real seconds
        // at timeScale 0.25.
        float fEffectEndTime = Time.realtimeSinceStartup + fEffectTime;
        Time.timeScale = fStartTimeScale;
        SimpleRadialBlur scBlur = m_mainCamera.GetComponent<SimpleRadialBlur>();
        if (scBlur != null)
        {
            scBlur.m_blurAmount = fStartBlurAmount;
            Vector3 vPos = m_transform.position;
            // Centres the blur on the boss's viewport position.
            scBlur.m_vOrigin = m_mainCamera.WorldToViewportPoint(vPos);
        }
        float fFullEffectTime = fEffectTime - 1f;
        yield return new WaitForSeconds(fFullEffectTime * fStartTimeScale);
        float fRestTime = fEffectEndTime - Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup <= fEffectEndTime)
        {
            // Over the last real second fLerp falls from 1 to 0. With the values passed here,
            // timeScale rises from 0.25 to 1 and blur from 0.65 to 1.
            float fLerp = (fEffectEndTime - Time.realtimeSinceStartup) / fRestTime;
            Time.timeScale = Mathf.Lerp(1f, fStartTimeScale, fLerp);
            if (scBlur != null)
            {
                scBlur.m_blurAmount = Mathf.Lerp(1f, fStartBlurAmount, fLerp);
            }
            yield return null;
        }
        // Once real time passes the end, time snaps to normal speed and the blur is turned off.
        Time.timeScale = 1f;
        if (scBlur != null)
        {
            scBlur.enabled = false;
        }
    }

    private IEnumerator FadeoutExplosionAudio(AudioSource audioSource, float fExplosionTime)
    {
        float fFadeoutTime = 2f;
        // With the 10-second explosion time this waits 8 seconds, then fades over the final 2.
        float fSkipTime = fExplosionTime - fFadeoutTime;
        yield return new WaitForSeconds(fSkipTime);
        float fOriVolume = audioSource.volume;
        float fTime = fFadeoutTime;
        while (true)
        {
            fTime -= Time.deltaTime;
            if (fTime < 0f)
            {
                break;
            }
            // Volume falls linearly from its starting value to zero. When fTime drops below zero
            // the loop exits and the source stops.
            audioSource.volume = Mathf.Lerp(0f, fOriVolume, fTime / fFadeoutTime);
            if (GameManager.InGamePause)
            {
                yield return new WaitForFixedUpdate();
                continue;
            }
            yield return null;
        }
        audioSource.Stop();
    }

    /// <summary>
    /// Moves linearly over fDuration seconds of game time and ends by placing the object exactly at
    /// vDestPos, so a zero duration jumps straight there.
    /// </summary>
    protected IEnumerator MoveTo(Vector3 vStartPos, Vector3 vDestPos, float fDuration)
    {
        float fStartTime = Time.time;
        while (true)
        {
            float fTime = Time.time - fStartTime;
            if (fTime >= fDuration)
            {
                break;
            }
            float fLerp = fTime / fDuration;
            m_transform.position = Vector3.Lerp(vStartPos, vDestPos, fLerp);
            if (GameManager.InGamePause)
            {
                yield return new WaitForFixedUpdate();
                continue;
            }
            yield return null;
        }
        m_transform.position = vDestPos;
    }
}
