/// <summary>
/// Level command carrying enemy data and X and Y positions as integer percentages.
/// </summary>
public class LevelEnemyData : LevelData
{
    public int m_iXPosPercent;

    public int m_iYPosPercent;

    public EnemyData m_enemyData;

    public LevelEnemyData(float fTime, ECommandType eCommandType)
        : base(fTime, eCommandType)
    {
    }
}
