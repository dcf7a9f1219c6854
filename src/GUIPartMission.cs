/*
 * Shows a quiz's name, description and type with their titles, plus up to three medal icons. The
 * constructor shifts the PART_MISSION layout by (fX, fY) while it builds labels and copies the
 * medal rects, then shifts the layout back. initQuiz loads a quiz's texts and medal count, and
 * draw renders them.
 */
using UnityEngine;

public class GUIPartMission
{
	private enum eGUIName
	{
		NAME_TITLE,
		NAME,
		COMMENT_TITLE,
		COMMENT,
		TYPE_TITLE,
		TYPE,
		STAR0,
		STAR1,
		STAR2,
		NUM
	}

	private const int eStarMax = 3;

	private GUILabel m_lName;

	private GUILabel m_lComment;

	private GUILabel m_lNameTitle;

	private GUILabel m_lCommentTitle;

	private GUILabel m_lType;

	private GUILabel m_lTypeTitle;

	private Rect[] m_rMedals;

	private Texture2D m_texMedal;

	private int m_iMedal;

	public GUIPartMission(float fX, float fY, eGUIType eType = eGUIType.ROOM_PRESTART)
	{
		GUIData[] kGUIData = GUIManager.getGUIData(eGUIType.PART_MISSION);
		// The layout entries are moved in place for the build step; the loop at the end of the
		// constructor moves them back.
		for (int i = 0; i < kGUIData.Length; i++)
		{
			kGUIData[i].rect.x += fX;
			kGUIData[i].rect.y += fY;
		}
		m_lName = new GUILabel(kGUIData[1], eType);
		m_lComment = new GUILabel(kGUIData[3], eType);
		m_lType = new GUILabel(kGUIData[5], eType);
		m_lNameTitle = new GUILabel(kGUIData[0], eType);
		m_lCommentTitle = new GUILabel(kGUIData[2], eType);
		m_lTypeTitle = new GUILabel(kGUIData[4], eType);
		// The badge texture arrives through set_texMedal, so draw shows no medals until that
		// callback has run.
		GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "UI_Badge", set_texMedal, 0, eGUIType.NUM);
		m_rMedals = new Rect[3];
		int iMedalIndex = 6;
		for (int j = 0; j < m_rMedals.Length; j++)
		{
			// Rect is a struct, so these copies keep the shifted positions after the layout is
			// moved back.
			m_rMedals[j] = kGUIData[iMedalIndex + j].rect;
		}
		for (int k = 0; k < kGUIData.Length; k++)
		{
			kGUIData[k].rect.x -= fX;
			kGUIData[k].rect.y -= fY;
		}
	}

	private void set_texMedal(Texture2D tex, int iIdx)
	{
		m_texMedal = tex;
	}

	/// <summary>
	/// An unknown quiz ID leaves the texts and the medal count unchanged.
	/// </summary>
	public void initQuiz(int iQuizID, int iMedal)
	{
		QuizData quizData = DataManager.getQuizData(iQuizID);
		if (quizData != null)
		{
			m_lName.Text = quizData.szQuizName;
			m_lComment.Text = quizData.szContext;
			m_lType.Text = DataManager.getQuizTypeStr(quizData.eType);
			m_iMedal = iMedal;
			// The medal count is capped at 3; for example, 5 shows three medals, and 0 or a
			// negative value shows none.
			if (3 < m_iMedal)
			{
				m_iMedal = 3;
			}
		}
	}

	public void draw()
	{
		if (m_lComment != null)
		{
			m_lComment.draw();
		}
		if (m_lName != null)
		{
			m_lName.draw();
		}
		if (m_lCommentTitle != null)
		{
			m_lCommentTitle.draw();
		}
		if (m_lNameTitle != null)
		{
			m_lNameTitle.draw();
		}
		if (m_lType != null)
		{
			m_lType.draw();
		}
		if (m_lTypeTitle != null)
		{
			m_lTypeTitle.draw();
		}
		if (m_rMedals != null)
		{
			for (int i = 0; i < 3; i++)
			{
				if (i < m_iMedal && null != m_texMedal)
				{
					GUI.DrawTexture(m_rMedals[i], m_texMedal);
				}
			}
		}
	}

	/// <summary>
	/// Destroys the labels and drops the medal rects and texture, after which draw skips the
	/// medals.
	/// </summary>
	public void clear()
	{
		if (m_lName != null)
		{
			m_lName.Destroy();
		}
		if (m_lComment != null)
		{
			m_lComment.Destroy();
		}
		if (m_lNameTitle != null)
		{
			m_lNameTitle.Destroy();
		}
		if (m_lCommentTitle != null)
		{
			m_lCommentTitle.Destroy();
		}
		if (m_lType != null)
		{
			m_lType.Destroy();
		}
		if (m_lTypeTitle != null)
		{
			m_lTypeTitle.Destroy();
		}
		m_rMedals = null;
		m_texMedal = null;
	}
}
