/*
 * Steering calibration screen. OnGUI advances one step each time R_RIGHT reads as pressed: it
 * first records the lowest raw stem-lean reading as the left limit, then the highest as the right
 * limit, then shows a completion image. When the right-limit step ends, the range is applied to
 * the bike input and saved in a BikeCalibratePersist keyed by the bike ID, with the brake range
 * fixed at 0 to 100. PreLoad must build the labels before the screen draws, and disableClear
 * destroys them.
 */
using UnityEngine;

public class GUIBikeCalibrate : GUIBase
{
	/// <summary>
	/// These values also index the message table: after advancing, the text shown is m_ariMsg[2]
	/// for the right limit and m_ariMsg[4] for completion, so the table needs at least five
	/// entries.
	/// </summary>
	private enum EProcedure
	{
		NONE,
		STEER_LEFT_LIMIT,
		STEER_RIGHT_LIMIT,
		LEFT_BREAK_LIMIT,
		COMPLETE,
		NUM_PROCEDURE,
	}

	private BikeCalibratePersist m_pkPersist = null;
	private EProcedure		m_eProcedure = EProcedure.NONE;
	private int[]			m_ariMsg = null;

	private GUIPartBg		m_lBg = null;
	private GUILabel		m_lText = null;
	private GUILabel		m_lTextBg = null;

	private GUILabel		m_lImgRight = null;
	private GUILabel		m_lImgLeft = null;
	private GUILabel		m_lImgCenter = null;

	//	Calibrate datas
	int m_iMinSteering	= 9999;
	/// <summary>
	/// The minimum starts at 9999 and the maximum at -9999 so that the first real reading replaces
	/// each.
	/// </summary>
	int m_iMaxSteering	= -9999;

	int m_iMinLeftBreak	= 9999;
	int m_iMaxLeftBreak = -9999;

	/// <summary>
	/// This order must match the GUIData array returned for BIKE_CALIBRATE, and PreLoad requires at
	/// least NUM (6) entries.
	/// </summary>
	private enum eGUIName
	{
        TEXT,
        TEXTBG,
		IMG_LEFT,
		IMG_RIGHT,
		BG,
		IMG_CENTER,
		NUM,
	}

	public GUIBikeCalibrate()
{
	}

	public void setData(BikeCalibratePersist pkPersist)
    {
		// A null argument keeps any persist set earlier; if none was ever set, a new one is built
		// at save time.
		if(pkPersist != null)
			m_pkPersist = pkPersist;
	}

	void OnEnable()
{
		// Each enable restarts at the left-limit step.
		m_eProcedure = EProcedure.STEER_LEFT_LIMIT;

		Main.g_bikeInput.enabledButtonInfo(false);
	}

	public override void PreLoad ()
	{
		m_eType = eGUIType.BIKE_CALIBRATE;
		base.Awake ();

		GUIData[] datas = GUIManager.getGUIData (m_eType);

		// With too few data entries, no labels are created.
		if (datas != null && datas.Length >= (int)eGUIName.NUM) {
			m_ariMsg = datas [(int)eGUIName.TEXT].iContentIndexes;

			m_lBg = new GUIPartBg (datas [(int)eGUIName.BG], eGUIType.NUM);
            
			//	Attention
			m_lText = new GUILabel (datas [(int)eGUIName.TEXT], eGUIType.NUM);
			m_lText.Color = GUIManager.cBlockColor;

			m_lTextBg = new GUILabel (datas [(int)eGUIName.TEXTBG], eGUIType.NUM);


			m_lImgLeft = new GUILabel (datas [(int)eGUIName.IMG_LEFT], eGUIType.NUM);
			m_lImgRight = new GUILabel (datas [(int)eGUIName.IMG_RIGHT], eGUIType.NUM);
			m_lImgCenter = new GUILabel (datas [(int)eGUIName.IMG_CENTER], eGUIType.NUM);

		}
	}

	public override void disableClear()
	{
		destroyGUIPartBg( ref m_lBg);

		//	Attention
		destroyGUILabel(ref m_lText);

        destroyGUILabel(ref m_lTextBg);

		destroyGUILabel(ref m_lImgLeft);
		destroyGUILabel(ref m_lImgRight);
		destroyGUILabel(ref m_lImgCenter);
	}

	void Update()
	{
	}

	protected override void OnCancelPushed()
	{   
        BikeCalibratePersist kPersist = new BikeCalibratePersist();

        // A fresh load tests whether this bike already has a saved calibration. Leaving is allowed
        // only then; otherwise string 820 asks the rider to finish the first calibration.
        if (kPersist.Load(Main.g_pkMyBikeSystem.GetBikeID()))
        {
            GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
        }
        else
        {
            GUIManager.showMessage(Language.getString(820, "尚未完成第一次校正程序, 請依提示進行校正"));
        }
	}

	void OnGUI()
	{
		if(m_lBg != null)
			m_lBg.draw();

        if (m_lTextBg != null)
            m_lTextBg.draw();

		//	Attention
		if(m_lText != null)
			m_lText.draw();

		// Read once per OnGUI call and shared by whichever step is active.
		bool bIsRButtonPushed = Main.g_bikeInput.GetButton( eBikeButton.R_RIGHT );

		int iSensorValue = 0;
		switch(m_eProcedure)
		{
		case EProcedure.STEER_LEFT_LIMIT:
			{
				//	get value
				iSensorValue = Main.g_bikeInput.GetStemLeanRaw();

				//	draw
				if(m_lImgLeft != null)
					m_lImgLeft.draw();

				//	set new value
				if( iSensorValue != 0 && iSensorValue < m_iMinSteering)
				{
					// A reading of 0 is skipped, so only nonzero values can set the left limit:
					// readings 512, 0, 280 give 280.
					m_iMinSteering = iSensorValue;
				}

				if(bIsRButtonPushed)
				{
					//	Next
					m_eProcedure = EProcedure.STEER_RIGHT_LIMIT;
					m_lText.Text = Language.getString(m_ariMsg[(int)m_eProcedure]);

					Debug.Log("m_iMinSteering "+m_iMinSteering);
					Debug.Log(" ------- STEER_RIGHT_LIMIT ----------");
				}
			}
			break;
		case EProcedure.STEER_RIGHT_LIMIT:
			{
				iSensorValue = Main.g_bikeInput.GetStemLeanRaw();

				if(m_lImgRight != null)
					m_lImgRight.draw();

				//	set new value
				if( iSensorValue > m_iMaxSteering)
				{
					// Unlike the left step, 0 is not skipped here: readings 700, 900, 850 give
					// 900.
					m_iMaxSteering = iSensorValue;
				}

				if(bIsRButtonPushed)
				{
					Debug.Log("m_iMaxSteering "+m_iMaxSteering);
					//	Next
					m_eProcedure = EProcedure.COMPLETE;
					m_lText.Text = Language.getString(m_ariMsg[(int)m_eProcedure]);

					Debug.Log(" ------- COMPLETE ------- ");

					// The recorded range becomes live on the bike input before it is saved.
					Main.g_bikeInput.SetStemCalibrateValue(m_iMinSteering, m_iMaxSteering);
					// The brake range passed here is the same 0 and 100 that get saved.
					Main.g_bikeInput.SetLBreakCalibrateValue(0, 100);

					// A persist from setData keeps its button IDs and only gets new ranges, while
					// a new one copies the current button mapping.
					if(m_pkPersist == null)
					{
						m_pkPersist = new BikeCalibratePersist();

						m_pkPersist.m_iBtnLUpID		= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.L_UP );
						m_pkPersist.m_iBtnLLeftID	= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.L_LEFT );
						m_pkPersist.m_iBtnLRightID	= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.L_RIGHT );
						m_pkPersist.m_iBtnLDownID	= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.L_DOWN );
						m_pkPersist.m_iBtnRUpID		= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.R_UP );
						m_pkPersist.m_iBtnRLeftID	= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.R_LEFT );
						m_pkPersist.m_iBtnRRightID	= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.R_RIGHT );
						m_pkPersist.m_iBtnRDownID	= (int)Main.g_bikeInput.getEBikeButtonValue( eBikeButton.R_DOWN );
					}

					m_pkPersist.m_iMinSteering	= m_iMinSteering;
					m_pkPersist.m_iMaxSteering	= m_iMaxSteering;
					m_pkPersist.m_iMinLeftBreak	= 0;
					m_pkPersist.m_iMaxLeftBreak	= 100;
					
					// Saved under the current bike ID, which OnCancelPushed loads to decide
					// whether leaving is allowed.
					m_pkPersist.Save(Main.g_pkMyBikeSystem.GetBikeID());
				}
			}
			break;
		case EProcedure.COMPLETE:
		{
				if(m_lImgCenter != null)
					m_lImgCenter.draw();

				// Another R_RIGHT press on the completion step leaves the screen.
				if(bIsRButtonPushed)
				{
					finish(0);
				}
			}
			break;
		default:
			break;
		}
	}

	private void finish(int iUtilityFeedback)
	{
		// Removes the component found by the type name "BikeCalibrate" on this GameObject, then
		// returns to login.
		Destroy( gameObject.GetComponent( "BikeCalibrate" ) );
		//	Let someone interrupted
		GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
	}

}
