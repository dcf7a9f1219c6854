/*
 * Shows a level-select map for one group of 15 levels, with a badge button per level, a photo
 * frame over the selected level, and animated decoration and noise layers. The constructor derives
 * the group from the current level and requests all textures asynchronously. CoroutineSetTexture
 * routes them by request index (0 map, 1 frame, 10 and up decoration words, 20 and up noise), and
 * CoroutineSetButtonTexture badges the buttons once the locked badge arrives. Update drives the
 * animations each frame. ChangeLevel and button clicks move the selection among playable levels,
 * and a non-zero PosOffsetX switches Draw to a shifted, reduced view.
 */
using System;
using UnityEngine;

public class GUIPartLevelMap
{
    private enum eGUIName
    {
        LBL_MAP = 0,
        LBL_NOISE,
        LBL_DECORATION,
        LBL_DECORATION_WORD,
        BTN_ARROW_LEFT,
        BTN_ARROW_RIGHT,
        LBL_PHOTO_FRAME,
        NUM
    }

    private const int MAP_LEVEL_COUNT = 15;
    private const int BUTTON_TEXTURE_COUNT = 5;
    private const int DECORATION_WORD_TEXTURE_COUNT = 3;
    /// <summary>
    /// Seconds between decoration-word frames; noise frames use the same interval.
    /// </summary>
    private const float DECORATION_WORD_UPDATE_TIME = 0.1f;
    private const int NOISE_TEXTURE_COUNT = 2;
    private const float NOISE_UPDATE_TIME = 0.1f;

    private GUILabel m_lblMap;
    private GUILabel m_lblDecoration;
    private GUILabel m_lblDecorationWord;
    private GUIButton[] m_btnLevels;
    private GUILabel[] m_lblLevels;
    private Rect m_photoFrameRect;
    private Texture2D m_photoFrameTexture;
    private Texture2D[] m_decorationWordTextures;
    private Texture2D[] m_noiseTextures;
    private Texture2D[] m_buttonTextures;
    private float m_fDecorationWordTime;
    private int m_iDecorationWordTextureIndex;
    /// <summary>
    /// The map height divided by the noise entry's height; it is also the noise scroll speed in
    /// texture units per second.
    /// </summary>
    private float m_fNoiseScale;
    /// <summary>
    /// Its y is the scroll position; values below -m_fNoiseScale mean the noise is hidden during a
    /// random pause.
    /// </summary>
    private Rect m_noiseTextureCoordRect;
    private float m_fUpdateNoiseTime;
    private int m_iNoiseTextureIndex;
    private int m_iStartLevel;
    /// <summary>
    /// The selected absolute level, zero-based; m_iStartLevel is the first level of the group
    /// shown.
    /// </summary>
    private int m_iCurrentLevel = -1;
    private int m_iMaxLevel;
    private bool m_bCanMoveToNextLevel;
    private bool m_bCanMoveToPrevLevel;
    /// <summary>
    /// A horizontal shift set by the caller; any non-zero value counts as a map-change animation
    /// playing.
    /// </summary>
    private float m_fPosOffsetX;

    public GUIPartLevelMap(int iCurrentLevel)
    {
        m_iMaxLevel = GetMaxLevel();
        // The level is clamped to the last existing one: with 37 levels, a request for 50 becomes
        // 36.
        if (iCurrentLevel >= m_iMaxLevel)
        {
            iCurrentLevel = m_iMaxLevel - 1;
        }
        // Example: level 36 gives group 2 and start level 30, so the buttons cover levels 30 to
        // 44.
        int iGroupIndex = iCurrentLevel / MAP_LEVEL_COUNT;
        m_iStartLevel = iGroupIndex * MAP_LEVEL_COUNT;
        SetCurrentLevel(iCurrentLevel);

        eGUIType eGuiType = eGUIType.PART_MAP_BASE;
        GUIData[] kGUIData = GUIManager.getGUIData(eGuiType);
        if ((kGUIData != null) && (kGUIData.Length >= (int)(eGUIName.NUM)))
        {
            m_lblMap = new GUILabel(kGUIData[(int)(eGUIName.LBL_MAP)], eGUIType.NUM);
            // Example: a 600-high map and a 150-high noise entry give a scale of 4, and the
            // texcoord rect (0, -4, 1, 4) starts at the lowest offset at which Draw still shows
            // the noise.
            m_fNoiseScale = m_lblMap.Rect.height / kGUIData[(int)eGUIName.LBL_NOISE].rect.height;
            m_noiseTextureCoordRect = new Rect(0f, -m_fNoiseScale, 1f, m_fNoiseScale);
            m_lblDecoration = new GUILabel(kGUIData[(int)(eGUIName.LBL_DECORATION)], eGUIType.NUM);
            m_lblDecorationWord = new GUILabel(kGUIData[(int)(eGUIName.LBL_DECORATION_WORD)], eGUIType.NUM);
            m_photoFrameRect = kGUIData[(int)(eGUIName.LBL_PHOTO_FRAME)].rect;
            // Request textures async
            string szTextureName = string.Format("UI_Background_Map_{0:00}", iGroupIndex);
            // Request indices route the results in CoroutineSetTexture: 0 map, 1 photo frame, 10
            // to 12 decoration words, 20 to 21 noise; changing a count here means keeping these
            // ranges apart.
            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szTextureName, CoroutineSetTexture, 0);
            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "UI_Map_Photo_Frame", CoroutineSetTexture, 1);

            m_decorationWordTextures = new Texture2D[DECORATION_WORD_TEXTURE_COUNT];
            for (int i = 0; i < DECORATION_WORD_TEXTURE_COUNT; ++i)
            {
                szTextureName = string.Format("UI_Decoration_word{0:00}", i + 1);
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szTextureName, CoroutineSetTexture, 10 + i);
            }

            m_noiseTextures = new Texture2D[NOISE_TEXTURE_COUNT];
            for (int i = 0; i < NOISE_TEXTURE_COUNT; ++i)
            {
                szTextureName = string.Format("UI_Noise_Small{0:00}", i + 1);
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szTextureName, CoroutineSetTexture, 20 + i);
            }
        }

        // Each group has its own layout type, counted on from PART_MAP_00, so the group index must
        // not run past the defined map layouts.
        eGuiType = eGUIType.PART_MAP_00 + iGroupIndex;
        kGUIData = GUIManager.getGUIData(eGuiType);
        // Entry 15, one past the buttons, is the level-number label offset, so the array needs 16
        // entries.
        if ((kGUIData != null) && (kGUIData.Length > MAP_LEVEL_COUNT))
        {
            m_btnLevels = new GUIButton[MAP_LEVEL_COUNT];
            m_lblLevels = new GUILabel[MAP_LEVEL_COUNT];
            GUIData kGUIDataLevelLabel = kGUIData[MAP_LEVEL_COUNT];
            // The stop check uses >, so one button past the last existing level is created and
            // later shown locked: with 37 levels and start 30, buttons 0 to 7 cover levels 30 to
            // 37. The remaining entries stay null, and every loop over the buttons stops at the
            // first null.
            for (int i = 0; i < MAP_LEVEL_COUNT; ++i)
            {
                // Not finished level.
                if ((m_iStartLevel + i) > m_iMaxLevel)
                {
                    break;
                }
                m_btnLevels[i] = new GUIButton(kGUIData[i], eGUIType.NUM);
                m_btnLevels[i].setOnClick(OnLevelBtnClicked, eSoundID.NONE);
                m_btnLevels[i].ControlIndex = i;

                // The label sits at the button's position plus the label entry's offset, and takes
                // the label entry's size.
                Rect rectLabel = new Rect(m_btnLevels[i].Rect.x + kGUIDataLevelLabel.rect.x, 
                    m_btnLevels[i].Rect.y + kGUIDataLevelLabel.rect.y, 
                    kGUIDataLevelLabel.rect.width, 
                    kGUIDataLevelLabel.rect.height);
                m_lblLevels[i] = new GUILabel(rectLabel, string.Empty, kGUIDataLevelLabel.eSize, kGUIDataLevelLabel.eTextAnchor);
                m_lblLevels[i].Color = new Color(0.25f, 0.25f, 0.25f, 1f);
            }

            m_buttonTextures = new Texture2D[BUTTON_TEXTURE_COUNT];
            // Badges 0 to 3 are the medal textures chosen through getMedal; slot 4 holds the
            // locked badge requested below.
            for (int i = 0; i < (BUTTON_TEXTURE_COUNT - 1); ++i)
            {
                string szTextureName = "UI_Level_Badge" + i;
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szTextureName, CoroutineSetButtonTexture, i);
            }
            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "UI_Level_Locked", CoroutineSetButtonTexture, 4);
        }
    }

    public void Draw()
    {
        // While animating, only the map, buttons, labels and frame are drawn, shifted; the noise
        // and decorations are left out.
        if (IsChangeMapAnimationPlaying())
        {
            DrawWithAnimationPlaying();
            return;
        }
        if (m_lblMap != null)
        {
            m_lblMap.draw();
        }
        // Noise is drawn only during its visible pass and only once the current frame's texture
        // has arrived.
        if (m_noiseTextureCoordRect.y >= -m_fNoiseScale && m_noiseTextures[m_iNoiseTextureIndex] != null)
        {
            GUI.DrawTextureWithTexCoords(m_lblMap.Rect, m_noiseTextures[m_iNoiseTextureIndex], m_noiseTextureCoordRect);
        }
        if (m_lblDecoration != null)
        {
            m_lblDecoration.draw();
        }
        if (m_lblDecorationWord != null)
        {
            m_lblDecorationWord.draw();
        }
        if ((m_btnLevels != null) && (m_lblLevels != null))
        {
            for (int i = 0; i < MAP_LEVEL_COUNT; ++i)
            {
                if (m_btnLevels[i] == null)
                {
                    break;
                }
                m_btnLevels[i].draw();
                if (m_lblLevels[i] != null)
                {
                    m_lblLevels[i].draw();
                }
            }
            
            DrawPhotoFrame(m_iCurrentLevel);
        }
    }

    public void DrawWithAnimationPlaying()
    {
        // The offset matrix is a pure translation that replaces GUI.matrix rather than being
        // combined with it; the previous matrix is restored at the end so later GUI drawing is
        // unaffected.
        Matrix4x4 matrixBefore = GUI.matrix;
        Matrix4x4 matrixOffset = Matrix4x4.identity;
        matrixOffset.m03 = m_fPosOffsetX;
        GUI.matrix = matrixOffset;
        if (m_lblMap != null)
        {
            m_lblMap.draw();
        }
        if ((m_btnLevels != null) && (m_lblLevels != null))
        {
            for (int i = 0; i < MAP_LEVEL_COUNT; ++i)
            {
                if (m_btnLevels[i] == null)
                {
                    break;
                }
                m_btnLevels[i].draw();
                if (m_lblLevels[i] != null)
                {
                    m_lblLevels[i].draw();
                }
            }

            DrawPhotoFrame(m_iCurrentLevel);
        }

        GUI.matrix = matrixBefore;
    }

    private void DrawPhotoFrame(int iLevel)
    {
        if (m_photoFrameTexture == null)
        {
            return;
        }
        // The level is converted to a button index within the group; levels outside the group draw
        // no frame.
        iLevel -= m_iStartLevel;
        if ((iLevel < 0) || (iLevel >= MAP_LEVEL_COUNT))
        {
            return;
        }
        Rect rectButton = m_btnLevels[iLevel].Rect;
        Rect rectFrame = m_photoFrameRect;
        // The frame's own rect x and y act as an extra offset. Example: a button centered at (200,
        // 300) with height 80 and a 100 by 60 frame with zero offset give x 150 and y 220, so the
        // frame's bottom sits at 280, a quarter of the button height above its center.
        rectFrame.x += rectButton.center.x - (m_photoFrameRect.width * 0.5f);
        rectFrame.y += rectButton.center.y - (rectButton.height * 0.25f) - m_photoFrameRect.height;
        GUI.DrawTexture(rectFrame, m_photoFrameTexture);
    }

    public void Destroy()
    {
        if (m_lblMap != null)
        {
            m_lblMap.Destroy();
            m_lblMap = null;
        }
        if (m_lblDecoration != null)
        {
            m_lblDecoration.Destroy();
            m_lblDecoration = null;
        }
        if (m_lblDecorationWord != null)
        {
            m_lblDecorationWord.Destroy();
            m_lblDecorationWord = null;
        }
        if ((m_btnLevels != null) && (m_lblLevels != null))
        {
            for (int i = 0; i < MAP_LEVEL_COUNT; ++i)
            {
                if (m_btnLevels[i] == null)
                {
                    break;
                }

                m_btnLevels[i].Destroy();
                m_btnLevels[i] = null;
                if (m_lblLevels[i] != null)
                {
                    m_lblLevels[i].Destroy();
                    m_lblLevels[i] = null;
                }
            }
            m_btnLevels = null;
            m_lblLevels = null;
        }
        m_photoFrameTexture = null;
        if (m_decorationWordTextures != null)
        {
            for (int i = 0; i < DECORATION_WORD_TEXTURE_COUNT; ++i)
            {
                m_decorationWordTextures[i] = null;
            }
            m_decorationWordTextures = null;
        }
        if (m_noiseTextures != null)
        {
            for (int i = 0; i < NOISE_TEXTURE_COUNT; ++i)
            {
                m_noiseTextures[i] = null;
            }
            m_noiseTextures = null;
        }
        if (m_buttonTextures != null)
        {
            for (int i = 0; i < BUTTON_TEXTURE_COUNT; ++i)
            {
                m_buttonTextures[i] = null;
            }
            m_buttonTextures = null;
        }
    }

    public void Update()
    {
        UpdateDecorationAlpha();
        UpdateDecorationWord();
        UpdateNoise();
    }

    /// <summary>
    /// Only the arrival of the locked badge (index 4) triggers UpdateLevelButtons. m_buttonTextures
    /// is created only together with m_btnLevels, so this null check also covers calls after
    /// Destroy or when the level layout data was missing.
    /// </summary>
    private void CoroutineSetButtonTexture(Texture2D texture, int iIndex)
    {
        if (m_buttonTextures == null)
        {
            return;
        }
        m_buttonTextures[iIndex] = texture;
        if (iIndex == (BUTTON_TEXTURE_COUNT - 1))
        {
            UpdateLevelButtons();
        }
    }

    /// <summary>
    /// Routes async loads by request index. Noise and word callbacks that arrive after Destroy are
    /// ignored.
    /// </summary>
    private void CoroutineSetTexture(Texture2D texture, int iIndex)
    {
        if (iIndex >= 20)
        {
            // Noise
            iIndex -= 20;
            if (m_noiseTextures == null)
            {
                return;
            }
            m_noiseTextures[iIndex] = texture;
        }
        else if (iIndex >= 10)
        {
            // Word
            iIndex -= 10;
            if (m_decorationWordTextures == null)
            {
                return;
            }
            m_decorationWordTextures[iIndex] = texture;
            // Word cycling starts only when the last word texture arrives; until then the timer is
            // zero and UpdateDecorationWord does nothing.
            if (iIndex == (DECORATION_WORD_TEXTURE_COUNT - 1))
            {
                m_fDecorationWordTime = DECORATION_WORD_UPDATE_TIME;
            }
        }
        else
        {
            switch (iIndex)
            {
                case 0:
                    if (m_lblMap != null)
                    {
                        m_lblMap.Texture = texture;
                    }
                    break;
                case 1:
                    m_photoFrameTexture = texture;
                    break;
            }
        }
    }

    /// <summary>
    /// Counts consecutive quiz entries from id 1, so if ids 1 to 37 exist it returns 37. Probing
    /// stops at 1000, and if all 1000 exist the result is 0.
    /// </summary>
    private int GetMaxLevel()
    {
        for (int i = 1; i <= 1000; ++i)
        {
            QuizData kData = DataManager.getQuizData(i);
            if (kData == null)
            {
                return (i - 1);
            }
        }
        // Should not be here.
        return 0;
    }

    public bool IsLevelPlayable(int iLevel)
    {
        if (iLevel < 0)
        {
            return false;
        }
        // With player data, a level must be at or below HDoor and below the level count; without
        // it, only the count limits. Example: HDoor 5 with 37 levels makes levels 0 to 5 playable.
        PlayerData kPlayerData = Main.getMainPlayerData;

        if (kPlayerData != null)
        {
            // Not unlocked yet.
            if (iLevel > kPlayerData.HDoor)
            {
                return false;
            }
            if (iLevel >= m_iMaxLevel)
            {
                return false;
            }
        }
        else if (iLevel >= m_iMaxLevel)
        {
            return false;
        }
        return true;
    }

    private void UpdateMovableFlag()
    {
        // These flags are cached only when the selection changes, so a later HDoor change shows up
        // only after the next SetCurrentLevel.
        m_bCanMoveToNextLevel = IsLevelPlayable(m_iCurrentLevel + 1);
        m_bCanMoveToPrevLevel = IsLevelPlayable(m_iCurrentLevel - 1);
    }

    private void UpdateLevelButtons()
    {
        PlayerData kPlayerData = Main.getMainPlayerData;
        if (kPlayerData != null)
        {
            int iPlayableLevel = kPlayerData.HDoor;
            int iRealLevel = 0;
            for (int i = 0; i < MAP_LEVEL_COUNT; ++i)
            {
                if (m_btnLevels[i] == null)
                {
                    break;
                }
                iRealLevel = m_iStartLevel + i;
                // Levels past HDoor, and the extra button at m_iMaxLevel, get the locked badge and
                // no number. Every other button gets its medal badge and a one-based number, so
                // level 30 shows "31".
                if ((iRealLevel > iPlayableLevel) || (iRealLevel == m_iMaxLevel))
                {
                    m_btnLevels[i].Texture = m_buttonTextures[4];
                }
                else
                {
                    m_btnLevels[i].Texture = m_buttonTextures[kPlayerData.getMedal(iRealLevel)];
                    if (m_lblLevels[i] != null)
                    {
                        m_lblLevels[i].Text = (m_iStartLevel + i + 1).ToString();
                    }
                }
            }
        }
        else
        {
            // Without player data, every created button gets badge 0 and its number.
            for (int i = 0; i < MAP_LEVEL_COUNT; ++i)
            {
                if (m_btnLevels[i] == null)
                {
                    break;
                }
                m_btnLevels[i].Texture = m_buttonTextures[0];
                if (m_lblLevels[i] != null)
                {
                    m_lblLevels[i].Text = (m_iStartLevel + i + 1).ToString();
                }
            }
        }
    }

    private void OnLevelBtnClicked(int iUtilityFeedBack)
    {
        // ControlIndex is the button's index in the group, so adding the start level gives the
        // absolute level; clicks on locked levels are ignored.
        int iTargetLevel = m_iStartLevel + iUtilityFeedBack;
        if (!IsLevelPlayable(iTargetLevel))
        {
            return;
        }
        SetCurrentLevel(iTargetLevel);
    }

    private void SetCurrentLevel(int iLevel)
    {
        m_iCurrentLevel = iLevel;
        UpdateMovableFlag();
    }

    private void UpdateDecorationAlpha()
    {
        if (m_lblDecoration == null)
        {
            return;
        }
        Color kColor = m_lblDecoration.Color;
        // PingPong keeps alpha between 0.25 and 0.95. At half speed a rise takes 1.4 seconds, so
        // one full fade cycle lasts 2.8 seconds.
        kColor.a = 0.25f + Mathf.PingPong(Time.time * 0.5f, 0.7f);
        m_lblDecoration.Color = kColor;
    }

    private void UpdateDecorationWord()
    {
        if (m_lblDecorationWord == null)
        {
            return;
        }
        if (m_fDecorationWordTime > 0f)
        {
            m_fDecorationWordTime -= Time.deltaTime;
            if (m_fDecorationWordTime <= 0f)
            {
                m_fDecorationWordTime = DECORATION_WORD_UPDATE_TIME;
                // Change to the next one;
                m_iDecorationWordTextureIndex++;
                if (m_iDecorationWordTextureIndex >= DECORATION_WORD_TEXTURE_COUNT)
                {
                    m_iDecorationWordTextureIndex = 0;
                }
                // Frames advance 0, 1, 2, 0 and so on; the first switch shows frame 1.
                m_lblDecorationWord.Texture = m_decorationWordTextures[m_iDecorationWordTextureIndex];
            }
        }
    }

    private void UpdateNoise()
    {
        // y rises by one scale's worth per second.
        m_noiseTextureCoordRect.y += Time.deltaTime * m_fNoiseScale;
        if (m_noiseTextureCoordRect.y > 1f)
        {
            // After passing 1, y restarts between -5 and -1 times the scale, so a pause of 0 to 4
            // seconds comes before the next pass. For example, Random.value 0.5 with scale 4 gives
            // y = -12, which takes 2 seconds to climb back to -4.
            m_noiseTextureCoordRect.y = -m_fNoiseScale * (1f + UnityEngine.Random.value * 4f);
        }
        // Frame flipping pauses while the noise is hidden.
        if (m_noiseTextureCoordRect.y >= -m_fNoiseScale)
        {
            m_fUpdateNoiseTime -= Time.deltaTime;
            if (m_fUpdateNoiseTime <= 0f)
            {
                m_fUpdateNoiseTime = NOISE_UPDATE_TIME;
                ++m_iNoiseTextureIndex;
                if (m_iNoiseTextureIndex == NOISE_TEXTURE_COUNT)
                {
                    m_iNoiseTextureIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the move succeeded and left this group; false covers both refused
    /// moves and moves within the group.
    /// </summary>
    public bool ChangeLevel(int iOffset)
    {
        if (iOffset == 0)
        {
            return false;
        }
        if (IsChangeMapAnimationPlaying())
        {
            return false;
        }
        int iTargetLevel = m_iCurrentLevel;
        iTargetLevel += iOffset;
        // The level may be locked.
        if (!IsLevelPlayable(iTargetLevel))
        {
            return false;
        }
        // The selection is committed before the group check, so when true is returned CurrentLevel
        // already holds a level outside this map's group; m_iStartLevel is not changed here.
        SetCurrentLevel(iTargetLevel);
        if (iOffset < 0)
        {
            // Example: with start level 15, current level 15 and offset -1, the target is 14,
            // which lies before the group, so true is returned.
            if (iTargetLevel < m_iStartLevel)
            {
                // UI needs to change it's content.
                return true;
            }
        }
        else
        {
            if (iTargetLevel >= (m_iStartLevel + MAP_LEVEL_COUNT))
            {
                // UI needs to change it's content.
                return true;
            }
        }
        return false;
    }

    private bool IsChangeMapAnimationPlaying()
    {
        return (m_fPosOffsetX != 0);
    }

    /// <summary>
    /// Returns the cached playability, reported as false while the map-change animation is playing.
    /// </summary>
    public bool CanMoveToNextLevel
    {
        get { return (m_bCanMoveToNextLevel && (!IsChangeMapAnimationPlaying())); }
    }

    public bool CanMoveToPrevLevel
    {
        get { return (m_bCanMoveToPrevLevel && (!IsChangeMapAnimationPlaying())); }
    }

    public int CurrentLevel
    {
        get { return m_iCurrentLevel; }
    }

    public float PosOffsetX
    {
        set { m_fPosOffsetX = value; }
    }
}
