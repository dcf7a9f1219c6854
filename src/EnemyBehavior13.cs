/*
 * Moves in two stages through m_vMoveDir, with InitialParams resetting m_fRadian and starting the
 * coroutine. First, m_fRadian grows from 0 to π/2, turning a fast horizontal sweep into an upward
 * drift. Then x is nudged toward the player's x every frame while y keeps falling. SetMoveSpeed
 * sets the horizontal speed and faces the model toward its direction.
 */
using UnityEngine;
using System.Collections;

public class EnemyBehavior13 : EnemyBehavior
{
    #region --- Private Member Varialbes
    private const float RADIAN_90_DEGREE = Mathf.PI * 0.5f;
    private const float RADIAN_START_MOVEUP = Mathf.PI * 0.5f;
    private const float ROTATION_ANGLE_Y = 60.0f;
    private float m_fRadian;
    /// <summary>
    /// Horizontal sweep speed; its sign gives the direction, and SetMoveSpeed replaces it.
    /// </summary>
    private float m_fSpeed = 6.0f;
    #endregion // Private Member Varialbes




    #region --- Overrides to EnemyBehavior
    protected override void InitialParams()
    {
        base.InitialParams();
        m_fMoveSpeed = 1.0f;
        m_fRadian = 0.0f;
        StartCoroutine(UpdateMoveDirCoroutine());
    }
    
    protected void SetupMoveDir(float fRadian)
    {
        // At radian 0 the direction is (m_fSpeed, -1). At π/2 it is (0, 1), because the y term
        // uses twice the angle shifted by 90°.
        m_vMoveDir.x = m_fSpeed * Mathf.Cos(fRadian);
        m_vMoveDir.y = Mathf.Sin(fRadian*2.0f - RADIAN_90_DEGREE);
    }

    /// <summary>
    /// fMoveSpeed > 0, Left to right
    /// fMoveSpeed < 0, Right to left
    /// </summary>
    /// <param name="fMoveSpeed"></param>
    public override void SetMoveSpeed(float fMoveSpeed)
    {
        m_fSpeed = fMoveSpeed;
        // A speed of exactly 0 takes the else branch.
        if (m_fSpeed > 0)
            m_transform.localEulerAngles = new Vector3(0.0f, 0.0f - ROTATION_ANGLE_Y, 0.0f);
        else
            m_transform.localEulerAngles = new Vector3(0.0f, ROTATION_ANGLE_Y, 0.0f);
    }
    #endregion // Overrides to EnemyBehavior




    #region --- Member Functions

    private IEnumerator UpdateMoveDirCoroutine()
    {
        // The radian rises by 2 per second, so this stage lasts about 0.79 s (π/2 divided by 2).
        while (m_fRadian <= RADIAN_90_DEGREE)
        {
            SetupMoveDir(m_fRadian);
            m_fRadian += Time.deltaTime * 2.0f;
            if (GameManager.InGamePause)
                yield return new WaitForFixedUpdate();
            else
                yield return null;
        }

        // Gradually X Direction to player
        while (true)
        {
            // x changes by 2 per second toward the player's x, and y decreases by 10 per second
            // with no limit. Unlike the first stage, this loop yields a frame even during a pause
            // and never exits.
            Vector3 vPlayerPos = GameManager.GetInstance().GetPlayerPosition();
            if (vPlayerPos.x > m_transform.position.x)
                m_vMoveDir.x += 2.0f * Time.deltaTime;
            else
                m_vMoveDir.x -= 2.0f * Time.deltaTime;
            m_vMoveDir.y -= 10.0f * Time.deltaTime;
            yield return null;
        }
    }

    #endregion // Member Functions
}
