/*
 * Draws a whole number with per-digit textures, right to left, and can count up to the target over
 * successive draws. setGold sets the target, and resetGold splits the shown value into digits with
 * the least significant first. draw renders those digits and the optional unit texture, then steps
 * the shown value toward the target. isRunOver reports when the count has finished.
 */
using System;
using UnityEngine;

public class GUIPartNumber
{
	private const int eGoldSize = 10;

	private int m_iNumSize;

	private int[] m_ariNum;

	private string[] m_texNames;

	private Rect[] m_rGolds;

	private int iTotalScore;

	private int iNowScore;

	private Texture2D m_textUnit;

	private bool m_bRunOver;

	public bool isRunOver
	{
		get
		{
			return m_bRunOver;
		}
	}

	public GUIPartNumber(string zType, Rect rData, string szUnit = "", int num = 0, bool isSmooth = false)
	{
		GUIManager.preLoadNum(zType);
		m_texNames = new string[10];
		m_rGolds = new Rect[10];
		float fX = rData.x + rData.width;
		float y = rData.y;
		// Ten slots, each one tenth of rData's width, start at rData.x + rData.width and step
		// left; with x 0 and width 200, slot 0 is at 200 and slot 9 is at 20.
		float fDigitWidth = rData.width / 10f;
		float height = rData.height;
		for (int i = 0; i < 10; i++)
		{
			m_texNames[i] = zType + i;
			m_rGolds[i] = new Rect(fX, y, fDigitWidth, height);
			fX -= fDigitWidth;
		}
		if (szUnit != null && 0 < szUnit.Length)
		{
			GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szUnit, setUnitTexture, 0, eGUIType.NUM);
		}
		setGold(num, isSmooth);
	}

	private void setUnitTexture(Texture2D tex, int iIdx)
	{
		m_textUnit = tex;
	}

	/// <summary>
	/// The cap of 999999999 keeps the digit count at 9 or less, so the unit slot index stays within
	/// the 10 slots.
	/// </summary>
	public void setGold(int num = 0, bool isSmooth = false)
	{
		iTotalScore = Mathf.Min(num, 999999999);
		if (isSmooth)
		{
			iNowScore = 0;
		}
		else
		{
			iNowScore = iTotalScore;
		}
		m_ariNum = new int[(string.Empty + num).Length];
		resetGold(iNowScore);
		m_bRunOver = (iNowScore == iTotalScore);
	}

	/// <summary>
	/// For 345, m_ariNum becomes [5,4,3] and m_iNumSize becomes 3, so slot 0 (the rightmost) shows
	/// 5.
	/// </summary>
	private void resetGold(int num)
	{
		string text = string.Empty + num;
		m_iNumSize = text.Length;
		for (int i = 0; i < m_iNumSize; i++)
		{
			int.TryParse(string.Empty + text[m_iNumSize - i - 1], out m_ariNum[i]);
		}
	}

	public void draw()
	{
		Texture2D texDigit = null;
		for (int i = 0; i < m_iNumSize; i++)
		{
			texDigit = GUIManager.getNumTex(m_texNames[m_ariNum[i]]);
			if (null != texDigit)
			{
				GUI.DrawTexture(m_rGolds[i], texDigit);
			}
		}
		if (null != m_textUnit)
		{
			// The unit sits in the slot just left of the most significant digit.
			GUI.DrawTexture(m_rGolds[m_iNumSize], m_textUnit);
		}
		if (iTotalScore <= iNowScore)
		{
			return;
		}
		// Each draw adds a random step from total/10 up to 5*total/10 (exclusive); a total of 1000
		// adds 100 to 499 per frame, capped at the total. A total under 10 steps by 1.
		int num = iTotalScore / 10;
		if (num == 0)
		{
			num = 1;
		}
		iNowScore = Mathf.Min(iTotalScore, iNowScore + UnityEngine.Random.Range(num, num * 5));
		resetGold(iNowScore);
		if (iTotalScore == iNowScore)
		{
			m_bRunOver = true;
		}
	}

	public void Destroy()
	{
		if (m_texNames != null)
		{
			m_texNames = null;
		}
		if (m_rGolds != null)
		{
			m_rGolds = null;
		}
		m_textUnit = null;
	}
}
