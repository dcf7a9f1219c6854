/*
 * Reads a bike sensor system each physics step. It turns the steering reading into a lean
 * normalized against a self-widening calibration range, the speed into a rate capped at 1, and
 * button events into latched presses. Sensor button numbers map to eBikeButton slots through a
 * table that Awake fills with defaults and that saved calibration, keyed by the bike id, can
 * replace; SavePersistData and loadPersistData carry that table and the steering range. OnGUI
 * draws eight on-screen buttons that latch presses the same way, plus an optional status panel
 * whose texts FixedUpdate refreshes. GetButton and GetButtonValue clear their latch when read, so
 * each press is reported once.
 */
using UnityEngine;

public class BikeInput : MonoBehaviour
{
    private const float m_cfWheelRateInterval = 0.1f;
    private const float m_cfMaxWheelCount = 300;
    private const float m_cfLinkTimeInterval = 5.0f;

    private int m_iGroup = 0;
    private bool bIsShowButton = true;
    private bool bIsShowInfo = false;
    /// <summary>
    /// Steering calibration range. FixedUpdate widens it when a reading falls outside, and
    /// SetStemCalibrateValue keeps max above min so the lean division never divides by zero.
    /// </summary>
    private float m_fMinStemValue = 200;
    private float m_fMaxStemValue = 400;
    private float m_fStemLean = 0;
    private float m_fRawStem = 0;

    private int m_iRawLBreak = 999;
    private float m_fMinLBreakValue = 112;
    private float m_fMaxLBreakValue = 152;

    private int m_iRoll = 0;
    private int m_iRollValueScale = 100;

    private GUILabel labelStemText;
    private GUILabel labelBreakText;
    private GUILabel labelWheelCountText;
    private GUILabel labelSpeedText;

    private GUILabel labelStem;
    private GUILabel labelBreak;
    private GUILabel labelWheelCount;
    private GUILabel labelSpeed;

    private TextureLoader m_textureLoader;

    /// <summary>
    /// Down flags indexed by the eBikeButton value. A sensor press or an on-screen click sets one;
    /// a sensor release or GetButton consuming the press clears it. While a flag is set, drawButton
    /// shows the hover texture.
    /// </summary>
    private bool[] m_bButtonsDown = new bool[13];
    private int[] m_iButtonState = new int[13];
    /// <summary>
    /// Hit and draw rectangles for the eight on-screen buttons, indexed like m_eCurrentBtnStyles by
    /// the button's offset from L_UP.
    /// </summary>
    private Rect[] m_rBtns;
    /// <summary>
    /// Indexed by eBtnStyle value. Slot 0 (HIDE) is never loaded, and entries stay null until the
    /// texture loader calls back.
    /// </summary>
    private Texture2D[] m_btnTexNormals;
    private Texture2D[] m_btnTexHovers;
    private GUILabel m_lBtnBG;
    private GUIStyle m_transStyle;
    private eBtnStyle[] m_eCurrentBtnStyles;
    /// <summary>
    /// Raw sensor number of the latest down event, kept for GetButtonValue; -1 means none pending.
    /// </summary>
    private int m_iDownButtonID = -1;

    /// <summary>
    /// Single-slot latch of the last pressed direction button, with NUM meaning none. A newer press
    /// overwrites an unread one.
    /// </summary>
    private eBikeButton m_eDownButton = eBikeButton.NUM;
    
    private int m_iLBreak = 0;
    private int m_iRBreak = 0;
    public string m_szBikeSystemName = string.Empty;

    public int m_iCurrentWheelCount = 0;
    public int m_iTotalWheelCount = 0;
    private Texture2D m_bg;
    private float m_fLapRate = 0;

    /// <summary>
    /// Sensor button number for each eBikeButton, indexed by the enum's integer value. FixedUpdate
    /// searches it to turn an event's number back into a button, so when numbers repeat the first
    /// matching entry wins.
    /// </summary>
    private int[] m_iEBikeButtonValues = { 4, 5, 7, 6, 8, 16, 11, 10, 9, 0, 0, 0, 0, 0 };

    /// <summary>
    /// Returns -1 when the enum value lies at or past the end of the table.
    /// </summary>
    public int getEBikeButtonValue(eBikeButton eBtn)
    {
        int iIndex = (int)eBtn;
        if(iIndex < this.m_iEBikeButtonValues.Length)
            return this.m_iEBikeButtonValues[iIndex];

        return -1;
    }

    void Awake()
    {
        for (int i = 0; i < m_bButtonsDown.Length; i++ )
            m_bButtonsDown[i] = false;

        m_eCurrentBtnStyles = new eBtnStyle[8];
        resetBtnStyleEnum();

        // One rectangle per style slot, so both arrays share the offset-from-L_UP indexing.
        m_rBtns = new Rect[m_eCurrentBtnStyles.Length];
        m_transStyle = GUIManager.getInstance.getStyle("transparent");
        m_textureLoader = gameObject.AddComponent < TextureLoader >();
        m_btnTexNormals = new Texture2D[9];
        m_btnTexHovers = new Texture2D[9];

        GUIData[] bike_sel_GUIData = GUIManager.getGUIData(eGUIType.BIKE_INPUT);
        // The layout needs the background entry plus eight texture entries (0..8) and eight
        // rectangle entries (9..16), 17 in all. With fewer, the background stays null and every
        // button rectangle stays empty.
        if (bike_sel_GUIData.Length >= m_btnTexNormals.Length + m_eCurrentBtnStyles.Length)
        {
            m_lBtnBG = new GUILabel(bike_sel_GUIData[0], eGUIType.NUM);

            // Starts at 1 so GUI data entry i fills texture slot i, matching eBtnStyle values UP
            // through RU_None. The loads run as coroutines and finish later through the two
            // setters.
            for (int i = 1; i < m_btnTexNormals.Length; i++)
            {
                m_textureLoader.coroutineGetTexture(eGUIType.NUM, eResourceType.GUI_TEXTURE, bike_sel_GUIData[i].szStyleName, new TextureLoader.SetIndexedTexture(this.setNormalTexture), i);
                m_textureLoader.coroutineGetTexture(eGUIType.NUM, eResourceType.GUI_TEXTURE, bike_sel_GUIData[i].szImageName, new TextureLoader.SetIndexedTexture(this.setHoverTexture), i);
            }

            // Rectangle entries follow the nine texture entries, so button slot i reads entry i +
            // 9.
            for (int i = 0; i < m_rBtns.Length; i++)
                m_rBtns[i] = bike_sel_GUIData[i + m_btnTexNormals.Length].rect;
        }

        // Two rows of labels, each 6% of the screen height, sit against the bottom edge. Captions
        // start at 27% and 52% of the width, and the right-aligned values start at 36% and 64%.
        labelStemText = new GUILabel(new Rect(Screen.width * 0.27f, Screen.height - Screen.height * 0.06f * 2, Screen.width * 0.2f, Screen.height * 0.06f), "[stem]", Color.white, TextAnchor.MiddleLeft);
        labelBreakText = new GUILabel(new Rect(Screen.width * 0.27f, Screen.height - Screen.height * 0.06f, Screen.width * 0.2f, Screen.height * 0.06f), "[break]", Color.white, TextAnchor.MiddleLeft);
        labelWheelCountText = new GUILabel(new Rect(Screen.width * 0.52f, Screen.height - Screen.height * 0.06f * 2, Screen.width * 0.2f, Screen.height * 0.06f), "[wheel laps]", Color.white, TextAnchor.MiddleLeft);
        labelSpeedText = new GUILabel(new Rect(Screen.width * 0.52f, Screen.height - Screen.height * 0.06f, Screen.width * 0.2f, Screen.height * 0.06f), "    speed", Color.white, TextAnchor.MiddleLeft);

        labelStem = new GUILabel(new Rect(Screen.width * 0.36f, Screen.height - Screen.height * 0.06f * 2, Screen.width * 0.13f, Screen.height * 0.06f), "0", Color.white, TextAnchor.MiddleRight);
        labelBreak = new GUILabel(new Rect(Screen.width * 0.36f, Screen.height - Screen.height * 0.06f, Screen.width * 0.13f, Screen.height * 0.06f), "0", Color.white, TextAnchor.MiddleRight);
        labelWheelCount = new GUILabel(new Rect(Screen.width * 0.64f, Screen.height - Screen.height * 0.06f * 2, Screen.width * 0.13f, Screen.height * 0.06f), "0", Color.white, TextAnchor.MiddleRight);
        labelSpeed = new GUILabel(new Rect(Screen.width * 0.64f, Screen.height - Screen.height * 0.06f, Screen.width * 0.13f, Screen.height * 0.06f), "0", Color.white, TextAnchor.MiddleRight);

    	this.enabled = true;

        m_bg = Resources.Load("bgWhite2") as Texture2D;

        InvokeRepeating("setWheelRate", 0.0f, m_cfWheelRateInterval);

        // Overrides the table defaults for the eight direction buttons; loadPersistData may
        // replace these again with saved ids.
        this.setButtonID(eBikeButton.L_UP, 16);
        this.setButtonID(eBikeButton.L_LEFT, 15);
        this.setButtonID(eBikeButton.L_RIGHT, 13);
        this.setButtonID(eBikeButton.L_DOWN, 14);
        this.setButtonID(eBikeButton.R_UP, 12);
        this.setButtonID(eBikeButton.R_LEFT, 11);
        this.setButtonID(eBikeButton.R_RIGHT, 9);
        this.setButtonID(eBikeButton.R_DOWN, 10);
    }

    public void OnApplicationPause(bool paused)
    {
    }

    void setNormalTexture(Texture2D tex, int iIndex)
    {
        m_btnTexNormals[iIndex] = tex;
    }

    void setHoverTexture(Texture2D tex, int iIndex)
    {
        m_btnTexHovers[iIndex] = tex;
    }

    private void setWheelRate()
    {
    }

    public void FixedUpdate()
    {
        // Label texts refresh every step, before the connection check, so the panel keeps showing
        // the last values while disconnected.
        if (labelStem != null)
            labelStem.Text = string.Format("{0:0.0}", m_fStemLean) + "(" + this.GetStemLeanRaw() + ")";

        if (labelBreak != null)
            labelBreak.Text = m_iLBreak + "(" + m_iRawLBreak + ")";

        if (labelWheelCount != null)
            labelWheelCount.Text = string.Format("{0}", m_iTotalWheelCount);

        if (labelSpeed != null)
            labelSpeed.Text = string.Format("{0:0.00}", m_fLapRate);

        m_iGroup++;

        if (!Main.g_pkMyBikeSystem.IsInConnectedState())
            return;

        int iStemValue = Main.g_pkMyBikeSystem.GetTurnValue();
        // Only readings strictly between 0 and 1000 widen the range. Other readings still feed the
        // lean below, so the lean from them can fall outside -0.5..0.5.
        if (iStemValue > 0 && iStemValue < 1000)
        {
            if (iStemValue < m_fMinStemValue)
                m_fMinStemValue = iStemValue;
            else if (iStemValue > m_fMaxStemValue)
                m_fMaxStemValue = iStemValue;
        }
        // Maps the range onto -0.5..0.5. With min 200 and max 400, a reading of 300 gives 100 /
        // 200 - 0.5 = 0, and 400 gives 0.5.
        m_fStemLean = (float)(iStemValue - m_fMinStemValue) / (float)(m_fMaxStemValue - m_fMinStemValue) - 0.5f;
        m_fRawStem = iStemValue;

        int iSpeedValue = Main.g_pkMyBikeSystem.GetSpeedValue();
        const float fMotorSpeedMaxValue = 900f;
        // A speed of 450 gives 0.5; anything above 900 is capped at 1.
        m_fLapRate = iSpeedValue / fMotorSpeedMaxValue;
        if(m_fLapRate > 1.0f)
            m_fLapRate = 1.0f;

        // Drains events until the queue is empty or one recognised event is handled. Unknown
        // numbers are logged and skipped, while the break after the switch leaves any later events
        // for the next step.
        while(true)
        {
            BikeSensorSystem2.ButtonEvent iTeEvent = Main.g_pkMyBikeSystem.GetButtonEvent();

            if (iTeEvent == null)
                break;

            // Recorded for GetButtonValue before the lookup, so even an unknown sensor number is
            // reported there.
            if (iTeEvent.IsDown)
                m_iDownButtonID = iTeEvent.BtnNo;

            int iKeyIndex = 0;
            for (; iKeyIndex < m_iEBikeButtonValues.Length; ++iKeyIndex)
            {
                if (iTeEvent.BtnNo == m_iEBikeButtonValues[iKeyIndex])
                    break;
            }

            if (iKeyIndex == m_iEBikeButtonValues.Length)
            {
                Debug.Log("unknown senser id  " + iTeEvent.BtnNo);
                continue;
            }

            // The table index is the enum's integer value, so the cast recovers the button.
            eBikeButton eBtn = (eBikeButton)iKeyIndex;
            switch (eBtn)
            {
            case eBikeButton.L_UP:
            case eBikeButton.R_UP:
            case eBikeButton.L_DOWN:
            case eBikeButton.R_DOWN:
            case eBikeButton.L_RIGHT:
            case eBikeButton.R_RIGHT:
            case eBikeButton.L_LEFT:
            case eBikeButton.R_LEFT:
                // A press also sets the latch that GetButton reads. A release only clears the down
                // flag, leaving an unread latch in place.
                if (iTeEvent.IsDown)
                {
                    m_eDownButton = eBtn;
                    Debug.Log(m_eDownButton);
                    m_bButtonsDown[iKeyIndex] = true;
                }
                else
                    m_bButtonsDown[iKeyIndex] = false;
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Returns the raw sensor number of the last down event once, then resets it to -1, so a second
    /// call without a new press returns -1.
    /// </summary>
    public int GetButtonValue()
    {
        if(this.m_iDownButtonID != -1)
        {
            int iID = m_iDownButtonID;
            m_iDownButtonID = -1;
            return iID;
        }

        return -1;
    }

    /// <summary>
    /// True only when eType is the latched button. Reading it clears both the latch and the down
    /// flag, so one caller sees the press once and its hover picture goes away.
    /// </summary>
    public bool GetButton(eBikeButton eType)
    {
        bool bIsDown = (eType == m_eDownButton);
        if (bIsDown)
        {
            m_eDownButton = eBikeButton.NUM;
            m_bButtonsDown[(int)eType] = false;
        }

        return bIsDown;
    }

    public int GetButtonState(eBikeButton eType)
    {
        return m_iButtonState[(int)eType];
    }

    public int GetBreakValue()
    {
        return m_iLBreak;
    }

    public int GetRBreakValue()
    {
        return m_iRBreak;
    }

    public int GetRawLBreakValue()
    {
        return m_iRawLBreak;
    }

    /// <summary>
    /// Forces max above min; passing 150 and 150 stores 150 and 151.
    /// </summary>
    public void SetLBreakCalibrateValue(int iMinLeftBreak, int iMaxLeftBreak)
    {
        m_fMinLBreakValue = iMinLeftBreak;
        m_fMaxLBreakValue = iMaxLeftBreak;

        if (m_fMaxLBreakValue <= m_fMinLBreakValue)
            m_fMaxLBreakValue = m_fMinLBreakValue + 1;
    }

    public float GetStemLean()
    {
        return m_fStemLean;
    }

    public int GetStemLeanRaw()
    {
        return (int)m_fRawStem;
    }

    /// <summary>
    /// Same rule as the brake setter: a max at or below min becomes min + 1, which keeps the lean
    /// formula's divisor at least 1.
    /// </summary>
    public void SetStemCalibrateValue(int iMinStemValue, int iMaxStemValue)
    {
        m_fMinStemValue = (float)iMinStemValue;
        m_fMaxStemValue = (float)iMaxStemValue;

        if (m_fMaxStemValue <= m_fMinStemValue)
            m_fMaxStemValue = m_fMinStemValue + 1;
    }

    /// <summary>
    /// Scales the raw roll by 100, so 250 becomes 2.5.
    /// </summary>
    public float GetRoll()
    {
        return (float)m_iRoll / m_iRollValueScale;
    }

    public int GetRollRaw()
    {
        return m_iRoll;
    }

    public float GetWheelRate()
    {
        return m_fLapRate;
    }

    private void OnGUI()
    {
        if (bIsShowButton)
        {
            if (m_lBtnBG != null)
                m_lBtnBG.draw();

            drawButton(eBikeButton.L_UP);
            drawButton(eBikeButton.L_LEFT);
            drawButton(eBikeButton.L_RIGHT);
            drawButton(eBikeButton.L_DOWN);
            drawButton(eBikeButton.R_RIGHT);
            drawButton(eBikeButton.R_UP);
            drawButton(eBikeButton.R_LEFT);
            drawButton(eBikeButton.R_DOWN);
        }

        if (bIsShowInfo)
        {
            // The white panel starts one padding left of and above the stem caption and reaches
            // the right edge of the speed value plus one padding. On a 1000-wide screen the
            // padding is 10 and the width is 770 - 270 + 20 = 520; the height covers both rows
            // down to the screen bottom.
            int x = (int)labelStemText.Rect.x;
            int y = (int)labelStemText.Rect.y;
            int padding = (int)(Screen.width*0.01f);
            GUI.DrawTexture(new Rect(x - padding, y - padding, labelSpeed.Rect.xMax - labelStemText.Rect.x + padding * 2, labelSpeedText.Rect.yMax - y + padding), m_bg);
            labelStemText.draw();
            labelBreakText.draw();
            labelWheelCountText.draw();
            labelSpeedText.draw();

            labelStem.draw();
            labelBreak.draw();
            labelWheelCount.draw();
            labelSpeed.draw();
        }
    }

    void drawButton(eBikeButton eBtn)
    {
        int iIndex = (int)eBtn;
        // Style and rectangle arrays are indexed relative to L_UP. A HIDE style skips both the hit
        // test and the drawing.
        int iButtonStyleIndex = iIndex - (int)eBikeButton.L_UP;
        if (eBtnStyle.HIDE == m_eCurrentBtnStyles[iButtonStyleIndex])
            return;

        // The transparent style turns the button into an invisible hit area, and a click latches
        // the button just as a sensor press does.
        if (GUI.Button(m_rBtns[iButtonStyleIndex], string.Empty, m_transStyle))
        {
            m_eDownButton = eBtn;
            m_bButtonsDown[iIndex] = true;
        }

        if(iButtonStyleIndex >= 0 && iButtonStyleIndex < m_eCurrentBtnStyles.Length)
        {
            // The style value picks the texture slot, and nothing is drawn while that texture is
            // still loading.
            int iBtnIndex = (int)m_eCurrentBtnStyles[iButtonStyleIndex];
            if (m_bButtonsDown[iIndex])
            {
                if (null != m_btnTexHovers[iBtnIndex])
                    GUI.DrawTexture(m_rBtns[iButtonStyleIndex], m_btnTexHovers[iBtnIndex]);
            }
            else
            {
                if (null != m_btnTexNormals[iBtnIndex])
                    GUI.DrawTexture(m_rBtns[iButtonStyleIndex], m_btnTexNormals[iBtnIndex]);
            }
        }
    }
 
    public bool IsButtonInfoEnabled()
    {
        return bIsShowButton;
    }

    public void enabledButtonInfo(bool bIsEnabled)
    {
        bIsShowButton = bIsEnabled;
    }

    public void enabledStatusInfo(bool bIsEnabled)
    {
        bIsShowInfo = bIsEnabled;
    }

    /// <summary>
    /// Only an enum value at or past the end of the table is rejected and logged.
    /// </summary>
    public void setButtonID(eBikeButton eBtn, int iID)
    {
        int iButtonIndex = (int)eBtn;
        if (iButtonIndex < this.m_iEBikeButtonValues.Length)
        {
            Debug.Log("~~~ set " + eBtn + " " + iID);
            this.m_iEBikeButtonValues[iButtonIndex] = iID;
        }
        else
        {
            Debug.Log("!!!!! fail set " + eBtn + " " + iID);
        }
    }

    /// <summary>
    /// Uses the same offset from L_UP as drawButton; only an offset at or past the end of the style
    /// array is rejected.
    /// </summary>
    public void setButtonStyle(eBikeButton eBtn, eBtnStyle eStyle)
    {
        int iButtonIndex = (int)eBtn - (int)eBikeButton.L_UP;
        if (iButtonIndex < this.m_eCurrentBtnStyles.Length)
        {
            Debug.Log("~~~ set style " + eBtn + " " + eStyle);
            this.m_eCurrentBtnStyles[iButtonIndex] = eStyle;
        }
        else
        {
            Debug.Log("!!!!! fail set " + eBtn + " " + eStyle);
        }
    }

    /// <summary>
    /// Default pictures: the first four slots get the arrow styles, the next two RU_None and
    /// RL_None, and the last two YES and BACK. Awake calls this right after creating the array.
    /// </summary>
    public void resetBtnStyleEnum()
    {
        m_eCurrentBtnStyles[0] = eBtnStyle.UP;
        m_eCurrentBtnStyles[1] = eBtnStyle.LEFT;
        m_eCurrentBtnStyles[2] = eBtnStyle.RIGHT;
        m_eCurrentBtnStyles[3] = eBtnStyle.DOWN;
        m_eCurrentBtnStyles[4] = eBtnStyle.RU_None;
        m_eCurrentBtnStyles[5] = eBtnStyle.RL_None;
        m_eCurrentBtnStyles[6] = eBtnStyle.YES;
        m_eCurrentBtnStyles[7] = eBtnStyle.BACK;
    }

    /// <summary>
    /// Saves the eight mapped sensor numbers and the current steering range, truncated to whole
    /// numbers, under the bike id. The brake range is always written as the fixed pair 0 and 100.
    /// </summary>
    public void SavePersistData()
    {
        BikeCalibratePersist pkPersist = new BikeCalibratePersist();
        pkPersist.m_iBtnLUpID = this.getEBikeButtonValue(eBikeButton.L_UP);
        pkPersist.m_iBtnLLeftID = this.getEBikeButtonValue(eBikeButton.L_LEFT);
        pkPersist.m_iBtnLRightID = this.getEBikeButtonValue(eBikeButton.L_RIGHT);
        pkPersist.m_iBtnLDownID = this.getEBikeButtonValue(eBikeButton.L_DOWN);
        pkPersist.m_iBtnRUpID = this.getEBikeButtonValue(eBikeButton.R_UP);
        pkPersist.m_iBtnRLeftID = this.getEBikeButtonValue(eBikeButton.R_LEFT);
        pkPersist.m_iBtnRRightID = this.getEBikeButtonValue(eBikeButton.R_RIGHT);
        pkPersist.m_iBtnRDownID = this.getEBikeButtonValue(eBikeButton.R_DOWN);

        pkPersist.m_iMinSteering = (int)m_fMinStemValue;
        pkPersist.m_iMaxSteering = (int)m_fMaxStemValue;
        pkPersist.m_iMinLeftBreak = 0;
        pkPersist.m_iMaxLeftBreak = 100;

        pkPersist.Save(Main.g_pkMyBikeSystem.GetBikeID());
    }

    /// <summary>
    /// Applies the saved calibration for the connected bike's id if one loads. Otherwise only the
    /// steering range returns to 200..400, and the button table keeps its current ids. Returns true
    /// in both branches.
    /// </summary>
    public bool loadPersistData()
    {
        BikeCalibratePersist pkPersist = new BikeCalibratePersist();

        string bikeID = Main.g_pkMyBikeSystem.GetBikeID();
        Debug.Log("Begin Calibrate addr: " + bikeID);

        if (pkPersist.Load(bikeID))
        {
            this.SetStemCalibrateValue(pkPersist.m_iMinSteering, pkPersist.m_iMaxSteering);
            this.SetLBreakCalibrateValue(pkPersist.m_iMinLeftBreak, pkPersist.m_iMaxLeftBreak);
            this.setButtonID(eBikeButton.L_UP, pkPersist.m_iBtnLUpID);
            this.setButtonID(eBikeButton.L_LEFT, pkPersist.m_iBtnLLeftID);
            this.setButtonID(eBikeButton.L_RIGHT, pkPersist.m_iBtnLRightID);
            this.setButtonID(eBikeButton.L_DOWN, pkPersist.m_iBtnLDownID);
            this.setButtonID(eBikeButton.R_UP, pkPersist.m_iBtnRUpID);
            this.setButtonID(eBikeButton.R_LEFT, pkPersist.m_iBtnRLeftID);
            this.setButtonID(eBikeButton.R_RIGHT, pkPersist.m_iBtnRRightID);
            this.setButtonID(eBikeButton.R_DOWN, pkPersist.m_iBtnRDownID);

            Debug.Log("L_UP " + pkPersist.m_iBtnLUpID +
                "\nL_LEFT " + pkPersist.m_iBtnLLeftID +
                "\nL_RIGHT " + pkPersist.m_iBtnLRightID +
                "\nL_DOWN " + pkPersist.m_iBtnLDownID +
                "\nR_UP " + pkPersist.m_iBtnRUpID +
                "\nR_LEFT " + pkPersist.m_iBtnRLeftID +
                "\nR_RIGHT " + pkPersist.m_iBtnRRightID +
                "\nR_DOWN " + pkPersist.m_iBtnRDownID);

            return true;
        }
        else
        {
            // default value without saving
            this.SetStemCalibrateValue(200, 400);
            return true;
        }
    }

    void OnDestroy()
    {
        // Awake creates all eight labels together, so a null first label means none exist.
        if (labelStemText == null)
            return;

        labelStemText.Destroy();
        labelBreakText.Destroy();
        labelWheelCountText.Destroy();
        labelSpeedText.Destroy();

        labelStem.Destroy();
        labelBreak.Destroy();
        labelWheelCount.Destroy();
        labelSpeed.Destroy();
    }

    #region ENUM
    /// <summary>
    /// Values double as texture slots: HIDE is 0 and has no texture, UP through RU_None are 1..8,
    /// and NUM equals the texture arrays' length of 9.
    /// </summary>
    public enum eBtnStyle
    {
        HIDE = 0,
        UP,
        DOWN,
        LEFT,
        RIGHT,
        YES,
        BACK,
        RL_None,
        RU_None,
        NUM,
    }
    enum eEventID
    {
        NO_EVENT = 0,
        LINK_SUCCESS,
        LINK_FAIL,
        LINK_LOST,
        SENSER_INPUT,
        NUM,
    };
    #endregion
}
