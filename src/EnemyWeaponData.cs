/*
 * Serializable settings for one enemy weapon: type parameters, bullet damage, speed and type,
 * shoot intervals, and muzzles.
 */
using System;

[Serializable]
public class EnemyWeaponData
{
    public int m_iType;

    public float[] m_fTypeParams;

    public float m_fBulletDamage;

    public float m_fBulletSpeed;

    public int m_iBulletType;

    public int m_iTriggerAnimationIndex;

    public float m_fShootInterval;

    public float m_fFirstShootInterval;

    public int[] m_iMuzzleIDs;
}
