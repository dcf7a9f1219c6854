/*
 * Walks the user through mapping the eight bike buttons in eBikeButton order, asking for each
 * physical button to be pressed twice. PreLoad builds the labels and per-step prompt strings from
 * GUIManager layout data. Update reads Main.g_bikeInput every frame and advances m_iState only
 * when the second press matches the first. Once all eight are confirmed, the IDs are written to
 * Main.g_bikeInput, and the BIKE_CALIBRATE GUI is enabled and given them as a
 * BikeCalibratePersist.
 */
using UnityEngine;

public class GUIInputCorrection : GUIBase
{
	/// <summary>
	/// Indexes into the GUIData array, so the order must match that data; NUM is the minimum array
	/// length PreLoad requires.
	/// </summary>
	private enum eGUIName
	{
		TEXT0 = 0,
		TEXTBG,
		TEXT_CLICK,
		TEXT_COMFIRM,
		BTN0,
		BTN1,
		BTN2,
		BTN3,
		BTN4,
		BTN5,
		BTN6,
		BTN7,
		BG,
		BTN_BG,
		NUM,
	}

	private bool bIsDone = false;
	private GUILabel[] m_lBtns = null;
	private GUILabel m_lComment = null;
	private GUILabel m_lCommentBg = null;
	private GUILabel m_lCommentClick = null;
	private GUILabel m_lCommentComfirm = null;
	private GUILabel m_lBGL = null;
	private GUILabel m_lBGR = null;
	private int m_iState = 0;
	private int[] m_iBtns = null;
	private int m_iStemValue = 0;
	private bool m_bComfirm = false;
	private string[] m_zCommands = null;

	public GUIInputCorrection() : base()
	{
	}
	
	void Start ()
	{
	}

	public override void PreLoad ()
	{
		base.Awake ();
		
		GUIData[] kGUIsData = GUIManager.getGUIData(m_eType);
		if (kGUIsData != null && kGUIsData.Length >= (int)eGUIName.NUM)
        {
        	// Indexed by eBikeButton so m_iState selects the label of the button being mapped;
        	// BTN0 to BTN7 fill L_UP through R_RIGHT.
        	m_lBtns = new GUILabel[(int)eBikeButton.NUM];
			m_lBtns[(int)eBikeButton.L_UP] = new GUILabel(kGUIsData[(int)eGUIName.BTN0], m_eType);
			m_lBtns[(int)eBikeButton.L_DOWN] = new GUILabel(kGUIsData[(int)eGUIName.BTN1], m_eType);
			m_lBtns[(int)eBikeButton.L_LEFT] = new GUILabel(kGUIsData[(int)eGUIName.BTN2], m_eType);
			m_lBtns[(int)eBikeButton.L_RIGHT] = new GUILabel(kGUIsData[(int)eGUIName.BTN3], m_eType);
			m_lBtns[(int)eBikeButton.R_UP] = new GUILabel(kGUIsData[(int)eGUIName.BTN4], m_eType);
			m_lBtns[(int)eBikeButton.R_DOWN] = new GUILabel(kGUIsData[(int)eGUIName.BTN5], m_eType);
			m_lBtns[(int)eBikeButton.R_LEFT] = new GUILabel(kGUIsData[(int)eGUIName.BTN6], m_eType);
			m_lBtns[(int)eBikeButton.R_RIGHT] = new GUILabel(kGUIsData[(int)eGUIName.BTN7], m_eType);
			{
				int i = (int)eGUIName.TEXT0;
				// Each content index of the TEXT0 entry becomes one prompt, so m_zCommands[k] is
				// the text shown while step k is pending.
				int[] izIndex = kGUIsData[i].iContentIndexes;
				m_zCommands = new string[izIndex.Length];
				m_lComment = new GUILabel(kGUIsData[i], m_eType);
				m_lComment.Color = GUIManager.cBlockColor;
				m_lCommentBg = new GUILabel(kGUIsData[(int)eGUIName.TEXTBG], m_eType);
				for (int j = 0; j < izIndex.Length; j++)
					m_zCommands[j] = Language.getString(izIndex[j]);
			}
			m_lCommentClick = new GUILabel(kGUIsData[(int)eGUIName.TEXT_CLICK], m_eType);
			m_lCommentComfirm = new GUILabel(kGUIsData[(int)eGUIName.TEXT_COMFIRM], m_eType);
			m_lBGL = new GUILabel(kGUIsData[(int)eGUIName.BG], m_eType);
			m_lBGR = new GUILabel(kGUIsData[(int)eGUIName.BTN_BG], m_eType);
        }
	}
	
	void OnEnable() 
	{
		m_iState = (int)eBikeButton.L_UP;
		// A fresh array and no pending press on each enable, so earlier input is dropped.
		// m_bComfirm and m_iStemValue are not reset here.
		m_iBtns = new int[(int)eBikeButton.NUM];
		Main.g_bikeInput.GetButtonValue();
		Main.g_bikeInput.enabledButtonInfo(false);
	}
	
	void Update()
	{
	    if (!bIsDone)
	    {
	    	int iNowValue = Main.g_bikeInput.GetButtonValue();
	    	// A reading of -1, or one equal to m_iStemValue, which this class leaves at 0, is not
	    	// taken as a press.
	    	if (iNowValue != -1 && m_iStemValue != iNowValue)
	    	{
            	// Example: at L_UP, pressing ID 5 stores 5 and waits for confirmation. Pressing 5
            	// again moves to L_DOWN and shows its prompt. Pressing 7 instead keeps the step at
            	// L_UP, and the next press overwrites the stored 5.
            	if (!m_bComfirm)
            	{
					m_iBtns[m_iState] = iNowValue;
					m_bComfirm = true;
            	}
            	else
            	{
					if (m_iBtns[m_iState] == iNowValue)
	            		m_iState ++;
            		m_bComfirm = false;
            		// Reaching m_iBtns.Length means every button has been confirmed.
            		if (m_iState != m_iBtns.Length)
						m_lComment.Text = m_zCommands[m_iState];
					else
					{
						//設定數值
						Main.g_bikeInput.setButtonID(eBikeButton.L_UP, m_iBtns[(int)eBikeButton.L_UP]);
						Main.g_bikeInput.setButtonID(eBikeButton.L_DOWN, m_iBtns[(int)eBikeButton.L_DOWN]);
						Main.g_bikeInput.setButtonID(eBikeButton.L_LEFT, m_iBtns[(int)eBikeButton.L_LEFT]);
						Main.g_bikeInput.setButtonID(eBikeButton.L_RIGHT, m_iBtns[(int)eBikeButton.L_RIGHT]);
						Main.g_bikeInput.setButtonID(eBikeButton.R_UP, m_iBtns[(int)eBikeButton.R_UP]);
						Main.g_bikeInput.setButtonID(eBikeButton.R_DOWN, m_iBtns[(int)eBikeButton.R_DOWN]);
						Main.g_bikeInput.setButtonID(eBikeButton.R_LEFT, m_iBtns[(int)eBikeButton.R_LEFT]);
						Main.g_bikeInput.setButtonID(eBikeButton.R_RIGHT, m_iBtns[(int)eBikeButton.R_RIGHT]);
						GUIManager.getInstance.enableGUI(eGUIType.BIKE_CALIBRATE);
						GUIBikeCalibrate kGUIServerSelect = GUIManager.getInstance.getGUI(eGUIType.BIKE_CALIBRATE) as GUIBikeCalibrate;
						if (null != kGUIServerSelect)
						{
							BikeCalibratePersist kPersist = new BikeCalibratePersist();
							kPersist.m_iBtnLUpID = m_iBtns[(int)eBikeButton.L_UP];
							kPersist.m_iBtnLLeftID = m_iBtns[(int)eBikeButton.L_LEFT];
							kPersist.m_iBtnLRightID = m_iBtns[(int)eBikeButton.L_RIGHT];
							kPersist.m_iBtnLDownID = m_iBtns[(int)eBikeButton.L_DOWN];
							kPersist.m_iBtnRUpID = m_iBtns[(int)eBikeButton.R_UP];
							kPersist.m_iBtnRLeftID = m_iBtns[(int)eBikeButton.R_LEFT];
							kPersist.m_iBtnRRightID = m_iBtns[(int)eBikeButton.R_RIGHT];
							kPersist.m_iBtnRDownID = m_iBtns[(int)eBikeButton.R_DOWN];
		                    kGUIServerSelect.setData(kPersist);
						}
					}
            	}
	    	}
	    }
		checkBikeInput();	    		    
	}

	private void OnGUI()
	{
		m_lBGL.draw();
		m_lBGR.draw();
		// The confirm prompt shows between the two presses and the click prompt otherwise; only
		// the current button's label is drawn.
		if (m_bComfirm)
			m_lCommentComfirm.draw();
		else
			m_lCommentClick.draw();
		m_lCommentBg.draw();
		m_lComment.draw();
		m_lBtns[m_iState].draw();
		setGUIFocus(false);
    }

	void OnDisable()
	{
		// Every label is destroyed and nulled here, and OnGUI draws them without null checks, so
		// PreLoad has to rebuild them before the GUI is enabled again.
		if (m_lBtns != null)
		{
			for (int i = 0; i < m_lBtns.Length; i++)
				destroyGUILabel(ref m_lBtns[i]);
			m_lBtns = null;
		}
		destroyGUILabel(ref m_lComment);
		destroyGUILabel(ref m_lCommentBg);
    	destroyGUILabel(ref m_lCommentClick);
    	destroyGUILabel(ref m_lCommentComfirm);
		destroyGUILabel(ref m_lBGL);
		destroyGUILabel(ref m_lBGR);
		m_zCommands = null;
	}

	private void onClick(int iUtilityFeedBack)
	{
		setControlIndex(iUtilityFeedBack);
	}
}
