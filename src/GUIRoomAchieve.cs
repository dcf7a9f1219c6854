/*
 * Shows a rank page under a title, a background and two labels that slide in from the right edge
 * of the screen. PreLoad builds these parts from the GUI data for this screen type and creates
 * page 0 through setCurrentUI. Each frame, OnGUI draws the background and the title, then the two
 * labels, and draws the current page only once both labels report true from draw. Direction input
 * goes to the page in slot m_iCurrentGUI, cancel goes back to the main screen, and disableClear
 * destroys every part.
 */
using UnityEngine;

public class GUIRoomAchieve : GUIBase
{
    /// <summary>
    /// Sets the length of kRankPages, so page indices run from 0 to this value minus one.
    /// </summary>
    private const int m_cRankPageSize = 1;
    /// <summary>
    /// Each value indexes the GUIData array for this screen, and NUM is the least array length
    /// PreLoad accepts.
    /// </summary>
    private enum eGUIName
    {
        TITLE = 0,
        BG,
        BTN_SUB_TITLE,
        BTN_SUB_WINDOW,

        NUM
    }

    private GUIPartTitle m_title = null;
    private GUIPartBg m_lBg = null;
    private GUILabelMover m_btnSubWindow = null;

    private GUILabelMover m_btnSubTitle = null;

    private PartUpgrade[] kRankPages = null;
    private int m_iCurrentPage = 0;

    void Start()
    {

    }

    //=========================================================================
    public override void PreLoad()
    {
        base.Awake();

        GUIData[] data = GUIManager.getGUIData(m_eType);
        // On short or missing data nothing is built, and the null checks in OnGUI and disableClear
        // then skip every part.
        if ((null != data) && (data.Length >= (int)eGUIName.NUM))
        {
            m_title = new GUIPartTitle(data[(int)eGUIName.TITLE].iTextIndex);
            m_lBg = new GUIPartBg(data[(int)eGUIName.BG], m_eType);
            m_btnSubWindow = new GUILabelMover(data[(int)eGUIName.BTN_SUB_WINDOW], m_eType);
            // Both labels start at Screen.width and keep their own target Y from getToY.
            m_btnSubWindow.setMoveShow(Screen.width, m_btnSubWindow.getToY(), 1.0f);

            m_btnSubTitle = new GUILabelMover(data[(int)eGUIName.BTN_SUB_TITLE], m_eType);
            m_btnSubTitle.setMoveShow(Screen.width, m_btnSubTitle.getToY(), 0.5f);

            kRankPages = new PartUpgrade[m_cRankPageSize];

            setCurrentUI(0);
        }
    }

    //---------------------------------------------------------------
    private void setCurrentUI(int m_iIdx)
    {
        if (null == kRankPages)
            return;
        // Trace with one page: index -1 gives page 0, and index 0 or 1 passes Length >= idx and
        // gives Length - 1, which is 0.
        if (0 > m_iIdx)
            m_iCurrentPage = 0;
        else if (kRankPages.Length >= m_iIdx)
            m_iCurrentPage = kRankPages.Length - 1;
        else
            m_iCurrentGUI = m_iIdx;

        // Pages are built on first visit, and only index 0 has a case, so other slots stay null.
        if (null == kRankPages[m_iCurrentPage])
        {
            switch (m_iCurrentPage)
            {
                case 0:
                    kRankPages[0] = new GUIPartRankTitle();
                    break;
            }
        }
    }
    //=========================================================================
    void OnEnable()
    {
    }

    //=========================================================================
    void Update()
    {
        checkBikeInput();
    }

    //=========================================================================
    void OnGUI()
    {
        if (null != m_lBg)
            m_lBg.draw();
        if (null != m_title)
            m_title.draw();

        // Because of short-circuiting, the sub title is drawn only after the window label's draw
        // returns true, and the page only after both return true.
        if ((null != m_btnSubWindow)
            && m_btnSubWindow.draw()
            && (null != m_btnSubTitle)
            && m_btnSubTitle.draw())
        {
            if ((null != kRankPages) && (null != kRankPages[m_iCurrentPage]))
                kRankPages[m_iCurrentPage].draw();
        }
        setGUIFocus(true);
    }

    //=========================================================================
    protected override void OnCancelPushed()
    {
        GUIManager.getInstance.enableGUI(eGUIType.MAIN);
    }

    //=========================================================================
    protected override void OnMiddlePushed()
    {
        PlayConfirmSound();
    }

    //=========================================================================
    protected override void OnUpPushed()
    {
        if (null != kRankPages[m_iCurrentGUI])
            kRankPages[m_iCurrentGUI].onLUp();
    }

    //=========================================================================
    protected override void OnDownPushed()
    {
        if (null != kRankPages[m_iCurrentGUI])
            kRankPages[m_iCurrentGUI].onLDown();
    }

    //=========================================================================
    protected override void OnRightPushed()
    {
        setCurrentUI(m_iCurrentPage + 1);
        if (null != kRankPages[m_iCurrentGUI])
            kRankPages[m_iCurrentGUI].onLRight();
    }

    //=========================================================================
    protected override void OnLeftPushed()
    {
        setCurrentUI(m_iCurrentPage - 1);
        if (null != kRankPages[m_iCurrentGUI])
            kRankPages[m_iCurrentGUI].onLLeft();
    }

    //=========================================================================
    public override void disableClear()
    {
        destroyGUIPartBg(ref m_lBg);
        destroyGUIPartTitle(ref m_title);

        if (null != m_btnSubWindow)
            m_btnSubWindow.Destroy();
        if (null != m_btnSubTitle)
            m_btnSubTitle.Destroy();

        // Each page is destroyed before the array is dropped, and a null array makes setCurrentUI
        // and OnGUI skip the pages.
        if (null != kRankPages)
        {
            for (int i = 0; i < kRankPages.Length; i++)
            {
                if (null != kRankPages[i])
                    kRankPages[i].Destroy();
            }
            kRankPages = null;
        }


        base.clear();
    }
}
