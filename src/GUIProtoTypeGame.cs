/*
 * Drives an immediate-mode in-game HUD. PreLoad builds labels and buttons from the PROTOTYPE_GAME
 * GUIData table and requests every texture asynchronously, and callbacks decode an integer index
 * to choose the array slot that receives each texture. Update polls GameManager each frame, caches
 * shield, armor, score, gold, calorie and objective values, and raises flags when a value changes.
 * OnGUI draws from those cached values and moves labels beside numbers whose width changed.
 * UNINITIALIZED_VALUE marks a value as not yet known, which suppresses drawing and forces the next
 * refresh. Coroutines run the flashing edge warning and the pause dialog, and once ShowResult is
 * called a GUIPartResult takes over most input.
 */
using System.Collections;
using UnityEngine;

public class GUIProtoTypeGame : GUIBase
{
    /// <summary>
    /// Entry order is the index into the GUIData array for PROTOTYPE_GAME, so inserting or
    /// reordering an entry shifts every lookup. NUM is the entry count, and PreLoad, SetupRects and
    /// UpdateRects skip all setup when fewer entries exist. The values of LBL_PORTRAIT,
    /// LBL_SHIELD_DX through LBL_AIRCRAFT, and LBL_ACCESSORY are also reused as texture-callback
    /// indices.
    /// </summary>
    private enum eGUIName
    {
        LBL_BASE = 0,

        LBL_PORTRAIT,
        LBL_SHIELD_DX,
        LBL_SHIELD,
        LBL_ARMOR,
        LBL_AIRCRAFT,
        LBL_ACCESSORY,


        BTN_BOMB,
        LBL_BOMB_MAIN,
        LBL_BOMB_SPARE,
                          
        LBL_SHILED_DIGIT,
        LBL_ARMOR_DIGIT,
        LBL_COOLDOWN_DIGIT,

        LBL_KILL,
        LBL_KILL_DIGIT,

        LBL_SCORE,
        LBL_SCORE_DIGIT,

        LBL_GOLD,
        LBL_GOLD_DIGIT,

        LBL_RESTTIME_DIGIT,
    
        LBL_COLLECTION,
        LBL_COLLECTION_DIGIT,

        LBL_ENEMYSLAIN,
        LBL_ENEMYSLAIN_DIGIT,

        LBL_ENEMYHP_BG,
        LBL_ENEMYHP,

        LBL_WARNING, 
        LBL_WARNINGEDGE,

        BTN_PAUSEGAME,
        LBL_KCAL,
        LBL_KCAL_DIGIT,
        NUM,
    }
    
    /// <summary>
    /// Number of damage stages in each gauge texture set; GetTextureIndexByPercent splits 0 to 100
    /// percent into this many bands.
    /// </summary>
    const int TEXTURE_COUNT = 3;
    /// <summary>
    /// Number of enemy HP bar layers; EnemyArmorHPChanged uses the whole part of the HP ratio as
    /// the layer index.
    /// </summary>
    const int ENEMYHP_TEXTURE_COUNT = 2;
    const float NOISE_TEXTURE_SCALE = 0.75f;
    /// <summary>
    /// Noise offset refresh interval in seconds, about 0.042 s, so the portrait noise moves roughly
    /// 24 times a second regardless of frame rate.
    /// </summary>
    const float NOISE_UPDATE_RATE = 1 / 24.0f;

    /// <summary>
    /// Indexed by the stage from GetTextureIndexByPercent: slot 0 holds the image for the highest
    /// percentage band and slot 2 the image for the lowest.
    /// </summary>
    private Texture2D[] m_shieldDxTextures = new Texture2D[TEXTURE_COUNT];
    private Texture2D[] m_shieldTextures = new Texture2D[TEXTURE_COUNT];
    private Texture2D[] m_armorTextures = new Texture2D[TEXTURE_COUNT];
    private Texture2D[] m_aircraftTextures = new Texture2D[TEXTURE_COUNT];

    /// <summary>
    /// Digit glyph sets indexed by digit value 0 to 9; a null slot stops the digit drawing routines
    /// at that digit.
    /// </summary>
    private Texture2D[] m_blueDigits = new Texture2D[10];
    private Texture2D[] m_whiteDigits = new Texture2D[10];
    private Texture2D[] m_redDigits = new Texture2D[10];
    /// <summary>
    /// Slot 0 is the bomb button face used while bombs remain; slot 1 is the face shown at a count
    /// of zero.
    /// </summary>
    private Texture2D[] m_btnBombTextures = new Texture2D[2];
    /// <summary>
    /// Slot 0 is the filled spare-bomb icon; slot 1 is the empty icon drawn for missing bombs up to
    /// the maximum.
    /// </summary>
    private Texture2D[] m_spareBombTextures = new Texture2D[2];
    private Texture2D[] m_kcalDigits = new Texture2D[10];
    /// <summary>
    /// One texture per HP bar layer, filled by CoroutineSetEnemyHPTexture.
    /// </summary>
    private Texture2D[] m_enemyHPTextures = new Texture2D[2];

    // base
    private GUILabel m_lblBase;
    private GUILabel m_lblPortrait;
    private GUILabel m_lblAccessory;
    private GUILabel m_lblShieldDx;
    private GUILabel m_lblShield;
    private GUILabel m_lblArmor;
    private GUILabel m_lblAircraft;
    
    // bomb
    private GUIButton m_btnBomb;
    /// <summary>
    /// Drawn only while at least one bomb remains; the remaining bombs appear as spare icons
    /// starting at m_bombSpareRect.
    /// </summary>
    private GUILabel m_lblBombMain;

    // kill
    private GUILabel m_lblShootDown;

    // score
    private GUILabel m_lblScore;

    // gold
    private GUILabel m_lblGold;

    // kcal burned
    private GUILabel m_lblKcal;

    // collection
    private GUILabel m_lblCollection;

    // enemy slain
    private GUILabel m_lblEnemySlain;

    // enemy hp
    private GUILabel m_lblEnemyHPBg;

    // warning
    private GUILabel m_warning;

    // warning edge
    private GUILabel m_warningEdge;

    private GUIButton m_btnPauseGame;

    // digit positions
    private Rect m_shiledDigitRect;
    private Rect m_armorDigitRect;
    /// <summary>
    /// First spare-bomb slot; each further icon is placed one rect width to the right of the
    /// previous one.
    /// </summary>
    private Rect m_bombSpareRect;
    private Rect m_coolDownDigitRect;
    private Rect m_shootDownDigitRect;
    private Rect m_scoreDigitRect;
    private Rect m_goldDigitRect;
    private Rect m_restTimeDigitRect;
    private Rect m_collectionDigitRect;
    private Rect m_enemySlainDigitRect;
    private Rect m_kcalDigitRect;
    
    /// <summary>
    /// Full-size enemy HP bar rectangle from the GUI data; m_enemyHPRect is a copy whose width is
    /// shrunk to the fractional part of the HP ratio.
    /// </summary>
    private Rect m_enemyHPOriRect;
    private Rect m_enemyHPRect;

    // digit offset
    private float m_fBSmallDigitOffset;     // blue small number
    private float m_fBLargeDigitOffset;     // blue big number
    private float m_fWDigitOffset;          // white number
    private float m_fRDigitOffset;          // red number

    // value
    private int m_iShootDown = UNINITIALIZED_VALUE;
    private int m_iScore = UNINITIALIZED_VALUE;
    private int m_iGold = UNINITIALIZED_VALUE;
    private int m_iShieldPercent = UNINITIALIZED_VALUE;
    private int m_iArmorPercent = UNINITIALIZED_VALUE;
    private int m_iAccessoryType = UNINITIALIZED_VALUE;
    private int m_iNuclearBombCount = UNINITIALIZED_VALUE;
    private int m_iNuclearBombMaxCount = UNINITIALIZED_VALUE;
    private int m_iLevelRestTime = UNINITIALIZED_VALUE;
    private int m_iCollection = UNINITIALIZED_VALUE;
    private int m_iEnemySlain = UNINITIALIZED_VALUE;
    private int m_iKCal = UNINITIALIZED_VALUE;
    /// <summary>
    /// A negative value means no enemy HP bar is shown; EnemyArmorHPChanged compares the sign of
    /// the old and new values to switch the background colour.
    /// </summary>
    private float m_fEnemyHPRatio = -1.0f;

    // boolean
    private bool m_bShowPauseButton = true;
    /// <summary>
    /// Set by Update when the number changes and consumed once by OnGUI, which moves the label so
    /// its right edge meets the leftmost digit.
    /// </summary>
    private bool m_bUpdateScoreLabelPos = false;
    private bool m_bUpdateGoldLabelPos = false;
    private bool m_bUpdateCollectionLabelPos = false;
    private bool m_bUpdateEnemySlainLabelPos = false;
    private bool m_bUpdateKcalLabelPos = false;
    private bool m_bShowRestTime = false;
    private bool m_bShowCollection = false;
    private bool m_bShowEnemySlain = false;
    private bool m_bShowWarning = false;
    private bool m_bShowEdgeHint = false;
    /// <summary>
    /// True only while the equipped accessory is the shield enhancer; it switches Update to the
    /// combined shield percentage and makes OnGUI draw the extra gauge.
    /// </summary>
    private bool m_bShowShieldDx = false;

    private Texture m_whiteSlashTexture;
    private Texture m_redColonTexture;
    /// <summary>
    /// Level time, in seconds, at which the countdown reaches zero; set by SetRestTimeVisible.
    /// </summary>
    private int m_iLevelEndTime = UNINITIALIZED_VALUE;
    /// <summary>
    /// Index of the enemy HP layer drawn at partial width; any lower layer is drawn at full width
    /// behind it.
    /// </summary>
    private int m_iEnemyHPTextureIndex = 0;

    /// <summary>
    /// Private copy of the ImageNoise material, created in PreLoad and destroyed in OnDisable;
    /// Update randomises its noise texture offset.
    /// </summary>
    private Material m_noiseMaterial;
    private float m_fNoiseUpdateTime = 0;

    /// <summary>
    /// Non-null only while the pause dialog coroutine runs; while it exists, bomb use is blocked
    /// and middle and cancel keys go to the dialog.
    /// </summary>
    private GUIPartGamePause m_partGamePause;
    /// <summary>
    /// Set by ShowResult; while it is non-null, the calorie counter is hidden, bomb presses are
    /// ignored and key events go to the result screen.
    /// </summary>
    private GUIPartResult m_partResult;
    /// <summary>
    /// Result read back from the result screen by IsResultFinished and exposed through
    /// GameOverState.
    /// </summary>
    private GUIPartResult.EResult m_eOverState = GUIPartResult.EResult.NONE;

    /// <summary>
    /// Remembered from SetStretch so ShowResult can pass the same layout mode to the result screen.
    /// </summary>
    private bool m_bStretch = false;

    /// <summary>
    /// Marks a cached value as unknown. It differs from any real percentage or count, so the next
    /// Update comparison always stores the live value.
    /// </summary>
    const int UNINITIALIZED_VALUE = -100;

    /// <summary>
    /// Feedback values handled by OnButtonClicked. They follow the order in which PreLoad registers
    /// the bomb and pause buttons, and the key handlers pass them directly.
    /// </summary>
    const int NUCLEARBOMB_BTN_INDEX = 0;
    const int PAUSE_BTN_INDEX = 1;

    public GUIProtoTypeGame()
    {
        
    }

    /// <summary>
    /// Builds every label and button from the GUI data and starts all texture requests. Textures
    /// arrive later through the Coroutine* callbacks, so draw code must tolerate null textures
    /// until then. If the data table is missing or short, nothing is created, and the null checks
    /// in Update and OnGUI keep the HUD empty.
    /// </summary>
    public override void PreLoad()
    {
        this.Awake();

        m_eType = eGUIType.PROTOTYPE_GAME;

        GUIData[] guiDatas = GUIManager.getGUIData(m_eType);
        if (guiDatas != null && guiDatas.Length >= (int)eGUIName.NUM)
        {

            m_lblBase = new GUILabel(guiDatas[(int)eGUIName.LBL_BASE], m_eType);

            m_lblPortrait = new GUILabel(guiDatas[(int)eGUIName.LBL_PORTRAIT], m_eType);
            // Random.Range with ints returns 100 to 299, and modulo 3 picks portrait 0, 1 or 2.
            // Callback index 1 equals LBL_PORTRAIT, which CoroutineSetTexture routes to the
            // portrait label.
            int iIndex = Random.Range(100, 300) % 3;
            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "UI_Picture_" + iIndex, new TextureLoader.SetIndexedTexture(CoroutineSetTexture), 1, eGUIType.NUM);

            m_lblAccessory = new GUILabel(guiDatas[(int)eGUIName.LBL_ACCESSORY], m_eType);
            m_lblShieldDx = new GUILabel(guiDatas[(int)eGUIName.LBL_SHIELD_DX], m_eType);
            m_lblShield = new GUILabel(guiDatas[(int)eGUIName.LBL_SHIELD], m_eType);
            m_lblArmor = new GUILabel(guiDatas[(int)eGUIName.LBL_ARMOR], m_eType);
            m_lblAircraft = new GUILabel(guiDatas[(int)eGUIName.LBL_AIRCRAFT], m_eType);
            
            m_btnBomb = new GUIButton(guiDatas[(int)eGUIName.BTN_BOMB], m_eType);
            // The bomb and pause buttons share OnButtonClicked, which tells them apart by the
            // feedback value.
            registerGUIUtility(m_btnBomb, OnButtonClicked, eSoundID.NONE);
            m_lblBombMain = new GUILabel(guiDatas[(int)eGUIName.LBL_BOMB_MAIN], m_eType);

            m_lblShootDown = new GUILabel(guiDatas[(int)eGUIName.LBL_KILL], m_eType);

            m_lblScore = new GUILabel(guiDatas[(int)eGUIName.LBL_SCORE], m_eType);
            m_lblGold = new GUILabel(guiDatas[(int)eGUIName.LBL_GOLD], m_eType);
            m_lblCollection = new GUILabel(guiDatas[(int)eGUIName.LBL_COLLECTION], m_eType);
            m_lblEnemySlain = new GUILabel(guiDatas[(int)eGUIName.LBL_ENEMYSLAIN], m_eType);

            m_lblEnemyHPBg = new GUILabel(guiDatas[(int)eGUIName.LBL_ENEMYHP_BG], m_eType);
            // The background starts dim (alpha 0.2) because no enemy HP is shown yet;
            // EnemyArmorHPChanged switches it to opaque white when a non-negative ratio arrives.
            m_lblEnemyHPBg.Color = new Color(1, 1, 1, 0.2f);

            m_warning = new GUILabel(guiDatas[(int)eGUIName.LBL_WARNING], m_eType);
            m_warningEdge = new GUILabel(guiDatas[(int)eGUIName.LBL_WARNINGEDGE], m_eType);

            m_lblKcal = new GUILabel(guiDatas[(int)eGUIName.LBL_KCAL], m_eType);

            m_btnPauseGame = new GUIButton(guiDatas[(int)eGUIName.BTN_PAUSEGAME], m_eType);
            registerGUIUtility(m_btnPauseGame, OnButtonClicked, eSoundID.NONE);


            // Caches digit rectangles and per-digit spacing from the same GUI data; this must run
            // before the first OnGUI draws numbers.
            SetupRects();
            
            //number
            string texName;
            int ti;
            for (ti = 0; ti < ENEMYHP_TEXTURE_COUNT; ti++)
            {
                // Format d3 pads the layer number to three digits, so the names end in 001 and
                // 002; the callback index is the layer slot.
                texName = string.Format("ui_boss{0:d3}", ti + 1);
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetEnemyHPTexture), ti, m_eType);
            }

            int textureIndex;
            for (ti = 0; ti < TEXTURE_COUNT; ti++)
            {
                // Encodes stage and target in one int as (stage+1)*100 plus the enum value. For
                // example, stage 2 of the aircraft chart gives 3*100+5 = 305, and
                // CoroutineSetTexture reverses this with /100 and %100.
                textureIndex = (ti + 1) * 100 + (int)eGUIName.LBL_SHIELD_DX;
                texName = "ui_armored_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetTexture), textureIndex, m_eType);

                textureIndex = (ti + 1) * 100 + (int)eGUIName.LBL_SHIELD;
                // The shield and shield-dx gauges load the same texture names but store them in
                // separate arrays.
                texName = "ui_armored_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetTexture), textureIndex, m_eType);

                textureIndex = (ti + 1) * 100 + (int)eGUIName.LBL_ARMOR;
                texName = "ui_armor_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetTexture), textureIndex, m_eType);

                textureIndex = (ti + 1) * 100 + (int)eGUIName.LBL_AIRCRAFT;
                texName = "ui_aircraftchart_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetTexture), textureIndex, m_eType);
            }

            for(ti = 0; ti < 10; ti++)
            {
                // Digit callback indices are grouped by tens: 0 to 9 blue, 10 to 19 white, 20 to
                // 29 red, 30 to 39 calorie digits. CoroutineSetDigitTexture picks the array from
                // the range and the slot from index % 10.
                texName = "ui_nume_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetDigitTexture), ti, m_eType);
                texName = "ui_numrw_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetDigitTexture), 10 + ti, m_eType);
                texName = "ui_numrr_big_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetDigitTexture), 20 + ti, m_eType);
                texName = "ui_cal_numb_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetDigitTexture), 30 + ti, m_eType);
            }
            // Indices 100 and 101 mark the slash and the colon; the callback maps them through
            // index % 10 to cases 0 and 1.
            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "ui_numrw_slash", new TextureLoader.SetIndexedTexture(CoroutineSetDigitTexture), 100, m_eType);
            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "ui_numrr_big_colon", new TextureLoader.SetIndexedTexture(CoroutineSetDigitTexture), 101, m_eType);

            //bomb           
            for (ti = 0; ti < 2; ti++)
            {
                texName = "ui_bomb_" + ti;
                // Indices 0 and 1 are button faces and 2 and 3 are spare icons;
                // CoroutineSetBombTexture splits them again.
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetBombTexture), ti, m_eType);
                texName = "icon_bomb_spare_" + ti;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, texName, new TextureLoader.SetIndexedTexture(CoroutineSetBombTexture), ti + 2, m_eType);
            }

            // noise
            Material tempMat = Resources.Load("Materials/ImageNoise") as Material;
            // If the material cannot be loaded, m_noiseMaterial stays null and OnGUI does not draw
            // the portrait at all.
            if (tempMat != null)
            {
                // Instantiating gives this HUD its own material, so the offset changes made in
                // Update leave the loaded asset untouched. A scale of 0.75 spreads three quarters
                // of the noise texture across the portrait.
                m_noiseMaterial = Instantiate(tempMat) as Material;
                m_noiseMaterial.SetTextureScale("_NoiseTex", new Vector2(NOISE_TEXTURE_SCALE, NOISE_TEXTURE_SCALE));
            }
        }

    }

    /// <summary>
    /// Resets cached values to the unknown marker, so OnGUI stops drawing stale numbers and the
    /// next Update refreshes everything. It also hides the optional counters and warnings and
    /// restores the pause button.
    /// </summary>
    public void OnEnable()
    {
        // 1.
        m_iShootDown = UNINITIALIZED_VALUE;
        m_iScore = UNINITIALIZED_VALUE;
        m_iGold = UNINITIALIZED_VALUE;
        m_iShieldPercent = UNINITIALIZED_VALUE;
        m_iArmorPercent = UNINITIALIZED_VALUE;
        m_iAccessoryType = UNINITIALIZED_VALUE;
        m_iLevelRestTime = UNINITIALIZED_VALUE;
        m_iCollection = UNINITIALIZED_VALUE;
        m_iEnemySlain = UNINITIALIZED_VALUE;
        m_iKCal = UNINITIALIZED_VALUE;
        m_fEnemyHPRatio = -1.0f;

        // 2.
        m_iLevelEndTime = UNINITIALIZED_VALUE;
        
        // 3.
        m_bShowRestTime = false;
        m_bShowCollection = false;
        m_bShowEnemySlain = false;
        m_bShowWarning = false;
        m_bShowEdgeHint = false;
        m_bShowPauseButton = true;
        m_bShowShieldDx = false;

        // hide input
        Main.g_bikeInput.enabledButtonInfo(false);
    }

    /// <summary>
    /// Releases the labels, buttons and any open pause or result part, drops all texture references
    /// and destroys the instantiated noise material. Only PreLoad creates the labels again; until
    /// then Update and OnGUI skip them through their null checks.
    /// </summary>
    void OnDisable()
    {
        destroyGUILabel(ref m_lblBase);
        destroyGUILabel(ref m_lblPortrait);
        destroyGUILabel(ref m_lblAccessory);
        destroyGUILabel(ref m_lblShieldDx);
        destroyGUILabel(ref m_lblShield);
        destroyGUILabel(ref m_lblArmor);
        destroyGUILabel(ref m_lblAircraft);
        destroyGUIButton(ref m_btnBomb);
        destroyGUILabel(ref m_lblShootDown);
        destroyGUILabel(ref m_lblScore);
        destroyGUILabel(ref m_lblGold);
        destroyGUILabel(ref m_lblCollection);
        destroyGUILabel(ref m_lblEnemySlain);
        destroyGUILabel(ref m_lblEnemyHPBg);
        destroyGUILabel(ref m_warning);
        destroyGUILabel(ref m_warningEdge);
        destroyGUIButton(ref m_btnPauseGame);
        destroyGUILabel(ref m_lblKcal);

        if (m_partGamePause != null)
        {
            m_partGamePause.Destroy();
            m_partGamePause = null;
        }
        if (m_partResult != null)
        {
            m_partResult.Destroy();
            m_partResult = null;
        }

        for (int ti = 0; ti < TEXTURE_COUNT; ti++)
        {
            m_shieldDxTextures[ti] = null;
            m_shieldTextures[ti] = null;
            m_armorTextures[ti] = null;
            m_aircraftTextures[ti] = null;
        }
        for (int ti = 0; ti < 10; ti++)
        {
            m_blueDigits[ti] = null;
            m_whiteDigits[ti] = null;
            m_redDigits[ti] = null;
            m_kcalDigits[ti] = null;
        }
        m_whiteSlashTexture = null;
        m_redColonTexture = null;
        for (int ti = 0; ti < 2; ti++)
        {
            m_btnBombTextures[ti] = null;
            m_spareBombTextures[ti] = null;
        }
        for (int ti = 0; ti < ENEMYHP_TEXTURE_COUNT; ti++)
        {
            m_enemyHPTextures[ti] = null;
        }
   
        if (m_noiseMaterial != null)
        {
            // Destroy is needed because this material was created with Instantiate and belongs to
            // this component.
            Destroy(m_noiseMaterial);
            m_noiseMaterial = null;
        }
    }

    /// <summary>
    /// Copies the digit anchor rectangles and derives per-glyph spacing from them; UpdateRects
    /// calls it again after stretching. It resets m_enemyHPRect to full width, so
    /// EnemyArmorHPChanged must run afterwards to reapply the current ratio.
    /// </summary>
    private void SetupRects()
    {
        GUIData[] guiDatas = GUIManager.getGUIData(eGUIType.PROTOTYPE_GAME);
        if (guiDatas != null && guiDatas.Length >= (int)eGUIName.NUM)
        {
            // digit positions
            m_shiledDigitRect = guiDatas[(int)eGUIName.LBL_SHILED_DIGIT].rect;
            m_armorDigitRect = guiDatas[(int)eGUIName.LBL_ARMOR_DIGIT].rect;
            m_bombSpareRect = guiDatas[(int)eGUIName.LBL_BOMB_SPARE].rect;

            m_coolDownDigitRect = guiDatas[(int)eGUIName.LBL_COOLDOWN_DIGIT].rect;

            m_shootDownDigitRect = guiDatas[(int)eGUIName.LBL_KILL_DIGIT].rect;
            m_scoreDigitRect = guiDatas[(int)eGUIName.LBL_SCORE_DIGIT].rect;
            m_goldDigitRect = guiDatas[(int)eGUIName.LBL_GOLD_DIGIT].rect;
            m_restTimeDigitRect = guiDatas[(int)eGUIName.LBL_RESTTIME_DIGIT].rect;
            m_collectionDigitRect = guiDatas[(int)eGUIName.LBL_COLLECTION_DIGIT].rect;
            m_enemySlainDigitRect = guiDatas[(int)eGUIName.LBL_ENEMYSLAIN_DIGIT].rect;
            m_kcalDigitRect = guiDatas[(int)eGUIName.LBL_KCAL_DIGIT].rect;

            m_enemyHPOriRect = guiDatas[(int)eGUIName.LBL_ENEMYHP].rect;
            m_enemyHPRect = m_enemyHPOriRect;

            // digit offset
            m_fBSmallDigitOffset = m_shiledDigitRect.width * 20 / 32;
            m_fBLargeDigitOffset = m_coolDownDigitRect.width * 20 / 32;
            m_fWDigitOffset = m_shootDownDigitRect.width * 27 / 30;
            m_fRDigitOffset = m_restTimeDigitRect.width * 34 / 38;
        }
    }

    /// <summary>
    /// Fades the edge overlay alpha from 0 up to 0.5 and back, iFlashCount times. Alpha moves at
    /// 1/fFlashTime per second, so each full flash takes fFlashTime seconds; 3 flashes at 0.8 s
    /// last 2.4 s. Clearing both show flags at the end hides the overlay and the warning label.
    /// </summary>
    IEnumerator ShowEdgeHintCoroutine(Color edgeColor, float fFlashTime, int iFlashCount, bool bShowWarning)
    {
        if (m_warningEdge == null)
        {
            yield break;
        }

        m_bShowWarning = bShowWarning;
        m_bShowEdgeHint = true;

        float fSpeed = 1.0f / fFlashTime;
        bool bAddAlpha = true;
        Color curColor = edgeColor;
        curColor.a = 0.0f;
        // A count of zero or less skips the loop, so both flags are cleared again before any frame
        // draws them.
        while (iFlashCount > 0)
        {
            if (bAddAlpha)
            {
                curColor.a += Time.deltaTime * fSpeed;
                if (curColor.a >= 0.5f)
                {
                    curColor.a = 0.5f;
                    bAddAlpha = false;
                }
            }
            else
            {
                curColor.a -= Time.deltaTime * fSpeed;
                if (curColor.a <= 0.0f)
                {
                    curColor.a = 0.0f;
                    bAddAlpha = true;
                    --iFlashCount;
                }
            }

            m_warningEdge.Color = curColor;
            
            // While GameManager reports an in-game pause, the coroutine waits for a fixed-update
            // step instead of the next frame.
            if (GameManager.InGamePause)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        m_bShowWarning = false;
        m_bShowEdgeHint = false;
    }

    /// <summary>
    /// Pauses the game, hides the pause button so the R-left key cannot open a second dialog, and
    /// polls the pause part once per frame until it reports a choice. After unpausing, END_GAME
    /// makes the player leave and keeps the button hidden; any other choice shows the button again.
    /// </summary>
    IEnumerator ShowGamePauseDialogCoroutine()
    {
        GameManager gameManager = GameManager.GetInstance();
        gameManager.PauseGame();
        m_bShowPauseButton = false;

        m_partGamePause = new GUIPartGamePause();
        GUIPartGamePause.EResult eResult;
        while (true)
        {
            m_partGamePause.Update();
            eResult = m_partGamePause.Result;
            if (eResult != GUIPartGamePause.EResult.NONE)
                break;

            yield return null;
        }

        gameManager.UnPauseGame();

        switch (eResult)
        {
            case GUIPartGamePause.EResult.END_GAME:
                gameManager.PlayerLeaveGame();
                break;

            default:
                m_bShowPauseButton = true;
                break;
        }

        // Clearing m_partGamePause lets OnButtonClicked accept bomb presses again and stops
        // routing middle and cancel keys to the dialog.
        m_partGamePause.Destroy();
        m_partGamePause = null;
    }

    /// <summary>
    /// StopAllCoroutines ends every coroutine this component started, including a running
    /// pause-dialog coroutine. Because of this, a new hint restarts from zero alpha instead of
    /// overlapping the old fade.
    /// </summary>
    public void StartShowEdgeHint(Color edgeColor, float fFlashTime, int iFlashCount, bool bShowWarning)
    {
        if (m_bShowEdgeHint)
        {
            StopAllCoroutines();
        }

        StartCoroutine(ShowEdgeHintCoroutine(edgeColor, fFlashTime, iFlashCount, bShowWarning));
    }

    /// <summary>
    /// Draws back to front in call order, so later items (warning, edge overlay, pause button,
    /// dialogs) sit on top. Numbers come only from the values cached by Update, and a flag set
    /// there makes the next call move a label so its right edge sits on the leftmost digit drawn.
    /// </summary>
    void OnGUI()
    {
        if (m_lblBase != null)
            m_lblBase.draw();

        // The portrait is drawn with Graphics.DrawTexture through the noise material, which is
        // done only on Repaint events. Without the material or the texture, the portrait is not
        // drawn at all.
        if (m_lblPortrait != null && m_noiseMaterial != null && Event.current.type.Equals(EventType.Repaint) && m_lblPortrait.Texture != null)
            Graphics.DrawTexture(m_lblPortrait.Rect, m_lblPortrait.Texture, m_noiseMaterial);

        if (m_lblAccessory != null)
            m_lblAccessory.draw();

        if (m_lblShieldDx != null && m_bShowShieldDx == true)
            m_lblShieldDx.draw();

        if (m_lblShield != null)
            m_lblShield.draw();
            
        if (m_lblArmor != null)
            m_lblArmor.draw();

        if (m_lblAircraft != null)
            m_lblAircraft.draw();

        if (m_btnBomb != null && m_btnBomb.Texture != null)
            m_btnBomb.draw();

        // Shield and armor are drawn right to left from their anchors, so the ones digit stays
        // fixed and larger numbers grow leftward.
        if (m_iShieldPercent != UNINITIALIZED_VALUE)
            DrawDigitsR2L(m_blueDigits, m_shiledDigitRect, m_fBSmallDigitOffset, m_iShieldPercent);
        if (m_iArmorPercent != UNINITIALIZED_VALUE)
            DrawDigitsR2L(m_blueDigits, m_armorDigitRect, m_fBSmallDigitOffset, m_iArmorPercent);

        DrawNuclearBomb();
        
        if (m_lblShootDown != null)
        {
            m_lblShootDown.draw();   
        }


        // The kill count is drawn left to right, so the most significant digit stays at the anchor
        // and the number grows to the right.
        if (m_iShootDown >= 0)
        {
            DrawDigitsL2R(m_whiteDigits, m_shootDownDigitRect, m_fWDigitOffset, m_iShootDown);
        }

        if (m_iScore >= 0)
        {
            float fX = DrawDigitsR2L(m_whiteDigits, m_scoreDigitRect, m_fWDigitOffset, m_iScore);
            if (m_bUpdateScoreLabelPos)
            {
                Rect guiRect = m_lblScore.Rect;
                // If the leftmost digit is at fX = 300 and the label is 60 wide, x becomes 240,
                // which places the label just left of the number.
                float fOffsetX = fX - guiRect.width;
                if (fOffsetX != guiRect.x)
                {
                    guiRect.x = fOffsetX;
                    m_lblScore.Rect = guiRect;
                }

                m_bUpdateScoreLabelPos = false;
            }
        }
        if (m_lblScore != null)
        {
            m_lblScore.draw();
        }

        if (m_iGold >= 0)
        {
            float fX = DrawDigitsR2L(m_whiteDigits, m_goldDigitRect, m_fWDigitOffset, m_iGold);
            if (m_bUpdateGoldLabelPos)
            {
                Rect guiRect = m_lblGold.Rect;
                float fOffsetX = fX - guiRect.width;
                if (fOffsetX != guiRect.x)
                {
                    guiRect.x = fOffsetX;
                    m_lblGold.Rect = guiRect;
                }

                m_bUpdateGoldLabelPos = false;
            }
        }
        if (m_lblGold != null)
        {
            m_lblGold.draw();
        }

        // Rest time is drawn only after SetRestTimeVisible has enabled it and Update has computed
        // a non-negative value.
        if (m_bShowRestTime && m_iLevelRestTime >= 0)
        {
            DrawRestTime(m_redDigits, m_redColonTexture, m_restTimeDigitRect, m_fRDigitOffset, m_iLevelRestTime);
        }

        if (m_bShowCollection)
        {
            // The total is queried on every call rather than cached, so a change in the total
            // shows at once, but it does not trigger a label move.
            int iTotal = GameManager.GetInstance().GetAchieveCollectionTotal();
            float fX = DrawDigitsWithTotal(m_whiteDigits, m_whiteSlashTexture, m_collectionDigitRect, m_fWDigitOffset, m_iCollection, iTotal);
            if (m_bUpdateCollectionLabelPos)
            {
                Rect guiRect = m_lblCollection.Rect;
                // The label sits a quarter of a digit step further left to leave a gap before the
                // number; with a step of 27 that is an extra 6.75 pixels.
                float fOffsetX = fX - guiRect.width - m_fWDigitOffset * 0.25f;
                if (fOffsetX != guiRect.x)
                {
                    guiRect.x = fOffsetX;
                    m_lblCollection.Rect = guiRect;
                }

                m_bUpdateCollectionLabelPos = false;
            }

            if (m_lblCollection != null)
            {
                m_lblCollection.draw();
            }
        }

        if (m_bShowEnemySlain)
        {
            int iTotal = GameManager.GetInstance().GetAchieveEnemySlainTotal();
            float fX = DrawDigitsWithTotal(m_whiteDigits, m_whiteSlashTexture, m_enemySlainDigitRect, m_fWDigitOffset, m_iEnemySlain, iTotal);
            if (m_bUpdateEnemySlainLabelPos)
            {
                Rect guiRect = m_lblEnemySlain.Rect;
                float fOffsetX = fX - guiRect.width - m_fWDigitOffset * 0.25f;
                if (fOffsetX != guiRect.x)
                {
                    guiRect.x = fOffsetX;
                    m_lblEnemySlain.Rect = guiRect;
                }

                m_bUpdateEnemySlainLabelPos = false;
            }

            if (m_lblEnemySlain != null)
            {
                m_lblEnemySlain.draw();
            }
        }

        // The calorie counter is hidden once a result screen exists.
        if (m_partResult == null)
        {
            if (m_iKCal >= 0)
            {
                float fX = DrawDigitsR2L(m_kcalDigits, m_kcalDigitRect, m_fBLargeDigitOffset, m_iKCal);
                if (m_lblKcal != null)
                {
                    if (m_bUpdateKcalLabelPos)
                    {
                        Rect guiRect = m_lblKcal.Rect;
                        float fOffsetX = fX - guiRect.width;
                        if (fOffsetX != guiRect.x)
                        {
                            guiRect.x = fOffsetX;
                            m_lblKcal.Rect = guiRect;
                        }

                        m_bUpdateKcalLabelPos = false;
                    }

                    m_lblKcal.draw();
                }
            }
        }

        // enemy hp
        if (m_lblEnemyHPBg != null)
            m_lblEnemyHPBg.draw();

        // Lower layers are drawn at full width behind the active layer, which is drawn into the
        // shortened rect. For example, index 1 shows layer 0 full and layer 1 at its fractional
        // width.
        if (m_fEnemyHPRatio >= 0.0f)
        {
            if (m_iEnemyHPTextureIndex > 0)
            {
                GUI.DrawTexture(m_enemyHPOriRect, m_enemyHPTextures[m_iEnemyHPTextureIndex - 1]);
            }
            if (m_enemyHPTextures[m_iEnemyHPTextureIndex] != null)
            {
                GUI.DrawTexture(m_enemyHPRect, m_enemyHPTextures[m_iEnemyHPTextureIndex]);
            }
        }

        if (m_bShowWarning && m_warning != null)
            m_warning.draw();

        if (m_bShowEdgeHint && m_warningEdge != null)
            m_warningEdge.draw();

        if (m_bShowPauseButton && m_btnPauseGame != null)
            m_btnPauseGame.draw();

        // The dialog and result parts are drawn last so they cover the HUD.
        if (m_partGamePause != null)
        {
            m_partGamePause.Draw();
        }

        if(m_partResult != null)
        {
            m_partResult.draw();
        }
    }

    /// <summary>
    /// Polls GameManager and stores each value only when it changes, so texture swaps and label
    /// moves happen only on frames where something changed. It also animates the portrait noise and
    /// handles a game-result network message.
    /// </summary>
    void Update()
    {
        checkBikeInput();

        // accessory
        if (m_lblAccessory != null)
        {
            Player.AccessoryInfo accessInfo = GameManager.GetInstance().GetPlayerAccessoryInfo();
            if (accessInfo != null)
            {
                // A change of accessory type triggers a texture request. Having no accessory
                // stores the marker, which clears the icon and hides the shield-dx gauge.
                int iType = (int)accessInfo.m_eType;
                if (m_iAccessoryType != iType)
                {
                    m_iAccessoryType = iType;
                    SetAccessoryTexture(m_iAccessoryType);
                }
            }
            else
            {
                m_iAccessoryType = UNINITIALIZED_VALUE;
                SetAccessoryTexture(m_iAccessoryType);
            }
        }

        // shield dx
        if (m_lblShieldDx != null && m_bShowShieldDx == true)
        {
            int iShieldPercent = 0;
            // With the shield enhancer, shield and shield-dx are combined into one percentage: 30
            // of 60 plus 15 of 40 gives 45*100/100 = 45 percent. A maximum of zero yields 0
            // percent, and integer division truncates, so 2 of 3 gives 66.
            int iMaxValue = GameManager.GetInstance().GetPlayerShieldMaxHP() + GameManager.GetInstance().GetPlayerShieldDxMaxHP();
            if (iMaxValue > 0)
            {
                int iShield = GameManager.GetInstance().GetPlayerShieldHP() + GameManager.GetInstance().GetPlayerShieldDxHP();
                iShieldPercent = (iShield * 100) / iMaxValue;
            }

            if (m_iShieldPercent != iShieldPercent)
            {
                m_iShieldPercent = iShieldPercent;

                // Both gauges use the same stage index so their images stay in step.
                int iIndex = GetTextureIndexByPercent(iShieldPercent);
                SetShieldDxTexture(iIndex);
                SetShieldTexture(iIndex);
            }
        }
        else if (m_lblShield != null)
        {
            int iShieldPercent = 0;
            // Without the enhancer only the base shield is used. A zero maximum counts as 0
            // percent, which maps to the lowest stage.
            int iMaxValue = GameManager.GetInstance().GetPlayerShieldMaxHP();
            if (iMaxValue > 0)
            {
                int iShield = GameManager.GetInstance().GetPlayerShieldHP();
                iShieldPercent = (iShield * 100) / iMaxValue;
            }

            if (m_iShieldPercent != iShieldPercent)
            {
                m_iShieldPercent = iShieldPercent;

                SetShieldTexture(GetTextureIndexByPercent(iShieldPercent));
            }
        }

        // armor
        if (m_lblArmor != null)
        {
            // Armor is skipped entirely when the maximum is not positive, so the previous
            // percentage and images stay.
            int iMaxValue = GameManager.GetInstance().GetPlayerArmorMaxHP();
            if (iMaxValue > 0)
            {
                int iArmor = GameManager.GetInstance().GetPlayerArmorHP();
                int iArmorPercent = (iArmor * 100) / iMaxValue;
                if (m_iArmorPercent != iArmorPercent)
                {
                    m_iArmorPercent = iArmorPercent;

                    int iIndex = GetTextureIndexByPercent(iArmorPercent);
                    SetArmorTexture(iIndex);
                    // The aircraft chart follows the armor stage.
                    SetAircraftTexture(iIndex);
                }
            }
        }

        if (m_lblShootDown != null)
        {
            // The kill count needs no label move because it is drawn left to right from a fixed
            // anchor.
            int iShootDown = GameManager.GetInstance().GetShootDown();
            if (m_iShootDown != iShootDown)
            {
                m_iShootDown = iShootDown;
            }
        }
        if (m_lblScore != null)
        {
            int iScore = GameManager.GetInstance().GetScore();
            if (m_iScore != iScore)
            {
                m_iScore = iScore;
                m_bUpdateScoreLabelPos = true;
            }
        }
        if (m_lblGold != null)
        {
            int iGold = GameManager.GetInstance().GetGold();
            if (m_iGold != iGold)
            {
                m_iGold = iGold;
                m_bUpdateGoldLabelPos = true;
            }
        }
        if (m_lblKcal != null)
        {
            // Burned calories are truncated to an int before comparison, so only whole-calorie
            // changes trigger a label move.
            int iCalories = (int)GameManager.GetInstance().GetBurnedCalories();
            if (m_iKCal != iCalories)
            {
                m_iKCal = iCalories;
                m_bUpdateKcalLabelPos = true;
            }
        }
        if (m_bShowRestTime)
        {
            float fLevelTime = GameManager.GetInstance().GetLevelTime();
            // With an end time of 180 and a level time of 45.7, the rest time is 180 - 45 = 135
            // seconds, drawn as 2:15; past the end the value is clamped to 0.
            int iRestTime = m_iLevelEndTime - (int)fLevelTime;
            if (iRestTime < 0)
                iRestTime = 0;
            if (m_iLevelRestTime != iRestTime)
            {
                m_iLevelRestTime = iRestTime;
            }
        }

        if (m_bShowCollection)
        {
            int iCollection = GameManager.GetInstance().GetAchieveCollection();
            if (m_iCollection != iCollection)
            {
                m_iCollection = iCollection;
                m_bUpdateCollectionLabelPos = true;
            }
        }

        if (m_bShowEnemySlain)
        {
            int iEnemySlain = GameManager.GetInstance().GetAchieveEnemySlain();
            if (iEnemySlain != m_iEnemySlain)
            {
                m_iEnemySlain = iEnemySlain;
                m_bUpdateEnemySlainLabelPos = true;
            }
        }

        if (m_noiseMaterial != null)
        {
            // Time beyond the interval is dropped when the timer resets, so when frames take
            // longer than 1/24 s the offset changes once per frame.
            m_fNoiseUpdateTime += Time.deltaTime;
            if (m_fNoiseUpdateTime >= NOISE_UPDATE_RATE)
            {
                m_fNoiseUpdateTime = 0;

                const float fCNM = 0.25f;
                // Random.value lies in [0, 1], so each axis offset lands in [0, 0.25] of the noise
                // texture.
                m_noiseMaterial.SetTextureOffset("_NoiseTex", new Vector2(fCNM * UnityEngine.Random.value, fCNM * UnityEngine.Random.value));
            }
        }

        // check network message
        MsgBase pNetMsg = Main.getNetMsg();
        if( pNetMsg != null )
        {
            eNetProtocolType type = (eNetProtocolType)pNetMsg.m_sType;

            // Only the game-result message is handled here; other message types are left untouched
            // by this HUD.
            if(type == eNetProtocolType.G2C_GameResult)
            {
                // The result is kept in the static NetProtocol.kG2C_GameResult, passed to the
                // result screen if one is open, and its medal and total score go to the main
                // player's data.
                NetProtocol.kG2C_GameResult = (NetProtocol.G2C_GameResult)pNetMsg;

                if(NetProtocol.kG2C_GameResult != null)
                {
					if(m_partResult != null)
						m_partResult.setScore(NetProtocol.kG2C_GameResult);
					
					PlayerData mpd = Main.getMainPlayerData;
					if(null != mpd)					
						mpd.SetHightScore(NetProtocol.kG2C_GameResult.btMedal,(int)NetProtocol.kG2C_GameResult.uiTotalScore);}
			}
		}
    }

    /// <summary>
    /// The marker value clears the icon and the shield-dx flag at once. A real type sets the flag
    /// and requests the icon, which CoroutineSetTexture applies only if an accessory is still set
    /// when the texture arrives.
    /// </summary>
    void SetAccessoryTexture(int iType)
    {
        if (iType == UNINITIALIZED_VALUE)
        {
            if (m_lblAccessory != null)
            {
                m_lblAccessory.Texture = null;
            }
            m_bShowShieldDx = false;
            return;
        }

        m_bShowShieldDx = (iType == (int)Accessory.EType.ShieldEnhancer);

        string sTexName = "UI_Props_" + iType;
        GUIManager.GetTexture(eResourceType.GUI_TEXTURE, sTexName, new TextureLoader.SetIndexedTexture(CoroutineSetTexture), (int)eGUIName.LBL_ACCESSORY, eGUIType.NUM);
    }

    /// <summary>
    /// Bands are 33 percent wide and reversed, so high values give slot 0. For example, 100 gives
    /// 3, clamped to 2 and reversed to 0; 50 gives 1 and stays 1; 10 gives 0 and becomes 2. A value
    /// of -33 or lower yields 3, which the setters ignore.
    /// </summary>
    int GetTextureIndexByPercent(int iPercent)
    {
        const int TEXTURE_PERCENT = (100 / TEXTURE_COUNT);

        int iTextureIndex = iPercent / TEXTURE_PERCENT;
        if (iTextureIndex >= TEXTURE_COUNT)
        {
            iTextureIndex = TEXTURE_COUNT - 1;
        }

        iTextureIndex = TEXTURE_COUNT - iTextureIndex - 1;

        return iTextureIndex;
    }

    /// <summary>
    /// The setters ignore an index of TEXTURE_COUNT or more. The slot may still be null while its
    /// texture loads, leaving the label without an image until CoroutineSetTexture forces a
    /// refresh.
    /// </summary>
    void SetShieldDxTexture(int iIndex)
    {
        if (iIndex >= TEXTURE_COUNT)
            return;

        m_lblShieldDx.Texture = m_shieldDxTextures[iIndex];
    }

    void SetShieldTexture(int iIndex)
    {
        if (iIndex >= TEXTURE_COUNT)
            return ;

        m_lblShield.Texture = m_shieldTextures[iIndex];
    }
    void SetArmorTexture(int iIndex)
    {
        if (iIndex >= TEXTURE_COUNT)
            return;

        m_lblArmor.Texture = m_armorTextures[iIndex];
    }
    void SetAircraftTexture(int iIndex)
    {
        if (iIndex >= TEXTURE_COUNT)
            return;

        m_lblAircraft.Texture = m_aircraftTextures[iIndex];
    }

    /// <summary>
    /// Indices above 100 are decoded into stage (index/100 - 1) and target (index % 100), so 203
    /// means stage 1 of the shield. When a shield or armor texture arrives, the cached percentage
    /// is reset so the next Update reselects images. That refresh also updates shield-dx and
    /// aircraft, which are set alongside them. Smaller indices are the plain enum values of the
    /// accessory and portrait labels.
    /// </summary>
    void CoroutineSetTexture(Texture2D texture, int iIndex)
    {
        if (iIndex > 100)
        {
            int iOffset = iIndex % 100;
            int iTexIndex = (iIndex / 100) - 1;

            switch (iOffset)
            {
                case (int)eGUIName.LBL_SHIELD:
                    m_shieldTextures[iTexIndex] = texture;
                    m_iShieldPercent = UNINITIALIZED_VALUE;
                    break;

                case (int)eGUIName.LBL_ARMOR:
                    m_armorTextures[iTexIndex] = texture;
                    m_iArmorPercent = UNINITIALIZED_VALUE;
                    break;

                case (int)eGUIName.LBL_AIRCRAFT:
                    m_aircraftTextures[iTexIndex] = texture;
                    break;

                case (int)eGUIName.LBL_SHIELD_DX:
                    m_shieldDxTextures[iTexIndex] = texture;
                    break;
            }
        }
        else
        {
            switch (iIndex)
            {
                case (int)eGUIName.LBL_ACCESSORY:
                    // Checking the marker discards an icon that finishes loading after the
                    // accessory was removed.
                    if (m_lblAccessory != null && m_iAccessoryType != UNINITIALIZED_VALUE)
                    {
                        m_lblAccessory.Texture = texture;
                    }
                    break;

                case (int)eGUIName.LBL_PORTRAIT:
                    if (m_lblPortrait != null)
                    {
                        m_lblPortrait.Texture = texture;
                    }
                    break;
            }
        }
    }

    void CoroutineSetEnemyHPTexture(Texture2D texture, int iIndex)
    {
        if (iIndex < ENEMYHP_TEXTURE_COUNT)
        {
            m_enemyHPTextures[iIndex] = texture;
        }
    }

    /// <summary>
    /// Routes by range: 100 and above is the slash (100) or the colon (101), 30 to 39 calorie, 20
    /// to 29 red, 10 to 19 white and 0 to 9 blue, with index % 10 as the slot; 27 becomes red digit
    /// 7. When the slash arrives, the collection and enemy-slain caches are reset so their labels
    /// are realigned with the slash included.
    /// </summary>
    void CoroutineSetDigitTexture(Texture2D texture, int iIndex)
    {
        if (iIndex >= 100)
        {
            iIndex %= 10;
            switch (iIndex)
            {
                case 0:
                    m_whiteSlashTexture = texture;
                    m_iCollection = UNINITIALIZED_VALUE;
                    m_iEnemySlain = UNINITIALIZED_VALUE;
                    break;
                case 1:
                    m_redColonTexture = texture;
                    break;
            }
        }
        else if (iIndex >= 30)
        {
            iIndex %= 10;
            m_kcalDigits[iIndex] = texture;
        }
        else if (iIndex >= 20)
        {
            iIndex %= 10;
            m_redDigits[iIndex] = texture;
        }
        else if (iIndex >= 10)
        {
            iIndex %= 10;
            m_whiteDigits[iIndex] = texture;
        }
        else
        {
            m_blueDigits[iIndex] = texture;
        }
    }

    void CoroutineSetBombTexture(Texture2D texture, int iIndex)
    {
        // Indices 2 and 3 go to the spare icons as slots 0 and 1. A button face updates the button
        // at once, in case the bomb count is already known.
        if(iIndex >= 2)
        {
            iIndex = iIndex - 2;
            m_spareBombTextures[iIndex] = texture;
        }
        else
        {
            m_btnBombTextures[iIndex] = texture;
            UpdateButtonBombTexture();
        }
    }

    /// <summary>
    /// Only a count of exactly zero shows the empty face; any other value, including the unknown
    /// marker, shows slot 0. m_btnBomb must already exist.
    /// </summary>
    void UpdateButtonBombTexture()
    {
        if(m_iNuclearBombCount == 0)
        {
            m_btnBomb.Texture = m_btnBombTextures[1];
        }
        else
        {
            m_btnBomb.Texture = m_btnBombTextures[0];
        }
    }

    // draw digits from right to left
    float DrawDigitsR2L(Texture2D[] digitTextures, Rect startRect, float fOffset, int iNumber)
    {
        // Draws the ones digit at startRect and moves one step left per further digit. For 305
        // with a step of 20 at x=100, it draws 5 at 100, 0 at 80 and 3 at 60, then returns 60. A
        // missing glyph stops drawing and returns the x reached so far; zero draws a single 0.
        int iRemain;
        while (true)
        {
            iRemain = iNumber % 10;
            if (digitTextures[iRemain] == null)
                break;

            GUI.DrawTexture(startRect, digitTextures[iRemain]);
            if (iNumber < 10)
                break;

            startRect.x -= fOffset;
            iNumber /= 10;
        }
        return startRect.x;
    }

    /// <summary>
    /// Counts decimal digits with a comparison tree of at most four comparisons: 0 through 9 give
    /// 1, and int.MaxValue gives 10.
    /// </summary>
    int GetDigitCount(int iNumber)
    {
        if (iNumber >= 10000)
        {
            if (iNumber >= 10000000)
            {
                if (iNumber >= 100000000)
                {
                    if (iNumber >= 1000000000)
                    {
                        return 10;
                    }
                    return 9;
                }
                return 8;
            }
            else if (iNumber >= 100000)
            {
                if (iNumber >= 1000000)
                {
                    return 7;
                }
                return 6;
            }
            return 5;
        }
        else if (iNumber >= 100)
        {
            if (iNumber >= 1000)
            {
                return 4;
            }
            return 3;
        }
        else if (iNumber >= 10)
            return 2;
        else
            return 1;
    }

    // draw digits from left to right
    float DrawDigitsL2R(Texture2D[] digitTextures, Rect startRect, float fOffset, int iNumber)
    {
        // Shifts the start right by (digits-1) steps so the leftmost digit lands on the anchor.
        // For 305 with a step of 20 at x=100, drawing starts at 140 and places digits at 140, 120
        // and 100.
        int iDigitCount = GetDigitCount(iNumber);
        if (iDigitCount > 1)
        {
            startRect.x += (iDigitCount - 1) * fOffset;
        }
        return DrawDigitsR2L(digitTextures, startRect, fOffset, iNumber);
    }

    /// <summary>
    /// Draws iTime seconds as minutes:seconds from left to right; iHour holds whole minutes. For
    /// example, 125 is drawn as 2:05 and 754 as 12:34. Values of 6000 seconds or more are not
    /// drawn, and a missing glyph or colon stops drawing at that point.
    /// </summary>
    void DrawRestTime(Texture2D[] digitTextures, Texture colonTexture, Rect startRect, float fOffset, int iTime)
    {
        int iHour = iTime / 60;

        // over 100 mins, do not show
        if (iHour >= 100)
            return;

        int iRemain;

        // draw minutes
        if (iHour >= 10)
        {
            iRemain = iHour / 10;
            if (digitTextures[iRemain] == null)
                return;
            GUI.DrawTexture(startRect, digitTextures[iRemain]);
            startRect.x += fOffset;
        }

        iRemain = iHour % 10;
        if (digitTextures[iRemain] == null)
            return;
        GUI.DrawTexture(startRect, digitTextures[iRemain]);
        startRect.x += fOffset;

        if (colonTexture == null)
            return;
        GUI.DrawTexture(startRect, colonTexture);
        startRect.x += fOffset;    // offset for the ':' image

        // draw seconds
        int iLeftMins = iTime - 60 * iHour;

        iRemain = iLeftMins / 10;
        if (digitTextures[iRemain] == null)
            return;
        GUI.DrawTexture(startRect, digitTextures[iRemain]);
        startRect.x += fOffset;

        iRemain = iLeftMins % 10;
        if (digitTextures[iRemain] == null)
            return;
        GUI.DrawTexture(startRect, digitTextures[iRemain]);
        startRect.x += fOffset;
    }

    /// <summary>
    /// Draws number/total right to left from startRect: the total first, the slash one step left of
    /// the total's leftmost digit, then the number. For 3 of 12 with a step of 20 at x=200: 2 at
    /// 200, 1 at 180, slash at 160, 3 at 140, and it returns 140. Nothing is drawn without the
    /// slash texture.
    /// </summary>
    float DrawDigitsWithTotal(Texture2D[] digitTextures, Texture slashTexture, Rect startRect, float fOffset, int iNumber, int iTotal)
    {
        if (slashTexture == null)
            return startRect.x;

        float fX = DrawDigitsR2L(digitTextures, startRect, fOffset, iTotal);
        startRect.x = fX - fOffset;
        GUI.DrawTexture(startRect, slashTexture);
        startRect.x -= fOffset;
        fX = DrawDigitsR2L(digitTextures, startRect, fOffset, iNumber);

        return fX;
    }
    
    /// <summary>
    /// The main bomb icon stands for the first bomb. The spare row shows count-1 filled icons, then
    /// empty icons up to the maximum, so 2 of 4 draws one filled and two empty, and 0 of 3 draws
    /// two empty. When count equals maximum, including when both are still unknown, no empty icons
    /// are drawn.
    /// </summary>
    void DrawNuclearBomb()
    {
        if (m_lblBombMain == null)
            return;

        if (m_iNuclearBombCount > 0)
            m_lblBombMain.draw();

        if (m_spareBombTextures[0] == null)
            return;

        Rect spareRect = m_bombSpareRect;
        for (int ti = 1; ti < m_iNuclearBombCount; ++ti)
        {
            GUI.DrawTexture(spareRect, m_spareBombTextures[0]);
            spareRect.x += m_bombSpareRect.width;
        }
        if (m_iNuclearBombCount == m_iNuclearBombMaxCount)
            return;
        if (m_spareBombTextures[1] == null)
            return;

        int iStart = m_iNuclearBombCount;
        // Starting at 1 keeps the main bomb's place out of the spare row when no bombs remain.
        if (iStart == 0)
            iStart = 1;
        for (int ti = iStart; ti < m_iNuclearBombMaxCount; ++ti)
        {
            GUI.DrawTexture(spareRect, m_spareBombTextures[1]);
            spareRect.x += m_bombSpareRect.width;
        }
    }

    /// <summary>
    /// Bomb use is refused while a pause dialog or result screen is open. Opening the pause dialog
    /// depends on the callers: the button is drawn, and OnRLeftPushed forwards, only while
    /// m_bShowPauseButton is true, and the dialog coroutine clears that flag.
    /// </summary>
    void OnButtonClicked(int iUtilityFeedBack)
    {
        switch (iUtilityFeedBack)
        {
            case NUCLEARBOMB_BTN_INDEX:
                if (m_partGamePause == null && m_partResult == null)
                {
                    GameManager.GetInstance().PlayerUseNuclearBomb();
                }
                break;

            case PAUSE_BTN_INDEX:
                StartCoroutine(ShowGamePauseDialogCoroutine());
                break;
        }
    }
	
	/// <summary>
	/// Applies stretched rectangles to every label and button, then rebuilds digit anchors and
	/// spacing and reapplies the enemy HP width to the new bar size. It also flags all
	/// right-aligned labels for realignment on the next OnGUI. It requires PreLoad to have created
	/// the labels, which it checks only through m_lblBase.
	/// </summary>
	void UpdateRects(bool bStretch)
	{
        GUIData[] guiDatas = GUIManager.getGUIData(eGUIType.PROTOTYPE_GAME);
        if (guiDatas != null && guiDatas.Length >= (int)eGUIName.NUM && m_lblBase != null)
        {
            guiDatas = GUIManager.StretchGUIData(eGUIType.PROTOTYPE_GAME, bStretch);
            m_lblBase.Rect = guiDatas[(int)eGUIName.LBL_BASE].rect;
            m_lblPortrait.Rect = guiDatas[(int)eGUIName.LBL_PORTRAIT].rect;
            m_lblAccessory.Rect = guiDatas[(int)eGUIName.LBL_ACCESSORY].rect;
            m_lblShieldDx.Rect = guiDatas[(int)eGUIName.LBL_SHIELD_DX].rect;
            m_lblShield.Rect = guiDatas[(int)eGUIName.LBL_SHIELD].rect;
            m_lblArmor.Rect = guiDatas[(int)eGUIName.LBL_ARMOR].rect;
            m_lblAircraft.Rect = guiDatas[(int)eGUIName.LBL_AIRCRAFT].rect;
            m_btnBomb.Rect = guiDatas[(int)eGUIName.BTN_BOMB].rect;
            m_lblBombMain.Rect = guiDatas[(int)eGUIName.LBL_BOMB_MAIN].rect;
            m_lblShootDown.Rect = guiDatas[(int)eGUIName.LBL_KILL].rect;
            m_lblScore.Rect = guiDatas[(int)eGUIName.LBL_SCORE].rect;
            m_lblGold.Rect = guiDatas[(int)eGUIName.LBL_GOLD].rect;
            m_lblKcal.Rect = guiDatas[(int)eGUIName.LBL_KCAL].rect;

            m_lblCollection.Rect = guiDatas[(int)eGUIName.LBL_COLLECTION].rect;
            m_lblEnemySlain.Rect = guiDatas[(int)eGUIName.LBL_ENEMYSLAIN].rect;

            m_lblEnemyHPBg.Rect = guiDatas[(int)eGUIName.LBL_ENEMYHP_BG].rect;

            m_warning.Rect = guiDatas[(int)eGUIName.LBL_WARNING].rect;
            m_warningEdge.Rect = guiDatas[(int)eGUIName.LBL_WARNINGEDGE].rect;

            m_btnPauseGame.Rect = guiDatas[(int)eGUIName.BTN_PAUSEGAME].rect;

            SetupRects();

            EnemyArmorHPChanged(m_fEnemyHPRatio);

            m_bUpdateScoreLabelPos = true;
            m_bUpdateGoldLabelPos = true;
            m_bUpdateCollectionLabelPos = true;
            m_bUpdateEnemySlainLabelPos = true;
            m_bUpdateKcalLabelPos = true;

            GUIManager.ResetGUIRect(eGUIType.PROTOTYPE_GAME);
        }
	}

    /// <summary>
    /// Returns the raw width of the base HUD rectangle from the GUI data, or 0 when no data is
    /// registered; it needs no instance.
    /// </summary>
    public static float GetBaseUIRawWidth()
    {
        GUIData[] gui_data = GUIManager.getGUIData(eGUIType.PROTOTYPE_GAME);
        if (gui_data != null)
        {
            return gui_data[(int)eGUIName.LBL_BASE].rawRect.width;
        }
        return 0;
    }

    public void SetStretch(bool bStretch)
    {
        // The flag is kept so a later ShowResult lays out the result screen the same way.
        m_bStretch = bStretch;
        UpdateRects(bStretch);
    }

    /// <summary>
    /// Gets the shared result part from GUIManager and starts it. Clearing m_eOverState first means
    /// GameOverState reads NONE until IsResultFinished records a choice.
    /// </summary>
    public void ShowResult(bool bAccomplished)
    {
        m_eOverState = GUIPartResult.EResult.NONE;
        m_partResult = GUIManager.getInstance.getGUI(eGUIType.PART_RESULT) as GUIPartResult;
        
        if( m_partResult != null )
        {
			m_partResult.showResult(bAccomplished , m_bStretch);
		}
    }

    /// <summary>
    /// Returns true at once when no result screen exists. Otherwise it returns true only after the
    /// screen has finished and reports a result other than NONE, which is then kept in
    /// m_eOverState.
    /// </summary>
    public bool IsResultFinished()
    {
        if (m_partResult != null)
        {
            if (m_partResult.isRunOver)
            {
                m_eOverState = m_partResult.Result;
                return (GUIPartResult.EResult.NONE != m_eOverState);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Clearing the cached value hides the countdown until the next Update computes it from the new
    /// end time.
    /// </summary>
    public void SetRestTimeVisible(bool bVisible, int iLevelEndTime)
    {
        m_bShowRestTime = bVisible;
        m_iLevelRestTime = UNINITIALIZED_VALUE;
        m_iLevelEndTime = iLevelEndTime;
    }

    /// <summary>
    /// Resetting the cached count makes the next Update store the live value and realign the label.
    /// </summary>
    public void SetCollectionVisible(bool bVisible)
    {
        m_bShowCollection = bVisible;
        m_iCollection = UNINITIALIZED_VALUE;
    }

    public void SetEnemySlainVisible(bool bVisible)
    {
        m_bShowEnemySlain = bVisible;
        m_iEnemySlain = UNINITIALIZED_VALUE;
    }

    public GUIPartResult.EResult GameOverState
    {
        get { return m_eOverState; }
    }

    // Key Events
    protected override void OnUpPushed()
    {
    }

    protected override void OnDownPushed()
    {
    }

    /// <summary>
    /// While the result screen is open it gets this key; otherwise the key acts as the bomb button,
    /// which OnButtonClicked still blocks during a pause dialog.
    /// </summary>
    protected override void OnRUpPushed()
    {
        if (m_partResult != null)
        {
            m_partResult.DoRUpPushed();
        }
        else
        {
            OnButtonClicked(NUCLEARBOMB_BTN_INDEX);
        }
    }

    /// <summary>
    /// Opens the pause dialog only while the pause button is visible, so the key does nothing
    /// during a dialog or after DisablePauseButton.
    /// </summary>
    protected override void OnRLeftPushed()
    {
        if (m_bShowPauseButton)
        {
            OnButtonClicked(PAUSE_BTN_INDEX);
        }
    }

    /// <summary>
    /// The pause dialog takes precedence over the result screen when both exist.
    /// </summary>
    protected override void OnMiddlePushed()
    {
        if (m_partGamePause != null)
        {
            m_partGamePause.OnMiddlePushed();
        }
        else if (m_partResult != null)
        {
            m_partResult.DoMiddlePushed();
        }
    }

    protected override void OnCancelPushed()
    {
        if (m_partGamePause != null)
        {
            m_partGamePause.OnCancelPushed();
        }
        else if (m_partResult != null)
        {
            m_partResult.DoCancelPushed();
        }
    }

    /// <summary>
    /// A negative ratio hides the bar. Otherwise the whole part of the ratio selects the layer and
    /// the fraction sets the width: 1.4 shows layer 0 full and layer 1 at 40 percent width, 0.7
    /// shows layer 0 at 70 percent, and 2 or more shows the top layer at full width. The background
    /// colour changes only when the ratio crosses between negative and non-negative.
    /// </summary>
    public void EnemyArmorHPChanged(float fHPRatio)
    {
        if (m_lblEnemyHPBg == null)
            return;
        
        if (fHPRatio < 0.0f && m_fEnemyHPRatio >= 0.0f)
        {
            m_lblEnemyHPBg.Color = new Color(1, 1, 1, 0.2f);
        }
        else if (fHPRatio >= 0.0f && m_fEnemyHPRatio < 0.0f)
        {
            m_lblEnemyHPBg.Color = Color.white;
        }

        m_fEnemyHPRatio = fHPRatio;
        if (m_fEnemyHPRatio >= 0.0f)
        {
            int ifHPRatio = Mathf.FloorToInt(m_fEnemyHPRatio);
            
            if (ifHPRatio >= ENEMYHP_TEXTURE_COUNT)
            {
                m_enemyHPRect.width = m_enemyHPOriRect.width;
                m_iEnemyHPTextureIndex = ENEMYHP_TEXTURE_COUNT - 1;
            }
            else
            {
                // A whole value such as 1.0 gives the active layer zero width, so only layer 0
                // appears, at full width.
                float fRatio = ((m_fEnemyHPRatio) - ifHPRatio);
                m_enemyHPRect.width = fRatio * m_enemyHPOriRect.width;

                m_iEnemyHPTextureIndex = ifHPRatio;
               
            }
        }
    }

    /// <summary>
    /// Stores the counts that DrawNuclearBomb reads and swaps the button face; m_btnBomb must
    /// exist.
    /// </summary>
    public void NuclearBombChanged(int iCurrentCount, int iMaxCount)
    {
        m_iNuclearBombCount = iCurrentCount;
        m_iNuclearBombMaxCount = iMaxCount;
        UpdateButtonBombTexture ();
    }

    /// <summary>
    /// Hides the pause button and blocks the R-left key until OnEnable sets the flag again, or
    /// until an already open pause dialog closes with a choice other than END_GAME.
    /// </summary>
    public void DisablePauseButton()
    {
        m_bShowPauseButton = false;
    }
}
