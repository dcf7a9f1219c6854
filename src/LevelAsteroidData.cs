/// <summary>
/// Level command with asteroid settings: maximum count, frequency, percent and a minimum and
/// maximum interval.
/// </summary>
public class LevelAsteroidData : LevelData
{
    public int m_iMaxCount;

    public int m_iFrequency;

    public int m_iPercent;

    public float m_fMinInterval;

    public float m_fMaxInterval;

    public LevelAsteroidData(float fTime, ECommandType eCommandType)
        : base(fTime, eCommandType)
    {
    }
}
