/*
 * Reflects the climb angle about the vertical axis: 20° becomes 160°, so the x velocity flips sign
 * while y stays the same.
 */
using UnityEngine;

public class EnemyBehavior12 : EnemyBehavior11
{
    #region --- Overrides to EnemyBehavior11
    protected override Vector3 SetupDiagonalMoveDir(float fAngle)
    {
        fAngle = 180.0f - fAngle;
        return base.SetupDiagonalMoveDir(fAngle);
    }
    #endregion // Overrides to EnemyBehavior11
}
