/*
 * Queues a move down (parameter 0, default 2 s) and a 0.5 s stop. When the base coroutine ends, it
 * drives a looping figure-eight pattern for parameter 1 seconds (default 12) by setting x and y
 * velocities from two sines. It finishes heading straight up at speed 2.
 */
using UnityEngine;
using System.Collections;


public class EnemyBehavior8 : EnemyBehavior0
{
    #region --- Private Member Varialbes
    private const float DEFAULT_MOVEDOWN_TIME = 2.0f;
    private const float DEFAULT_STOP_TIME = 0.5f;
    private const float DEFAULT_8SHAPE_TIME = 12.0f;
    private const float DEFAULT_MOVEX_SPEED = 2.0f;
    private const float DEFAULT_MOVEY_SPEED = 0.4f;
        #endregion // Private Member Varialbes




    #region --- Overrides to EnemyBehavior0
    protected override void SetupMoveDirAndTimes()
    {
        Vector3 vMoveDir = Vector3.zero;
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
        m_fMoveSpeed = 1.0f;
        // Both angles start at π/2, so the first velocity is (2, 0.4). x oscillates twice as fast
        // as y, which makes the integrated path loop like a figure-eight.
        float fXAngle = Mathf.PI * 0.5f;
        float fYAngle = Mathf.PI * 0.5f;
        float[] fParams = m_data.m_fTypeParams;
        float f8ShapeMoveTime;
        if (fParams != null && fParams.Length > 1)
            f8ShapeMoveTime = fParams[1];
        else
            f8ShapeMoveTime = DEFAULT_8SHAPE_TIME;
        float fXSpeed = DEFAULT_MOVEX_SPEED;
        float fYSpeed = DEFAULT_MOVEY_SPEED;

        // The loop ends only once m_fElapsedTime, zeroed above and not advanced in this method,
        // exceeds f8ShapeMoveTime.
        while (m_fElapsedTime <= f8ShapeMoveTime)
        {
            m_vMoveDir.x = fXSpeed * Mathf.Sin(fXAngle);
            m_vMoveDir.y = fYSpeed * Mathf.Sin(fYAngle);
            fXAngle += Time.deltaTime;
            fYAngle += Time.deltaTime * 0.5f;
            if (GameManager.InGamePause)
                yield return new WaitForFixedUpdate();
            else
                yield return null;
        }
        // After the pattern, speed doubles to 2 and the enemy moves straight up.
        m_fMoveSpeed = 2.0f;
        m_vMoveDir.x = 0.0f;
        m_vMoveDir.y = 1.0f;
    }
    #endregion // Overrides to EnemyBehavior0
}
