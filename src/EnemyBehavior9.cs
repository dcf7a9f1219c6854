/*
 * Enemy movement that sweeps its move direction along a curve for a few seconds and then heads
 * straight on. A coroutine started in InitialParams updates m_vMoveDir each frame from an
 * advancing angle.
 */
using System.Collections;
using UnityEngine;

public class EnemyBehavior9 : EnemyBehavior
{
    private const float RADIAN_90_DEGREE = 1.5707964f;

    private const float RADIAN_START_MOVEUP = 2.0943952f;

    private const float RADIAN_SPEED_FACTOR = 0.6f;

    private const float DEFAULT_MOVE_SPEED = 4f;

    private float m_fRadian;

    private float m_fSpeed;

    protected override void InitialParams()
    {
        base.InitialParams();
        m_fMoveSpeed = 1f;
        m_fRadian = 0f;
        // The first type parameter sets the horizontal scale and the final vertical value; without
        // parameters 4 is used.
        float[] fTypeParams = m_data.m_fTypeParams;
        if (fTypeParams != null && fTypeParams.Length > 0)
        {
            m_fSpeed = fTypeParams[0];
        }
        else
        {
            m_fSpeed = 4f;
        }
        StartCoroutine(UpdateMoveDirCoroutine());
    }

    protected virtual void SetupMoveDir(float fRadian)
    {
        m_vMoveDir.x = m_fSpeed * Mathf.Cos(fRadian);
        // At angle 0 the direction is (speed, -1), at π/2 it is (0, 1), and near the 2π/3 stop it
        // is about (-0.5·speed, 0.5).
        m_vMoveDir.y = Mathf.Sin(fRadian * 2f - 1.5707964f);
    }

    private IEnumerator UpdateMoveDirCoroutine()
    {
        while (m_fRadian <= 2.0943952f)
        {
            SetupMoveDir(m_fRadian);
            // The angle grows 0.6 per second, so the sweep to 2π/3 lasts about 3.5 seconds. It
            // advances before the pause check as well.
            m_fRadian += Time.deltaTime * RADIAN_SPEED_FACTOR;
            if (GameManager.InGamePause)
            {
                yield return new WaitForFixedUpdate();
                continue;
            }
            yield return null;
        }
        // After the sweep, x keeps its last value and y becomes the speed.
        m_vMoveDir.y = m_fSpeed;
    }
}
