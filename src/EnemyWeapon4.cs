/*
 * Aims one bullet per muzzle straight at the player, but only when the player lies within
 * m_fLimitAngle degrees either side of straight down from that muzzle.
 */
using UnityEngine;

/// <summary>
/// 敌人武器4<see cref="EnemyWeapon4"/>类型.  追踪武器
/// 数据项定义 : 追踪的最大角度,无其他数据项.
/// </summary>
public class EnemyWeapon4 : EnemyWeapon
{
    #region Protected

    protected override void InitialParams()
    {
        base.InitialParams();

        float[] arrTypeParams = m_data.m_fTypeParams;

        if (arrTypeParams != null && arrTypeParams.Length > 0)
        {
            // The limit is truncated to whole degrees, so 30.7 gives 30.
            m_fLimitAngle = (int)arrTypeParams[0];
        }
        else
        {
            m_fLimitAngle = DEFAULT_LIMIT_ANGLE;
        }
    }
    #endregion

    #region Public

    public override bool DoShoot()
    {
        if (m_muzzleTransforms != null)
        {
            Transform tMuzzle;
            Quaternion rotation = new Quaternion();

            for (int i = 0; i < m_muzzleTransforms.Length; i++)
            {
                tMuzzle = m_muzzleTransforms[i];

                Vector2 vDir = Vector2.zero;
                Vector3 vPlayerPos = GameManager.GetInstance().GetPlayerPosition();
                vDir.x = vPlayerPos.x - tMuzzle.position.x;
                vDir.y = vPlayerPos.y - tMuzzle.position.y;
                vDir.Normalize();

                // Adding 90 degrees makes straight down read as 0. A direction of (0,-1) gives -90
                // + 90 = 0, down-right at 45 degrees gives 45, and a player level to the right
                // gives 90.
                float fAngle = Mathf.Atan2(vDir.y, vDir.x) * Mathf.Rad2Deg + 90.0f;

                // Muzzles outside the cone are skipped. With the default 45, the down-right case
                // still fires because only greater values are rejected.
                if(Mathf.Abs(fAngle)>m_fLimitAngle )
                {
                    continue;
                }

                rotation.eulerAngles = new Vector3(0, 0, fAngle);
                Bullet bullet = CreateBullet(m_bulletPrefab, tMuzzle.position, rotation);
                if (bullet != null)
                {
                    bullet.SetMoveDir(vDir);
                }
            }
        }
        return true;
    }
    #endregion

    #region Private Fields

    //武器玩家的最大角度
    private float m_fLimitAngle;
    #endregion

    #region Private Consts
    //默认的武器能追踪最大角度为45
    private const float DEFAULT_LIMIT_ANGLE = 45f;

    #endregion
}
