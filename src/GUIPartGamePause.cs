/*
 * Runs an in-game pause dialog built from the PART_INGAME_PAUSE layout, with four labels plus a
 * resume button and an end button. Both the on-screen buttons and two bike-controller buttons end
 * in OnButtonClicked, which records the choice. The caller polls Result, which stays NONE until a
 * choice is made. Update reads the controller on each call.
 */
using UnityEngine;


public class GUIPartGamePause
{
    private enum eGUIName
    {
        LBL_BG = 0,
        LBL_BASE,
        LBL_RESUME,
        LBL_END,
        BTN_RESUME,
        BTN_END,
        NUM
    }

    public enum EResult
    {
        NONE = 0,
        RESUME_GAME,
        END_GAME
    }


    /// <summary>
    /// These values match the ControlIndex given to each button and the cases OnButtonClicked
    /// switches on.
    /// </summary>
    private const int RESUME_BUTTON_INDEX = 0;
    private const int END_BUTTON_INDEX = 1;

    private GUILabel m_lblBG;
    private GUILabel m_lblBase;
    private GUILabel m_lblResume;
    private GUILabel m_lblEnd;
    private GUIButton m_btnResume;
    private GUIButton m_btnEnd;

    private EResult m_eResult;
    /// <summary>
    /// Set once a controller press is handled and never cleared, so Update stops reading the
    /// controller after the first accepted press.
    /// </summary>
    private bool m_bBtnProcessed;

    public GUIPartGamePause()
    {
        m_bBtnProcessed = false;

        eGUIType eGuiType = eGUIType.PART_INGAME_PAUSE;
        GUIData[] kGUIData = GUIManager.getGUIData(eGuiType);
        // With fewer than six entries no controls are built; Draw and Destroy then do nothing, but
        // Update and Result still work.
        if ((kGUIData != null) && (kGUIData.Length >= (int)(eGUIName.NUM)))
        {
            m_lblBG = new GUILabel(kGUIData[(int)(eGUIName.LBL_BG)], eGUIType.NUM);
            m_lblBase = new GUILabel(kGUIData[(int)(eGUIName.LBL_BASE)], eGUIType.NUM);
            m_lblResume = new GUILabel(kGUIData[(int)(eGUIName.LBL_RESUME)], eGUIType.NUM);
            m_lblEnd = new GUILabel(kGUIData[(int)(eGUIName.LBL_END)], eGUIType.NUM);
            m_btnResume = new GUIButton(kGUIData[(int)(eGUIName.BTN_RESUME)], eGUIType.NUM);
            m_btnResume.setOnClick(OnButtonClicked, eSoundID.NONE);
            m_btnResume.ControlIndex = RESUME_BUTTON_INDEX;
            m_btnEnd = new GUIButton(kGUIData[(int)(eGUIName.BTN_END)], eGUIType.NUM);
            m_btnEnd.setOnClick(OnButtonClicked, eSoundID.NONE);
            m_btnEnd.ControlIndex = END_BUTTON_INDEX;
        }
    }

    public void Draw()
    {
        // The labels and buttons are drawn in order, so the background comes first and the buttons
        // last, on top.
        if (m_lblBG != null)
        {
            m_lblBG.draw();
        }
        if (m_lblBase != null)
        {
            m_lblBase.draw();
        }
        if (m_lblResume != null)
        {
            m_lblResume.draw();
        }
        if (m_lblEnd != null)
        {
            m_lblEnd.draw();
        }
        if (m_btnResume != null)
        {
            m_btnResume.draw();
        }
        if (m_btnEnd != null)
        {
            m_btnEnd.draw();
        }
    }

    public void Destroy()
    {
        if (m_lblBG != null)
        {
            m_lblBG.Destroy();
            m_lblBG = null;
        }
        if (m_lblBase != null)
        {
            m_lblBase.Destroy();
            m_lblBase = null;
        }
        if (m_lblResume != null)
        {
            m_lblResume.Destroy();
            m_lblResume = null;
        }
        if (m_lblEnd != null)
        {
            m_lblEnd.Destroy();
            m_lblEnd = null;
        }
        if (m_btnResume != null)
        {
            m_btnResume.Destroy();
            m_btnResume = null;
        }
        if (m_btnEnd != null)
        {
            m_btnEnd.Destroy();
            m_btnEnd = null;
        }
    }

    public void Update()
    {
        // On-screen clicks do not set this flag, so a later controller press can still overwrite a
        // result chosen by clicking.
        if (!m_bBtnProcessed)
        {
            Main.g_bikeInput.FixedUpdate();

            // L_RIGHT is checked first, so if both buttons are held in the same frame the game
            // resumes.
            if (Main.g_bikeInput.GetButton(eBikeButton.L_RIGHT))
            {
                m_bBtnProcessed = true;
                OnMiddlePushed();
            }
            else if (Main.g_bikeInput.GetButton(eBikeButton.L_DOWN))
            {
                m_bBtnProcessed = true;
                OnCancelPushed();
            }
        }
    }

    public void OnCancelPushed()
    {
        OnButtonClicked(END_BUTTON_INDEX);
    }

    public void OnMiddlePushed()
    {
        OnButtonClicked(RESUME_BUTTON_INDEX);
    }

    private void OnButtonClicked(int iUtilityFeedBack)
    {
        // Any other index leaves the current result unchanged.
        switch(iUtilityFeedBack)
        {
            case RESUME_BUTTON_INDEX:
                m_eResult = EResult.RESUME_GAME;
                break;
            case END_BUTTON_INDEX:
                m_eResult = EResult.END_GAME;
                break;
        }
    }

    public EResult Result
    {
        get { return m_eResult; }
    }
}
