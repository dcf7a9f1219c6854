/*
 * Falls at a constant rate while swaying sideways. InitialParams sets the fall speed from
 * parameter 0 (default 1), negated, and the sway amplitude from parameter 1 (default 2).
 * UpdatePosition recomputes x from a sine each frame before the base class applies the movement.
 */
using UnityEngine;

public class EnemyBehavior7 : EnemyBehavior
{
    #region --- Private Member Varialbes
    const float DEFAULT_MOVEDOWN_SPEED = 1.0f;
    const float DEFAULT_MOVEX_SPEED = 2.0f;
    float m_fAngle;
    float m_fXSpeed;
    #endregion // Private Member Varialbes




    #region --- Overrides to EnemyBehavior
    protected override void ResetData()
    {
        // These values are assigned before base.ResetData runs.
        m_vMoveDir = new Vector3(0.0f, -0.5f, 0.0f);
        m_fMoveSpeed = 2.0f;
        // Starting at π/2 makes the first x equal the full m_fXSpeed. The angle advances 1 radian
        // per second, so one sway lasts about 6.28 s.
        m_fAngle = Mathf.PI*0.5f;
        base.ResetData();
    }

    protected override void InitialParams()
    {
        base.InitialParams();
        m_vMoveDir = Vector3.down;
        m_fMoveSpeed = 1.0f;
        m_fAngle = Mathf.PI*0.5f;
        float[] fParams = m_data.m_fTypeParams;
        if (fParams != null && fParams.Length > 0)
            m_vMoveDir.y = -fParams[0];
        else
            m_vMoveDir.y = -DEFAULT_MOVEDOWN_SPEED;
        if (fParams != null && fParams.Length > 1)
            m_fXSpeed = fParams[1];
        else
            m_fXSpeed = DEFAULT_MOVEX_SPEED;
    }

    protected override void UpdatePosition()
    {
        // x is recomputed here every frame, so any x set elsewhere is overwritten.
        m_vMoveDir.x = m_fXSpeed * Mathf.Sin(m_fAngle);
        m_fAngle += Time.deltaTime;
        base.UpdatePosition();
    }
    #endregion // Overrides to EnemyBehavior
}
