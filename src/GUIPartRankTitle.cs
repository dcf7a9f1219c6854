/*
 * Shows a rank-title table in a scroll view, with column titles, icons and one row per rank title,
 * and highlights the row for the player's star level. The constructor reads 24 layout entries,
 * builds one RankTitleLine per title with rows spaced by the first column's height, and requests
 * textures through callbacks. onLUp and onLDown move the visible start row, and setCurrent turns
 * that row into a scroll offset. draw renders the titles, the visible rows and arrows inside the
 * scroll view, then the icons.
 */
using System;
using UnityEngine;

public class GUIPartRankTitle : PartUpgrade
{
	/// <summary>
	/// Layout order: 0 to 7 titles, 8 to 12 icons, 13 the scroll group, 14 its content view, 15 to
	/// 21 the row columns, 22 and 23 the arrows.
	/// </summary>
	private enum eGUIName
	{
		TITLE_ICON,
		TITLE_NAME,
		TITLE_STAR,
		TITLE_REWARD,
		TITLE_HP,
		TITLE_MP,
		TITLE_SPEED,
		TITLE_NOW_STAR,
		TEX_STARS,
		TEX_REWARD_ARMOR,
		TEX_REWARD_SHIELD,
		TEX_REWARD_POWER,
		TEX_NOW_STARS,
		GROUP,
		GROUP_VIEW,
		CONTENT_LINE,
		CONTENT_ICON,
		CONTENT_NAME,
		CONTENT_STAR,
		CONTENT_HP,
		CONTENT_MP,
		CONTENT_SPEED,
		ARROW_RIGHT,
		ARROW_LEFT,
		NUM
	}

	private class GuiTitleLine
	{
	}

	/// <summary>
	/// One table row of seven labels. Column 0 also takes the stripe texture, and column 1, whose
	/// text is empty, takes the rank icon.
	/// </summary>
	private class RankTitleLine
	{
		private GUILabel[] m_lblContents;

		public RankTitleLine(Rect[] rDataRects, string[] szDataString)
		{
			if (m_lblContents == null)
			{
				m_lblContents = new GUILabel[rDataRects.Length];
				// The row number uses a small, left-aligned font; the other columns use the label
				// defaults.
				m_lblContents[0] = new GUILabel(rDataRects[0], szDataString[0], eFontSize.SMALL, TextAnchor.MiddleLeft);
				for (int i = 1; i < m_lblContents.Length; i++)
				{
					m_lblContents[i] = new GUILabel(rDataRects[i], szDataString[i]);
				}
			}
		}

		/// <summary>
		/// Labels with empty text are skipped, so the icon column is not tinted.
		/// </summary>
		public void SetColor(Color lblColor)
		{
			if (m_lblContents != null)
			{
				for (int i = 0; i < m_lblContents.Length; i++)
				{
					if (m_lblContents[i] != null && string.Empty != m_lblContents[i].Text)
					{
						m_lblContents[i].Color = lblColor;
					}
				}
			}
		}

		public void SetTexture(Texture2D ktexture, int Idx)
		{
			if (m_lblContents != null)
			{
				m_lblContents[Idx].Texture = ktexture;
			}
		}

		public void draw()
		{
			if (m_lblContents != null)
			{
				for (int i = 0; i < m_lblContents.Length; i++)
				{
					if (m_lblContents[i] != null)
					{
						m_lblContents[i].draw();
					}
				}
			}
		}

		public void Destroy()
		{
			if (m_lblContents != null)
			{
				for (int i = 0; i < m_lblContents.Length; i++)
				{
					if (m_lblContents[i] != null)
					{
						m_lblContents[i].Destroy();
					}
				}
				m_lblContents = null;
			}
		}
	}

	private GUILabel[] m_titles;

	private Rect[] m_rIcons;

	private Texture2D[] m_texIcons;

	private Rect m_rGroup;

	private Rect m_rGroupView;

	private Vector2 vScroll;

	private GUIPartRankTitle.RankTitleLine[] m_RankLines;

	private GUITextureTurn m_btnArrowRight;

	private GUITextureTurn m_btnArrowLeft;

	private int cTitleNum = 8;

	private int cICON_Num = 5;

	private int m_iCurrentList;

	private int m_iMax = 10;

	private int m_iCurrentLevel;

	private float m_detHeight;

	public GUIPartRankTitle()
	{
		GUIData[] kGUIData = GUIManager.getGUIData(eGUIType.PART_RANK_TITLE);
		// With missing or short layout data, every array stays null and draw shows only an empty
		// scroll view.
		if (kGUIData != null && kGUIData.Length >= 24)
		{
			m_titles = new GUILabel[cTitleNum];
			int iDataIndex = 0;
			for (int i = 0; i < cTitleNum; i++)
			{
				m_titles[i] = new GUILabel(kGUIData[iDataIndex], eGUIType.ROOM_ACHIEVE);
				m_titles[i].Color = GUIManager.cBlueColor;
				iDataIndex++;
			}
			m_rIcons = new Rect[cICON_Num];
			m_texIcons = new Texture2D[cICON_Num];
			iDataIndex = 8;
			for (int j = 0; j < cICON_Num; j++)
			{
				m_rIcons[j] = kGUIData[iDataIndex].rect;
				GUIManager.GetTexture(eResourceType.GUI_TEXTURE, kGUIData[iDataIndex].szImageName, setIconTex, j, eGUIType.ROOM_ACHIEVE);
				iDataIndex++;
			}
			GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "UI_Score_05", setLineTex, 0, eGUIType.ROOM_ACHIEVE);
			m_rGroup = kGUIData[13].rect;
			m_rGroupView = kGUIData[14].rect;
			vScroll = Vector2.zero;
			int iStar = 0;
			// Without a main player, a random star count from 0 to 549 fills the table.
			PlayerData mainPlayerData = Main.getMainPlayerData;
			if (null == mainPlayerData)
			{
				iStar = UnityEngine.Random.Range(0, 550);
			}
			else
			{
				iStar = mainPlayerData.MyStar;
			}
			iDataIndex = 7;
			m_titles[iDataIndex].Text += "\n" + iStar;
			m_iCurrentLevel = DataManager.getTitleLv(iStar);
			int iColumnNum = 7;
			Rect[] rColumns = new Rect[iColumnNum];
			iDataIndex = 15;
			for (int k = 0; k < iColumnNum; k++)
			{
				rColumns[k] = kGUIData[iDataIndex].rect;
				iDataIndex++;
			}
			string[] szColumns = new string[iColumnNum];
			m_detHeight = rColumns[0].height;
			if (m_detHeight != 0f)
			{
				// m_iMax is how many rows the content is taller than the group; a 600 view, a 300
				// group and 30-pixel rows give 10. The start row is capped at this.
				m_iMax = (int)((m_rGroupView.height - m_rGroup.height) / m_detHeight);
				m_iCurrentList = m_iCurrentLevel;
				if (m_iMax < m_iCurrentList)
				{
					m_iCurrentList = m_iMax;
				}
			}
			DataManager.RankTitleInfo rankTitleInfo = null;
			int rankTitleNum = DataManager.getRankTitleNum();
			m_RankLines = new GUIPartRankTitle.RankTitleLine[rankTitleNum];
			for (int l = 0; l < rankTitleNum; l++)
			{
				rankTitleInfo = DataManager.getRankTitle(l);
				if (rankTitleInfo != null)
				{
					// The seven columns are row number, icon (empty), name, stars, HP, MP and
					// power.
					szColumns[0] = string.Empty + (l + 1);
					szColumns[1] = string.Empty;
					szColumns[2] = rankTitleInfo.m_iName;
					szColumns[3] = string.Empty + rankTitleInfo.m_iStar;
					szColumns[4] = string.Empty + rankTitleInfo.m_iHP;
					szColumns[5] = string.Empty + rankTitleInfo.m_iMP;
					szColumns[6] = string.Empty + rankTitleInfo.m_iPower;
					m_RankLines[l] = new GUIPartRankTitle.RankTitleLine(rColumns, szColumns);
					// The callback index l matches the row, so setRankIcon sets row l's icon.
					GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "UI-ICON_Rank" + l, setRankIcon, l, eGUIType.NUM);
					if (m_iCurrentLevel == l)
					{
						m_RankLines[l].SetColor(GUIManager.cGreenColor);
					}
				}
				// The columns advance one row height even when a title is missing, which leaves an
				// empty gap.
				for (int m = 0; m < iColumnNum; m++)
				{
					rColumns[m].y += m_detHeight;
				}
			}
			iDataIndex = 22;
			// Both arrows are placed on the current level's row by moving the layout rect for
			// construction and then moving it back.
			kGUIData[iDataIndex].rect.y += m_iCurrentLevel * m_detHeight;
			m_btnArrowRight = new GUITextureTurn(kGUIData[iDataIndex], eGuiTurnType.ARROW_RIGHT, null, true, eGUIType.NUM);
			kGUIData[iDataIndex].rect.y -= m_iCurrentLevel * m_detHeight;
			iDataIndex = 23;
			kGUIData[iDataIndex].rect.y += m_iCurrentLevel * m_detHeight;
			m_btnArrowLeft = new GUITextureTurn(kGUIData[iDataIndex], eGuiTurnType.ARROW_LEFT, null, true, eGUIType.NUM);
			kGUIData[iDataIndex].rect.y -= m_iCurrentLevel * m_detHeight;
			// This only undoes the last iColumnNum row offsets, so rColumns ends shifted rather than
			// back at its start; rColumns is not used after this.
			for (int n = 0; n < iColumnNum; n++)
			{
				rColumns[n].y -= m_detHeight * iColumnNum;
			}
			setCurrent();
		}
	}

	public void setIconTex(Texture2D texIcon, int iIDx)
	{
		if (m_texIcons != null && iIDx >= 0 && iIDx <= m_texIcons.Length - 1)
		{
			m_texIcons[iIDx] = texIcon;
		}
	}

	public void setRankIcon(Texture2D texIcon, int iIDx)
	{
		if (m_RankLines != null && iIDx >= 0 && iIDx <= m_RankLines.Length - 1)
		{
			m_RankLines[iIDx].SetTexture(texIcon, 1);
		}
	}

	/// <summary>
	/// The flag flips before each row, so rows where row plus current level is odd get the stripe,
	/// and the current row never does. If this runs before m_RankLines exists, no stripes are
	/// applied.
	/// </summary>
	public void setLineTex(Texture2D texIcon, int iIDx)
	{
		if (m_RankLines != null)
		{
			bool bStriped = 0 == m_iCurrentLevel % 2;
			Debug.Log(" " + bStriped);
			for (int i = 0; i < m_RankLines.Length; i++)
			{
				Debug.Log(i + " " + bStriped);
				bStriped = !bStriped;
				if (i != m_iCurrentLevel && bStriped)
				{
					m_RankLines[i].SetTexture(texIcon, 0);
				}
			}
		}
	}

	/// <summary>
	/// The scroll offset is the row height times the start row; for example, 30 × 4 gives 120.
	/// </summary>
	private void setCurrent()
	{
		vScroll.y = m_detHeight * m_iCurrentList;
	}

	public override void onLUp()
	{
		if (m_iCurrentList != 0)
		{
			m_iCurrentList--;
			setCurrent();
		}
	}

	public override void onLDown()
	{
		if (m_iMax != m_iCurrentList)
		{
			m_iCurrentList++;
			setCurrent();
		}
	}

	/// <summary>
	/// Right and left map to down and up in the list.
	/// </summary>
	public override void onLRight()
	{
		onLDown();
	}

	public override void onLLeft()
	{
		onLUp();
	}

	public override void draw()
	{
		if (m_titles != null)
		{
			for (int i = 0; i < m_titles.Length; i++)
			{
				if (m_titles[i] != null)
				{
					m_titles[i].draw();
				}
			}
		}
		// Manual scrolling is kept between frames until onLUp or onLDown resets the offset.
		vScroll = GUI.BeginScrollView(m_rGroup, vScroll, m_rGroupView);
		if (m_RankLines != null)
		{
			// Draws at most 13 rows, starting from m_iCurrentList.
			for (int j = Mathf.Min(m_iCurrentList + 13, m_RankLines.Length), k = m_iCurrentList; k < j; k++)
			{
				if (m_RankLines[k] != null)
				{
					m_RankLines[k].draw();
				}
			}
		}
		// The arrows are inside the scroll view, so they move with the rows.
		if (m_btnArrowRight != null)
		{
			m_btnArrowRight.draw();
		}
		if (m_btnArrowLeft != null)
		{
			m_btnArrowLeft.draw();
		}
		GUI.EndScrollView();
		// The icons are drawn after the scroll view ends, so they stay fixed.
		if (m_rIcons != null && m_texIcons != null)
		{
			for (int l = 0; l < m_rIcons.Length; l++)
			{
				if (null != m_texIcons[l])
				{
					GUI.DrawTexture(m_rIcons[l], m_texIcons[l]);
				}
			}
		}
	}

	public override void Destroy()
	{
		if (m_titles != null)
		{
			for (int i = 0; i < m_titles.Length; i++)
			{
				if (m_titles[i] != null)
				{
					m_titles[i].Destroy();
				}
			}
			m_titles = null;
		}
		m_rIcons = null;
		m_texIcons = null;
		if (m_RankLines != null)
		{
			for (int j = 0; j < m_RankLines.Length; j++)
			{
				if (m_RankLines[j] != null)
				{
					m_RankLines[j].Destroy();
				}
			}
			m_RankLines = null;
		}
		if (m_btnArrowRight != null)
		{
			m_btnArrowRight.Destroy();
		}
		if (m_btnArrowLeft != null)
		{
			m_btnArrowLeft.Destroy();
		}
	}
}
