/*
 * Runs a charged weapon that grows a glow effect on every muzzle, then releases bullets on curved
 * Bezier paths ending at the player's x. InitialParams reads the bullet count and charge time,
 * lengthens the shoot interval by the charge time and creates one hidden effect per muzzle.
 * DoShoot starts the coroutine that scales the effects up, spawns the bullets and hides the
 * effects again. OnDisable stops the coroutine; after TemporarilyDisable it only hides the
 * effects, and on any other disable it returns them to the pool.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 敌人武器10<see cref="EnemyWeapon10"/>类型:QTE武器.
/// 数据项定义:蓄能发射,发射曲线子弹,无其他数据项.
/// </summary>
public class EnemyWeapon10 : EnemyWeapon
{
    #region Public

    public override bool DoShoot()
    {
        if (m_muzzleTransforms != null)
        {
            StartCoroutine(ShootCoroutine());
        }
        return true;
    }

    /// <summary>
    /// Raises the flag that OnDisable reads. Unity gives an already disabled component no new
    /// OnDisable, so in that case the handler is called directly; otherwise clearing enabled
    /// triggers it.
    /// </summary>
    public override void TemporarilyDisable()
    {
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
        float[] arrTypeParams = m_data.m_fTypeParams;

        if (arrTypeParams != null && arrTypeParams.Length > 0)
        {
            // The count is stored as a float and truncated, so 2.9 gives 2 bullets per muzzle.
            m_iBulletCount = (int)arrTypeParams[0];
        }
        else
        {
            m_iBulletCount = DEFAULT_BULLET_COUNT;
        }

        if (arrTypeParams != null && arrTypeParams.Length > 1)
        {
            m_fPowerUpTotalTime = arrTypeParams[1];
        }
        else
        {
            m_fPowerUpTotalTime = DEFAULT_POWERUP_TIME;
        }

        // The charge time is added so the next shot is not due before the charge finishes; e.g.
        // interval 3 and charge 2 gives 5.
        m_fShootInterval += m_fPowerUpTotalTime;

        //生成能量
        if (m_muzzleTransforms != null)
        {
            GameObject powerPrefab = Resources.Load("Others/Flash_red") as GameObject;
            if (powerPrefab != null)
            {
                m_powers = new GameObject[m_muzzleTransforms.Length];
                for (int i = 0; i < m_powers.Length; i++)
                {
                    Vector3 vPos = m_muzzleTransforms[i].position;
                    // Z is set to the bullet display depth before the effect is parented, so it
                    // keeps that depth under the muzzle.
                    vPos.z = GameManager.BULLET_DISPLAY_Z;
                    m_powers[i] = Instantiate(powerPrefab, vPos, Quaternion.identity) as GameObject;
                    m_powers[i].transform.parent = m_muzzleTransforms[i];
                    // Effects start hidden and are shown only while charging.
                    m_powers[i].SetActive(false);
                }
            }
        }
    }

    #endregion

    #region Private

    void OnDisable()
    {
        // Any charge or firing in progress ends here, before the effects are handled.
        StopAllCoroutines();

        if (m_bTemporarilyDisabled)
        {
            // Clearing the flag makes the next disable permanent unless TemporarilyDisable is
            // called again.
            m_bTemporarilyDisabled = false;

            //临时关掉武器(能量不消失)
            if (m_powers != null)
            {
                for (int i = 0; i < m_powers.Length; i++)
                {
                    m_powers[i].SetActive(false);
                }
            }
        }
        else
        {
            //永久关掉武器(能量消失)
            if (m_powers != null)
            {
                // Effects are handed back only while the pool exists; the array is cleared in
                // either case.
                if (ObjectPoolManager.IsValid())
                {
                    for (int i = 0; i < m_powers.Length; i++)
                    {
                        ObjectPoolManager.DestroyPooled(m_powers[i]);
                    }
                }
                m_powers = null;
            }
        }
    }

    IEnumerator ShootCoroutine()
    {
        //生成能量
        for (int i = 0; i < m_powers.Length; i++)
        {
            m_powers[i].SetActive(true);
        }

        //训练能量从小到大变化
        float fTime = 0.0f;
        // Scale grows linearly from 0 to 0.03 across m_fPowerUpTotalTime; e.g. 1 s into a 2 s
        // charge it is 0.015.
        while (true)
        {
            fTime += Time.deltaTime;
            if (fTime > m_fPowerUpTotalTime)
            {
                break;
            }

            float fPowerSize = fTime / m_fPowerUpTotalTime * 0.03f;
            for (int i = 0; i < m_powers.Length; i++)
            {
                m_powers[i].transform.localScale = new Vector3(fPowerSize, fPowerSize, fPowerSize);
            }

            // While the game is paused, the loop waits for a fixed step instead of the next frame.
            if (GameManager.InGamePause)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        //子弹飞行
        for (int i = 0; i < m_muzzleTransforms.Length; i++)
        {
            Transform muzzleTransform = m_muzzleTransforms[i];

            for (int j = 0; j < m_iBulletCount; j++)
            {
                //曲线贝塞尔的控制点 
                Bullet bullet = CreateBullet(m_bulletPrefab, muzzleTransform.position, Quaternion.identity);
                if (bullet != null)
                {
                    // P0 is the muzzle. P1 is a random x in the middle 60% of the view, one unit
                    // above its top. P2 is another such x at the muzzle's height. P3 is the
                    // player's x, one unit below the view. E.g. a view starting at x -5 with width
                    // 10 gives random x between -3 and 3.
                    Rect cameraViewRect = GameManager.GetInstance().GetCameraViewRect();

                    Vector3 vP0 = muzzleTransform.position;

                    Vector3 vP1 = Vector3.zero;
                    vP1.x = cameraViewRect.x + cameraViewRect.width * 0.2f + cameraViewRect.width *  Random.value * 0.6f;
                    vP1.y = cameraViewRect.yMax + 1.0f;

                    Vector3 vP2 = Vector3.zero;
                    vP2.x = cameraViewRect.x + cameraViewRect.width * 0.2f + cameraViewRect.width * Random.value * 0.6f;
                    vP2.y = muzzleTransform.position.y;

                    Vector3 vPlayerPos = GameManager.GetInstance().GetPlayerPosition();

                    Vector3 vP3 = Vector3.zero;
                    vP3.x = vPlayerPos.x;
                    vP3.y = cameraViewRect.yMin - 1.0f;

                    bullet.SetBezierPoints(vP0, vP1, vP2, vP3);
                }
            }
        }

        //关闭能量
        for (int i = 0; i < m_powers.Length; i++)
        {
            // Effects are hidden once every bullet is out, ready for the next charge.
            m_powers[i].SetActive(false);
        }
    }
    #endregion

    #region Private Fields

    //临时关掉武器
    private bool m_bTemporarilyDisabled;

    //能量特效
    private GameObject[] m_powers;

    //一次发射的子弹个数
    private int m_iBulletCount;

    //蓄能时间
    private float m_fPowerUpTotalTime;
    #endregion

    #region Private Consts

    /// <summary>
    /// Fallbacks used when m_fTypeParams lacks its first or second entry.
    /// </summary>
    private const int DEFAULT_BULLET_COUNT = 1;

    private const float DEFAULT_POWERUP_TIME = 2.0f;

    #endregion
}
