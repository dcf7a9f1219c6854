/*
 * Builds and draws a screen's title bar: a label with the given title and, when a main player
 * exists, a prefix formatted with the player's name, a rank icon chosen by title level and the
 * player's gold. Both constructors resolve the title and call init, which needs at least three GUI
 * data entries and otherwise leaves every part null, so draw and Destroy skip it.
 */
using UnityEngine;

public class GUIPartTitle {
	private enum eGUIName
	{
        BG,
        FLAG,
		GOLD,
        NUM
    }
	
	const int eGoldSize = 10;
	GUILabel			m_lTitle;
	GUILabel			m_lFlag;
	GUIPartNumber		m_lGold;
	Rect				m_rBg;
	
	string				m_szTitle			= string.Empty;
	
	public GUIPartTitle(string szTitle) {
		m_szTitle = szTitle;
		init();
	}
	
	public GUIPartTitle(int iTitle)
	{
		m_szTitle = Language.getString (iTitle);
		init ();
	}

	public void init() {
        if (null == m_szTitle)
		{
            m_szTitle = string.Empty;
		}
		GUIData[] datas = GUIManager.getGUIData(eGUIType.PART_TITLE);

        if (null != datas && datas.Length >= (int)eGUIName.NUM)
		{
			m_lTitle = new GUILabel(datas[(int)eGUIName.BG], eGUIType.NUM);
			
			PlayerData playerData = Main.getMainPlayerData;

			if (null != playerData) {
				m_szTitle = string.Format(Language.getString(62), playerData.Name) + m_szTitle;
				m_lFlag = new GUILabel(datas[(int)eGUIName.FLAG], eGUIType.NUM);
				GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "UI-ICON_Rank" +playerData.MyTitleLv,
		                                      setTex, 0, eGUIType.NUM);
				m_lGold = new GUIPartNumber("UI_NumRW_",datas[(int)eGUIName.GOLD].rect, "ui_gold_$", playerData.Gold, false);
			}
			
			m_lTitle.Text = m_szTitle;
		}
	}

    /// <summary>
    /// Texture callback; ignored when no player was present at init.
    /// </summary>
    public void setTex(Texture2D texBadge, int iIDx)
    {
        if (null != m_lFlag)
        {
            m_lFlag.Texture = texBadge;
        }
    }
	
	public void setGold(int iGold)
	{
		// Does nothing when the gold display was not created.
		if (null != m_lGold)
		{
			m_lGold.setGold(iGold, false);
		}
	}

	public void draw() {
		if (null != m_lTitle) {
			m_lTitle.draw();
		}
		if (null != m_lFlag) {
			m_lFlag.draw();
		}
		if (null != m_lGold) {
			m_lGold.draw();
		}
	}
	
	public void Destroy()
	{
		if (null != m_lTitle) {
			m_lTitle.Destroy();
		}
		if (null != m_lFlag) {
			m_lFlag.Destroy();
		}
		if (null != m_lGold) {
			m_lGold.Destroy();
		}
	}
};
