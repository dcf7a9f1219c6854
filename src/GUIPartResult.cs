/*
 * Shows the end-of-stage result panel: score rows slide in, then medals, burned calories and a
 * mission stamp animate in turn, and finally the action buttons appear. showResult must run first;
 * it fills the local score table, builds the layout on its first call and sends the game-over
 * message. setScore later overwrites the table with the server result and releases the numbers; if
 * it has not arrived 2.5 seconds after showResult, draw releases them with local values. draw is
 * called on every GUI pass and drives the sequence through the step fields and two coroutines,
 * each stage starting only after the previous one reaches its END state. isRunOver and Result
 * expose whether the sequence has finished and which action was picked.
 */
using UnityEngine;
using System.Collections;

public class GUIPartResult : GUIBase {	
	
	const float MISSIONRESULT_START_SCALE_VALUE = 20.0f;	// Start mission result scale value
	const float MISSIONRESULT_START_SHOW_VALUE = 10.0f;		// Start mission result show value
	const float MISSIONRESULT_SCALE_SPEED = 10.0f;			// Mission result scale speed

    /// <summary>
    /// Button results start at 100, so AGAIN is 101 and NEXT is 102.
    /// </summary>
    public enum EResult
    {
        NONE = 0,
        EXIT = 100,
        AGAIN,
        NEXT
    }
    /// <summary>
    /// Positions in the PART_RESULT GUI data array: medal bases at 0-2, medal icons at 3-5, fail
    /// and success buttons with their words at 6-15, background at 16 and the five score row images
    /// at 17-21; later entries are reached by counting on in showResult.
    /// </summary>
    private enum eGUIName
    {
		MedalBase1=0,MedalBase2,MedalBase3,
		MedalIcon1,MedalIcon2,MedalIcon3,
        FAIL_BACK_ICON,
        FAIL_BACK_WORD,
        FAIL_AGAIN_ICON,
        FAIL_AGAIN_WORD,
        OK_BACK_ICON,
        OK_BACK_WORD,
        OK_AGAIN_ICON,
        OK_AGAIN_WORD,
        OK_NEXT_ICON,
        OK_NEXT_WORD,
        BG,
        HSCORE,
        SCORE,
        KILLS,
        STAR,
        GOLD,
        NUM
    }
    /// <summary>
    /// Row order shared by iTotalScores, m_numLabs, m_rLabs and m_texLabs.
    /// </summary>
    private enum eScoreType
    {
        HScore,
        Score,
        Kills,
        Star,
        iGold,
        NUM
    }

	/// <summary>
	/// Target rect of each score row; m_rNowLabs holds the current, sliding rect of the same row.
	/// </summary>
	private Rect[]				m_rLabs;
	private Rect[]				m_rNowLabs;
	private Texture2D[]			m_texLabs;
	private GUIPartNumber[]		m_numLabs;
    private GUILabelMover       m_labBg;
	
	/// <summary>
	/// Filled by showResult from the local game state and partly overwritten by setScore, so it
	/// must exist before setScore runs.
	/// </summary>
	private int[]				iTotalScores;
	
	/// <summary>
	/// Number of score rows already revealed; m_fNextStep is when the next one appears, 0.5 seconds
	/// apart.
	/// </summary>
	private int		m_iStep	= 0;
	private const float m_cMoveTime = 0.5f;
	private float	m_fNextStep	= 0;
	
	private bool		m_bRunOver = false;
	private bool		m_bResData = false;
	private EResult		m_eResult;
	
	/// <summary>
	/// Deadline after which draw shows the numbers without waiting for the server result.
	/// </summary>
	private float m_fResTimeLimit = 0;
	/// <summary>
	/// Medal count from the server result; sets how many medals UpdateMedalsCoroutine stamps.
	/// </summary>
	private int m_iMedalNum = 0;
	private Rect[]				m_rMedals;
	private Texture2D			m_texMedal;

	private float m_missionResultScale;			// Mission result scale
	private Rect m_missionResultRect;			// Rect.
	private Texture2D m_missionResultTexture;	// Texture

	private GUILabel[]			m_lblMedalBases = new GUILabel[3];
	/// <summary>
	/// Per-medal draw scale: 0 hides the medal, exactly 1 draws it plainly, any other value draws
	/// it scaled around its center.
	/// </summary>
	private float[] m_fMedalScale = new float[3];
	/// <summary>
	/// Calorie digits, most significant first, each an index into m_blueCalDigits.
	/// </summary>
	private int[] m_iCalDigits = new int[3];
	private Texture2D[] m_blueCalDigits = new Texture2D[10];
	
	private enum eShowMedalStep
	{
		INITIAL,
		ANIMATION,
		END
	}
	private eShowMedalStep m_eShowMedalStep;
	private GUILabel m_lblCalText;
	private Rect m_calDigitRect;
	private enum eCalorieStep
	{
		INITIAL,
		DELAY,
		ANIMATION,
		END
	}
	private eCalorieStep m_eShowCaloriesStep;
	private const int MAX_CALORIE_DIGIT = 3;
	private const float CALORIE_DIGIT_INTERVAL = 50.0F;

	GUILabel[]                  m_lblActions;
    GUIButton[]                 m_btnActionIcons;

    /// <summary>
    /// Fills the shared game-over message with kills, local score, finish flag and calories, then
    /// sends it; draw later reads btFinished back to pick the completed or failed sound.
    /// </summary>
    private void sendScore(bool bAccomplished)
    {
         NetProtocol.kC2G_GameOver.usKills = (ushort)GameManager.GetInstance().GetShootDown();
         NetProtocol.kC2G_GameOver.uiScore = (uint)iTotalScores[(int)eScoreType.Score];
         if (bAccomplished)
              NetProtocol.kC2G_GameOver.btFinished = 1;
         else
              NetProtocol.kC2G_GameOver.btFinished = 0;

         NetProtocol.kC2G_GameOver.uiKCal = (uint)GameManager.GetInstance().GetBurnedCalories();
         Main.m_kNetBase.SendGameMessage(NetProtocol.kC2G_GameOver);
    }
	
	public void showResult(bool bAccomplished, bool bStretch) {

        // High score and gold start at 0 until setScore fills them; the Star row takes the game's
        // gold count.
        iTotalScores = new int[(int)eScoreType.NUM];
        iTotalScores[(int)eScoreType.HScore] = 0;
        iTotalScores[(int)eScoreType.Score] = GameManager.GetInstance().GetScore();
        iTotalScores[(int)eScoreType.Kills] = GameManager.GetInstance().GetShootDown();
		iTotalScores[(int)eScoreType.Star] = GameManager.GetInstance().GetGold();
        iTotalScores[(int)eScoreType.iGold] = 0;

		// Restart the sequence: no rows shown, first row due in 0.5 seconds, server data pending
		// with a 2.5 second fallback, no action chosen.
		m_iStep			= 0;
		m_fNextStep		= Time.time + m_cMoveTime;
		m_bRunOver		= false;
		m_bResData		= false;
		m_fResTimeLimit = Time.time+2.50f;
		m_eResult 		= EResult.NONE;

        int iHeight = Screen.height;
		// Later calls reuse the layout from the first call: only the stamp scale, row positions
		// and numbers are reset, so textures, medals and buttons chosen then stay.
		if (null != m_rLabs) {
			m_missionResultScale = MISSIONRESULT_START_SCALE_VALUE;
			for (int i = 0; i < m_rNowLabs.Length; ++i) {
				// Rows start just below the screen bottom and slide up in draw.
				m_rNowLabs[i].y = iHeight;
			}
			for (int i = 0; i < iTotalScores.Length; ++i) {
				m_numLabs[i].setGold(iTotalScores[i],true);
			}
		}
		else {

            GUIData[] kGUIDatas = GUIManager.getGUIData(eGUIType.PART_RESULT);
            if (null != kGUIDatas && kGUIDatas.Length >= 27)
            {
				if( bStretch ) {
					kGUIDatas = GUIManager.StretchGUIData( eGUIType.PART_RESULT, bStretch );
				}
				
                m_labBg = new GUILabelMover(kGUIDatas[(int)eGUIName.BG], eGUIType.NUM);
                m_labBg.setMoveShow(Screen.width, m_labBg.getToY(), m_cMoveTime);

                int iRectSum = 5;
				m_rLabs = new Rect[iRectSum];
				m_rNowLabs = new Rect[iRectSum];
				m_texLabs = new Texture2D[iRectSum];
				m_numLabs = new GUIPartNumber[iRectSum];

                // Counting on from HSCORE: 17-21 give the five row rects and textures, 22-26 the
                // five number displays, 27 the mission stamp rect, 28 the calorie label and 29 the
                // calorie digit rect.
                int iCount = (int)eGUIName.HSCORE;
                for (int i = 0; i < m_rLabs.Length; ++i)
                {
                    m_rLabs[i] = kGUIDatas[iCount].rect;
                    m_rNowLabs[i] = new Rect(m_rLabs[i].x, iHeight, m_rLabs[i].width, m_rLabs[i].height);

                    // setResultTex stores each texture in slot i; draw skips a row image while its
                    // slot is still null.
                    GUIManager.GetTexture(eResourceType.GUI_TEXTURE, kGUIDatas[iCount].szImageName, setResultTex, i, eGUIType.NUM);
                    ++iCount;
                }
				for (int i = 0; i < m_numLabs.Length; ++i)
				{
					m_numLabs[i] = new GUIPartNumber(kGUIDatas[iCount].szImageName, kGUIDatas[iCount].rect,
											kGUIDatas[iCount].szStyleName, 0, true);
					++iCount;
				}
				// Mission result.
				m_missionResultScale = MISSIONRESULT_START_SCALE_VALUE;
				m_missionResultRect = kGUIDatas[iCount].rect;
				// Only a completed mission loads the medal texture; without it DrawMedals is never
				// called, though the medal timing still runs.
				if (bAccomplished) {
					GUIManager.GetTexture (eResourceType.GUI_TEXTURE, "ui_result_complete", setMissionResultTexture, 0, eGUIType.NUM);
					
            		GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "ui_badge2",set_texMedal, 0, eGUIType.NUM);
				} else {
					GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "ui_result_failed", setMissionResultTexture, 0, eGUIType.NUM);
				}
				++iCount;
				m_lblCalText = new GUILabel(kGUIDatas[iCount], eGUIType.NUM);
				++iCount;
				m_calDigitRect = kGUIDatas[iCount].rect;
				// Digit textures 0-9 land in m_blueCalDigits at their own index.
				for (int i = 0; i < 10; ++i)
				{
					string texname = "ui_cal_numb_" + i;
					GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texname, CoroutineSetDigitTexture, i, m_eType);
				}
				// Medal
				iCount = (int)eGUIName.MedalBase1;
				m_rMedals = new Rect[3];
				for (int i = 0; i < m_rMedals.Length; ++i)
				{
					// Medal bases are drawn at half alpha; m_rMedals takes the matching icon rects
					// three entries later.
					m_lblMedalBases[i] = new GUILabel(kGUIDatas[iCount + i], eGUIType.NUM);
					m_lblMedalBases[i].Color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
					m_rMedals[i] = kGUIDatas[iCount + i + 3].rect;
				}
                iCount = 0;
				// make Buttons			
				QuizData stQuizData = DataManager.getQuizData (GameManager.GetInstance().getCurrentLevel+1);
				// A next-stage button is offered only when the mission was accomplished and quiz
				// data exists for the following level.
				if (bAccomplished && stQuizData != null) {
					m_lblActions 		= new GUILabel[3]; 
					m_btnActionIcons 	= new GUIButton[3];
	                iCount 				= (int)eGUIName.OK_BACK_ICON;
	
				}else{
					m_lblActions 		= new GUILabel[2]; 
					m_btnActionIcons 	= new GUIButton[2];
					iCount 				= (int)eGUIName.FAIL_BACK_ICON;
				}
                // Each action uses an icon entry followed by its word entry, so iCount steps by
                // two: 10-15 for three buttons, 6-9 for two.
                for (int i = 0; i < m_lblActions.Length; ++i)
                {
					m_btnActionIcons[i] = new GUIButton(kGUIDatas[iCount], eGUIType.NUM);
	                m_btnActionIcons[i].setOnClick(OnButtonClicked, eSoundID.NONE);
                    m_lblActions[i] = new GUILabel(kGUIDatas[iCount + 1], eGUIType.NUM);
					m_lblActions[i].Color			= GUIManager.cGreenColor;
                    iCount += 2;
                }
				// Control indices carry EResult values, which OnButtonClicked casts back.
				m_btnActionIcons[0].ControlIndex	= (int)EResult.EXIT;
				m_btnActionIcons[1].ControlIndex	= (int)EResult.AGAIN;
				if (bAccomplished && stQuizData != null) {
					m_btnActionIcons[2].ControlIndex = (int)EResult.NEXT;
				}
				
				if( bStretch ) {
					GUIManager.ResetGUIRect (eGUIType.PART_RESULT);
				}
            }
		}
        // Sent on every call, including re-shows.
        sendScore(bAccomplished);
		
		// initialize medal show step
		m_eShowMedalStep = eShowMedalStep.INITIAL;
		// Resetting both states lets draw start the coroutines again on the next run.
		m_eShowCaloriesStep = eCalorieStep.INITIAL;
    }
	
	private void OnButtonClicked(int iUtilityFeedBack)
	{
		// Only records the choice; Result exposes it.
		m_eResult = (EResult)iUtilityFeedBack;
	}
	
	public void DoCancelPushed()
	{
		OnButtonClicked((int)EResult.EXIT);
	}
	
	public void DoMiddlePushed()
	{
		// With three actions the middle one is NEXT, otherwise AGAIN; nothing happens before the
		// buttons are built.
		if (m_lblActions != null)
		{
			if (m_lblActions.Length == 3)
				OnButtonClicked((int)EResult.NEXT);
			else
				OnButtonClicked((int)EResult.AGAIN);
		}
	}
	
	public void DoRUpPushed()
	{
		OnButtonClicked((int)EResult.AGAIN);
	}

    private void setScoreLabs()
    {
        // Releases the number displays to show final values; m_bResData stops the timeout in draw
        // from firing again.
        m_bResData = true;
        m_fResTimeLimit = Time.time;
        for (int i = 0; i < m_numLabs.Length; ++i)
        {
            m_numLabs[i].setGold(iTotalScores[i], false);
        }
    }
	
	public void setScore(NetProtocol.G2C_GameResult kMsg) {
		// Requires showResult to have run, since it writes into iTotalScores.
		PlayerData playerData = Main.getMainPlayerData;

		int iGold = (int)eScoreType.iGold;
		int iHighScore = (int)eScoreType.HScore;
		int iScoreIDx = (int)eScoreType.Score;
		if (null != playerData) {
			// With player data the server total and gold are taken as they are, and the high score
			// comes from the stored score for the current map.
			iTotalScores[iScoreIDx] = (int)kMsg.uiTotalScore;
			iTotalScores[iGold] = kMsg.usGold;
			iTotalScores[iHighScore] = playerData.getScore (playerData.getNowMap ());
		}
		else {
			// Without player data gold is Star plus Kills, e.g. 12 and 30 give 42, and the score
			// only rises to the server total, never drops.
			iTotalScores[iGold] = iTotalScores[(int)eScoreType.Star] + iTotalScores[(int)eScoreType.Kills];
			if (iTotalScores[iScoreIDx] < kMsg.uiTotalScore) {
				iTotalScores[iScoreIDx] = (int)kMsg.uiTotalScore;
			}
		}

		if (null != m_numLabs) {
			m_numLabs[iGold].setGold (iTotalScores [iGold], true);
			m_numLabs[iHighScore].setGold (iTotalScores [iHighScore], true);
			m_numLabs[iScoreIDx].setGold (iTotalScores [iScoreIDx], true);
		}
        m_iMedalNum = kMsg.btMedal;
        
        setScoreLabs();
        Debug.LogWarning("setScore"+kMsg.uiTotalScore+" "+kMsg.usGold+" "+m_iMedalNum);
    }

	private void set_texMedal(Texture2D tex, int iIdx) {
		m_texMedal = tex;
	}

    private void setResultTex(Texture2D tex, int iIdx)
    {
        m_texLabs[iIdx] = tex;
    }
	
	private void setMissionResultTexture(Texture2D texture, int iIndex) {
		m_missionResultTexture = texture;
	}
	private void CoroutineSetDigitTexture(Texture2D texture, int iIndex)
	{
		m_blueCalDigits[iIndex] = texture;
	}

	public void draw()
	{
        if (null != m_labBg)
		    m_labBg.draw();

		for (int i = 0; i < 3; ++i)
		{
			if (null != m_lblMedalBases[i])
			{
				m_lblMedalBases[i].draw();
			}
		}

        if (null != m_texLabs)
        {
            int iCount = 0;
			// Only revealed rows are drawn; each slides up 20-29 pixels per call until it reaches
			// its target y.
			for (int i = 0; i < m_iStep; ++i)
			{
                if (null != m_texLabs[i])
                {
			        GUI.DrawTexture(m_rNowLabs[i], m_texLabs[i]);
                }
                if (m_rNowLabs[i].y > m_rLabs[i].y)
                {
                    m_rNowLabs[i].y = Mathf.Max(m_rNowLabs[i].y - Random.Range(20, 30), m_rLabs[i].y);
                }
				// Numbers appear only once result data is released; iCount counts those that have
				// finished counting.
				if (m_bResData)
				{
					m_numLabs[i].draw();
					if (m_numLabs[i].isRunOver)
						++iCount;
				}
			}
			
			// Later stages wait until all five numbers have finished.
			if (iCount == m_numLabs.Length && m_bResData)
			{
				if (m_eShowMedalStep == eShowMedalStep.INITIAL)
				{
					// The coroutine switches the state to ANIMATION before its first wait, so it
					// is started only once.
					StartCoroutine(UpdateMedalsCoroutine(m_cMoveTime));
				}
				else
				{
					if (m_texMedal != null)
					{
						DrawMedals();
					}
				}
				
				if (m_eShowMedalStep == eShowMedalStep.END)
				{
					if (m_eShowCaloriesStep == eCalorieStep.INITIAL)
					{
						// DELAY is set before the coroutine's first wait, so it starts once;
						// digits are drawn only after the delay.
						StartCoroutine(UpdateCaloriesCoroutine(m_cMoveTime));
					}
					else if (m_eShowCaloriesStep > eCalorieStep.DELAY)
					{
						DrawCalories();
					}
				}
	
				if (m_eShowCaloriesStep == eCalorieStep.END)
				{
					if (m_missionResultTexture != null)
					{
						// The stamp shrinks by 10 per second from 20 and stays hidden until 10, so
						// it appears about one second after the calories end and lands about 0.9
						// seconds later.
						if (m_missionResultScale > 1.0f) {
							m_missionResultScale -= Time.deltaTime * MISSIONRESULT_SCALE_SPEED;
							// On crossing 1 the seal sound plays, the finish flag sent earlier
							// picks the delayed outcome sound, and the clamp to 1 makes this run
							// once.
							if (m_missionResultScale < 1.0f) {
								Main.g_soundManager.PlayOneShot(eSoundID.SEAL, 1.0f);
								if(NetProtocol.kC2G_GameOver.btFinished==1){
									Main.g_soundManager.PlayOneShotDelay(eSoundID.MISSION_COMPLETED, 0.5f, 1.0f);
								}else{
									Main.g_soundManager.PlayOneShotDelay(eSoundID.MISSION_FAILED, 0.5f, 1.0f);
								}
								m_missionResultScale = 1.0f;
								m_bRunOver = true;
							}
						}
			            if (m_missionResultScale <= MISSIONRESULT_START_SHOW_VALUE)
			            {
			                Matrix4x4 matOrg = GUI.matrix;
			                Vector2 vScale = new Vector2(m_missionResultScale, m_missionResultScale);
			                Vector2 vCenter = m_missionResultRect.center;
			                GUIUtility.ScaleAroundPivot(vScale, vCenter);
			                GUI.DrawTexture(m_missionResultRect, m_missionResultTexture);
			                GUI.matrix = matOrg;
			            }
					}
					
					// m_bRunOver is set only in the stamp branch above, so without the stamp
					// texture the buttons stay hidden.
					if (m_bRunOver)
					{
						if (null != m_lblActions)
		                {
		                    for (int i = 0; i < m_lblActions.Length; ++i)
		                    {
		                        if (null != m_lblActions[i])
		                        {
		                            m_lblActions[i].draw();
		                        }
		                    }
		                }

		                if (null != m_btnActionIcons)
		                {
		                    for (int i = 0; i < m_btnActionIcons.Length; ++i)
		                    {
		                        if (null != m_btnActionIcons[i])
		                        {
		                            m_btnActionIcons[i].draw();
		                        }
		                    }
		                }
					}
				}
			}
			
			float fTime = Time.time;
			// Without a server result 2.5 seconds after showResult, the local values are shown.
			if (!m_bResData && fTime > m_fResTimeLimit)
			{
				setScoreLabs();
			}
			
	        // Reveals one more row every 0.5 seconds until all five are shown.
	        if (fTime < m_fNextStep || m_iStep == m_rLabs.Length)
	        {
	            return;    
	        }
	        m_fNextStep = fTime + m_cMoveTime;
	        ++m_iStep;
        }
	}
	
	/// <summary>
	/// Resets all scales to 0, waits fDelayTime, then stamps m_iMedalNum medals one after another
	/// before marking END.
	/// </summary>
	IEnumerator UpdateMedalsCoroutine(float fDelayTime)
	{
		float scaleSpeed = 3.5f;
		float shakeScale = 1.0f;
		for (int medal = 0; medal < m_fMedalScale.Length; ++medal)
		{
			m_fMedalScale[medal] = 0.0f;
		}
		m_eShowMedalStep = eShowMedalStep.ANIMATION;
		yield return new WaitForSeconds(fDelayTime);		
		for (int medal = 0; medal < m_iMedalNum; ++medal)
		{	
			// Each medal drops from scale 5 at 10 per second to below 0.95, about 0.4 seconds,
			// plays the seal sound, grows back at 3.5 per second, is set to exactly 1 so
			// DrawMedals draws it unscaled, then pauses 0.5 seconds.
			m_fMedalScale[medal] = shakeScale + 4;
			while (m_fMedalScale[medal] > 0.95f)
			{
				m_fMedalScale[medal] -= Time.deltaTime * MISSIONRESULT_SCALE_SPEED;
				yield return null;
			}
		
				Main.g_soundManager.PlayOneShot(eSoundID.SEAL, 0.4f);
			while (m_fMedalScale[medal] < 1.0f)
			{
				m_fMedalScale[medal] += Time.deltaTime * scaleSpeed;
				yield return null;
			}
			m_fMedalScale[medal] = 1.0f;
			yield return new WaitForSeconds(0.5f);
		}
		m_eShowMedalStep = eShowMedalStep.END;
	}

	/// <summary>
	/// After the delay, splits the burned calories into three digits and marks END half a second
	/// later.
	/// </summary>
	IEnumerator UpdateCaloriesCoroutine(float fDelayTime)
	{
		m_eShowCaloriesStep = eCalorieStep.DELAY;
		yield return new WaitForSeconds(fDelayTime);

		int iCalories = (int)GameManager.GetInstance().GetBurnedCalories();
		// Capped at 999 to fit three digits; digits fill from the last slot, so 57 becomes 0, 5,
		// 7.
		if (iCalories > 999)
			iCalories = 999;
		for (int digit = (MAX_CALORIE_DIGIT - 1); digit >= 0; --digit)
		{
			m_iCalDigits[digit] = iCalories % 10;
			iCalories /= 10;
		}
		yield return new WaitForSeconds(0.5F);
		m_eShowCaloriesStep = eCalorieStep.END;
	}
	/// <summary>
	/// Each scaled medal restores the saved matrix so the scale does not carry into later draws.
	/// </summary>
	private void DrawMedals()
	{
		Matrix4x4 matBackup = GUI.matrix;
		Vector2 vScale = new Vector2();
		for (int medal = 0; medal < 3; ++medal)
		{
			// Exact comparisons hold because the coroutine assigns 0 and 1 directly.
			if (m_fMedalScale[medal] == 0.0f)
			{
				continue;
			}
			if (m_fMedalScale[medal] == 1.0f)
			{
				GUI.DrawTexture(m_rMedals[medal], m_texMedal);
			}
			else
			{
				Vector2 vCenter = m_rMedals[medal].center;
				vScale.x = m_fMedalScale[medal];
				vScale.y = m_fMedalScale[medal];
				GUIUtility.ScaleAroundPivot(vScale, vCenter);
				GUI.DrawTexture(m_rMedals[medal], m_texMedal);
				GUI.matrix = matBackup;
			}
		}
	}
	private void DrawCalories()
	{
		if (m_lblCalText != null)
		{
			m_lblCalText.draw();
		}
		
		Rect drawCalrect = m_calDigitRect;
		// Spacing scales with the rect width: 50 pixels at width 55, so neighbouring digits
		// overlap slightly at any width.
		float fDigitInterval = drawCalrect.width / 55.0F * CALORIE_DIGIT_INTERVAL;
		for (int digit = 0; digit < MAX_CALORIE_DIGIT; ++digit)
		{
			GUI.DrawTexture(drawCalrect, m_blueCalDigits[m_iCalDigits[digit]]);
			drawCalrect.x += fDigitInterval;
		}
	}

	public void Destroy()
	{
        if (null != m_texLabs)
        {
            m_texLabs = null;
        }
        // Clearing m_rLabs makes the next showResult rebuild the layout.
        if (null != m_rLabs)
        {
            m_rLabs = null;
        }
        if (null != m_rNowLabs)
        {
            m_rLabs = null;
        }
        if (null != m_numLabs)
        {
            for (int i = 0; i < m_numLabs.Length; ++i)
            {
                m_numLabs[i].Destroy();
            }
            m_numLabs = null;
        }
        if (null != m_labBg)
        {
            m_labBg.Destroy();
        }
        if (null != iTotalScores)
        {
            iTotalScores = null;
        }
		for (int i = 0; i < 3; ++i){
			m_lblMedalBases[i] = null;
		}
		
		m_missionResultTexture = null;
		if (m_lblCalText != null)
		{
			m_lblCalText.Destroy();
			m_lblCalText = null;
		}
		for (int digit = 0; digit < 10; ++digit)
		{
			m_blueCalDigits[digit] = null;
		}
	}
	
	public bool isRunOver
	{
		get { return m_bRunOver;	}
	}
	
	public EResult Result
	{
		get { return m_eResult;	}
	}
}
