/*
 * Serializable description of one enemy: ID, prefab, material, score, behavior type and
 * parameters, reward, explosion, armor values and weapons.
 */
using System;

[Serializable]
public class EnemyData
{
    public int m_iID;

    public int m_iPrefabType;

    public int m_iMaterialID;

    public int m_iScore;

    public int m_iBehaviorType;

    public float[] m_fTypeParams;

    public int m_iRewardID;

    public int m_iExplosionType;

    public float[] m_fArmorHPs;

    public EnemyWeaponData[] m_weaponDatas;
}
