/*
 * Fires a burst of shots in sequence from all muzzles, each shot being one bullet per muzzle along
 * the muzzle's angle. InitialParams reads the burst length and the gap between shots, and
 * lengthens the shoot interval to cover the burst. DoShoot fires the first shot at once and hands
 * the rest to a coroutine. m_iResetShootCount counts the shots left and is restored when the burst
 * ends.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 敌人武器3<see cref="EnemyWeapon3"/>类型.
/// 数据项定义:连续发射N个子弹,发射的子弹时间间隔,无其他数据项.
/// </summary>
public class EnemyWeapon3 : EnemyWeapon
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
            m_fStepTime = arrTypeParams[1];
        }
        else
        {
            m_fStepTime = DEFAULT_STEP_TIME;
        }

        m_iResetShootCount = m_iBulletCount;
        if (m_iResetShootCount > 1)
        {
            // The burst's remaining shots are added to the interval; e.g. 3 shots 0.5 s apart add
            // 1.0 s.
            m_fShootInterval += (m_iResetShootCount - 1) * m_fStepTime;
        }
    }
    #endregion

    #region Public

    public override bool DoShoot()
    {
        DoShootInner();
        --m_iResetShootCount;       //last shoot already complete

        // Only a burst longer than one shot continues in the coroutine.
        if (m_iResetShootCount > 0)
        {
            StartCoroutine(ContinuousShoot());
        }

        return true;
    }

    #endregion

    #region Private

    void DoShootInner()
    {
        if (m_muzzleTransforms != null)
        {
            Transform tMuzzle;
            Quaternion rotation = new Quaternion();

            for (int i = 0; i < m_muzzleTransforms.Length; i++)
            {
                tMuzzle = m_muzzleTransforms[i];

                rotation.eulerAngles = new Vector3(0, 0, tMuzzle.eulerAngles.z);
                Bullet bullet = CreateBullet(m_bulletPrefab, tMuzzle.position, rotation);
                if (bullet != null)
                {
                    if (tMuzzle.eulerAngles.z == 0.0f)
                    {
                        bullet.SetMoveDir(Vector3.down);
                    }
                    else
                    {
                        float fRadian = tMuzzle.eulerAngles.z * Mathf.Deg2Rad;
                        bullet.SetMoveDir(ComputeBulletMoveDir(fRadian));
                    }
                }
            }
        }
    }

    IEnumerator ContinuousShoot()
    {
        // Waits m_fStepTime before each later shot; with the defaults, 3 shots fire at 0, 0.5 and
        // 1.0 s.
        while (m_iResetShootCount > 0)
        {
            yield return new WaitForSeconds(m_fStepTime);

            DoShootInner();
            --m_iResetShootCount;
        }

        // Restoring the count readies the next burst.
        m_iResetShootCount = m_iBulletCount;
    }

    #endregion  

    #region Private Fields
    //连续发射的子弹个数
    private int m_iResetShootCount;

    //一次射击的子弹个数
    private int m_iBulletCount;

    //连续射击，两个子弹之间的时间间隔
    private float m_fStepTime;
    #endregion

    #region Private Consts
    //默认一次发射的子弹个数
    private const int DEFAULT_BULLET_COUNT = 3;

    //默认的子弹发射间隔时间
    private const float DEFAULT_STEP_TIME = 0.5f;
    #endregion
}
