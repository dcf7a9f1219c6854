/*
 * Shows a fixed panel of five ranking rows, each made of six labels: rank, photo, name,
 * official-rank texture, level and line. The constructor builds every row from the same six layout
 * entries, shifting each row further along x, and then fills the rows with placeholder players.
 * SetRankData updates one row, rewrites only the values that changed, and requests official-rank
 * textures asynchronously. CoroutineSetTexture caches each texture as it arrives and hands it to
 * every row showing that rank. Draw and Destroy walk all rows and do nothing if the layout data
 * was missing.
 */
using UnityEngine;

public class GUIPartAllRank
{
    private enum eGUIName
    {
        LBL_RANK_RANGE = 0,
        LBL_RANK1_RANK,
        LBL_RANK1_PHOTO,
        LBL_RANK1_NAME,
        LBL_RANK1_ICON,
        LBL_RANK1_LEVEL,
        LBL_RANK1_LINE,
        NUM
    }

    /// <summary>
    /// One displayed row: its labels plus the last values written to them, so SetRankData can skip
    /// unchanged updates. An m_iRank of zero or less hides the row, and the -1 defaults make the
    /// first real official rank and level always count as a change.
    /// </summary>
    private class RankDataUI
    {
        public GUILabel m_lblRank;
        public GUILabel m_lblPhoto;
        public GUILabel m_lblName;
        public GUILabel m_lblOfficialRank;
        public GUILabel m_lblLevel;
        public GUILabel m_lblLine;
        public int m_iRank = 0;
        public int m_iOfficialRank = -1;
        public int m_iLevel = -1;

        public RankDataUI()
        {
        }

        public void Draw()
        {
            // A non-positive rank hides the whole row, but the labels keep their old text for when
            // a rank is set again.
            if (m_iRank <= 0)
            {
                return;
            }
            if (m_lblRank != null)
            {
                m_lblRank.draw();
            }
            if (m_lblPhoto != null)
            {
                m_lblPhoto.draw();
            }
            if (m_lblName != null)
            {
                m_lblName.draw();
            }
            if (m_lblOfficialRank != null)
            {
                m_lblOfficialRank.draw();
            }
            if (m_lblLevel != null)
            {
                m_lblLevel.draw();
            }
            if (m_lblLine != null)
            {
                m_lblLine.draw();
            }
        }

        public void Destroy()
        {
            if (m_lblRank != null)
            {
                m_lblRank.Destroy();
                m_lblRank = null;
            }
            if (m_lblPhoto != null)
            {
                m_lblPhoto.Destroy();
                m_lblPhoto = null;
            }
            if (m_lblName != null)
            {
                m_lblName.Destroy();
                m_lblName = null;
            }
            if (m_lblOfficialRank != null)
            {
                m_lblOfficialRank.Destroy();
                m_lblOfficialRank = null;
            }
            if (m_lblLevel != null)
            {
                m_lblLevel.Destroy();
                m_lblLevel = null;
            }
            if (m_lblLine != null)
            {
                m_lblLine.Destroy();
                m_lblLine = null;
            }
        }
    }

    private const int TOTAL_RANK_DATA_SHOW_COUNT = 5;
    private const int MAX_OFFICIAL_RANK = 20;
    private GUIPartAllRank.RankDataUI[] m_rankDataUIs;
    /// <summary>
    /// The index is the official rank, so valid ranks are 0 to 19; an entry stays null until its
    /// async load returns.
    /// </summary>
    private Texture2D[] m_officialRankTextures = new Texture2D[MAX_OFFICIAL_RANK];
    /// <summary>
    /// Bit n is set once texture n has been requested, so a rank whose load is still pending is not
    /// requested a second time.
    /// </summary>
    private int m_iRankTextureFlag;
    
    public GUIPartAllRank(float fX, float fY)
    {
        GUIData[] kGUIData = GUIManager.getGUIData(eGUIType.PART_ALL_RANK);
        // The loop reads entries 1 to 6, so at least NUM (7) entries are needed; otherwise
        // m_rankDataUIs stays null and every other method returns early.
        if ((kGUIData != null) && (kGUIData.Length >= (int)(eGUIName.NUM)))
        {
            // The row step is entry 0's width, added to fX once per row: with width 40 and a
            // starting fX of 10, the rows are offset by 10, 50, 90, 130 and 170.
            float fRankDataHeight = kGUIData[(int)(eGUIName.LBL_RANK_RANGE)].rect.width;
            int iDataIndex = 1;
            m_rankDataUIs = new GUIPartAllRank.RankDataUI[TOTAL_RANK_DATA_SHOW_COUNT];
            for (int i = 0; i < TOTAL_RANK_DATA_SHOW_COUNT; ++i)
            {
                GUIPartAllRank.RankDataUI rankDataUI = new GUIPartAllRank.RankDataUI();
                rankDataUI.m_lblRank = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
                rankDataUI.m_lblRank.Color = new Color(0f, 1f, 1f);
                AdjustGUIRect(rankDataUI.m_lblRank, fX, fY);
                ++iDataIndex;
                rankDataUI.m_lblPhoto = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
                AdjustGUIRect(rankDataUI.m_lblPhoto, fX, fY);
                ++iDataIndex;
                rankDataUI.m_lblName = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
                AdjustGUIRect(rankDataUI.m_lblName, fX, fY);
                ++iDataIndex;
                rankDataUI.m_lblOfficialRank = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
                AdjustGUIRect(rankDataUI.m_lblOfficialRank, fX, fY);
                ++iDataIndex;
                rankDataUI.m_lblLevel = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
                AdjustGUIRect(rankDataUI.m_lblLevel, fX, fY);
                ++iDataIndex;
                rankDataUI.m_lblLine = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
                AdjustGUIRect(rankDataUI.m_lblLine, fX, fY);
                ++iDataIndex;
                m_rankDataUIs[i] = rankDataUI;

                // Move to the next row.
                fX += fRankDataHeight;
                // Reset to the first row entry so every row reuses the same six layout templates
                // and differs only by the offset.
                iDataIndex = (int)(eGUIName.LBL_RANK1_RANK);
            }
        }

        // Temp codes for testing
        SetRankData(0, 1, string.Empty, "Player1", 0, 1);
        SetRankData(1, 2, string.Empty, "Player2", 0, 2);
        SetRankData(2, 3, string.Empty, "Player3", 1, 3);
        SetRankData(3, 4, string.Empty, "Player4", 1, 4);
        SetRankData(4, 5, string.Empty, "Player5", 2, 5);
    }

    private void AdjustGUIRect(GUIUtilityBase guiBase, float fX, float fY)
    {
        // Rect is a struct, so the property returns a copy; the shifted copy must be assigned back
        // or the move is lost.
        Rect rectOrignal = guiBase.Rect;
        rectOrignal.x += fX;
        rectOrignal.y += fY;
        guiBase.Rect = rectOrignal;
    }

    public void Draw()
    {
        if (m_rankDataUIs != null)
        {
            for (int i = 0; i < TOTAL_RANK_DATA_SHOW_COUNT; ++i)
            {
                m_rankDataUIs[i].Draw();
            }
        }
    }

    public void Destroy()
    {
        if (m_rankDataUIs != null)
        {
            for (int i = 0; i < TOTAL_RANK_DATA_SHOW_COUNT; ++i)
            {
                m_rankDataUIs[i].Destroy();
            }
            m_rankDataUIs = null;
        }
        for (int i = 0; i < MAX_OFFICIAL_RANK; ++i)
        {
            m_officialRankTextures[i] = null;
        }
    }

    public void SetRankData(int iIndex, int iRank, string szPhotoURL, string szName, int iOfficialRank, int iLevel)
    {
        if (m_rankDataUIs == null)
        {
            return;
        }
        // Only indices 0 to 4 are valid; larger ones are ignored, while a negative one would
        // throw.
        if (iIndex >= TOTAL_RANK_DATA_SHOW_COUNT)
        {
            return;
        }
        GUIPartAllRank.RankDataUI rankDataUI = m_rankDataUIs[iIndex];
        // Storing the non-positive rank hides the row and makes the next positive rank differ from
        // the stored one, so its text is rewritten: setting 3, then 0, then 3 again rewrites "3".
        if (iRank <= 0)
        {
            rankDataUI.m_iRank = iRank;
            return;
        }

        if (rankDataUI.m_iRank != iRank)
        {
            rankDataUI.m_lblRank.Text = iRank.ToString();
            rankDataUI.m_iRank = iRank;
        }

        if (rankDataUI.m_lblName.Text != szName)
        {
            rankDataUI.m_lblName.Text = szName;
        }

        // Example: rows 0 and 1 both get official rank 0. Row 0 finds no texture, requests it and
        // sets bit 0; row 1 sees the bit and skips the request, and both rows receive the texture
        // when CoroutineSetTexture runs.
        if (rankDataUI.m_iOfficialRank != iOfficialRank)
        {
            rankDataUI.m_iOfficialRank = iOfficialRank;
            // Check if corresponding texture is existed.
            if (m_officialRankTextures[iOfficialRank] == null)
            {
                // The shift fits in an int only because official ranks stay below 20.
                int iRankFlag = (1 << iOfficialRank);
                if ((m_iRankTextureFlag & iRankFlag) == 0)
                {
                    string szFileName = "UI-ICON_RANK" + iOfficialRank;
                    GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szFileName, CoroutineSetTexture, iOfficialRank);
                    m_iRankTextureFlag |= iRankFlag;
                }
            }
            else // The texture is existed, just assign it. 
            {
                rankDataUI.m_lblOfficialRank.Texture = m_officialRankTextures[iOfficialRank];
            }
        }
        if (rankDataUI.m_iLevel != iLevel)
        {
            rankDataUI.m_lblLevel.Text = "Level:" + iLevel;
            rankDataUI.m_iLevel = iLevel;
        }
    }

    private void CoroutineSetTexture(Texture2D texture, int iIndex)
    {
        // The texture is cached even if the rows are gone, so rows set to this rank later take it
        // directly.
        m_officialRankTextures[iIndex] = texture;
        if (m_rankDataUIs != null)
        {
            for (int i = 0; i < TOTAL_RANK_DATA_SHOW_COUNT; ++i)
            {
                // This matches on each row's current rank, so a row switched to another rank while
                // the load was pending does not receive this texture.
                if (m_rankDataUIs[i].m_iOfficialRank == iIndex)
                {
                    m_rankDataUIs[i].m_lblOfficialRank.Texture = texture;
                }
            }
        }
    }
}
