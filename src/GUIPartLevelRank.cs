/*
 * Builds and draws three ranking rows from the PART_LEVEL_RANK layout data. The constructor
 * creates each row's labels from the same layout entries, moving each row by the size of entry 0.
 * SetRankData fills a row's rank, badge count and name. Draw and Destroy then pass through all
 * three rows in order.
 */
using UnityEngine;

public class GUIPartLevelRank
{
	/// <summary>
	/// Entry 0 (LBL_RANK_RANGE) gives the step between rows, and entries 1 to 7 give one row's
	/// labels, in the order the constructor reads them.
	/// </summary>
	private enum eGUIName
	{
		LBL_RANK_RANGE,
		LBL_RANK1_BASE,
		LBL_RANK1_RANK,
		LBL_RANK1_PHOTO,
		LBL_RANK1_BADGE1,
		LBL_RANK1_BADGE2,
		LBL_RANK1_BADGE3,
		LBL_RANK1_NAME,
		LBL_RANK1_SCORE,
		NUM
	}

	/// <summary>
	/// Holds one ranking row's labels and values. Draw skips the whole row until a positive rank
	/// has been stored.
	/// </summary>
	private class RankDataUI
	{
		public const int TOTAL_BADGE_COUNT = 3;

		public GUILabel m_lblBase;

		public GUILabel m_lblRank;

		public GUILabel m_lblPhoto;

		public GUILabel[] m_lblBadges = new GUILabel[3];

		public GUILabel m_lblName;

		public GUILabel m_lblScore;

		/// <summary>
		/// A value of 0 or less hides the row; SetRankData stores -1 to hide it.
		/// </summary>
		public int m_iRank;

		public int m_iBadgeCount;

		public int m_iScore;

		/// <summary>
		/// Draws the base, rank, photo, badges and name labels in that order; the score label is
		/// not drawn here.
		/// </summary>
		public void Draw()
		{
			if (m_iRank <= 0)
			{
				return;
			}
			if (m_lblBase != null)
			{
				m_lblBase.draw();
			}
			if (m_lblRank != null)
			{
				m_lblRank.draw();
			}
			if (m_lblPhoto != null)
			{
				m_lblPhoto.draw();
			}
			// Draws only the first m_iBadgeCount badges, capped at 3; for example, a count of 2
			// draws badges 0 and 1.
			for (int i = 0; i < 3; i++)
			{
				if (i + 1 > m_iBadgeCount)
				{
					break;
				}
				if (m_lblBadges[i] != null)
				{
					m_lblBadges[i].draw();
				}
			}
			if (m_lblName != null)
			{
				m_lblName.draw();
			}
		}

		/// <summary>
		/// Destroys each label and clears its reference, including the badge array itself.
		/// </summary>
		public void Destroy()
		{
			if (m_lblBase != null)
			{
				m_lblBase.Destroy();
				m_lblBase = null;
			}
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
			for (int i = 0; i < 3; i++)
			{
				if (m_lblBadges[i] != null)
				{
					m_lblBadges[i].Destroy();
					m_lblBadges[i] = null;
				}
			}
			m_lblBadges = null;
			if (m_lblName != null)
			{
				m_lblName.Destroy();
				m_lblName = null;
			}
		}
	}

	private const int TOTAL_RANK_DATA_SHOW_COUNT = 3;

	private GUIPartLevelRank.RankDataUI[] m_rankDataUIs;

	/// <summary>
	/// fX and fY give the top-left offset of the first row. If the layout data is missing or has
	/// fewer than 9 entries, m_rankDataUIs stays null, and Draw, Destroy and SetRankData then do
	/// nothing.
	/// </summary>
	public GUIPartLevelRank(float fX, float fY)
	{
		GUIData[] kGUIData = GUIManager.getGUIData(eGUIType.PART_LEVEL_RANK);
		if (kGUIData != null && kGUIData.Length >= 9)
		{
			// The size of entry 0 is the offset between rows, so a 100x30 entry places row 1 at
			// (fX+100, fY+30) and row 2 at (fX+200, fY+60).
			float height = kGUIData[0].rect.height;
			float width = kGUIData[0].rect.width;
			int iDataIndex = 1;
			m_rankDataUIs = new GUIPartLevelRank.RankDataUI[3];
			for (int i = 0; i < 3; i++)
			{
				GUIPartLevelRank.RankDataUI rankDataUI = new GUIPartLevelRank.RankDataUI();
				rankDataUI.m_lblBase = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
				AdjustGUIRect(rankDataUI.m_lblBase, fX, fY);
				iDataIndex++;
				rankDataUI.m_lblRank = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
				rankDataUI.m_lblRank.Color = new Color(0f, 1f, 1f);
				AdjustGUIRect(rankDataUI.m_lblRank, fX, fY);
				iDataIndex++;
				rankDataUI.m_lblPhoto = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
				AdjustGUIRect(rankDataUI.m_lblPhoto, fX, fY);
				iDataIndex++;
				for (int j = 0; j < 3; j++)
				{
					rankDataUI.m_lblBadges[j] = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
					AdjustGUIRect(rankDataUI.m_lblBadges[j], fX, fY);
					iDataIndex++;
				}
				rankDataUI.m_lblName = new GUILabel(kGUIData[iDataIndex], eGUIType.NUM);
				AdjustGUIRect(rankDataUI.m_lblName, fX, fY);
				iDataIndex++;
				m_rankDataUIs[i] = rankDataUI;
				fX += width;
				fY += height;
				// Each row reads entries 1 to 7 again, so all rows share one template and differ
				// only by the accumulated offset.
				iDataIndex = 1;
			}
		}
	}

	/// <summary>
	/// Rect is a struct, so the rect is copied, shifted and assigned back, because a change to the
	/// copy alone would be lost.
	/// </summary>
	private void AdjustGUIRect(GUIUtilityBase guiBase, float fX, float fY)
	{
		Rect rect = guiBase.Rect;
		rect.x += fX;
		rect.y += fY;
		guiBase.Rect = rect;
	}

	public void Draw()
	{
		if (m_rankDataUIs != null)
		{
			for (int i = 0; i < 3; i++)
			{
				m_rankDataUIs[i].Draw();
			}
		}
	}

	public void Destroy()
	{
		if (m_rankDataUIs != null)
		{
			for (int i = 0; i < 3; i++)
			{
				m_rankDataUIs[i].Destroy();
			}
			m_rankDataUIs = null;
		}
	}

	/// <summary>
	/// An iIndex of 3 or more is ignored. szPhotoURL and iScore are not used here.
	/// </summary>
	public void SetRankData(int iIndex, int iRank, string szPhotoURL, int iBadgeCount, string szName, int iScore)
	{
		if (m_rankDataUIs != null && iIndex < 3)
		{
			GUIPartLevelRank.RankDataUI rankDataUI = m_rankDataUIs[iIndex];
			// A rank of -1 only hides the row; the badge count and the name keep their earlier
			// values.
			if (iRank == -1)
			{
				rankDataUI.m_iRank = iRank;
				return;
			}
			// The rank text is rebuilt only when the rank changes, and the name only when it
			// differs.
			if (rankDataUI.m_iRank != iRank)
			{
				rankDataUI.m_lblRank.Text = iRank.ToString();
				rankDataUI.m_iRank = iRank;
			}
			rankDataUI.m_iBadgeCount = iBadgeCount;
			if (rankDataUI.m_lblName.Text != szName)
			{
				rankDataUI.m_lblName.Text = szName;
			}
		}
	}
}
