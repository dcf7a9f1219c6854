/*
 * Releases pooled kamikaze enemies from each muzzle instead of bullets. InitialParams reads how
 * many rounds to release and loads the enemy and explosion prefabs. DoShoot starts the release
 * only when muzzles and the enemy prefab both exist. Each round spawns a pair at every muzzle,
 * then waits a quarter second. OnDisable stops any release in progress.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 敌人武器11<see cref="EnemyWeapon11"/>类型:雷吉武器.
/// 数据项定义:生成雷吉,无其他数据项.
/// </summary>
public class EnemyWeapon11 : EnemyWeapon
{
    #region Public

    public override bool DoShoot()
    {
        if (m_muzzleTransforms != null && m_enemyPrefab != null)
        {
            StartCoroutine(ShootCoroutine());
        }

        return true;
    }

    #endregion

    #region Protected

    protected override void InitialParams()
    {
        base.InitialParams();

        float[] arrTypeParams = m_data.m_fTypeParams;

        if (arrTypeParams != null && arrTypeParams.Length > 0)
        {
            m_iEnemyCount = (int)arrTypeParams[0];
        }
        else
        {
            m_iEnemyCount = DEFAULT_ENEMY_COUNT;
        }

        m_enemyPrefab = Resources.Load("Others/Kamikaze") as GameObject;
        m_explosionPrefab = Resources.Load("Explosion/Explosion1") as GameObject;
    }
    #endregion

    #region Private

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator ShootCoroutine()
    {
        // One EnemyData is shared by every spawned enemy, with a single armor value equal to the
        // weapon's bullet damage.
        EnemyData enemyData = new EnemyData();
        enemyData.m_fArmorHPs = new float[] {m_data.m_fBulletDamage};

        for (int i = 0; i < m_iEnemyCount; i++)
        {
            for (int j = 0; j < m_muzzleTransforms.Length; j++)
            {
                Transform muzzleTransform = m_muzzleTransforms[j];

                // Each pair shares a random speed in [4, 10), and the second enemy of the pair
                // receives it negated.
                float fSpeed = 4.0f + 6.0f * Random.value;

                GameObject enemyObject = ObjectPoolManager.CreatePooled(m_enemyPrefab, muzzleTransform.position, Quaternion.identity);
                if (enemyObject != null)
                {
                    EnemyBehavior enemyBehavior = enemyObject.GetComponent<EnemyBehavior>();
                    if (enemyBehavior != null)
                    {
                        enemyBehavior.Data = enemyData;
                        enemyBehavior.SetMoveSpeed(fSpeed);
                        enemyBehavior.ExplosionPrefab = m_explosionPrefab;
                    }
                }

                enemyObject = ObjectPoolManager.CreatePooled(m_enemyPrefab, muzzleTransform.position, Quaternion.identity);
                if (enemyObject != null)
                {
                    EnemyBehavior enemyBehavior = enemyObject.GetComponent<EnemyBehavior>();
                    if (enemyBehavior != null)
                    {
                        enemyBehavior.Data = enemyData;
                        enemyBehavior.SetMoveSpeed(-fSpeed);
                        enemyBehavior.ExplosionPrefab = m_explosionPrefab;
                    }
                }
            }

            // The wait follows every round, including the last; e.g. the default 4 rounds with 2
            // muzzles spawn 16 enemies over about 1 second.
            yield return new WaitForSeconds(RELEASE_ENEMY_INTERVAL);
        }
    }
    #endregion

    #region Private Fields

    //发射的敌人数目个数
    private int m_iEnemyCount;

    private GameObject m_enemyPrefab;

    private GameObject m_explosionPrefab;

    #endregion

    #region Private Consts
    //默认的发射敌人数目个数
    private const int DEFAULT_ENEMY_COUNT = 4;

    //敌人脱离时间间隔
    private const float RELEASE_ENEMY_INTERVAL = 0.25f;

    #endregion
}
