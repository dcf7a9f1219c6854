/*
 * Provides the shared behaviour of enemy weapons. Assigning EnemyWeaponData through the Data
 * setter runs InitialParams, which copies the shoot timing into inherited fields and finds the
 * muzzle transforms in the object's hierarchy. Subclasses override InitialParams to read their own
 * m_fTypeParams after calling the base, and read m_muzzleTransforms in DoShoot. Bullets made
 * through CreateBullet take their damage and speed from the same data. ComputeBulletMoveDir turns
 * a muzzle angle into a travel direction, rotated from straight down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
/// <summary>
/// 敌人武器<see cref="EnemyWeapon"/>基类.所有敌人武器类型继承自该类.
/// </summary>
public class EnemyWeapon : Weapon
{
    #region Override Methods
    /// <summary>
    /// Builds the bullet from m_bulletPrefab through the base Weapon. Damage and speed from the
    /// data are applied only when both the bullet and the data exist; with no data the bullet keeps
    /// what the prefab gives it.
    /// </summary>
    protected override Bullet CreateBullet(GameObject bulletPrefab, Vector3 vPosition, Quaternion rotation)
    {
        Bullet bullet = base.CreateBullet(m_bulletPrefab, vPosition, rotation);
        if (bullet != null && m_data != null)
        {
            bullet.m_fDamage = m_data.m_fBulletDamage;
            bullet.SetMoveSpeed(m_data.m_fBulletSpeed);
        }
        return bullet;
    }

    #endregion

    #region Other Methods

    protected virtual void InitialParams()
    {
        m_fShootInterval = m_data.m_fShootInterval;
        // The first shot waits m_fFirstShootInterval and later shots use m_fShootInterval, which
        // subclasses may lengthen after this base call.
        m_fNextShootRestTime = m_data.m_fFirstShootInterval;
        GetMuzzleTransforms();
    }

    /// <summary>
    /// Fills m_muzzleTransforms in the order of m_iMuzzleIDs by matching each ID against children
    /// tagged Muzzle whose name is "Shoot" followed by the ID, e.g. ID 2 matches "Shoot2". Matches
    /// are packed from the front of an array sized by the ID list, so unmatched IDs leave trailing
    /// null slots. With no tagged children, or no ID list, the array is not rebuilt.
    /// </summary>
    protected void GetMuzzleTransforms()
    {
        List<GameObject> muzzleList = new List<GameObject>();
        int[] arrMuzzleIDs = m_data.m_iMuzzleIDs;
        if (arrMuzzleIDs != null)
        {
            SearchMuzzles(m_transform, muzzleList);

            if (muzzleList.Count > 0)
            {
                m_muzzleTransforms = new Transform[arrMuzzleIDs.Length];
                int iStart = 0;

                StringBuilder tempSB = new StringBuilder("Shoot", 8);

                for (int i = 0; i < arrMuzzleIDs.Length; i++)
                {
                    tempSB.Append(arrMuzzleIDs[i]);

                    for (int j = 0; j < muzzleList.Count; j++)
                    {
                        if (muzzleList[j].name == tempSB.ToString())
                        {
                            m_muzzleTransforms[iStart] = muzzleList[j].transform;
                            iStart++;
                            // Removing the matched child means a duplicate ID cannot bind the same
                            // muzzle twice.
                            muzzleList.RemoveAt(j);
                            break;
                        }
                    }

                    // Cuts the builder back to the five-character "Shoot" prefix before the next
                    // ID is appended.
                    tempSB.Remove(5, tempSB.Length - 5);
                }
            }
        }
    }

    //递归搜索所有的Muzzle
    private void SearchMuzzles(Transform target, List<GameObject> muzzleList)
    {
        // The search is depth-first: each node is tested before its children, starting at the
        // weapon's own transform.
        if (target.CompareTag("Muzzle"))
        {
            muzzleList.Add(target.gameObject);
        }

        for (int i = 0; i < target.childCount; i++)
        {
            SearchMuzzles(target.GetChild(i), muzzleList);
        }
    }

    /// <summary>
    /// Rotates the down vector (0,-1) counterclockwise by fRadian, giving (sin, -cos); e.g. 90
    /// degrees gives roughly (1,0). A zero angle skips the trig and returns straight down.
    /// </summary>
    protected Vector3 ComputeBulletMoveDir(float fRadian)
    {
        Vector3 vBulletMoveDir = Vector3.down;
        if (fRadian!=0.0f)
        {
            float c = Mathf.Cos(fRadian);
            float s = Mathf.Sin(fRadian);
            Vector3 v = Vector3.down;

            vBulletMoveDir.x = v.x * c - v.y * s;
            vBulletMoveDir.y = v.x * s + v.y * c;
        }

        return vBulletMoveDir;
    }

    //临时关掉敌人的武器
    public virtual void TemporarilyDisable()
    {
        enabled = false;
    }

    #endregion

    #region Instance Property
    public Transform[] MuzzleTransforms { get { return m_muzzleTransforms; } }

    //敌人武器脚本数据
    public EnemyWeaponData Data 
    { 
        // Setting the data reinitialises the weapon at once, so the muzzle hierarchy must already
        // exist when it is assigned.
        set { m_data = value; InitialParams();} 
    }

    //武器ID
    public int ID
    {
        set { m_iID = value; }
        get { return m_iID; }
    }

    public int TriggerAnimationIndex
    {
        set { m_iTriggerAnimationIndex = value; }
        get { return m_iTriggerAnimationIndex; }
    }
    #endregion

    #region Instance Fields
    //武器Muzzle Transforms
    protected Transform[]           m_muzzleTransforms;

    //敌人武器脚本数据
    protected EnemyWeaponData       m_data;

    //武器ID
    protected int                   m_iID;

    //攻击动画索引
    protected int                   m_iTriggerAnimationIndex;
    #endregion
}
