/*
 * Queues a move down (parameter 0, default 2 s) and a 0.5 s stop. After the base coroutine
 * finishes, it wanders for parameter 1 seconds (default 10). Every 1.5 s it picks a new speed of 2
 * to 3 and a new angle, and the speed decays toward zero in between. Once the wander ends, it
 * heads straight up at speed 2.
 */
using UnityEngine;
using System.Collections;

public class EnemyBehavior4 : EnemyBehavior0
{
    #region --- Private Member Varialbes
    private const float DEFAULT_MOVEDOWN_TIME = 2.0f;
    private const float DEFAULT_STOP_TIME = 0.5f;
    private const float DEFAULT_MOVERANDOM_TIME = 10.0f;
    private const float CHANGE_DIRECTION_TIME = 1.5f;
    private float m_fAngle;
    private float m_fLastChangeDirTime;
    private float m_fVelocity;
    #endregion // Private Member Varialbes




    #region --- Overrides to EnemyBehavior0
    protected override void SetupMoveDirAndTimes()
    {
        Vector3 vMoveDir = Vector3.zero;
        // Only the reference is copied, so this is the same as reading m_data.m_fTypeParams
        // directly.
        float[] fParams = null;
        if (m_data.m_fTypeParams != null)
            fParams = m_data.m_fTypeParams;

        // Setup first data
        vMoveDir.x = 0.0f;
        vMoveDir.y = -2.0f;
        if (fParams != null && fParams.Length > 0)
            vMoveDir.z = fParams[0];
        else
            vMoveDir.z = DEFAULT_MOVEDOWN_TIME;
        AddMoveDirAndTime(vMoveDir);

        // Setup second data
        vMoveDir.x = 0.0f;
        vMoveDir.y = 0.0f;
        vMoveDir.z = DEFAULT_STOP_TIME;
        AddMoveDirAndTime(vMoveDir);
    }

    protected override IEnumerator UpdateMoveDirCoroutine()
    {
        yield return StartCoroutine(base.UpdateMoveDirCoroutine());
        m_fElapsedTime = 0.0f;
        m_fMoveSpeed = 2.0f;
        m_fAngle = Random.value*Mathf.PI*2.0f;
        // Starting at -1.5 makes the first loop pass pick a direction at once, since 0 - (-1.5) is
        // 1.5.
        m_fLastChangeDirTime = -CHANGE_DIRECTION_TIME;
        float[] fParams = m_data.m_fTypeParams;
        float fMoveRandomTime;
        if (fParams != null && fParams.Length > 1)
            fMoveRandomTime = fParams[1];
        else
            fMoveRandomTime = DEFAULT_MOVERANDOM_TIME;

        // Random
        while (m_fElapsedTime <= fMoveRandomTime)
        {
            if (m_fElapsedTime - m_fLastChangeDirTime >= CHANGE_DIRECTION_TIME)
            {
                m_fLastChangeDirTime = m_fElapsedTime;
                m_fMoveSpeed = 2.0f + Random.value*1.0f;
                float fAngle = 0.0f;
                // If the current direction has x ≥ 0, the new angle falls between π and 1.25π
                // (left and down); otherwise it falls between 0 and π/4 (right and up). The path
                // therefore alternates sides.
                if (Mathf.Cos(m_fAngle) >= 0.0f)
                    fAngle = Mathf.PI;
                m_fAngle = Random.value * Mathf.PI * 0.25f + fAngle;
                m_vMoveDir.x = Mathf.Cos(m_fAngle);
                m_vMoveDir.y = Mathf.Sin(m_fAngle);
            }
            // Speed eases toward 0 with a 1.5 s smoothing time until the next direction change
            // resets it. m_fVelocity is a field, so the damping velocity persists across those
            // resets.
            m_fMoveSpeed = Mathf.SmoothDamp(m_fMoveSpeed, 0.0f, ref m_fVelocity, CHANGE_DIRECTION_TIME);

            if (GameManager.InGamePause)
                yield return new WaitForFixedUpdate();
            else
                yield return null;
        }
        // Once the wander ends, the enemy moves straight up.
        m_fMoveSpeed = 2.0f;
        m_vMoveDir.x = 0.0f;
        m_vMoveDir.y = 1.0f;
    }
    #endregion // Overrides to EnemyBehavior0
}
