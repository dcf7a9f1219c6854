/*
 * Fires one bullet from every resolved muzzle per shot, each rotated to the muzzle's z angle and
 * moving along that angle turned from straight down.
 */
using UnityEngine;

/// <summary>
/// 敌人武器1<see cref="EnemyWeapon1"/>类型.
/// 数据项定义:并排子弹,无其他数据项.
/// </summary>
public class EnemyWeapon1 : EnemyWeapon
{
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
                
                rotation.eulerAngles = new Vector3(0, 0, tMuzzle.eulerAngles.z);
                Bullet bullet = CreateBullet(m_bulletPrefab, tMuzzle.position, rotation);
                if (bullet != null)
                {
                    // An upright muzzle uses Vector3.down directly; any other angle goes through
                    // ComputeBulletMoveDir, so 90 degrees sends the bullet right.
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
        // Reports success even when no muzzles were found.
        return true;
    }

    #endregion
}
