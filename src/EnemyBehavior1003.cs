/*
 * Runs a two-phase boss fight whose progress is driven by m_state and a chain of coroutines.
 * OpeningCutscene drops the boss into view and holds the player for the name display. It then
 * loads phase 1 armor and starts the phase 1 loop, which cycles through windup, shake and dash
 * animations. OnTriggerEnter damages the player or shield during phase 1 and sets m_dashHitPlayer,
 * which the dash loop reads to cut the dash short. Phase1To2 stops that loop, shows destruction
 * effects, moves the boss back, loads phase 2 armor and starts a loop that moves the boss between
 * three x positions before each pair of attacks.
 */
using UnityEngine;
using System;
using System.Collections;


public class EnemyBehavior1003 : EnemyBossBehavior
{
    #region --- Private Member Varialbes
    /// <summary>
    /// One value serves four timings: the wait before the shake, the shake itself, the wait after
    /// each dash, and the back-off move in Phase1To2.
    /// </summary>
    private const float SHAKE_TIME = 1.5f;
#endregion  // Private Member Varialbes
    

#region --- GamePlay Member Varialbes
    /// <summary>
    /// OnTriggerEnter sets this when a dash touches the player or a shield, and ignores further
    /// contacts while it is true, so one dash deals damage only once. The phase 1 loop clears it
    /// after that dash ends.
    /// </summary>
    private bool m_dashHitPlayer;
    /// <summary>
    /// If this load returns null, OnTriggerEnter still deals damage but spawns no sparks.
    /// </summary>
    private GameObject m_sparkPrefab;
#endregion  // GamePlay Member Varialbes




    #region --- Public Interface
    #endregion  // Public Interface




    #region --- Unity Interface
    void Start()
    {
        m_sparkPrefab = Resources.Load("Others/Spark") as GameObject;
    }
    #endregion  // Unity Interface




    #region --- Member Functions
    /// <summary>
    /// Left empty so no per-frame movement from the base class applies; this boss moves only
    /// through its coroutines.
    /// </summary>
    protected override void UpdatePosition()
    {
    }
    #endregion  // Member Functions




    #region --- Phase Progress
    protected override IEnumerator OpeningCutscene()
    {
        m_state = EState.Opening_Cutscene;
        m_grayPlaneObject.SetActive(true);
        // Waits half a second after the gray plane appears before the mesh is shown.
        yield return new WaitForSeconds(0.5f);

        // Boss appear
        SetMeshVisible(true);

        // Play appear animation
        Vector3 vStartPos = m_transform.position;
        // The boss is moved 2.8 units below its spawn position before the appear animation starts.
        Vector3 vDestPos = vStartPos;
        vDestPos.y -= 2.8f;
        m_transform.position = vDestPos;
        if (m_animation != null)
        {
            m_animation.Play("idle01");
            // Polls until the clip ends. During an in-game pause it yields WaitForFixedUpdate
            // instead of a frame, and every other wait loop in these files follows the same
            // pattern.
            while (m_animation.isPlaying)
            {
                if (GameManager.InGamePause)
                    yield return new WaitForFixedUpdate();
                else
                    yield return null;
            }
        }

        Transform bossNameTransform = m_transform.Find("BossName");
        if (bossNameTransform != null)
            bossNameTransform.gameObject.SetActive(true);

        // Player can't move forward and be hit while playing appear cutscene
        GameManager.GetInstance().PlayerStopMoveForward();
        // The boss name stays up for 3 seconds; the player resumes moving forward 3.5 seconds
        // after being stopped.
        yield return new WaitForSeconds(3f);

        if (bossNameTransform != null)
            bossNameTransform.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        GameManager.GetInstance().PlayerResumeMoveForward();
        m_grayPlaneObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        m_fElapsedTime = 0.0f;
        // Phase 1 armor comes from the first entry, so m_data.m_fArmorHPs needs at least one
        // element.
        m_fArmorHP = m_data.m_fArmorHPs[0];
        m_fArmorMaxHP = m_data.m_fArmorHPs[0];
        // The state must be Phasel before the phase 1 coroutine starts, because its loop ends as
        // soon as the state differs. The coroutine is started by its string name so that Phase1To2
        // can stop it with the matching StopCoroutine(string) call.
        m_state = EState.Phasel;
        SetArmorHPVisible(true);

        // Start playing attack animation
        StartCoroutine("PlayPhase1AttackAnimationCoroutine");

        // The player's cutscene wait is released only after phase 1 has been set up.
        GameManager.GetInstance().PlayerStopWaitCutscene();
    }

    protected override void StartPlayAttackAnimation(int iAttackAnimIndex, float fInterval)
    {
    }

    /// <summary>
    /// Checks m_state only at the top of each cycle, so a state change mid-cycle does not end the
    /// current cycle; Phase1To2 stops it explicitly instead.
    /// </summary>
    protected IEnumerator PlayPhase1AttackAnimationCoroutine()
    {
        // Without an Animation component, phase 1 has no attack cycle at all.
        if (m_animation == null)
            yield break;

        while (m_state == EState.Phasel)
        {
            m_animation.Play("atka01");
            while (m_animation.isPlaying)
            {
                if (GameManager.InGamePause)
                    yield return new WaitForFixedUpdate();
                else
                    yield return null;
            }

            // Shake and wait mech flash
            yield return new WaitForSeconds(SHAKE_TIME);
            Vector3 vOriPosition = m_transform.position;
            float fShakeTime = SHAKE_TIME;
            while (fShakeTime > 0.0f)
            {
                fShakeTime -= Time.deltaTime;
                // Each frame the offset is a random point within 0.05 units in all three axes,
                // including z.
                m_transform.position = vOriPosition + UnityEngine.Random.insideUnitSphere * 0.05f;
                if (GameManager.InGamePause)
                    yield return new WaitForFixedUpdate();
                else
                    yield return null;
            }
            m_transform.position = vOriPosition;

            // Play dash animation
            bool bHitPlayer = false;
            // bHitPlayer is local to one dash, so the reaction below runs at most once per dash.
            m_animation.Play("atka02");
            while (m_animation.isPlaying)
            {
                if (GameManager.InGamePause)
                {
                    yield return new WaitForFixedUpdate();
                    // While paused, the hit check is skipped; a hit that arrives during the pause
                    // is handled on the first unpaused frame.
                    continue;
                }

                if (!bHitPlayer && m_dashHitPlayer)
                {
                    bHitPlayer = true;
                    // The reaction depends on the dash clip's time at the hit. Before 0.5 s the
                    // clip plays backwards from where it is (a hit at 0.3 s reverses it). Between
                    // 0.5 and 1.6333 s it jumps to 1.6333 (a hit at 1.0 s skips ahead). After that
                    // it is left alone.
                    if (m_animation["atka02"].time < 0.5f)
                        m_animation["atka02"].speed = -1.0f;
                    else if (m_animation["atka02"].time < 1.6333f)
                        m_animation["atka02"].time = 1.6333f;
                }
                yield return null;
            }
            // Restores forward speed for the next "atka02" and clears the flag so OnTriggerEnter
            // can register a hit on the next dash.
            if (bHitPlayer)
            {
                m_dashHitPlayer = false;
                m_animation["atka02"].speed = 1.0f;
            }

            // Shake and wait mech flash
            yield return new WaitForSeconds(SHAKE_TIME);
        }
    }

    /// <summary>
    /// Runs while m_state is Phase2. Each cycle picks a new x target, glides there, then plays
    /// "atka03" and "atka04" with half-second gaps.
    /// </summary>
    protected IEnumerator PlayPhase2AttackAnimationCoroutine()
    {
        if (m_animation == null)
            yield break;

        // With last = -1 and index = 0, the first reroll loop is skipped, so the first target is
        // index 0, the boss's own starting x.
        int iLastPostIndex = -1;
        int iPosIndex = 0;
        float[] fPosXs = new float[3];
        Vector3 vTarget = m_transform.position;
        Vector3 velocity = Vector3.zero;
        // The three x targets are fixed once from the camera view at the start: the current x, and
        // the view center plus or minus 20% of its width. For example, center 0 and width 10 give
        // 2 and -2.
        Rect cameraViewRect = GameManager.GetInstance().GetCameraViewRect();
        fPosXs[0] = m_transform.position.x;
        fPosXs[1] = cameraViewRect.center.x + cameraViewRect.width * 0.2f;
        fPosXs[2] = cameraViewRect.center.x - cameraViewRect.width * 0.2f;

        while (m_state == EState.Phase2)
        {
            // Find a target position
            while (iPosIndex == iLastPostIndex)
            {
                // Random.value can return exactly 1, giving 3, which is folded into 2. The loop
                // rerolls until the index differs from the last one, so the same spot is never
                // chosen twice in a row.
                iPosIndex = (int)(UnityEngine.Random.value * 3.0f);
                if (iPosIndex == 3)
                    iPosIndex = 2;
            }
            iLastPostIndex = iPosIndex;
            // Only x changes; y and z keep the values captured from the boss's position when this
            // coroutine started.
            vTarget.x = fPosXs[iPosIndex];

            // Move to target position
            while (true)
            {
                // SmoothDamp uses a 0.2 s smoothing time and a velocity that carries over between
                // targets. Arrival means within 0.1 on both x and y; z is not checked.
                m_transform.position = Vector3.SmoothDamp(m_transform.position, vTarget, ref velocity, 0.2f);
                Vector3 vDiff = vTarget - m_transform.position;
                if (Mathf.Abs(vDiff.x) <= 0.1f && Mathf.Abs(vDiff.y) <= 0.1f)
                    break;
                if (GameManager.InGamePause)
                    yield return new WaitForFixedUpdate();
                else
                    yield return null;
            }

            // Play dash animation
            m_animation.Play("atka03");
            while (m_animation.isPlaying)
            {
                if (GameManager.InGamePause)
                    yield return new WaitForFixedUpdate();
                else
                    yield return null;
            }

            // Wait some time for next animation
            yield return new WaitForSeconds(0.5f);

            // Play missile attack
            m_animation.Play("atka04");
            while (m_animation.isPlaying)
            {
                if (GameManager.InGamePause)
                    yield return new WaitForFixedUpdate();
                else
                    yield return null;
            }

            // Wait some time for next animation
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Deals dash contact damage only while the state is Phasel, and only for the first contact
    /// until the phase 1 loop clears m_dashHitPlayer.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (m_state != EState.Phasel)
            return;
        if (m_dashHitPlayer)
            return;

        // Damage is 25% of the player's combined armor and shield maximums, for example (300 +
        // 100) * 0.25 = 100. It falls back to 100 when there is no GameManager.
        float fAttackDamage = 100.0f;
        GameManager gameManager = GameManager.GetInstance();
        if (gameManager != null)
            fAttackDamage = (gameManager.GetPlayerArmorMaxHP() + gameManager.GetPlayerShieldMaxHP()) * 0.25f;

        Vector3 vHitPos = Vector3.zero;
        int iLayer = other.gameObject.layer;
        if (iLayer == GameManager.PlayerLayer)
        {
            // The spark position is the point on the player collider's bounds nearest the boss's
            // center.
            vHitPos = other.ClosestPointOnBounds(m_transform.position);
            // The Player component is looked up on the hierarchy root, while the Shield component
            // is looked up on the collider's own object.
            GameObject root = other.gameObject.transform.root.gameObject;
            Player player = root.GetComponent<Player>();
            if (player != null)
                player.Damage(fAttackDamage);
            // The hit is recorded even if no Player component was found, so the dash still reacts.
            m_dashHitPlayer = true;
        }
        else if (iLayer == GameManager.ShieldLayer)
        {
            vHitPos = other.ClosestPointOnBounds(m_transform.position);
            Shield shield = other.gameObject.GetComponent<Shield>();
            if (shield != null)
                shield.Damage(fAttackDamage, m_transform.position, true);
            m_dashHitPlayer = true;
        }

        // Add effect
        if (m_dashHitPlayer && m_sparkPrefab != null)
        {
            // Colliders on other layers leave the flag false and produce no effect. A hit produces
            // a camera shake and four sparks, each within 0.3 units of the hit point in x and y,
            // returned to the pool after 0.5 s.
            GameManager.GetInstance().StartCameraShakeWithDecay(0.4f, 1.0f);
            Vector3 vPos;
            for (int i = 0; i < 4; ++i)
            {
                vPos = vHitPos;
                vPos.x += (UnityEngine.Random.value*0.6f - 0.3f);
                vPos.y += (UnityEngine.Random.value*0.6f - 0.3f);
                GameObject obj = ObjectPoolManager.CreatePooled(m_sparkPrefab,
                                                                vPos,
                                                                Quaternion.identity);
                if (obj != null)
                {
                    ObjectPoolManager.DestroyPooled(obj, 0.5f);
                }
            }
        }
    }

    protected override IEnumerator Phase1To2()
    {
        // Force all other weapons stop firing (Exit all attack state)
        m_state = EState.Phase1To2;
        // The string must match the name used in OpeningCutscene. The state was changed just
        // above, so OnTriggerEnter already ignores contacts from here on.
        StopCoroutine("PlayPhase1AttackAnimationCoroutine");
        m_animation.Stop();
        DeactiveAllWeapons(true);

        // Enable some special effect for destroying
        Transform tempTransform = m_transform.Find("Phase1Explosion");
        if (tempTransform != null)
            tempTransform.gameObject.SetActive(true);
        // Hides two child objects under the mesh holder's "Mesh" child; any that are not found are
        // skipped.
        tempTransform = m_meshHolderTransform.Find("Mesh");
        if (tempTransform != null)
        {
            Transform leftTransform = tempTransform.Find("Object019");
            if (leftTransform != null)
                leftTransform.gameObject.SetActive(false);
            Transform rightTransform = tempTransform.Find("Object020");
            if (rightTransform != null)
                rightTransform.gameObject.SetActive(false);
        }

        // Disable collider
        m_colliders[0].enabled = false;

        // Camera shake for feedback
        GameManager.GetInstance().StartCameraShakeWithDecay(0.35f, 0.9f);

        // Wait for a while for destroying effect
        yield return new WaitForSeconds(1.0f);

        // Back off
        Vector3 vStartPos = m_transform.position;
        // Moves to a fixed world point over SHAKE_TIME (1.5 s). Yielding the nested coroutine
        // holds this sequence until MoveTo completes.
        Vector3 vDestPos = new Vector3(0.0f, 2.5f, 0.0f);
        yield return StartCoroutine(MoveTo(vStartPos, vDestPos, SHAKE_TIME));

        // Set hp and go phasel 2
        m_fArmorHP = m_data.m_fArmorHPs[1];
        // Phase 2 armor comes from the second entry, so m_fArmorHPs needs at least two elements.
        // The change delegate is fired so displays pick up the new values.
        m_fArmorMaxHP = m_data.m_fArmorHPs[1];
        TriggerArmorHPChangedDelegate();
        // Set before the phase 2 coroutine starts, because its loop runs only while the state is
        // Phase2.
        m_state = EState.Phase2;

        // Start playing attack animation
        StartCoroutine(PlayPhase2AttackAnimationCoroutine());
    }
    #endregion // Phase Progress
}
