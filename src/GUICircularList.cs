/*
 * Shows one string from an array and lets the user step through it with left and right buttons
 * that wrap around, or jump to it by index or the keyboard. Each constructor fills m_szContents,
 * either from localized text indexes, from the numbers 1 to n, or from a caller's array, and then
 * calls init. init reads the shared CIRCULAR_LIST layout from GUIManager to size the widget and
 * build its background, title, arrow and current-value controls. The step and index methods update
 * m_iCurrent and refresh the current-value label; most of them also report the new index through
 * m_onIndexChanged. draw paints the children inside a GUI group placed at m_rect.
 */
using UnityEngine;

public class GUICircularList : GUIUtilityBase
{
    public delegate void OnIndexChanged(int i);

    protected OnIndexChanged m_onIndexChanged;

    protected int m_iCurrent;
    protected string[] m_szContents;

    protected GUILabel m_lBG;
    protected GUILabel m_lTitle;
    protected GUILabel m_lCurrent;

    protected GUILabel m_lDirR;

    protected GUILabel m_lDirL;
    protected GUIButton m_btnDirL;
    protected GUIButton m_btnDirR;

    protected string m_szTitle = string.Empty;

    /// <summary>
    /// Contents are chosen in this order: localized strings for data.iContentIndexes, then
    /// "1".."iCount" when iCount is positive, and otherwise a single empty entry.
    /// </summary>
    public GUICircularList(GUIData data, int iCount = -1)
    {
        m_rect = data.rect;
        m_szTitle = Language.getString(data.iTextIndex);

        if (data.iContentIndexes != null)
        {
            m_szContents = new string[data.iContentIndexes.Length];

            for (int i = 0; i < m_szContents.Length; i++)
            {
                m_szContents[i] = Language.getString(data.iContentIndexes[i]);
            }
        }
        else if (iCount > 0)
        {
            m_szContents = new string[iCount];

            for (int i = 0; i < iCount; i++)
            {
                m_szContents[i] = (i + 1).ToString();
            }
        }
        else
        {
            // A one-entry array keeps index 0 valid for init, which reads m_szContents[0] for the
            // current-value label.
            m_szContents = new string[] { string.Empty };
        }

        init();
    }

    public GUICircularList(string szTitle, string[] szContents, int x, int y, OnIndexChanged onChanged = null)
    {
        m_szTitle = szTitle;
        // Width and height start at zero; init replaces them with the size of the layout's
        // background entry.
        m_rect = new Rect(x, y, 0, 0);

        m_szContents = szContents;
        m_onIndexChanged = onChanged;

        init();
    }

    public GUICircularList(string szTitle, int iCount, int x, int y, OnIndexChanged onChanged = null)
    {
        m_szTitle = szTitle;
        m_rect = new Rect(x, y, 0, 0);

        m_szContents = new string[iCount];
        for (int i = 0; i < iCount; i++)
        {
            m_szContents[i] = (i + 1).ToString();
        }

        m_onIndexChanged = onChanged;

        init();
    }

    void init()
    {
        m_iCurrent = 0;

        // The layout array is indexed by eGUIName and needs at least seven entries (BG through
        // NAME). With fewer entries, no child control is created and m_rect keeps the size set by
        // the constructor.
        GUIData[] datas = GUIManager.getGUIData(eGUIType.CIRCULAR_LIST);
        if (datas != null && datas.Length >= 7)
        {
            m_rect.width = datas[(int)eGUIName.BG].rect.width;
            m_rect.height = datas[(int)eGUIName.BG].rect.height;

            m_lDirL = new GUILabel(datas[(int)eGUIName.LEFT_PIC], eGUIType.NUM);
            m_btnDirL = new GUIButton(datas[(int)eGUIName.LEFT_BTN], eGUIType.NUM);
            m_btnDirL.setOnClick(onLeft, eSoundID.NONE);

            m_lDirR = new GUILabel(datas[(int)eGUIName.RIGHT_PIC], eGUIType.NUM);
            m_btnDirR = new GUIButton(datas[(int)eGUIName.RIGHT_BTN], eGUIType.NUM);
            m_btnDirR.setOnClick(onRight, eSoundID.NONE);

            m_lBG = new GUILabel(datas[(int)eGUIName.BG], eGUIType.NUM);

            m_lTitle = new GUILabel(datas[(int)eGUIName.TITLE].rect, m_szTitle);

            // m_iCurrent was just reset, so the widget always opens showing entry 0.
            m_lCurrent = new GUILabel(datas[(int)eGUIName.NAME].rect, m_szContents[m_iCurrent]);
        }

    }

    /// <summary>
    /// iIndex is not used. Stepping left wraps from the first entry to the last: with 3 entries at
    /// index 0, the index becomes -1, then -1 + 3 = 2.
    /// </summary>
    private void onLeft(int iIndex)
    {
        m_iCurrent--;

        if (m_iCurrent < 0)
        {
            m_iCurrent += m_szContents.Length;
        }

        m_lCurrent.Text = m_szContents[m_iCurrent];

        if (m_onIndexChanged != null)
        {
            m_onIndexChanged(m_iCurrent);
        }
    }

    /// <summary>
    /// Stepping right wraps from the last entry to the first: with 3 entries at index 2, the index
    /// becomes 3, then 0.
    /// </summary>
    private void onRight(int iIndex)
    {
        m_iCurrent++;

        if (m_iCurrent >= m_szContents.Length)
        {
            m_iCurrent = 0;
        }

        m_lCurrent.Text = m_szContents[m_iCurrent];

        if (m_onIndexChanged != null)
        {
            m_onIndexChanged(m_iCurrent);
        }
    }

    public void setDelegate(OnIndexChanged onChanged)
    {
        m_onIndexChanged = onChanged;
    }

    public void draw()
    {
        // Inside the group, the child rects from the layout data are measured from m_rect's
        // top-left corner.
        GUI.BeginGroup(m_rect);
        {
            GUI.SetNextControlName(m_iControlIndex.ToString());

            // Controls drawn later appear on top, so the background goes first and the current
            // value last.
            if (m_lBG != null) m_lBG.draw();
            if (m_lTitle != null) m_lTitle.draw();

            if (m_btnDirL != null) m_btnDirL.draw();
            if (m_lDirL != null) m_lDirL.draw();
            if (m_btnDirR != null) m_btnDirR.draw();
            if (m_lDirR != null) m_lDirR.draw();

            if (m_lCurrent != null) m_lCurrent.draw();
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Unlike the buttons, the arrow keys clamp instead of wrapping. Down at the last index
    /// increments and then steps back, and Up stops at 0. Return reports the current index through
    /// the callback.
    /// </summary>
    public void checkKeyboard()
    {
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            ++m_iCurrent;
            if (m_iCurrent >= m_szContents.Length)
            {
                --m_iCurrent;
            }
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (m_iCurrent > 0)
            {
                --m_iCurrent;
            }
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            if (m_onIndexChanged != null)
            {
                m_onIndexChanged(m_iCurrent);
            }
        }
    }

    public int getIndex()
    {
        return m_iCurrent;
    }

    /// <summary>
    /// Out-of-range values wrap to the opposite end: -1 selects the last entry, and any value of
    /// Length or more selects 0 (for example, 5 with 3 entries gives 0). The callback is not fired.
    /// </summary>
    public void setIndex(int iIndex)
    {
        if (iIndex < 0)
        {
            m_iCurrent = m_szContents.Length - 1;
        }
        else if (iIndex >= m_szContents.Length)
        {
            m_iCurrent = 0;
        }
        else
        {
            m_iCurrent = iIndex;
        }

        Debug.Log(iIndex + " " + m_iCurrent + " " + m_szContents.Length);

        m_lCurrent.Text = m_szContents[m_iCurrent];
    }

    public void setOnIndexChanged(OnIndexChanged onChange)
    {
        m_onIndexChanged = onChange;
    }

    /// <summary>
    /// Uses the same range handling as setIndex, but does nothing when i is already current, and
    /// reports the change through the callback.
    /// </summary>
    public void onIndexChange(int i)
    {
        if (i == m_iCurrent)
        {
            return;
        }

        if (i >= m_szContents.Length)
        {
            m_iCurrent = 0;
        }
        else if (i < 0)
        {
            m_iCurrent = m_szContents.Length - 1;
        }
        else
        {
            m_iCurrent = i;
        }

        m_lCurrent.Text = m_szContents[m_iCurrent];

        if (m_onIndexChanged != null)
        {
            m_onIndexChanged(m_iCurrent);
        }
    }

    /// <summary>
    /// Releases every child control that was created and then drops the contents array, so
    /// m_szContents is null afterwards.
    /// </summary>
    public override void Destroy()
    {
        if (m_lBG != null)
        {
            m_lBG.Destroy();
        }

        if (m_lTitle != null)
        {
            m_lTitle.Destroy();
        }

        if (m_lDirL != null)
        {
            m_lDirL.Destroy();
        }

        if (m_lDirR != null)
        {
            m_lDirR.Destroy();
        }

        if (m_btnDirL != null)
        {
            m_btnDirL.Destroy();
        }

        if (m_btnDirR != null)
        {
            m_btnDirR.Destroy();
        }

        if (m_lCurrent != null)
        {
            m_lCurrent.Destroy();
        }

        if (m_szContents != null)
        {
            for (int i = 0; i < m_szContents.Length; i++)
            {
                if (m_szContents[i] != null)
                {
                    m_szContents[i] = null;
                }
            }

            m_szContents = null;
        }
    }

    /// <summary>
    /// Positions of the entries in the CIRCULAR_LIST layout array. NUM equals 7, the entry count
    /// that init checks for.
    /// </summary>
    enum eGUIName
    {
        BG = 0,
        LEFT_BTN,
        RIGHT_BTN,
        LEFT_PIC,
        RIGHT_PIC,
        TITLE,
        NAME,
        NUM
    }
}
