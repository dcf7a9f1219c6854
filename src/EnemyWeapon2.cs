/*
 * Fires a fan of bullets from each muzzle, spread evenly around the muzzle's own angle.
 * InitialParams reads the bullet count and the angle between neighbours, falling back to 3 bullets
 * 30 degrees apart. DoShoot centres the fan by choosing the start angle by count parity.
 */
using UnityEngine;

/// <summary>
/// 敌人武器2<see cref="EnemyWeapon2"/>类型.
/// 数据项定义:发射N个子弹,相邻子弹角度的差距,无其他数据项.
/// </summary>
public class EnemyWeapon2 : EnemyWeapon
{
    #region Protected

    protected override void InitialParams()
    {
        base.InitialParams();

        float[] arrTypeParams = m_data.m_fTypeParams;

        if (arrTypeParams != null && arrTypeParams.Length > 0)
        {
            m_iBulletCount = (int)arrTypeParams[0];
        }
        else
        {
            m_iBulletCount = DEFAULT_BULLET_COUNT;
        }

        if (arrTypeParams != null && arrTypeParams.Length > 1)
        {
            m_fStepAngle = arrTypeParams[1];
        }
        else
        {
            m_fStepAngle = DEFAULT_STEP_ANGLE;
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

            float fStartAngle;
            // Odd counts put one bullet on the centre line: 3 bullets at 30 degrees start at -30,
            // giving -30, 0 and 30. Even counts straddle it: 4 bullets start at (-2 + 0.5) * 30 =
            // -45, giving -45, -15, 15 and 45.
            if ((m_iBulletCount & 1) != 0)
            {
                //奇数
                fStartAngle = -(m_iBulletCount /2)* m_fStepAngle  ;//M_iBulletCount/2这里是向下取整
            }
            else
            {
                //偶数
                fStartAngle = (-(m_iBulletCount / 2) + 0.5f) * m_fStepAngle;
            }

            float fRadianStep = m_fStepAngle * Mathf.Deg2Rad;

            for (int i = 0; i < m_muzzleTransforms.Length; i++)
            {
                tMuzzle = m_muzzleTransforms[i];

                // The fan is offset by the muzzle's z rotation. The angle and its radian form
                // advance together, so each sprite's rotation matches its move direction.
                float fAngle = fStartAngle + tMuzzle.eulerAngles.z;
                float fRadian = fAngle * Mathf.Deg2Rad;

                for (int j = 0; j < m_iBulletCount; j++)
                {
                    rotation.eulerAngles = new Vector3(0, 0, fAngle);
                    Bullet bullet = CreateBullet(m_bulletPrefab, tMuzzle.position, rotation);
                    if (bullet != null)
                    {
                        bullet.SetMoveDir( ComputeBulletMoveDir(fRadian));
                    }

                    fAngle += m_fStepAngle;
                    fRadian += fRadianStep;
                }
            }
        }
        return true;
    }
    #endregion

    #region Private Fields

    //一次发射的子弹数目
    private int m_iBulletCount;

    //后一个子弹相对于前一个子弹的旋转角度
    private float m_fStepAngle;

    #endregion

    #region Private Consts
    //默认一次发射的子弹数
    private const int DEFAULT_BULLET_COUNT = 3;

    //默认每个子弹发射递增角度
    private const float DEFAULT_STEP_ANGLE = 30.0f;
    #endregion
}
