/*
 * Level-select screen. PreLoad builds the background, title, level map, arrow buttons and a rank
 * board from layout data, and OnGUI draws them. Update feeds bike input, ticks the map and applies
 * score lists from the server to the player's data. Up/down input, or the arrow buttons, swaps the
 * map for a new one at the changed level and slides the old and new maps across the screen in a
 * one-second coroutine. Confirm records the chosen map and opens the mission briefing.
 */
using UnityEngine;
using System.Collections;

//! 選關界面(選單)
public class GUIRoomPreStart : GUIBase
{
    private GUIPartBg m_lBg;                    //背景partial
    private GUIPartTitle m_title;               //title標題
    private GUIPartLevelMap m_partLevelMap;     //地圖partial
    /// <summary>
    /// Non-null only while a map switch animation runs; it holds the outgoing map so it can be
    /// drawn sliding away.
    /// </summary>
    private GUIPartLevelMap m_partLevelMapForAnimation;     // 動畫中移動的地圖partial
    private GUITextureTurn m_btnArrowLeft;      //前往前一張地圖的左方向鍵按鈕
    private GUITextureTurn m_btnArrowRight;     //前往後一張地圖的右方向鍵按鈕
    private GUIPartAllRank m_partAllRank;       //排行榜partial

    private const float MAP_ANIMATION_TIME = 1.0f;      //切換地圖時，播放動畫時間

    /// <summary>
    /// These indices are set as the arrow buttons' control indices and come back as the click
    /// feedback value, which is how OnArrowBtnClicked tells the two buttons apart.
    /// </summary>
    private const int BUTTON_ARROW_LEFT_INDEX = 100;    //左方按鈕的index
    private const int BUTTON_ARROW_RIGHT_INDEX = 101;   //右方按鈕的index

    private enum eGUIName
    {
        TITLE,          //1.標題
        BG,             //2.背景
        ARROW_LEFT,     //3.左箭頭
        ARROW_RIGHT,    //4.右箭頭
        PART_ALL_RANK,  //5.排行榜
        NUM,
    };

    /*-------------------------------------------------------------------------------*/

    //! 讀取圖像檔 preload[in GUIManager]
    public override void PreLoad()
    {
        GUIData[] pakGUIData = GUIManager.getGUIData(m_eType);

        // Every element is indexed by eGUIName, so layout data shorter than NUM leaves all parts
        // unbuilt and every draw call skipped.
        if (pakGUIData != null && pakGUIData.Length >= (int)eGUIName.NUM)
        {
            //1.標題
            m_title = new GUIPartTitle(pakGUIData[(int)eGUIName.TITLE].iTextIndex);
            
            //2.background
            m_lBg = new GUIPartBg(pakGUIData[(int)eGUIName.BG], m_eType);

            //地圖
            int iMapNum = 0;
            PlayerData pkData = Main.getMainPlayerData;
            if (null != pkData)
            {
                //如果是第一次玩，則地圖編號為這一章裡難度為易的地圖
                iMapNum = pkData.getNowMap();
                // A result of -1 from getNowMap falls back to HDoor.
                if (-1 == iMapNum)
                    iMapNum = pkData.HDoor;
            }

            //3.地圖partial
            m_partLevelMap = new GUIPartLevelMap(iMapNum); 

            //左箭頭按鈕
            m_btnArrowLeft = new GUITextureTurn(pakGUIData[(int)eGUIName.ARROW_LEFT], eGuiTurnType.ARROW_LEFT,
                new GUIUtilityBase.OnClick(OnArrowBtnClicked), true, eGUIType.NUM);
            m_btnArrowLeft.ControlIndex = BUTTON_ARROW_LEFT_INDEX;
            
            //右箭頭按鈕
            m_btnArrowRight = new GUITextureTurn(pakGUIData[(int)eGUIName.ARROW_RIGHT], eGuiTurnType.ARROW_RIGHT,
                new GUIUtilityBase.OnClick(OnArrowBtnClicked), true, eGUIType.NUM);
            m_btnArrowRight.ControlIndex = BUTTON_ARROW_RIGHT_INDEX;

            //5.排行榜partial
            Rect rect = pakGUIData[(int)eGUIName.PART_ALL_RANK].rect;
            m_partAllRank = new GUIPartAllRank(rect.x, rect.y);

            if (null != m_partAllRank)
            {
                // The five rank rows start as placeholders with ranks 1 to 5 and no name or score.
                m_partAllRank.SetRankData(0, 1, string.Empty, "---", 0, 0);
                m_partAllRank.SetRankData(1, 2, string.Empty, "---", 0, 0);
                m_partAllRank.SetRankData(2, 3, string.Empty, "---", 0, 0);
                m_partAllRank.SetRankData(3, 4, string.Empty, "---", 0, 0);
                m_partAllRank.SetRankData(4, 5, string.Empty, "---", 0, 0);
            }
        }
    }

    private void Update()
    {
        //將機車輸入導向GUI的按鈕輸入
        checkBikeInput();

        if (null != m_partLevelMap)
            m_partLevelMap.Update();

        MsgBase pakBase = Main.getNetMsg();
        if (null != pakBase)
        {
            eNetProtocolType eType = (eNetProtocolType)pakBase.m_sType;
            switch (eType)
            {
            case eNetProtocolType.G2C_QList:
                NetProtocol.kG2C_QList = pakBase as NetProtocol.G2C_QList;
                if (null != NetProtocol.kG2C_QList)
                {
                    PlayerData pkData = Main.getMainPlayerData;
                    if (null == pkData)
                        return;

                    int iHScore;
                    int iMedals;
                    int iCheckMap = NetProtocol.kG2C_QList.usStartMap;
                    // Medals and scores are parallel comma-separated lists starting at usStartMap;
                    // entries that fail to parse are skipped but still advance the map number.
                    // With usStartMap 10, medals "3,x,1" and scores "500,200,100", maps 10 and 12
                    // are updated and map 11 is left as is.
                    string[] szMedals = NetProtocol.kG2C_QList.szMedals.Split(new char[] { ',' });
                    string[] szScores = NetProtocol.kG2C_QList.szHScores.Split(new char[] { ',' });
                    int iMedalCount = szMedals.Length;
                    // If the two lists differ in length, nothing is stored, since the pairs could
                    // not be matched.
                    if (iMedalCount == szScores.Length)
                    {
                        for (int i = 0; i < iMedalCount; i++)
                        {
                            if (!int.TryParse(szMedals[i], out iMedals))
                                continue;

                            if (!int.TryParse(szScores[i], out iHScore))
                                continue;

                            pkData.setData(iCheckMap + i, iMedals, iHScore);
                        }
                    }
                }
                break;
            }
        }
    }

    //! gui 畫面呈現
    private void OnGUI()
    {
        //background
        if (null != m_lBg)
            m_lBg.draw();

        //title
        if (null != m_title)
            m_title.draw();

        //地圖
        if (null != m_partLevelMap)
        {
            m_partLevelMap.Draw();

            //1.左右跳關箭頭
            if (m_partLevelMap.CanMoveToPrevLevel && null != m_btnArrowLeft)
                m_btnArrowLeft.draw();

            if (m_partLevelMap.CanMoveToNextLevel && null != m_btnArrowRight)
                m_btnArrowRight.draw();
        }

        // The outgoing map is drawn after the current one, so it appears on top during the slide.
        if (null != m_partLevelMapForAnimation)
            m_partLevelMapForAnimation.Draw();

        //排行榜
        if (null != m_partAllRank)
            m_partAllRank.Draw();
    }

    //取消
    protected override void OnCancelPushed()
    {
        if (null == Main.getMainPlayerData)
            GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
        else
            GUIManager.getInstance.enableGUI(eGUIType.MAIN);
    }

    //中間
    protected override void OnMiddlePushed()
    {
        PlayConfirmSound();
        PlayerData pkData = Main.getMainPlayerData;
        if (null != pkData && null != m_partLevelMap)
        {
            int iMap = m_partLevelMap.CurrentLevel;
            // The current map level is handed to the player data as a ushort before the screen
            // switches.
            pkData.StarDoor((ushort)iMap);
        }
        GUIManager.getInstance.enableGUI(eGUIType.MISSION_BRIEFING);
    }

    //上
    //切換到前一個level
    protected override void OnUpPushed()
    {
        if (null == m_partLevelMap)
            return;

        // Nothing changes unless ChangeLevel reports a move.
        if (m_partLevelMap.ChangeLevel(-1))
        {
            if (null != m_partLevelMapForAnimation)
            {
                // A switch during a running animation stops it and discards its outgoing map
                // first, so only one map slides out at a time.
                StopAllCoroutines();
                m_partLevelMapForAnimation.Destroy();
            }
            m_partLevelMapForAnimation = m_partLevelMap;
            // The old part becomes the sliding-out map, and a fresh part is built at the level
            // ChangeLevel moved to.
            m_partLevelMap = new GUIPartLevelMap(m_partLevelMapForAnimation.CurrentLevel);
            // Going up starts the new map one screen width to the left; going down starts it one
            // width to the right.
            StartCoroutine(LevelMapAnimationCoroutine(-Screen.width));
        }
    }

    //下
    //切換到後一個level
    protected override void OnDownPushed()
    {
        if (null == m_partLevelMap)
            return;

        if (m_partLevelMap.ChangeLevel(1))
        {
            if (null != m_partLevelMapForAnimation)
            {
                StopAllCoroutines();
                m_partLevelMapForAnimation.Destroy();
            }
            m_partLevelMapForAnimation = m_partLevelMap;
            m_partLevelMap = new GUIPartLevelMap(m_partLevelMapForAnimation.CurrentLevel);
            StartCoroutine(LevelMapAnimationCoroutine(Screen.width));
        }
    }

    //! 按下左方和右方的箭頭按鈕時會回呼此函式
    private void OnArrowBtnClicked(int iUtilityFeedBack)
    {
        switch (iUtilityFeedBack)
        {
        case BUTTON_ARROW_LEFT_INDEX:
            OnUpPushed();
            break;
        case BUTTON_ARROW_RIGHT_INDEX:
            OnDownPushed();
            break;
        }
    }

    //! 換地圖時播放動畫
    private IEnumerator LevelMapAnimationCoroutine(float fStartOffsetX)
    {
        float fTime = 0.0f;
        float fTotalTime = MAP_ANIMATION_TIME;
        float fOffset = 0;
        
        //播出gui動畫
        while (true)
        {
            fTime += Time.deltaTime;
            float fLerp = fTime / fTotalTime;
            if (fLerp >= 1.0f)
                break;

            // SmoothStep eases the incoming map from fStartOffsetX to 0 while the outgoing map
            // stays a full screen width away; going down on a 1920-wide screen, the new map moves
            // from 1920 to 0 and the old one from 0 to -1920.
            fOffset = Mathf.SmoothStep(fStartOffsetX, 0, fLerp);
            m_partLevelMapForAnimation.PosOffsetX = fOffset - fStartOffsetX;
            m_partLevelMap.PosOffsetX = fOffset;

            yield return null;
        }

        //解除動畫用的地圖
        m_partLevelMapForAnimation.Destroy();
        m_partLevelMapForAnimation = null;
        m_partLevelMap.PosOffsetX = 0;
    }

    //關掉gui需要做的資源回收
    public override void disableClear()
    {
        //將換地圖的動畫取消
        if (null != m_partLevelMapForAnimation)
            StopAllCoroutines();

        // 1.backgrond
        destroyGUIPartBg(ref m_lBg); //清除 lBg
        // 標題
        destroyGUIPartTitle(ref m_title);
        //地圖
        if (null != m_partLevelMap)
        {
            m_partLevelMap.Destroy();
            m_partLevelMap = null;
        }

        if (null != m_partLevelMapForAnimation)
        {
            m_partLevelMapForAnimation.Destroy();
            m_partLevelMapForAnimation = null;
        }

        if (null != m_btnArrowLeft)
        {
            m_btnArrowLeft.Destroy();
            m_btnArrowLeft = null;
        }

        if (null != m_btnArrowRight)
        {
            m_btnArrowRight.Destroy();
            m_btnArrowRight = null;
        }

        //排行榜
        if (null != m_partAllRank)
        {
            m_partAllRank.Destroy();
            m_partAllRank = null;
        }
    }
}
