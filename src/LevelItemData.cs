/// <summary>
/// Level command for an item, with an X position percentage and a prefab type.
/// </summary>
public class LevelItemData : LevelData
{
    public int m_iXPosPercent;

    public int m_iPrefabType;

    public LevelItemData(float fTime, ECommandType eCommandType)
        : base(fTime, eCommandType)
    {
    }
}
