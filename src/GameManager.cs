/*
 * Runs a level of a shooting game from loading through to the result screen. LoadLevel clears the
 * previous level and switches to the LevelEmpty scene. OnLevelWasLoaded then sizes the camera and
 * starts LoadLevelCoroutine, which loads data, defines mission goals in m_achieve, sets up the
 * background and creates the player. UpdateLevelCoroutine then checks the lose and win conditions
 * each frame and spawns timed enemies, items, asteroid warnings and alerts. The public Add*
 * methods feed the same m_achieve properties, and the static accessors expose the instance,
 * player, layers and pause state. A win or loss leads to ShowResultCoroutine, which exits,
 * advances to the next map or replays the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference handed out by GetInstance and GetPlayer; Awake overwrites it, so the
    /// most recently awakened GameManager is the one returned.
    /// </summary>
    private static GameManager m_instance = null;

    /// <summary>
    /// Nuclear bomb count each created player starts with, in both the data branch and the default
    /// branch of CreatePlayer.
    /// </summary>
    private const int DEAFULT_NUCLEARBOMB_COUNT = 1;

    /// <summary>
    /// Layer indices resolved by name in Awake and exposed through the static properties;
    /// LayerMask.NameToLayer yields -1 for a layer name the project does not define.
    /// </summary>
    private static int m_iEnemyLayer        = 0;
    private static int m_iPlayerLayer       = 0;
    private static int m_iPlayerOptionLayer = 0;
    private static int m_iShieldLayer       = 0;
    private static int m_iUndamagableLayer  = 0;

    /// <summary>
    /// Shared pause flag that the frame-driven coroutines here read to choose between
    /// WaitForFixedUpdate and a plain frame yield; only PauseGame and UnPauseGame change it.
    /// </summary>
    private static bool m_bInGamePause = false;

    /// <summary>
    /// Reference resolution and orthographic size that UpdateCamera scales from; the play area is
    /// this width minus the GUI strip.
    /// </summary>
    public static readonly float STANDARD_SCREEN_WIDTH          = 1024f;
    public static readonly float STANDARD_SCREEN_HEIGHT         = 768f;
    public static readonly float STANDARD_ORTHOGRAPHIC_SIZE     = 5f;
    public static readonly float BULLET_DISPLAY_Z               = -5f;

    /// <summary>
    /// Bit flags that group achievement properties into a win set and a lose set;
    /// UpdateLevelCoroutine checks each set by its flag.
    /// </summary>
    public int PROPERTY_FLAG_WINGAME  = (1 << 1);
    public int PROPERTY_FLAG_LOSEGAME = (1 << 2);

    /// <summary>
    /// Keys of the achievement properties that the public Add* methods and UpdateLevelObjects
    /// increment or set.
    /// </summary>
    public int PROPERTY_ID_COLLECTION        = 1;
    public int PROPERTY_ID_TIMEUP            = 2;
    public int PROPERTY_ID_PLAYER_DEATH      = 3;
    public int PROPERTY_ID_ENEMY_BOMB        = 4;
    public int PROPERTY_ID_ENEMY_SLAIN       = 5;
    public int PROPERTY_ID_PLAYER_LEAVEGAME  = 6;

    /// <summary>
    /// Base key for per-enemy death counters: AddEnemyDeathByID and mission types 4 and 5 use this
    /// plus the enemy ID, so enemy 7 maps to 107.
    /// </summary>
    public int PROPERTY_ID_ENEMY_DEATH       = 100;

    private Camera                              m_mainCamera;
    /// <summary>
    /// Visible world rectangle of the camera, rebuilt by UpdateCamera; level positions given in
    /// percent are mapped into it.
    /// </summary>
    private Rect                                m_cameraView;
    /// <summary>
    /// The same rectangle grown by 20 percent on each half extent; used for off-screen spawn edges
    /// and by IsInCameraView.
    /// </summary>
    private Rect                                m_cameraViewBigger;

    /// <summary>
    /// Component added in Awake; it is enabled only while LoadLevelCoroutine runs its loading
    /// steps.
    /// </summary>
    private LevelLoader                         m_levelLoader;
    /// <summary>
    /// Level entries whose time is below this value are dropped unrun by UpdateLevelObjects; at the
    /// default of 0 only negative times are skipped.
    /// </summary>
    private float                               m_fTestSkipLevelTime = 0;

    /// <summary>
    /// Seconds elapsed in the level, advanced only while a player exists and is past its Opening
    /// state; neither ClearDatas nor LoadLevel resets it, only the LevelTime setter does.
    /// </summary>
    private float                               m_fLevelTime = 0f;
    /// <summary>
    /// Time limit used as the TIMEUP threshold in mission setup and shown as rest time by the GUI.
    /// </summary>
    private float                               m_fLevelEndTime = 0f;
    /// <summary>
    /// Timed level commands consumed from the front by UpdateLevelObjects; null after ClearDatas
    /// until the LevelDatas setter assigns a list.
    /// </summary>
    private List<LevelData>                     m_levelDataList;

    /// <summary>
    /// Selects which goal set SetupMissionAchievement defines; the params array supplies goal
    /// counts and, for types 4 and 5, an enemy ID.
    /// </summary>
    private int                                 m_iMissionType;
    private int[]                               m_iLevelMissionParams;

    private BackgroundTextureData               m_bgTextureData;
    /// <summary>
    /// Level assets keyed by a prefix plus a number, such as enemy plus the prefab type; a missing
    /// key is logged and leaves the asset null.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> m_levelAssetBundles;

    private int                                 m_iCurrentLevel;

    private int                                 m_iScore;
    /// <summary>
    /// Score multiplier and its remaining time; ScoreBonusCoroutine counts the time down and sets
    /// the multiplier back to 1 at zero.
    /// </summary>
    private int                                 m_iScoreBonusMultiple = 1;
    private float                               m_fScoreBonusRestTime = 0;
    /// <summary>
    /// Best score seen by AddScore; LoadLevel resets the level score but not this value.
    /// </summary>
    private int                                 m_iHighestScore;
    private int                                 m_iGold = 0;
    private int                                 m_iShootDown = 0;
    /// <summary>
    /// Accumulated by UpdateBurnedCalories on each level frame from the input's wheel rate.
    /// </summary>
    private float                               m_fBurnedCalories = 0f;

    /// <summary>
    /// Player of the current level, set by CreatePlayer and cleared by ClearDatas; the player
    /// getters below return a default while it is null.
    /// </summary>
    private Player                              m_player;
    /// <summary>
    /// Holds the mission properties and achievements; cleared by ClearDatas and defined again for
    /// each level by SetupMissionAchievement.
    /// </summary>
    private Achieve                             m_achieve = new Achieve();

    /// <summary>
    /// Chooses the viewport mode in UpdateCamera and is passed to the game GUI; nothing in this
    /// class changes it after initialization, so the letterboxed branch is the one taken.
    /// </summary>
    private bool                                m_bStretchScreen = false;



    /// <summary>
    /// Registers the singleton, caches the layer indices and adds a LevelLoader that stays disabled
    /// until LoadLevelCoroutine enables it.
    /// </summary>
    private void Awake()
    {
        m_instance              = this;
        m_iEnemyLayer           = LayerMask.NameToLayer("Enemy");
        m_iPlayerLayer          = LayerMask.NameToLayer("Player");
        m_iPlayerOptionLayer    = LayerMask.NameToLayer("PlayerOption");
        m_iShieldLayer          = LayerMask.NameToLayer("Shield");
        m_iUndamagableLayer     = LayerMask.NameToLayer("Undamagable");

        m_levelLoader           = gameObject.AddComponent<LevelLoader>();
        m_levelLoader.enabled   = false;
    }

    private void Update()
    {

    }

    /// <summary>
    /// Sends the quit request with state 2, then freezes audio and game time; with timeScale at 0,
    /// Time.deltaTime and WaitForSeconds stop advancing, so the countdowns and spawn waits here
    /// hold.
    /// </summary>
    public void PauseGame()
    {
        NetProtocol.kReq_Quit.btState = 2;
        Main.m_kNetBase.SendGameMessage(NetProtocol.kReq_Quit);

        AudioListener.pause = true;
        Time.timeScale = 0;
        m_bInGamePause = true;
    }

    /// <summary>
    /// Mirror of PauseGame: sends the same request object with state 3, then resumes audio and sets
    /// the time scale to 1 whatever it was before the pause.
    /// </summary>
    public void UnPauseGame()
    {
        NetProtocol.kReq_Quit.btState = 3;
        Main.m_kNetBase.SendGameMessage(NetProtocol.kReq_Quit);

        AudioListener.pause = false;
        Time.timeScale = 1f;
        m_bInGamePause = false;
    }

    /// <summary>
    /// Per-frame level driver started by LoadLevelCoroutine. A non-null list from CheckAchievements
    /// is taken as completion. The lose set is checked first, so if both sets complete in the same
    /// frame the level is lost; either outcome ends the loop and hands control to LoseGame or
    /// WinGameCoroutine.
    /// </summary>
    private IEnumerator UpdateLevelCoroutine()
    {
        while(true)
        {
            List<Achievement> loseAccomplishedList = m_achieve.CheckAchievements(PROPERTY_FLAG_LOSEGAME);

            if(loseAccomplishedList != null)
            {
                LoseGame();
                break;
            }

            List<Achievement> winAccomplishedList = m_achieve.CheckAchievements(PROPERTY_FLAG_WINGAME);

            if(winAccomplishedList != null)
            {
                StartCoroutine(WinGameCoroutine());
                break;
            }

            // Calories and level commands advance only after both checks pass, so nothing spawns
            // in the frame a result is reached.
            UpdateBurnedCalories();
            UpdateLevelObjects();

            // While paused the loop waits for a physics step instead of a frame; with a time scale
            // of 0 no physics steps run, so the checks hold until UnPauseGame.
            if(InGamePause)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Splits the view width into iMaxCount equal columns and returns a column's center measured
    /// from world x 0, not from the view's left edge, so the columns sit symmetric around 0. Odd
    /// count, width 10, count 5: column width 2, half 2, index 0 gives -4 and index 4 gives 4. Even
    /// count 4: width 2.5, and the extra half column puts the centers at -3.75, -1.25, 1.25 and
    /// 3.75.
    /// </summary>
    private float GetColumnPositionX(int iColumnIndex, int iMaxCount)
    {
        float fWidth = m_cameraView.width / iMaxCount;
        int iHalfCount = iMaxCount / 2;

        if((iMaxCount & 1) != 0)
        {
            return (iColumnIndex - iHalfCount) * fWidth;
        }
        else
        {
            return fWidth * 0.5f + ((iColumnIndex - iHalfCount) * fWidth);
        }
    }

    /// <summary>
    /// Runs one asteroid command as a series of rounds that spawn Warning objects. A round is
    /// either a single warning that traces the player or a burst of untraced warnings in distinct
    /// shuffled columns. m_iFrequency counts rounds, and the loop also ends once the player reaches
    /// EndGame. Each round ends with a wait drawn between the min and max interval.
    /// </summary>
    private IEnumerator SpawnAsteroidsCoroutine(LevelAsteroidData asteroidData)
    {
        // The first wait is random between 0 and (max - min) seconds, so asteroid commands started
        // together do not spawn in lockstep; with min 1 and max 3 it is 0 to 2 seconds.
        float fInitialDelayTime = UnityEngine.Random.value * (asteroidData.m_fMaxInterval - asteroidData.m_fMinInterval);

        yield return new WaitForSeconds(fInitialDelayTime);

        // Warnings still to place in the current burst; 0 means the next pass starts a new round.
        int iRestCount = 0;
        int[] iColumnIndices = null;
        float fSinglePercent = 0f;

        // With a single column every round is a traced single warning: Random.value never exceeds
        // 1, so the percent test always passes and the column array is never read.
        if(asteroidData.m_iMaxCount == 1)
        {
            fSinglePercent = 1f;
        }
        else
        {
            iColumnIndices = new int[asteroidData.m_iMaxCount];

            for(int i = 0; i < asteroidData.m_iMaxCount; i++)
            {
                iColumnIndices[i] = i;
            }

            // Chance of a traced single round, taken from a 0 to 100 value: 30 becomes 0.3.
            fSinglePercent = asteroidData.m_iPercent * 0.01f;
        }

        int iFrequency = asteroidData.m_iFrequency;

        // A negative frequency becomes int.MaxValue rounds, which keeps the command running until
        // EndGame or ClearDatas stops it.
        if(iFrequency < 0)
            iFrequency = int.MaxValue;

        while(iFrequency > 0)
        {
            // Stops spawning once the player is in its end-game state, even in the middle of a
            // burst.
            if(m_player != null && m_player.GetState() == Player.EState.EndGame)
            {
                break;
            }

            // Burst step: warnings are placed from the back of the shuffled column list, so each
            // column of the burst is used once.
            if(iRestCount > 0)
            {
                Vector3 vPos = new Vector3();
                vPos.x = GetColumnPositionX(iColumnIndices[iRestCount - 1], asteroidData.m_iMaxCount);
                vPos.y = 0f;
                vPos.z = 0f;

                // The warning prefab is loaded on every spawn; if it or its Warning component is
                // missing, the step is still counted, so the burst keeps its pacing.
                GameObject warningPrefab = Resources.Load("Others/Warning") as GameObject;

                if(warningPrefab != null)
                {
                    GameObject warningObject = ObjectPoolManager.CreatePooled(warningPrefab, vPos, Quaternion.identity);

                    if(warningObject != null)
                    {
                        Warning warning = warningObject.GetComponent<Warning>();

                        if(warning != null)
                        {
                            warning.SetTracePlayer(false);
                        }
                    }
                }

                iRestCount--;

                // Finishing a burst counts as one round and is followed by a full random interval.
                if(iRestCount == 0)
                {
                    iFrequency--;

                    float fSpawnAsteroidInterval = asteroidData.m_fMinInterval + UnityEngine.Random.value * (asteroidData.m_fMaxInterval - asteroidData.m_fMinInterval);
                    yield return new WaitForSeconds(fSpawnAsteroidInterval);
                }
                else
                {
                    // Between warnings of a burst the gap is random up to 0.25 seconds; a value of
                    // 0.05 or less skips the wait, so the next warning appears in the same frame.
                    float fDelayTime = UnityEngine.Random.value * 0.25f;

                    if(fDelayTime > 0.05f)
                    {
                        yield return new WaitForSeconds(fDelayTime);
                    }
                }
            }
            else if(UnityEngine.Random.value <= fSinglePercent)
            {
                // Single round: one warning at the player's current x, flagged to trace the
                // player; it counts as a whole round on its own.
                Vector3 vPos = new Vector3();
                vPos.x = GetPlayerPosition().x;
                vPos.y = 0f;
                vPos.z = 0f;

                GameObject warningPrefab = Resources.Load("Others/Warning") as GameObject;

                if(warningPrefab != null)
                {
                    GameObject warningObject = ObjectPoolManager.CreatePooled(warningPrefab, vPos, Quaternion.identity);

                    if(warningObject != null)
                    {
                        Warning warning = warningObject.GetComponent<Warning>();

                        if(warning != null)
                        {
                            warning.SetTracePlayer(true);
                        }
                    }
                }

                iFrequency--;

                float fSpawnAsteroidInterval = asteroidData.m_fMinInterval + UnityEngine.Random.value * (asteroidData.m_fMaxInterval - asteroidData.m_fMinInterval);
                yield return new WaitForSeconds(fSpawnAsteroidInterval);
            }
            else
            {
                // New burst size between 2 and m_iMaxCount. Random.value can equal 1, giving
                // m_iMaxCount + 1, which the next check clamps. With a max count of 4, values
                // below one third give 2, below two thirds give 3, and the rest give 4.
                iRestCount = 2 + (int)(UnityEngine.Random.value * (asteroidData.m_iMaxCount - 1));

                if(iRestCount == asteroidData.m_iMaxCount + 1)
                {
                    iRestCount = asteroidData.m_iMaxCount;
                }

                // Fisher-Yates shuffle of the column indices; the clamp covers Random.value of
                // exactly 1. No wait follows, so the first warning of the burst is placed on the
                // next pass of the loop in the same frame.
                for(int i = asteroidData.m_iMaxCount - 1; i > 0; i--)
                {
                    int iIndex = (int)(UnityEngine.Random.value * (i + 1));

                    if(iIndex > i)
                    {
                        iIndex = i;
                    }

                    int iTemp = iColumnIndices[i];
                    iColumnIndices[i] = iColumnIndices[iIndex];
                    iColumnIndices[iIndex] = iTemp;
                }
            }
        }
    }

    /// <summary>
    /// Adds wheel rate times elapsed seconds times 0.1; a steady rate of 2 for one second adds 0.2.
    /// It runs only from UpdateLevelCoroutine, so it stops once a result is reached.
    /// </summary>
    private void UpdateBurnedCalories()
    {
        float fWheelRate = Main.g_bikeInput.GetWheelRate();
        m_fBurnedCalories += fWheelRate * Time.deltaTime * 0.1f;
    }

    /// <summary>
    /// Configures a pooled enemy object from its data and reuses components left on it by an
    /// earlier use. Weapons are matched to data entries by runtime type name, leftover weapons are
    /// destroyed, and the behavior component is swapped if its type differs. Bullet prefabs and the
    /// material come from the level assets; the explosion prefab comes from Resources.
    /// </summary>
    private void ApplyEnemyData(GameObject enemyObject, EnemyData enemyData)
    {
        // set up weapon(s)
        EnemyWeapon[] prefabWeapons = enemyObject.GetComponents<EnemyWeapon>();

        // A null weapon array skips weapon setup, but the cleanup loop below still destroys every
        // weapon component already on the object.
        EnemyWeaponData[] weaponDatas = enemyData.m_weaponDatas;

        if(weaponDatas != null)
        {
            for(int i = 0; i < weaponDatas.Length; i++)
            {
                EnemyWeaponData weaponData = weaponDatas[i];

                if(weaponData == null)
                    continue;

                // Type 0 marks an empty slot: it adds no weapon, yet its index still counts toward
                // the IDs of later weapons.
                if(weaponData.m_iType == 0)
                    continue;

                // The component class is chosen by name, so type 2 looks for or adds a class named
                // EnemyWeapon2.
                string weaponName = "EnemyWeapon" + weaponData.m_iType;

                EnemyWeapon weapon = null;

                for(int j = 0; j < prefabWeapons.Length; j++)
                {
                    EnemyWeapon checkWeapon = prefabWeapons[j];

                    if(checkWeapon == null)
                        continue;

                    // A matched component is nulled out in the array so that no two data entries
                    // claim it and the cleanup loop leaves it alone.
                    if(checkWeapon.GetType().ToString() == weaponName)
                    {
                        weapon = checkWeapon;
                        prefabWeapons[j] = null;
                        break;
                    }
                }

                if(weapon == null)
                {
                    // Adds the component by class name; the as-cast leaves weapon null if the
                    // result is not an EnemyWeapon, and the entry is then skipped.
                    weapon = enemyObject.AddComponent(weaponName) as EnemyWeapon;
                }

                if(weapon != null)
                {
                    GameObject bulletObject = null;

                    // The bullet prefab key is enemybullet plus the bullet type; without asset
                    // bundles or a matching key the weapon gets a null prefab.
                    if(m_levelAssetBundles != null)
                    {
                        string szBulletName = "enemybullet" + weaponData.m_iBulletType;

                        if(m_levelAssetBundles.ContainsKey(szBulletName))
                        {
                            bulletObject = m_levelAssetBundles[szBulletName] as GameObject;
                        }
                        else
                        {
                            Debug.Log("Enemy Bullet Prefab " + szBulletName + " AssetBundle not found...");
                        }
                    }

                    weapon.m_bulletPrefab = bulletObject;

                    weapon.Data = weaponData;
                    // ID is the position in the data array, skipped entries included, so IDs can
                    // have gaps.
                    weapon.ID = i;
                    weapon.TriggerAnimationIndex = weaponData.m_iTriggerAnimationIndex;
                }
            }
        }

        // Removes weapon components that no data entry claimed, such as ones left by a different
        // enemy that used this pooled object.
        for(int j = 0; j < prefabWeapons.Length; j++)
        {
            EnemyWeapon checkWeapon = prefabWeapons[j];

            if(checkWeapon != null)
            {
                Destroy(checkWeapon);
            }
        }

        // set up behavior
        string behaviorName = "EnemyBehavior" + enemyData.m_iBehaviorType;

        // An existing behavior of the wrong type is destroyed and replaced by the class named
        // EnemyBehavior plus the behavior type.
        EnemyBehavior behavior = enemyObject.GetComponent<EnemyBehavior>();

        if(behavior != null)
        {
            if(behavior.GetType().ToString() != behaviorName)
            {
                Destroy(behavior);
                behavior = enemyObject.AddComponent(behaviorName) as EnemyBehavior;
            }
        }
        else
        {
            behavior = enemyObject.AddComponent(behaviorName) as EnemyBehavior;
        }

        if(behavior != null)
        {
            behavior.Data = enemyData;

            // SetMaterial and ExplosionPrefab receive null when the asset is not found, so values
            // from a previous use are overwritten either way.
            Material enemyMaterial = null;

            if(m_levelAssetBundles != null)
            {
                string szMaterialName = "enemymat" + enemyData.m_iMaterialID;

                if(m_levelAssetBundles.ContainsKey(szMaterialName))
                {
                    enemyMaterial = m_levelAssetBundles[szMaterialName] as Material;
                }
                else
                {
                    Debug.Log("Enemy material " + szMaterialName + " AssetBundle not found...");
                }
            }

            behavior.SetMaterial(enemyMaterial);

            string szExposionPrefabPath = "Explosion/Explosion" + enemyData.m_iExplosionType;

            GameObject prefab = Resources.Load(szExposionPrefabPath) as GameObject;

            behavior.ExplosionPrefab = prefab;
        }
    }

    /// <summary>
    /// Advances level time and runs each level command whose time has come. Commands run in list
    /// order: processing stops at the first entry not yet due, so an entry placed after a later one
    /// waits for it. Each entry that runs is removed, so the list empties as the level plays.
    /// </summary>
    private void UpdateLevelObjects()
    {
        if(m_player == null)
        {
            return;
        }
        else
        {
            Player.EState iPlayerState = m_player.GetState();

            // Level time does not advance while the player is in its Opening state, so spawn times
            // count from the end of that state.
            if(iPlayerState == Player.EState.Opening)
            {
                return;
            }
        }

        if(m_levelDataList != null)
        {
            m_fLevelTime += Time.deltaTime;

            // The TIMEUP property receives whole seconds, so 59.9 seconds counts as 59.
            m_achieve.SetValue(PROPERTY_ID_TIMEUP, (int)m_fLevelTime);

            while(m_levelDataList.Count > 0)
            {
                LevelData levelData = m_levelDataList[0];

                // Entries before the skip time are removed without running, which lets a level
                // start partway through.
                if(levelData.m_fTime < m_fTestSkipLevelTime)
                {
                    m_levelDataList.RemoveAt(0);
                }
                else if(m_fLevelTime >= levelData.m_fTime)
                {
                    switch(levelData.m_eCommandType)
                    {
                    case LevelData.ECommandType.Enemy:
                        LevelEnemyData levelEnemyData = levelData as LevelEnemyData;

                        if(levelEnemyData != null && levelEnemyData.m_enemyData != null)
                        {
                            Vector3 vPos = Vector3.zero;

                            // X percent maps left to right across the view; values below 0 or
                            // above 100 place the enemy on the left or right edge of the enlarged
                            // rect, outside the visible area. With a view from -6.4 to 6.4, 25
                            // percent gives -3.2.
                            if(levelEnemyData.m_iXPosPercent < 0)
                            {
                                vPos.x = m_cameraViewBigger.xMin;
                            }
                            else if(levelEnemyData.m_iXPosPercent > 100)
                            {
                                vPos.x = m_cameraViewBigger.xMax;
                            }
                            else
                            {
                                vPos.x = m_cameraView.xMin + m_cameraView.width * (levelEnemyData.m_iXPosPercent / 100f);
                            }

                            // Y percent counts downward from the top edge: 0 is the top and 100
                            // the bottom; below 0 spawns above the view and above 100 below it.
                            if(levelEnemyData.m_iYPosPercent < 0)
                            {
                                vPos.y = m_cameraViewBigger.yMax;
                            }
                            else if(levelEnemyData.m_iYPosPercent > 100)
                            {
                                vPos.y = m_cameraViewBigger.yMin;
                            }
                            else
                            {
                                vPos.y = m_cameraView.yMax - m_cameraView.height * (levelEnemyData.m_iYPosPercent / 100f);
                            }

                            GameObject prefab = null;

                            if(m_levelAssetBundles != null)
                            {
                                // The enemy prefab key is enemy plus the prefab type; the object
                                // comes from the pool, so ApplyEnemyData resets what a previous
                                // enemy left on it.
                                string szPrefabName = "enemy" + levelEnemyData.m_enemyData.m_iPrefabType;

                                if(m_levelAssetBundles.ContainsKey(szPrefabName))
                                {
                                    prefab = m_levelAssetBundles[szPrefabName] as GameObject;
                                }
                                else
                                {
                                    Debug.Log("Enemy prefab " + szPrefabName + " AssetBundle not found...");
                                }
                            }

                            if(prefab != null)
                            {
                                GameObject enemyObject = ObjectPoolManager.CreatePooled(prefab, vPos, Quaternion.identity);

                                if(enemyObject != null)
                                {
                                    ApplyEnemyData(enemyObject, levelEnemyData.m_enemyData);
                                }
                            }
                        }
                        break;
                    case LevelData.ECommandType.Item:
                        LevelItemData levelItemData = levelData as LevelItemData;

                        if(levelItemData != null)
                        {
                            string szPrefabPath = "Item/Item" + levelItemData.m_iPrefabType;

                            Vector3 vPos = new Vector3();

                            int iXPercent = 0;

                            // A negative item x picks a random position from 5 to 100 percent,
                            // where Random.value of 1 reaches 100. Items start at the top of the
                            // enlarged rect, above the view.
                            if(levelItemData.m_iXPosPercent < 0)
                            {
                                iXPercent = 5 + (int)(95f * UnityEngine.Random.value);
                            }
                            else
                            {
                                iXPercent = levelItemData.m_iXPosPercent;
                            }

                            vPos.x = m_cameraView.xMin + m_cameraView.width * (iXPercent / 100f);
                            vPos.y = m_cameraViewBigger.yMax;
                            vPos.z = 0f;

                            GameObject prefab = Resources.Load(szPrefabPath) as GameObject;

                            if(prefab != null)
                            {
                                ObjectPoolManager.CreatePooled(prefab, vPos, Quaternion.identity);
                            }
                        }
                        break;
                    case LevelData.ECommandType.ParkourAsteroid:
                        LevelAsteroidData levelAsteroidData = levelData as LevelAsteroidData;

                        if(levelAsteroidData != null)
                        {
                            // Each asteroid command gets its own coroutine, so several can run at
                            // once; ClearDatas stops them all.
                            StartCoroutine(SpawnAsteroidsCoroutine(levelAsteroidData));
                        }
                        break;
                    case LevelData.ECommandType.Warning:
                        // Warning commands only play a sound and flash the GUI edges; they spawn
                        // nothing.
                        ShowUIWarning();
                        break;
                    }

                    // Removal after the switch covers every command type, unknown ones included,
                    // so an unrecognised entry cannot stall the list.
                    m_levelDataList.RemoveAt(0);
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fits the camera to the play area beside the GUI strip and rebuilds both view rects. The
    /// orthographic size grows by the ratio of full width to play width: with a GUI strip of 224
    /// out of 1024, the play width is 800 and size 5 becomes 6.4.
    /// </summary>
    private void UpdateCamera()
    {
        float fUIRawWidth  = GUIProtoTypeGame.GetBaseUIRawWidth();
        float fUIPlayWidth = STANDARD_SCREEN_WIDTH - fUIRawWidth;

        float fOrthoSize = STANDARD_ORTHOGRAPHIC_SIZE;
        fOrthoSize = fOrthoSize * STANDARD_SCREEN_WIDTH / (fUIPlayWidth);

        m_mainCamera.orthographicSize = fOrthoSize;

        if(m_bStretchScreen)
        {
            float fAspect = fUIPlayWidth / STANDARD_SCREEN_HEIGHT;
            m_mainCamera.aspect = fAspect;

            // Stretch mode: the viewport starts after the GUI strip's share of the screen, here
            // 224/1024 = 0.21875, and fills the rest.
            float fScreenRate = fUIRawWidth * (Screen.width / STANDARD_SCREEN_WIDTH) / (Screen.width);
            m_mainCamera.rect = new Rect(fScreenRate, 0, 1f - fScreenRate, 1f);

            Debug.Log(m_mainCamera.aspect);
        }
        else
        {
            // Letterbox mode keeps a 4:3 region centred on screen. At 1920x1080 the useful width
            // is 1440, each side gap is 0.125 of the width, and the GUI strip scaled by 1080/768
            // takes 0.164, so the viewport starts at 0.289 and is 0.586 wide. That is about 1125
            // by 1080 pixels, the same 800:768 shape as stretch mode.
            float fUsefulWidth = Screen.height * STANDARD_SCREEN_WIDTH / STANDARD_SCREEN_HEIGHT;
            float fRightGap    = (Screen.width - fUsefulWidth) / Screen.width * 0.5f;

            float fScreenRate = fUIRawWidth * (Screen.height / STANDARD_SCREEN_HEIGHT) / (Screen.width);
            m_mainCamera.rect = new Rect(fRightGap + fScreenRate, 0, 1f - fRightGap * 2f - fScreenRate, 1f);
        }

        Vector3 vPos = m_mainCamera.transform.position;

        // Half extents follow from the orthographic size and the camera's current aspect; both
        // rects are in world space around the camera position.
        float halfHeight = m_mainCamera.orthographicSize;
        float halfWidth  = halfHeight * m_mainCamera.aspect;
        m_cameraView.x      = vPos.x - halfWidth;
        m_cameraView.y      = vPos.y - halfHeight;
        m_cameraView.width  = halfWidth * 2f;
        m_cameraView.height = halfHeight * 2f;

        Debug.Log(m_cameraView.xMin);
        Debug.Log(m_cameraView.xMax);

        // The enlarged rect uses 1.2 times each half extent; with a half height of 6.4 it reaches
        // 7.68 above and below the centre.
        halfHeight *= 1.2f;
        halfWidth  *= 1.2f;

        m_cameraViewBigger.x      = vPos.x - halfWidth;
        m_cameraViewBigger.y      = vPos.y - halfHeight;
        m_cameraViewBigger.width  = halfWidth * 2f;
        m_cameraViewBigger.height = halfHeight * 2f;
    }

    /// <summary>
    /// Tests against the enlarged rect with inclusive edges, so objects just off screen within the
    /// 20 percent margin still count as in view.
    /// </summary>
    public bool IsInCameraView(Vector3 vPos)
    {
        if(vPos.x < m_cameraViewBigger.xMin ||
            vPos.y < m_cameraViewBigger.yMin ||
            vPos.x > m_cameraViewBigger.xMax ||
            vPos.y > m_cameraViewBigger.yMax)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public Rect GetCameraViewRect()
    {
        return m_cameraView;
    }

    public Rect GetCamerViewBiggerRect()
    {
        return m_cameraViewBigger;
    }

    /// <summary>
    /// Starts loading a level. It clears the previous level's state, prepares input and the loading
    /// GUI, resets the per-level counters and loads the LevelEmpty scene; OnLevelWasLoaded
    /// continues once that scene is in. It also sends the enter-map request with the level number
    /// cast to ushort. The AGAIN result calls it to replay a level.
    /// </summary>
    public void LoadLevel(int iLevel)
    {
        ClearDatas();

        if(null != Main.g_pkMyBikeSystem)
        {
            Main.g_pkMyBikeSystem.SWControlMagnetResist(true);
            Main.g_pkMyBikeSystem.SetMagnetResist(0);
        }

        Main.g_bikeInput.enabledButtonInfo(false);
        Main.g_bikeInput.loadPersistData();
        GUIManager.getInstance.disableGUI();

        GUIManager.getInstance.ClearAllLoadedTextures(false);
        GUIManager.getInstance.SetupGameLoadingTexture( 1 );
        GUIManager.startLoading();


        // The level number is stored here because OnLevelWasLoaded receives only a scene index.
        // Highest score and level time are not reset in this method.
        m_iCurrentLevel         = iLevel;
        m_iScore                = 0;
        m_iScoreBonusMultiple   = 1;
        m_fScoreBonusRestTime   = 0f;
        m_iGold                 = 0;
        m_iShootDown            = 0;
        m_fBurnedCalories       = 0f;

        Application.LoadLevel("LevelEmpty");

        NetProtocol.kC2G_ReqEnterMap.usMapId = (ushort)m_iCurrentLevel;
        Main.m_kNetBase.SendGameMessage(NetProtocol.kC2G_ReqEnterMap);
    }

    /// <summary>
    /// Reacts only to LevelEmpty. The camera is fetched again because the previous scene's camera
    /// is gone, and UpdateCamera must run before any level command converts percent positions into
    /// the view rects.
    /// </summary>
    void OnLevelWasLoaded(int iLevel)
    {
        if(Application.loadedLevelName == "LevelEmpty")
        {
            m_mainCamera = Camera.main;
            UpdateCamera();
            StartCoroutine(LoadLevelCoroutine(m_iCurrentLevel));
        }
    }

    /// <summary>
    /// Loads enemy data, level data and streaming assets one after another, then builds the level.
    /// The fields used afterwards (commands, mission type and params, background data, asset
    /// bundles) get values only through the public setters, so they are expected to be set during
    /// these steps. With no level commands UpdateLevelCoroutine is not started, so level time,
    /// mission checks and results do not run.
    /// </summary>
    private IEnumerator LoadLevelCoroutine(int iLevel)
    {
        m_levelLoader.enabled = true;

        // These loader coroutines are started on this component, so StopAllCoroutines in
        // ClearDatas stops them too.
        yield return StartCoroutine(m_levelLoader.LoadEnemyDatas());

		GUIProtoTypeGame guiProtoTypeGame = null;

        yield return StartCoroutine(m_levelLoader.LoadLevelDatas(iLevel));
        yield return StartCoroutine(m_levelLoader.LoadlevelStreamingAssets());

		GUIManager.stopLoading();

        GUIManager.getInstance.enableGUI(eGUIType.PROTOTYPE_GAME);


        while (GUIManager.getInstance.isLoading()) yield return null;

        // Runs after the GUI manager finishes loading, so the game GUI exists when stretch mode,
        // mission counters and the player's bomb delegate are connected to it.
        guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;
        if (null != guiProtoTypeGame)
        {
            guiProtoTypeGame.SetStretch(m_bStretchScreen);
        }

        SetupMissionAchievement( m_iLevelMissionParams );
        SetupBackgrondTextures();
        CreatePlayer(Main.getMainPlayerData);

        if(m_levelDataList != null && m_levelDataList.Count > 0)
        {
            StartCoroutine(UpdateLevelCoroutine());
        }

        // The loader goes back to disabled; ClearDatas also disables it if a new load interrupts
        // this one.
        m_levelLoader.enabled = false;
    }

    /// <summary>
    /// Defines the win and lose conditions for the mission type. Goal counts are stored as the goal
    /// minus one with GREATER_THAN, and the Total getters add the one back for display: a goal of
    /// 10 collections is stored as 9. Every type loses on player death or leaving the game; types 1
    /// and 2 also lose on time-up, type 3 wins on it, and type 4 loses on an enemy bomb. Types
    /// other than 3 define nothing without enough params, and unknown types define nothing.
    /// </summary>
    private void SetupMissionAchievement(int[] iParams)
    {
        switch(m_iMissionType)
        {
            case 1 :
            {
                if(iParams != null && iParams.Length >= 1)
                {
                    // Type 1, collection: AddCollection counts the items, and the GUI shows the
                    // rest time and the collection counter.
                    m_achieve.DefineProperty(PROPERTY_ID_COLLECTION, 0, Achieve.EActivation.GREATER_THAN, iParams[0] - 1, PROPERTY_FLAG_WINGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_DEATH, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_TIMEUP, 0, Achieve.EActivation.GREATER_THAN, (int)m_fLevelEndTime, PROPERTY_FLAG_LOSEGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_LEAVEGAME, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);

                    m_achieve.DefineAchievement(PROPERTY_FLAG_WINGAME, new int[]{ PROPERTY_ID_COLLECTION }, false);
                    m_achieve.DefineAchievement(PROPERTY_FLAG_LOSEGAME, new int[]{ PROPERTY_ID_PLAYER_DEATH, PROPERTY_ID_TIMEUP, PROPERTY_ID_PLAYER_LEAVEGAME }, true);


                    GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

                    if(guiProtoTypeGame != null)
                    {
                        guiProtoTypeGame.SetRestTimeVisible(true, (int)m_fLevelEndTime);
                        guiProtoTypeGame.SetCollectionVisible(true);
                    }
                }
            }
            break;

            case 2 :
            {
                if(iParams != null && iParams.Length >= 1)
                {
                    // Type 2, slay count: AddShootDown feeds ENEMY_SLAIN, and the GUI shows the
                    // rest time and the slain counter.
                    m_achieve.DefineProperty(PROPERTY_ID_ENEMY_SLAIN, 0, Achieve.EActivation.GREATER_THAN, iParams[0] - 1, PROPERTY_FLAG_WINGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_DEATH, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_TIMEUP, 0, Achieve.EActivation.GREATER_THAN, (int)m_fLevelEndTime, PROPERTY_FLAG_LOSEGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_LEAVEGAME, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);

                    m_achieve.DefineAchievement(PROPERTY_FLAG_WINGAME, new int[]{ PROPERTY_ID_ENEMY_SLAIN }, false);
                    m_achieve.DefineAchievement(PROPERTY_FLAG_LOSEGAME, new int[]{ PROPERTY_ID_PLAYER_DEATH, PROPERTY_ID_TIMEUP, PROPERTY_ID_PLAYER_LEAVEGAME }, true);


                    GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

                    if(guiProtoTypeGame != null)
                    {
                        guiProtoTypeGame.SetRestTimeVisible(true, (int)m_fLevelEndTime);
                        guiProtoTypeGame.SetEnemySlainVisible(true);
                    }
                }
            }
            break;

            case 3 :
            {
                // Type 3, survival: reaching the end time is the win condition, so no params are
                // read.
                m_achieve.DefineProperty(PROPERTY_ID_TIMEUP, 0, Achieve.EActivation.GREATER_THAN, (int)m_fLevelEndTime, PROPERTY_FLAG_WINGAME);
                m_achieve.DefineProperty(PROPERTY_ID_PLAYER_DEATH, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);
                m_achieve.DefineProperty(PROPERTY_ID_PLAYER_LEAVEGAME, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);

                m_achieve.DefineAchievement(PROPERTY_FLAG_WINGAME, new int[]{ PROPERTY_ID_TIMEUP }, false);
                m_achieve.DefineAchievement(PROPERTY_FLAG_LOSEGAME, new int[]{ PROPERTY_ID_PLAYER_DEATH, PROPERTY_ID_PLAYER_LEAVEGAME }, true);


                GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

                if(guiProtoTypeGame != null)
                {
                    guiProtoTypeGame.SetRestTimeVisible(true, (int)m_fLevelEndTime);
                }
            }
            break;

            case 4 :
            {
                if(iParams != null && iParams.Length >= 2)
                {
                    // Type 4: kill iParams[1] of the enemy with ID iParams[0]; with params {7, 3}
                    // the property is 107 and the stored goal is 2. An exploding enemy bomb loses
                    // the level, and no GUI counters are shown.
                    m_achieve.DefineProperty(PROPERTY_ID_ENEMY_DEATH + iParams[0], 0, Achieve.EActivation.GREATER_THAN, iParams[1] - 1, PROPERTY_FLAG_WINGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_DEATH, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_ENEMY_BOMB, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_LEAVEGAME, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);

                    m_achieve.DefineAchievement(PROPERTY_FLAG_WINGAME, new int[]{ PROPERTY_ID_ENEMY_DEATH + iParams[0] }, false);
                    m_achieve.DefineAchievement(PROPERTY_FLAG_LOSEGAME, new int[]{ PROPERTY_ID_PLAYER_DEATH, PROPERTY_ID_ENEMY_BOMB, PROPERTY_ID_PLAYER_LEAVEGAME }, true);
                }
            }
            break;

            case 5 :
            {
                if(iParams != null && iParams.Length >= 1)
                {
                    // Type 5: a single death of the enemy with ID iParams[0] wins.
                    m_achieve.DefineProperty(PROPERTY_ID_ENEMY_DEATH + iParams[0], 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_WINGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_DEATH, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);
                    m_achieve.DefineProperty(PROPERTY_ID_PLAYER_LEAVEGAME, 0, Achieve.EActivation.GREATER_THAN, 0, PROPERTY_FLAG_LOSEGAME);

                    m_achieve.DefineAchievement(PROPERTY_FLAG_WINGAME, new int[]{ PROPERTY_ID_ENEMY_DEATH + iParams[0] }, false);
                    m_achieve.DefineAchievement(PROPERTY_FLAG_LOSEGAME, new int[]{ PROPERTY_ID_PLAYER_DEATH, PROPERTY_ID_PLAYER_LEAVEGAME }, true);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Hands level textures to the scene object named Background and its children Layer1, Layer2
    /// and Layer3, and activates each layer it fills. It needs both background data and asset
    /// bundles; a missing child or component skips only that layer. Each texture array keeps the
    /// length of its name list, with null wherever a name is not found.
    /// </summary>
    private void SetupBackgrondTextures()
    {
        if(m_bgTextureData == null || m_levelAssetBundles == null)
        {
            return;
        }

        GameObject backgroundObject = GameObject.Find("Background");

        if(backgroundObject == null)
        {
            return;
        }

        Transform backgroundTransform = backgroundObject.transform;

		string[] layerTextureNames = m_bgTextureData.m_layer1TextureNames;

		if (layerTextureNames != null)
		{
			Transform backgroundLayer1Transform = backgroundTransform.Find("Layer1");

			if (backgroundLayer1Transform != null)
			{
				BackgroundLayer backgroundLayer1 = backgroundLayer1Transform.gameObject.GetComponent<BackgroundLayer>();

				if (backgroundLayer1 != null)
				{
					int iLayerCount = layerTextureNames.Length;
					Texture2D[] layerTextures = new Texture2D[iLayerCount];

					for (int i = 0; i < iLayerCount; i++)
					{
						if (m_levelAssetBundles.ContainsKey(layerTextureNames[i]))
						{
							layerTextures[i] = m_levelAssetBundles[layerTextureNames[i]] as Texture2D;
						}
						else
						{
							Debug.Log("Background layerl " + layerTextureNames[i] + " AssetBundle not found...");
						}
					}

					backgroundLayer1.m_textures = layerTextures;

					backgroundLayer1Transform.gameObject.SetActive(true);
				}
			}
		}

		layerTextureNames = m_bgTextureData.m_layer2TextureNames;

		if (layerTextureNames != null)
		{
			Transform backgroundLayer2Transform = backgroundTransform.Find("Layer2");

			if (backgroundLayer2Transform != null)
			{
				BackgroundLayer backgroundLayer2 = backgroundLayer2Transform.gameObject.GetComponent<BackgroundLayer>();

				if(backgroundLayer2 != null)
				{
					int iLayerCount = layerTextureNames.Length;
					Texture2D[] layerTextures = new Texture2D[iLayerCount];

					for(int i = 0; i < iLayerCount; i++)
					{
						if(m_levelAssetBundles.ContainsKey(layerTextureNames[i]))
						{
							layerTextures[i] = m_levelAssetBundles[layerTextureNames[i]] as Texture2D;
						}
						else
						{
							Debug.Log("Background layer2 " + layerTextureNames[i] + " AssetBundle not found...");
						}
					}

					backgroundLayer2.m_textures = layerTextures;

					backgroundLayer2Transform.gameObject.SetActive(true);
				}
			}
		}

        if(m_bgTextureData.m_layer3TextureName != null)
        {
            Transform backgroundLayer3Transform = backgroundTransform.Find("Layer3");

            if(backgroundLayer3Transform != null)
            {
                AsteroidLayer backgroundLayer3 = backgroundLayer3Transform.gameObject.GetComponent<AsteroidLayer>();

                if(backgroundLayer3 != null)
                {
                    Texture2D layerTexture = null;

                    if(m_levelAssetBundles.ContainsKey(m_bgTextureData.m_layer3TextureName))
                    {
                        layerTexture = m_levelAssetBundles[m_bgTextureData.m_layer3TextureName] as Texture2D;
                    }
                    else
                    {
                        Debug.Log("Background layer3 " + m_bgTextureData.m_layer3TextureName + " AssetBundle not found...");
                    }

                    backgroundLayer3.Texture = layerTexture;

                    backgroundLayer3Transform.gameObject.SetActive(true);
                }
            }
        }

        // Background data is single use: clearing it makes a repeat call return at once until the
        // BGTextureData setter supplies new data.
        m_bgTextureData = null;
    }

    /// <summary>
    /// Instantiates the player prefab directly rather than from the pool, then configures it from
    /// saved player data, or with fixed defaults when there is none. Stats combine ability levels
    /// with rank bonuses from DataManager. If the prefab fails to load, m_player keeps its previous
    /// value.
    /// </summary>
    public void CreatePlayer(PlayerData kPlayData)
    {
        GameObject playerPrefab = Resources.Load("Player/Player") as GameObject;

        if(playerPrefab != null)
        {
            GameObject playerObject = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            m_player = playerObject.GetComponent<Player>();

            GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

            if(guiProtoTypeGame != null)
            {
                m_player.AddNuclearBombChangedDelegate(guiProtoTypeGame.NuclearBombChanged);
            }

            if(null != kPlayData)
            {
                PlayerWeapon.EType weaponType   = (PlayerWeapon.EType)kPlayData.Weapon;
                DataManager.RankTitleInfo kRankData = DataManager.getRankTitle( kPlayData.MyTitleLv );

                m_player.AttachWeapon(weaponType);
                // Weapon levels are stored from index 10 by weapon type, so weapon 2 reads index
                // 11. Half the rank power is added with integer division, so rank power 5 adds 2.
                int iWeaponIndex = 10 + kPlayData.Weapon - 1;
                m_player.SetWeaponLevel
                (
                    kPlayData.getLv(iWeaponIndex) + kRankData.m_iPower / 2
                    , kPlayData.getLv(eAbilityType.ENGINE)
                );
                // The first ship value is the EQUIP level plus the rank HP bonus, the second is
                // the SHIELD level plus the rank MP bonus.
                m_player.setShipData
                (
                    kPlayData.getLv( eAbilityType.EQUIP ) + kRankData.m_iHP
                    , kPlayData.getLv( eAbilityType.SHIELD ) + kRankData.m_iMP
                );
                m_player.SetNuclearBombRestCount(DEAFULT_NUCLEARBOMB_COUNT);

                int iPlayerGadget = kPlayData.Gadget;
                // Only gadget types 1 to 4 are attached; their levels are stored from index 6, so
                // gadget 3 reads index 8.
                if ( 0 < iPlayerGadget && 5 > iPlayerGadget )
                {
                    int iGadgetIndex = 6 + iPlayerGadget - 1;
                    m_player.AttachAccessory((Accessory.EType)iPlayerGadget, kPlayData.getLv(iGadgetIndex));
                }

                // Bomb power defaults to 5 and is replaced by the upgrade item at 400 plus the
                // bomb level when one exists; level 2 reads item 402.
                int iPower          = 5;
                int iLv             = kPlayData.getLv( eAbilityType.BOMB );
                BombUpgrade kBombUp = (BombUpgrade)DataManager.getItemInfo( 400 + iLv );
                if (null != kBombUp)
                {
                    iPower = kBombUp.iBombPower;
                }

                m_player.SetNuclearBombPower(iPower);
            }
            else
            {
                // Without player data: straight weapon at level 1, ship values of 1 and 1, and a
                // random accessory; Random.Range with ints excludes the upper bound, so the type
                // is 1 to 5.
                m_player.AttachWeapon(PlayerWeapon.EType.Straight);
                m_player.SetWeaponLevel(1, 0);
                m_player.setShipData(1, 1);
                m_player.SetNuclearBombRestCount(DEAFULT_NUCLEARBOMB_COUNT);

                m_player.AttachAccessory((Accessory.EType)(UnityEngine.Random.Range( 0, 5 ) + 1), 1);
            }
        }
    }

    /// <summary>
    /// Drops the per-level references and achievement data and stops every coroutine this component
    /// started, including level updates, asteroid spawns, shakes, score bonus, loader steps and the
    /// result flow. Score counters and level time are left alone; LoadLevel resets the counters.
    /// </summary>
    private void ClearDatas()
    {
        if(null != Main.g_pkMyBikeSystem)
        {
            Main.g_pkMyBikeSystem.SetMagnetResist(0);
        }

        if(m_levelLoader.enabled)
        {
            m_levelLoader.enabled = false;
        }

        m_levelDataList         = null;
        m_iLevelMissionParams   = null;
        m_bgTextureData         = null;

        if(m_levelAssetBundles != null)
        {
            m_levelAssetBundles = null;
        }

        // The player object is not destroyed here; only the reference is dropped, so the player
        // getters return their defaults.
        m_player = null;

        m_achieve.ClearAllDatas();

        StopAllCoroutines();
    }

    /// <summary>
    /// Shakes the camera with an intensity that falls by fShakeDecay per second, then restores the
    /// position taken at the start; intensity 0.6 with decay 0.1 lasts about 6 seconds. A shake
    /// that starts during another one takes the already offset position as its origin.
    /// </summary>
    private IEnumerator CameraShakeWithDecayCoroutine(float fShakeIntensity, float fShakeDecay)
    {
        Transform cameraTransform = m_mainCamera.transform;
        Vector3 vCameraOriPosition = cameraTransform.position;

        while(fShakeIntensity > 0f)
        {
            cameraTransform.position = vCameraOriPosition + UnityEngine.Random.insideUnitSphere * fShakeIntensity;

            fShakeIntensity -= Time.deltaTime * fShakeDecay;

            if(InGamePause)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        cameraTransform.position = vCameraOriPosition;
    }

    /// <summary>
    /// Shakes at constant intensity for fShakeTime seconds of scaled time, then restores the
    /// position taken at the start.
    /// </summary>
    private IEnumerator CameraShakeWithTimeCoroutine(float fShakeIntensity, float fShakeTime)
    {
        Transform cameraTransform = m_mainCamera.transform;
        Vector3 vCameraOriPosition = cameraTransform.position;

        while(fShakeTime > 0f)
        {
            cameraTransform.position = vCameraOriPosition + UnityEngine.Random.insideUnitSphere * fShakeIntensity;

            fShakeTime -= Time.deltaTime;

            if(InGamePause)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        cameraTransform.position = vCameraOriPosition;
    }

    /// <summary>
    /// Does nothing until OnLevelWasLoaded has fetched a camera.
    /// </summary>
    public void StartCameraShakeWithDecay(float fShakeIntensity, float fShakeDecay)
    {
        if(m_mainCamera != null)
        {
            StartCoroutine(CameraShakeWithDecayCoroutine(fShakeIntensity, fShakeDecay));
        }
    }

    public void StartCameraShakeWithTime(float fShakeIntensity, float fShakeTime)
    {
        if(m_mainCamera != null)
        {
            StartCoroutine(CameraShakeWithTimeCoroutine(fShakeIntensity, fShakeTime));
        }
    }

    /// <summary>
    /// Spawns the prefab at Item/Item plus the type from the pool at the given position; a type
    /// with no prefab spawns nothing.
    /// </summary>
    public void DropItem(int iItemType, Vector3 vPosition)
    {
        string szPrefabPath = "Item/Item" + iItemType;

        GameObject prefab = Resources.Load(szPrefabPath) as GameObject;

        if(prefab != null)
        {
            ObjectPoolManager.CreatePooled(prefab, vPosition, Quaternion.identity);
        }
    }

    /// <summary>
    /// Plays the warning sound and flashes red edges; returns the total flash time, 2 seconds times
    /// 3 flashes = 6.
    /// </summary>
    public float ShowUIWarning()
    {
        float fFlashTime    = 2f;
        int iFlashCount     = 3;

        Main.g_soundManager.PlayOneShot( eSoundID.WARNING, 1f );
        ShowUIEdgeHint(Color.red, fFlashTime, iFlashCount, true);

        return fFlashTime * (float)iFlashCount;
    }

    /// <summary>
    /// Forwards to the game GUI and does nothing when getGUI yields no GUIProtoTypeGame.
    /// </summary>
    public void ShowUIEdgeHint(Color color, float fFlashTime, int iFlashCount, bool bShowWarning)
    {
        GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

        if(guiProtoTypeGame != null)
        {
            guiProtoTypeGame.StartShowEdgeHint(color, fFlashTime, iFlashCount, bShowWarning);
        }
    }

    /// <summary>
    /// Fades the camera's music out at 1 volume per second, about one second from full volume, then
    /// starts the looping result track at the given pitch and full volume. Without a camera or an
    /// AudioSource on it, nothing happens.
    /// </summary>
    private IEnumerator ChangeResultBGM(float fPitch)
    {
        if(m_mainCamera != null)
        {
            AudioSource audioSource = m_mainCamera.GetComponent<AudioSource>();

            if(audioSource != null)
            {
                while(audioSource.volume > 0f)
                {
                    audioSource.volume -= Time.deltaTime;
                    yield return null;
                }

                audioSource.Stop();

                string szMusicName = "SFX/Result";
                AudioClip audioClip = Resources.Load(szMusicName) as AudioClip;
                audioSource.clip = audioClip;
                audioSource.pitch = fPitch;
                audioSource.loop = true;
                audioSource.volume = 1f;
                audioSource.Play();
            }
        }
    }

    /// <summary>
    /// Shows the result panel and waits until the GUI reports it finished, then acts on the chosen
    /// result: EXIT returns to the main scene and the prestart room, NEXT advances the player's map
    /// and returns to the main scene with the mission briefing, and AGAIN reloads the same level
    /// through LoadLevel.
    /// </summary>
    private IEnumerator ShowResultCoroutine(bool bAccomplished)
    {
        if(null != Main.g_pkMyBikeSystem)
        {
            Main.g_pkMyBikeSystem.SetMagnetResist(0);
        }

		GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;
		if(guiProtoTypeGame != null)
        {
            guiProtoTypeGame.ShowResult(bAccomplished);

            while(!guiProtoTypeGame.IsResultFinished())
            {
                yield return null;
            }
        }

        // The level number is captured before any branch clears state, so AGAIN replays the level
        // that just ended.
        int iLevel = m_iCurrentLevel;

        switch(guiProtoTypeGame.GameOverState)
        {
            case GUIPartResult.EResult.EXIT:
                {
                    ClearDatas();

                    // Input data is saved only on EXIT; LoadLevel loads it again at the next
                    // start.
                    Main.g_bikeInput.SavePersistData();

                    GUIManager.getInstance.ClearAllLoadedTextures( true );

				    Application.LoadLevel("main");

				    GUIManager.getInstance.enableGUI( eGUIType.ROOM_PRESTART );
                }

                break;

            case GUIPartResult.EResult.NEXT:
                {
                    PlayerData kPlayerData = Main.getMainPlayerData;

                    if ( null != kPlayerData )
                    {
                        // The next map is recorded in the player data before the scene change.
                        kPlayerData.StarDoor(kPlayerData.getNowMap() + 1);
                    }
                    else
                    {
                        ++iLevel;
                    }

                    ClearDatas();

                    GUIManager.getInstance.ClearAllLoadedTextures(true);

                    Application.LoadLevel("main");

                    GUIManager.getInstance.enableGUI( eGUIType.MISSION_BRIEFING );
                }
            break;

            case GUIPartResult.EResult.AGAIN:
            {
                LoadLevel(iLevel);
            }
            break;
        }
    }

    /// <summary>
    /// Ends a lost level: switches the music, disables the pause button, and runs the player's lose
    /// animation alongside the result screen rather than before it.
    /// </summary>
    private void LoseGame()
    {
        StartCoroutine(ChangeResultBGM(1f));

        GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

        if(guiProtoTypeGame != null)
        {
            guiProtoTypeGame.DisablePauseButton();
        }

        if(m_player != null)
        {
            StartCoroutine(m_player.LoseGameAnimationCoroutine());
        }

        StartCoroutine(ShowResultCoroutine(false));
    }

    /// <summary>
    /// Ends a won level like LoseGame, except that the result screen waits until the player's win
    /// animation coroutine has finished.
    /// </summary>
    private IEnumerator WinGameCoroutine()
    {
        StartCoroutine(ChangeResultBGM(1f));

        GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

        if(guiProtoTypeGame != null)
        {
            guiProtoTypeGame.DisablePauseButton();
        }

        if(m_player != null)
        {
            yield return StartCoroutine(m_player.WinGameAnimationCoroutine());
        }

        StartCoroutine(ShowResultCoroutine(true));
    }

    /// <summary>
    /// Counts the shared bonus time down once per frame; StartScoreBonus may refill
    /// m_fScoreBonusRestTime while this runs, which extends it. At zero the multiplier returns to 1
    /// and the player's bonus effect is destroyed.
    /// </summary>
    private IEnumerator ScoreBonusCoroutine()
    {
        GameObject playerBonusEffect = null;

        if(m_player != null)
        {
            playerBonusEffect = m_player.AttachScoreBonusEffect();
        }

        while(m_fScoreBonusRestTime > 0f)
        {
            m_fScoreBonusRestTime -= Time.deltaTime;

            if(InGamePause)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        m_fScoreBonusRestTime = 0f;
        m_iScoreBonusMultiple = 1;

        if(playerBonusEffect != null)
        {
            GameObject.Destroy(playerBonusEffect);
        }
    }

    /// <summary>
    /// Spawns the x2 marker 0.2 seconds after a doubled score, in front of the scene at z -2.5,
    /// fades its tint alpha from 0.5 at 0.5 per second (about one second), then returns it to the
    /// pool.
    /// </summary>
    private IEnumerator ScoreBonusEffectCoroutine(Vector3 vPosition)
    {
        yield return new WaitForSeconds(0.2f);

        GameObject bonusEffectPrefab = Resources.Load("Others/Bonusx2") as GameObject;

        if(bonusEffectPrefab == null)
        {
            yield break;
        }

        vPosition.z = -2.5f;

        GameObject bonusEffectObject = ObjectPoolManager.CreatePooled(bonusEffectPrefab, vPosition, Quaternion.identity);

        if(bonusEffectObject != null)
        {
            MeshRenderer meshRenderer = bonusEffectObject.GetComponent<MeshRenderer>();

            if(meshRenderer != null)
            {
                Material material = meshRenderer.material;
                Color color = material.GetColor("_TintColor");
                color.a = 0.5f;

                while(true)
                {
                    color.a -= 0.5f * Time.deltaTime;

                    if(color.a < 0f)
                    {
                        color.a = 0f;
                        break;
                    }

                    material.SetColor("_TintColor", color);

                    if(InGamePause)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                    else
                    {
                        yield return null;
                    }
                }

                ObjectPoolManager.DestroyPooled(bonusEffectObject);
            }
        }
    }

    /// <summary>
    /// Sets the multiplier at once. If a bonus is running, only the remaining time is replaced, so
    /// 3 seconds left plus a new 10-second bonus gives 10, not 13; otherwise a new countdown
    /// coroutine starts, so only one runs at a time.
    /// </summary>
    public void StartScoreBonus(int iMultiple, float fTime)
    {
        m_iScoreBonusMultiple = iMultiple;

        if(m_fScoreBonusRestTime > 0f)
        {
            m_fScoreBonusRestTime = fTime;
        }
        else
        {
            m_fScoreBonusRestTime = fTime;
            StartCoroutine(ScoreBonusCoroutine());
        }
    }

    /// <summary>
    /// Applies the current multiplier, so 50 points under a x2 bonus adds 100. The floating marker
    /// appears only for a multiplier of exactly 2.
    /// </summary>
    public void AddScore(int iScore, Vector3 vPosition)
    {
        m_iScore += iScore * m_iScoreBonusMultiple;

        if(m_iScore > m_iHighestScore)
        {
            m_iHighestScore= m_iScore;
        }

        if(m_iScoreBonusMultiple == 2)
        {
            StartCoroutine(ScoreBonusEffectCoroutine(vPosition));
        }
    }

    public int GetScore()
    {
        return m_iScore;
    }

    public int GetHighestScore()
    {
        return m_iHighestScore;
    }

    public void AddGold(int iGold)
    {
       m_iGold += iGold;
    }

    public int GetGold()
    {
        return m_iGold;
    }

    /// <summary>
    /// Counts the kill for the result screen and toward the slay goal of mission type 2.
    /// </summary>
    public void AddShootDown()
    {
        ++m_iShootDown;
        m_achieve.AddValue(PROPERTY_ID_ENEMY_SLAIN, 1);
    }

    public float GetBurnedCalories()
    {
        return m_fBurnedCalories;
    }

    public int GetShootDown()
    {
        return m_iShootDown;
    }

    public void AddCollection()
    {
        m_achieve.AddValue(PROPERTY_ID_COLLECTION, 1);
    }

    /// <summary>
    /// Reacts to an enemy bomb: a dissolve effect on background Layer2 if it is active, a
    /// six-second decaying camera shake, and a count toward the lose condition of mission type 4.
    /// </summary>
    public void EnemyNuclearBombExploded()
    {
        GameObject backgroundObject = GameObject.Find("Background");

        if(backgroundObject != null)
        {
            Transform backgroundTransform = backgroundObject.transform;
            Transform backgroundLayer2Transform = backgroundTransform.Find("Layer2");

            if(backgroundLayer2Transform != null && backgroundLayer2Transform.gameObject.activeSelf == true)
            {
                BackgroundLayer backgroundLayer2 = backgroundLayer2Transform.gameObject.GetComponent<BackgroundLayer>();

                if(backgroundLayer2 != null)
                {
                    backgroundLayer2.ShowDissolveEffect();
                }
            }
        }

        StartCameraShakeWithDecay(0.6f, 0.1f);

        m_achieve.AddValue(PROPERTY_ID_ENEMY_BOMB, 1);
    }

    /// <summary>
    /// Feeds the counter at 100 plus the ID that mission types 4 and 5 use as their goal.
    /// </summary>
    public void AddEnemyDeathByID(int iEnemyID)
    {
        m_achieve.AddValue(PROPERTY_ID_ENEMY_DEATH + iEnemyID, 1);
    }

    /// <summary>
    /// A single player death meets the lose condition of every mission type.
    /// </summary>
    public void AddPlayerDeath()
    {
        m_achieve.AddValue(PROPERTY_ID_PLAYER_DEATH, 1);
    }

    /// <summary>
    /// Leaving the game counts as a loss in every mission type, like a player death.
    /// </summary>
    public void PlayerLeaveGame()
    {
        m_achieve.AddValue(PROPERTY_ID_PLAYER_LEAVEGAME, 1);
    }

    /// <summary>
    /// The player status getters return 0 while no player exists, such as during loading or after
    /// ClearDatas.
    /// </summary>
    public int GetPlayerShieldHP()
    {
        if(m_player != null)
        {
            return m_player.ShieldHP;
        }

        return 0;
    }

    public int GetPlayerShieldMaxHP()
    {
        if(m_player != null)
        {
            return m_player.ShieldMaxHP;
        }

        return 0;
    }

    public int GetPlayerShieldDxHP()
    {
        if(m_player != null)
        {
            return m_player.ShieldDxHP;
        }

        return 0;
    }

    public int GetPlayerShieldDxMaxHP()
    {
        if(m_player != null)
        {
            return m_player.ShieldDxMaxHP;
        }

        return 0;
    }

    public int GetPlayerArmorHP()
    {
        if(m_player != null)
        {
            return m_player.ArmorHP;
        }

        return 0;
    }

    public int GetPlayerArmorMaxHP()
    {
        if(m_player != null)
        {
            return m_player.ArmorMaxHP;
        }

        return 0;
    }

    /// <summary>
    /// Returns the origin while no player exists, so SpawnAsteroidsCoroutine then aims traced
    /// warnings at x 0.
    /// </summary>
    public Vector3 GetPlayerPosition()
    {
        if(m_player != null)
        {
            return m_player.GetPosition();
        }

        return Vector3.zero;
    }

    public Transform GetPlayerTransform()
    {
        if(m_player != null)
        {
            return m_player.GetTransform();
        }

        return null;
    }

    public int GetPlayerWeaponType()
    {
        if(m_player != null)
        {
            return (int)m_player.WeaponType;
        }

        return 0;
    }

    public int GetPlayerWeaponLevel()
    {
        if(m_player != null)
        {
            return m_player.WeaponLevel;
        }

        return 0;
    }

    /// <summary>
    /// Defaults to 1 rather than 0 while no player exists.
    /// </summary>
    public float GetPlayerSpeed()
    {
        if(m_player != null)
        {
            return m_player.GetMoveForwardSpeed();
        }

        return 1f;
    }

    public Player.AccessoryInfo GetPlayerAccessoryInfo()
    {
        if(m_player != null)
        {
            return m_player.GetAccessoryInfo();
        }

        return null;
    }

    public bool IsPlayerInWaitCutsceneState()
    {
        if(m_player != null)
        {
            return m_player.IsInWaitCutsceneState();
        }

        return false;
    }

    public void PlayerStartWaitCutscene()
    {
        if(m_player != null)
        {
            m_player.StartWaitCutscene();
        }
    }

    public void PlayerStopWaitCutscene()
    {
        if(m_player != null)
        {
            m_player.StopWaitCutscene();
        }
    }

    public void PlayerStartMoveOut(float fMoveTime)
    {
        if(m_player != null)
        {
            m_player.StartMoveOut(fMoveTime);
        }
    }

    public void PlayerStartMoveIn(float fMoveTime)
    {
        if(m_player != null)
        {
            m_player.StartMoveIn(fMoveTime);
        }
    }

    public void PlayerStopMoveForward()
    {
        if(m_player != null)
        {
            m_player.StopMoveForward();
        }
    }

    public void PlayerResumeMoveForward()
    {
        if(m_player != null)
        {
            m_player.ResumeMoveForward();
        }
    }

    public void PlayerUseNuclearBomb()
    {
        if(m_player != null)
        {
            m_player.UseNuclearBomb();
        }
    }

    /// <summary>
    /// Subscribes or unsubscribes the GUI's armor display to an enemy's armor changes; does nothing
    /// when the game GUI is not found.
    /// </summary>
    public void SetEnemyArmorHPVisible(EnemyBehavior enemyBehavior, bool bVisible)
    {
        GUIProtoTypeGame guiProtoTypeGame = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;

        if(guiProtoTypeGame == null)
        {
            return;
        }

        if(bVisible)
        {
            enemyBehavior.AddDelegate(guiProtoTypeGame.EnemyArmorHPChanged);
        }
        else
        {
            enemyBehavior.DelDelegate(guiProtoTypeGame.EnemyArmorHPChanged);
        }
    }

    public float GetLevelTime()
    {
        return m_fLevelTime;
    }

    public int GetAchieveCollection()
    {
        return m_achieve.GetValue(PROPERTY_ID_COLLECTION);
    }

    /// <summary>
    /// Adds back the one subtracted when the goal was defined, which gives the goal count itself.
    /// </summary>
    public int GetAchieveCollectionTotal()
    {
        return m_achieve.GetActivationValue(PROPERTY_ID_COLLECTION) + 1;
    }

    public int GetAchieveEnemySlain()
    {
        return m_achieve.GetValue(PROPERTY_ID_ENEMY_SLAIN);
    }

    public int GetAchieveEnemySlainTotal()
    {
        return m_achieve.GetActivationValue(PROPERTY_ID_ENEMY_SLAIN) + 1;
    }

    /// <summary>
    /// Plays SFX/ plus the name in a loop on the camera and adds an AudioSource if the camera has
    /// none; a name not found in Resources leaves the clip null.
    /// </summary>
    public void SetBackgroundMusic(float fVolume, string szName)
    {
        if(m_mainCamera != null)
        {
            AudioSource audioSource = m_mainCamera.GetComponent<AudioSource>();

            if(audioSource == null)
            {
                audioSource = m_mainCamera.gameObject.AddComponent<AudioSource>();
            }

            if(audioSource != null)
            {
                string szMusicName = "SFX/" + szName;
                AudioClip audioClip = Resources.Load(szMusicName) as AudioClip;
                audioSource.clip = audioClip;
                audioSource.Play();
                audioSource.loop = true;
                audioSource.volume = fVolume;
            }
        }
    }

    /// <summary>
    /// Write-only setters filled during loading; their values take effect when LoadLevelCoroutine
    /// and UpdateLevelObjects read them.
    /// </summary>
    public float TestSkipLevelTime
    {
        set
        {
            m_fTestSkipLevelTime = value;
        }
    }

    /// <summary>
    /// Starting point of level time; UpdateLevelObjects adds to it, and neither ClearDatas nor
    /// LoadLevel resets it.
    /// </summary>
    public float LevelTime
    {
        set
        {
            m_fLevelTime = value;
        }
    }

    public float LevelEndTime
    {
        set
        {
            m_fLevelEndTime = value;
        }
    }

    /// <summary>
    /// The list is kept by reference and consumed in place, so the caller's list empties as
    /// commands run.
    /// </summary>
    public List<LevelData> LevelDatas
    {
        set
        {
            m_levelDataList = value;
        }
    }

    public int MissionType
    {
        set
        {
            m_iMissionType = value;
        }
    }

    public int[] LevelMissionParams
    {
        set
        {
            m_iLevelMissionParams = value;
        }
    }

    public BackgroundTextureData BGTextureData
    {
        set
        {
            m_bgTextureData = value;
        }
    }

    /// <summary>
    /// Replaced as a whole; ClearDatas drops the reference.
    /// </summary>
    public Dictionary<string, UnityEngine.Object> LevelAssetBundles
    {
        set
        {
            m_levelAssetBundles = value;
        }
    }

    /// <summary>
    /// Returns the GameManager that ran Awake most recently, or null before any has.
    /// </summary>
    public static GameManager GetInstance()
    {
        return m_instance;
    }

    public static int EnemyLayer
    {
        get
        {
            return m_iEnemyLayer;
        }
    }

    public static int PlayerLayer
    {
        get
        {
            return m_iPlayerLayer;
        }
    }

    /// <summary>
    /// Requires an instance to have run Awake; returns null while no player exists.
    /// </summary>
    public static Player GetPlayer()
    {
        return m_instance.m_player;
    }

    public static int PlayerOptionLayer
    {
        get
        {
            return m_iPlayerOptionLayer;
        }
    }

    public static int ShieldLayer
    {
        get
        {
            return m_iShieldLayer;
        }
    }

    public static int UndamagableLayer
    {
        get
        {
            return m_iUndamagableLayer;
        }
    }

    /// <summary>
    /// Read by the coroutines here to pick their wait while the game is paused.
    /// </summary>
    public static bool InGamePause
    {
        get
        {
            return m_bInGamePause;
        }
    }

	/// <summary>
	/// Level number passed to the last LoadLevel call.
	/// </summary>
	public int getCurrentLevel { get { return m_iCurrentLevel; } }
}
