/*
 * Base entry of a level script, holding a time value and a command type; subclasses add fields for
 * specific commands.
 */
using System;
using UnityEngine;

public class LevelData
{
    /// <summary>
    /// The numbers are explicit with gaps, and unnumbered members follow the previous one, so Item
    /// is 12 and SkipTime is 91.
    /// </summary>
    [Serializable]
    public enum ECommandType
    {
        Mission = 1,
        BackgroundA,
        BackgroundB,
        AsteroidLayer,
        CloudLayer,
        BackgroundMusic = 9,
        Enemy = 11,
        Item,
        ParkourAsteroid = 21,
        Warning,
        End = 90,
        SkipTime
    }

    public float m_fTime;

    public ECommandType m_eCommandType;

    public LevelData(float fTime, ECommandType eCommandType)
    {
        m_fTime = fTime;
        m_eCommandType = eCommandType;
    }
}
