/*
 * Queues three legs: down at 2 units for parameter 0 seconds (default 2), a stop for parameter 1
 * seconds (default 2), and then a down-right leg.
 */
using UnityEngine;

public class EnemyBehavior2 : EnemyBehavior0
{
    #region --- Private Member Varialbes
    private const float DEFAULT_MOVEDOWN_TIME = 2.0f;
    private const float DEFAULT_STOP_TIME = 2.0f;
    #endregion // Private Member Varialbes




    #region --- Overrides to EnemyBehavior0
    protected override void SetupMoveDirAndTimes()
    {
        Vector3 vMoveDir = Vector3.zero;
        float[] fParams = m_data.m_fTypeParams;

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
        if (fParams != null && fParams.Length > 1)
            vMoveDir.z = fParams[1];
        else
            vMoveDir.z = DEFAULT_STOP_TIME;
        AddMoveDirAndTime(vMoveDir);

        // Setup third data
        vMoveDir.x = 2.0f;
        vMoveDir.y = -4.0f;
        // The final leg has velocity (2, -4) and a duration of -1 rather than a positive time;
        // AddMoveDirAndTime and its consumer decide what that value means.
        vMoveDir.z = -1.0f;
        AddMoveDirAndTime(vMoveDir);
    }
    #endregion // Overrides to EnemyBehavior0
}
