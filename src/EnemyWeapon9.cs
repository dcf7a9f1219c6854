/*
 * Drives a laser weapon in which each muzzle owns a pooled EnemyLineLaser. InitialParams reads the
 * width, firing time and prefab number, lengthens the shoot interval by the firing time and builds
 * the lasers. DoShoot starts every laser together. OnDisable stops the beams after
 * TemporarilyDisable, and on any other disable returns every laser to the pool.
 */
using UnityEngine;

/// <summary>
/// 敌人武器9<see cref="EnemyWeapon9"/>类型.  电射武器
/// 数据项定义 : 激光的宽度，发射时间 ，无其他数据项.
/// </summary>
public class EnemyWeapon9 : EnemyWeapon
{
    #region Public

    public override bool DoShoot()
    {
        if (m_lasers != null)
        {
            //同时发射激光
            for (int i = 0; i < m_lasers.Length; i++)
            {
                EnemyLineLaser laser = m_lasers[i];
                laser.StartShoot();
            }

            return true;
        }

        return true;
    }


    //临时关掉武器
    public override void TemporarilyDisable()
    {
        // The flag is read by OnDisable. Unity gives an already disabled component no new
        // OnDisable, so in that case the handler is called directly.
        m_bTemporarilyDisabled = true;

        if (!enabled)
        {
            OnDisable();
        }
        else
        {
            enabled = false;
        }
    }

    #endregion

    #region Protected

    protected override void InitialParams()
    {
        base.InitialParams();

        float fLaserWidth, fShootTime;
        int iLaserPrefabID;

        float[] arrTypeParams = m_data.m_fTypeParams;

        if (arrTypeParams != null && arrTypeParams.Length > 0)
        {
            fLaserWidth = arrTypeParams[0];
        }
        else
        {
            fLaserWidth = DEFAULT_LASER_WIDTH;
        }

        if (arrTypeParams != null && arrTypeParams.Length > 1)
        {
            fShootTime = arrTypeParams[1];
        }
        else
        {
            fShootTime = DEFAULT_SHOOT_TIME;
        }

        if (arrTypeParams != null && arrTypeParams.Length > 2)
        {
            // The third entry selects the prefab by number and is truncated to an integer.
            iLaserPrefabID = (int)arrTypeParams[2];
        }
        else
        {
            iLaserPrefabID = DEFAULT_LASER_PREFAB_ID;
        }
        
        // The firing time is added so the next shot waits until the beam has run; e.g. interval 2
        // and firing time 5 gives 7.
        m_fShootInterval += fShootTime;
        SetupLasers(fLaserWidth, fShootTime, iLaserPrefabID);
    }

    //创建激光
    private void SetupLasers(float fLaserWidth, float fShootTotalTime, int iPrefabID)
    {
        if (m_muzzleTransforms == null)
            return;

        // The number is appended to the resource path, e.g. 1 loads "Others/EnemyLineLaser1". If
        // nothing loads, m_lasers stays unset and DoShoot does nothing.
        string strLaserPrefabPath = "Others/EnemyLineLaser" + iPrefabID;
        GameObject laserPrefab = Resources.Load(strLaserPrefabPath) as GameObject;

        if (laserPrefab != null)
        {
            int iCount = m_muzzleTransforms.Length;
            m_lasers = new EnemyLineLaser[iCount];

            for (int i = 0; i < iCount; i++)
            {
                GameObject laserObject = ObjectPoolManager.CreatePooled(laserPrefab, Vector3.zero, Quaternion.identity);
                Transform transform = laserObject.transform;
                // Parenting with zero local position and angle makes each laser follow its
                // muzzle's position and rotation.
                transform.parent = m_muzzleTransforms[i];
                transform.localPosition = Vector3.zero;
                transform.localEulerAngles = Vector3.zero;

                EnemyLineLaser laser = laserObject.GetComponent<EnemyLineLaser>();
                if (laser != null)
                {
                    laser.SetWidth(fLaserWidth);
                    laser.SetShootTotalTime(fShootTotalTime);
                    laser.SetDamage(m_data.m_fBulletDamage);
                    // A laser object without an EnemyLineLaser component leaves its slot null.
                    m_lasers[i] = laser;
                }
            }
        }
    }
    #endregion

    #region Private

    void OnDisable()
    {
        StopAllCoroutines();

        if (m_bTemporarilyDisabled)
        {
            m_bTemporarilyDisabled = false;

            //临时关掉武器
            if (m_lasers != null)
            {
                for (int i = 0; i < m_lasers.Length; i++)
                {
                    EnemyLineLaser laser = m_lasers[i];
                    laser.StopShoot();
                }
            }
        }
        else
        {
            //永久关掉武器
            if (m_lasers != null)
            {
                // Lasers go back to the pool only while the pool exists; the reference is cleared
                // in either case.
                if (ObjectPoolManager.IsValid())
                {
                    for (int i = 0; i < m_lasers.Length; i++)
                    {
                        EnemyLineLaser laser = m_lasers[i];
                        ObjectPoolManager.DestroyPooled(laser.gameObject);
                    }
                }
                m_lasers = null;
            }
        }
    }

    #endregion

    #region Private Fields

    //临时关掉武器
    private bool m_bTemporarilyDisabled;


    private EnemyLineLaser [] m_lasers;

    #endregion

    #region Private Consts

    //激光宽度
    private const float DEFAULT_LASER_WIDTH = 0.5f;

    //发射时间
    private const float DEFAULT_SHOOT_TIME = 5.0f;

    //预设资源的ID
    private const int DEFAULT_LASER_PREFAB_ID = 1;

    #endregion
}
