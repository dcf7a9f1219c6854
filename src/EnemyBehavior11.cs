/*
 * Queues three movement legs through AddMoveDirAndTime, each Vector3 carrying an x/y velocity with
 * a duration in z: straight down, a diagonal climb, then a stop. Parameter 0 sets the duration of
 * the first two legs and parameter 1 sets the climb angle. The coroutine override restarts the
 * base movement coroutine endlessly.
 */
using UnityEngine;
using System.Collections;

public class EnemyBehavior11 : EnemyBehavior0
{
    #region --- Private Member Varialbes
    private const float DEFAULT_MOVE_TIME = 2.0f;
    private const float DEFAULT_MOVEUP_ANGLE = 20.0f;
    private const float MOVE_SPEED = 2.5f;
    private const float STOP_TIME = 1.0f;
    #endregion // Private Member Varialbes




    #region --- Member Functions
    /// <summary>
    /// Takes the angle in degrees, counterclockwise from +x, and returns a vector of length
    /// MOVE_SPEED. For example, 20° gives about (2.35, 0.86). Subclasses can override it to change
    /// the climb direction.
    /// </summary>
    protected virtual Vector3 SetupDiagonalMoveDir(float fAngle)
    {
        Vector3 vMoveDir = Vector3.zero;
        float fRadian = fAngle * Mathf.Deg2Rad;
        vMoveDir.x = MOVE_SPEED*Mathf.Cos(fRadian);
        vMoveDir.y = MOVE_SPEED*Mathf.Sin(fRadian);
        return vMoveDir;
    }
    #endregion // Member Functions




    #region --- Overrides to EnemyBehavior0
    protected override void SetupMoveDirAndTimes()
    {
        Vector3 vMoveDir = Vector3.zero;
        float[] fParams = m_data.m_fTypeParams;

        // Setup first data
        float fMoveTime;
        if (fParams != null && fParams.Length > 0)
            fMoveTime = fParams[0];
        else
            fMoveTime = DEFAULT_MOVE_TIME;
        vMoveDir.x = 0.0f;
        vMoveDir.y = -MOVE_SPEED;
        // z is the leg's duration here, not a depth.
        vMoveDir.z = fMoveTime;
        AddMoveDirAndTime(vMoveDir);
        
        // Setup second data
        float fMoveUpAngle;
        if (fParams != null && fParams.Length > 1)
            fMoveUpAngle = fParams[1];
        else
            fMoveUpAngle = DEFAULT_MOVEUP_ANGLE;
        vMoveDir = SetupDiagonalMoveDir(fMoveUpAngle);
        // The climb leg reuses the move-down duration.
        vMoveDir.z = fMoveTime;
        AddMoveDirAndTime(vMoveDir);

        // Setup stop
        vMoveDir.x = 0.0f;
        // All fields are overwritten, so nothing from the diagonal leg carries over into the stop
        // leg.
        vMoveDir.y = 0.0f;
        vMoveDir.z = STOP_TIME;
        AddMoveDirAndTime(vMoveDir);
    }

    protected override IEnumerator UpdateMoveDirCoroutine()
    {
        // Each time the base coroutine completes it is started again, so this coroutine never ends
        // on its own.
        while (true)
        {
            yield return StartCoroutine(base.UpdateMoveDirCoroutine());
        }
    }
    #endregion // Overrides to EnemyBehavior0
}
