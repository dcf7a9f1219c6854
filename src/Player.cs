/*
 * Drives the player ship: Start finds child transforms under "Mesh", derives horizontal limits
 * from the camera view and renderer width, attaches the weapon, any preset accessory and the first
 * shield layer, then runs the opening sequence. A single m_state value gates steering in Update,
 * trigger collisions, Damage and nuclear use. Timed coroutines for nuclear launch, rush,
 * destruction, cutscene waits and end-game animations switch that state on entry, and several set
 * Playing again when they finish. Shields, options, accessories and weapons are loaded from
 * Resources and parented under the mesh. Weapon and option stats come from DataManager by weapon
 * type and level, and bomb counts are pushed to listeners through a multicast delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Only Playing lets Update steer the ship and lets OnTriggerEnter, Damage and UseNuclearBomb
    /// act. The field starts at Playing, but Start immediately switches it to Opening through the
    /// Opening coroutine.
    /// </summary>
    public enum EState
    {
        Opening,
        Playing,
        LaunchNuclear,
        Rush,
        WaitCutscene,
        Destroying,
        EndGame,
    }

    /// <summary>
    /// Values index m_options, so their order must match the array slots; Count is the loop bound
    /// when scanning for a free or matching option.
    /// </summary>
    public enum EOptionPosition
    {
        Left,
        Right,

        Count,
    }

    /// <summary>
    /// Values index m_shields. AttachShield links each layer above Layer1 to the shield one index
    /// below, and Count bounds the scan in ShieldEnableChanged.
    /// </summary>
    public enum EShiledLayer
    {
        Layer1,
        Layer2,

        Count,
    }

    /// <summary>
    /// Pairs an attached accessory's type with its live component; m_accessoryInfo is null whenever
    /// no accessory is attached.
    /// </summary>
    public class AccessoryInfo
    {
        public Accessory.EType m_eType;
        public Accessory m_accessory;
    }

    /// <summary>
    /// Maximum speed handed to SmoothDamp when Update chases the steering target.
    /// </summary>
    private const float MOVE_SPEED = 20.0f;
    private const float MAX_ROTATION_Y_ANGLE = 45.0f;
    private const int MAX_WEAPON_LEVEL = 30;
    /// <summary>
    /// The launch loop lasts 1.5 seconds, and the bomb fires once less than half of that is left,
    /// about 0.75 seconds in.
    /// </summary>
    private const float LAUNCH_NUCLEAR_ROTATE_TIME = 1.5f;
    private const float LAUNCH_NUCLEAR_ROTATE_RADIUS = 2.0f;
    private const float LAUNCH_NUCLEAR_CAMERASHAKE_INTENSITY = 0.35f;
    private const float LAUNCH_NUCLEAR_CAMERASHAKE_DECAY = 0.95f;
    /// <summary>
    /// During a rush, enemies and bullets are tested against a point 2 units above the ship, once
    /// every 0.1 seconds.
    /// </summary>
    private const float RUSH_DAMAGE_OFFSET_Y = 2.0f;
    private const float RUSH_CHECK_TOUCH_INTERVAL = 0.1f;
    private const float RUSH_CAMERASHAKE_INTENSITY = 0.08f;
    /// <summary>
    /// Used both as the ship's forward speed during a rush and as the speed passed to the
    /// background asteroid layer.
    /// </summary>
    private const float RUSH_SPEED = 5.0f;

    private const float ATTRACT_ITEM_RANGE_RATIO = 0.25f;
    /// <summary>
    /// Items are scanned every 0.1 seconds, and the scan radius is padded by 0.35 to account for
    /// item size.
    /// </summary>
    private const float CHECK_ITEM_INTERVAL = 0.1f;
    private const float ITEM_RADIUS = 0.35f;

    /// <summary>
    /// While falling after destruction, each scale axis drops by 0.1 per second, yaw turns 45
    /// degrees per second, and the fall speed grows by 0.3 units per second every second.
    /// </summary>
    private const float DESTROY_SHRINK_RATE = 0.1f;
    private const float DESTROY_ROTATION_RATE = 45.0f;
    private const float DESTROY_MOVE_ACCEL = 0.3f;

    private EState m_state = EState.Playing;

    private Renderer m_renderer;
    private Transform m_transform;
    private Transform m_meshTransform;
    private Transform m_fireLightTransform;
    /// <summary>
    /// Cached in Start; m_fPosMinX and m_fPosMaxX are insets from its edges.
    /// </summary>
    private Rect m_cameraViewRect;
    private float m_fHalfBoundX;
    private float m_fPosMaxX;
    private float m_fPosMinX;
    private float m_fRotationY;
    /// <summary>
    /// SmoothDamp state carried from frame to frame; Update also turns it into the bank angle.
    /// </summary>
    private float m_fVelocity;
    /// <summary>
    /// Active only while no shield layer reports Enabled; ShieldEnableChanged toggles it.
    /// </summary>
    private GameObject m_colliderHolder;
    private GameObject m_smokeFireLight;

    /// <summary>
    /// Start feeds these into AttachShield, so setShipData must run before Start to affect the
    /// first shield.
    /// </summary>
    private float m_fBaseShield = 30.0f;
    private int m_iShieldLv = 1;
    private Shield[] m_shields =
    {
        null,   // EShiledLayer.Layer1
        null,   // EShiledLayer.Layer2
    };
    private float m_fArmorHP = 50.0f;
    private float m_fArmorMaxHP = 50.0f;
    private int m_iWeaponLevel;
    private int m_iEngineLevel;
    private PlayerWeapon m_weapon;
    private PlayerWeapon.EType m_eWeaponType;
    /// <summary>
    /// When set before Start, Start re-parents the accessory under the mesh and zeroes its local
    /// position.
    /// </summary>
    private AccessoryInfo m_accessoryInfo;
    /// <summary>
    /// AddNuclearBomb stops when the rest count equals the max, and SetNuclearBombRestCount raises
    /// the max when needed.
    /// </summary>
    private int m_iNuclearBombRestCount;
    private int m_iNuclearBombMaxCount;

    /// <summary>
    /// 1 in normal play, RUSH_SPEED during a rush and 0 after StopMoveForward; other code reads it
    /// through GetMoveForwardSpeed.
    /// </summary>
    private float m_fMoveForwardSpeed = 1.0f;

    private PlayerOption[] m_options =
    {
        null,   // EOptionPosition.Left
        null,   // EOptionPosition.Right
    };

    /// <summary>
    /// Remaining attract time per source; StartAttractItem writes slot 0 when bActiveByAccessory is
    /// true and slot 1 otherwise.
    /// </summary>
    private float[] m_fAttractItemTime =
    {
        0,  // Option
        0,  // Accessory
    };
    /// <summary>
    /// Range multiples per slot; AttractItemCoroutine adds up the multiples of the slots that still
    /// have time.
    /// </summary>
    private int[] m_iAttractItemMultiple =
    {
        0,  // Option
        0,  // Accessory
    };

    /// <summary>
    /// Counted down by EnhanceWeaponCoroutine; WeaponEnhanced reports true while it is above zero.
    /// </summary>
    private float m_fWeaponEnhanceTime;
    /// <summary>
    /// Multiplier on the weapon's power that sets nuclear damage.
    /// </summary>
    private int m_iNuclearBombPower = 5;

    /// <summary>
    /// Remaining time of the magnet resist set through SetMaxMagnetResist; when Update counts it
    /// down to zero, the resist is set back to 0.
    /// </summary>
    private float m_fMaxMagnetDuration;

    private IntPropertyChangedDelegate m_nuclearBombChangedDelegate;

    public GameObject m_nuclearExplosionPrefab;
    public GameObject m_rushEffectPrefab;
    public GameObject m_itemDetectorEffectPrefab;
    public GameObject m_explosionPrefab;
    public GameObject m_bonusEffectPrefab;

    // Use this for initialization
    void Start()
    {
        m_transform = transform;
        m_meshTransform = m_transform.Find("Mesh");
        if (m_meshTransform != null)
        {
            m_renderer = m_meshTransform.gameObject.GetComponentInChildren<Renderer>();
        }

        // Limits keep the whole ship on screen: with a view from x -5 to 5 and a half width of 1,
        // the ship's x stays between -3.9 and 3.9.
        m_cameraViewRect = GameManager.GetInstance().GetCameraViewRect();
        Bounds rendererBounds = m_renderer.bounds;
        // Half the renderer's world width, measured from the bounds centre to its right edge.
        m_fHalfBoundX = rendererBounds.max.x - rendererBounds.center.x;
        m_fPosMaxX = m_cameraViewRect.xMax - m_fHalfBoundX - 0.1f;
        m_fPosMinX = m_cameraViewRect.xMin + m_fHalfBoundX + 0.1f;

        if (m_meshTransform != null)
        {
            Transform colliderHolderTransform = m_meshTransform.Find("ColliderHolder");
            if (colliderHolderTransform != null)
            {
                m_colliderHolder = colliderHolderTransform.gameObject;
            }

            m_fireLightTransform = m_meshTransform.Find("FireLight");
            if (m_fireLightTransform != null)
            {
                m_fireLightTransform.gameObject.SetActive(false);
            }

            colliderHolderTransform = m_meshTransform.Find("SmokeFireLight");
            if (colliderHolderTransform != null)
            {
                m_smokeFireLight = colliderHolderTransform.gameObject;
            }
        }

        // Before Start, AttachWeapon only records the type because m_transform is still null; this
        // call instantiates the weapon now that the transforms exist.
        AttachWeapon(m_eWeaponType);
        // Runs after the weapon exists so its stats apply; a stored level of 0 is raised to 1
        // inside SetWeaponLevel.
        SetWeaponLevel(m_iWeaponLevel, m_iEngineLevel);

        // AttachAccessory called before Start parents to a still-null mesh transform, so the
        // accessory is moved under the mesh here.
        if (m_accessoryInfo != null)
        {
            GameObject accessoryObject = m_accessoryInfo.m_accessory.gameObject;
            accessoryObject.transform.parent = m_meshTransform;
            accessoryObject.transform.localPosition = Vector3.zero;
        }

        // The first shield must exist before Opening, because GetPlayerStartPosY offsets the start
        // height by its radius.
        AttachShield(EShiledLayer.Layer1, m_fBaseShield, m_iShieldLv);

        this.StartCoroutine(Opening());
    }

    /// <summary>
    /// Returns the bottom of the camera view raised by 1.25 times the Layer1 shield radius, so the
    /// shield is not cut off at the bottom. Example: yMin -8 and radius 2 give -5.5. With no shield
    /// it returns yMin.
    /// </summary>
    private float GetPlayerStartPosY()
    {
        float fYOffset = 0.0f;
        Shield shield = m_shields[(int)EShiledLayer.Layer1];
        if (shield != null)
        {
            fYOffset = shield.Radius * 1.25f;
        }

        return m_cameraViewRect.yMin + fYOffset;
    }

    /// <summary>
    /// Hides the weapon and places the ship, then lets the animation coroutine run to completion
    /// before setting Playing.
    /// </summary>
    IEnumerator Opening()
    {
        m_state = EState.Opening;

        if (m_weapon != null)
        {
            m_weapon.gameObject.SetActive(false);
        }

        // 플레이어의 시작 Y좌표 설정
        float fPlayerStartY = GetPlayerStartPosY();
        // The ship starts centred at x 0, and its z is kept.
        m_transform.position = new Vector3(0.0f, fPlayerStartY, m_transform.position.z);
        yield return StartCoroutine(PlayOpeningAnimationCoroutine());

        m_state = EState.Playing;
    }

    /// <summary>
    /// Plays the mesh's Animation and, over the clip's length, slides the weapon from 2 units above
    /// the view top down to local zero. It returns at once when there is no mesh or no Animation.
    /// </summary>
    IEnumerator PlayOpeningAnimationCoroutine()
    {
        if (m_meshTransform == null)
        {
            yield break;
        }

        GameObject meshObject = m_meshTransform.gameObject;
        Animation openingAnimation = meshObject.animation;
        if (openingAnimation == null)
        {
            yield break;
        }

        openingAnimation.Play();

        float fWeaponStartPos = m_cameraViewRect.yMax + 2.0f;
        Vector3 vWeaponLocalPos = new Vector3(0.0f, fWeaponStartPos, 0.0f);
        Transform weaponTransform = null;
        if (m_weapon != null)
        {
            weaponTransform = m_weapon.gameObject.transform;
            weaponTransform.localPosition = vWeaponLocalPos;
            m_weapon.gameObject.SetActive(true);
        }

        float fElapsedTime = 0.0f;
        float fStepTotalTime = openingAnimation.clip.length;
        while (true)
        {
            fElapsedTime += Time.deltaTime;
            // Progress from 0 to 1 over the clip. Once it reaches 1, the weapon is snapped exactly
            // to zero so easing never leaves it short.
            float fLerp = fElapsedTime / fStepTotalTime;
            if (fLerp >= 1.0f)
            {
                if (weaponTransform != null)
                {
                    weaponTransform.localPosition = Vector3.zero;
                }
                break;
            }

            if (weaponTransform != null)
            {
                // SmoothStep eases in and out; at fLerp 0.5 the weapon is halfway down.
                vWeaponLocalPos.y = Mathf.SmoothStep(fWeaponStartPos, 0, fLerp);
                weaponTransform.localPosition = vWeaponLocalPos;
            }

            if (GameManager.InGamePause == true)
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
    /// Does nothing when that layer has no shield.
    /// </summary>
    public void AddShieldHP(EShiledLayer eShieldLayer, float fAddValue)
    {
        int iIndex = (int)eShieldLayer;
        if (m_shields[iIndex] != null)
        {
            m_shields[iIndex].AddShieldHP(fAddValue);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Steering only runs in Playing, so scripted sequences that move the ship are not
        // overwritten here.
        if (m_state == EState.Playing)
        {
            // Counts the magnet resist down and resets it to 0 on the frame it crosses zero. It
            // does not repeat afterwards, because the outer test then fails.
            if (m_fMaxMagnetDuration > 0.0f)
            {
                m_fMaxMagnetDuration -= Time.deltaTime;
                if (m_fMaxMagnetDuration <= 0.0f && null != Main.g_pkMyBikeSystem)
                {
                    Main.g_pkMyBikeSystem.SetMagnetResist(0);
                }
            }

            float fDistX = 0.0f;

            // The stem lean is shifted by 0.5 into a ratio across the allowed x range: lean 0 aims
            // at the midpoint and lean 0.5 at m_fPosMaxX. A ratio outside 0 to 1 gives a target
            // beyond the limits, which the clamp below catches.
            float fStemRatio = Main.g_bikeInput.GetStemLean() + 0.5f;
            float fDestX = m_fPosMinX + (m_fPosMaxX - m_fPosMinX) * fStemRatio;
            // SmoothDamp with a 0.1 second smoothing time and speed capped at MOVE_SPEED; it
            // updates m_fVelocity by reference.
            fDestX = Mathf.SmoothDamp(m_transform.position.x, fDestX, ref m_fVelocity, 0.1f, MOVE_SPEED);
            fDistX = fDestX - m_transform.position.x;

            // Bank angle comes from velocity: clamped to ±5 and multiplied by -9, giving at most
            // 45 degrees of yaw, turned opposite to the direction of travel.
            float fSpeed = Mathf.Clamp(m_fVelocity, -5.0f, 5.0f);
            m_fRotationY = fSpeed * -9.0f;

            Quaternion targetRotation = Quaternion.Euler(0.0f, m_fRotationY, 0.0f);
            // A Slerp factor of deltaTime times 10 eases the rotation toward the bank target
            // instead of snapping it.
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, targetRotation, Time.deltaTime * 10.0f);

            if (fDistX != 0.0f)
            {
                Vector3 vPos = m_transform.position;
                vPos.x += fDistX;
                vPos.x = Mathf.Clamp(vPos.x, m_fPosMinX, m_fPosMaxX);
                m_transform.position = vPos;
            }
        }
    }

    /// <summary>
    /// Replaces whatever shield the layer holds with a new instance from
    /// "PlayerShield/PlayerShield" plus the layer name, for example PlayerShieldLayer1. It
    /// registers ShieldEnableChanged so the collider holder follows shield state. A layer above
    /// Layer1 is linked to the shield one index below, which is null if that layer is empty.
    /// </summary>
    public void AttachShield(EShiledLayer eShieldLayer, float fVal, int iLv)
    {
        DetachShild(eShieldLayer);

        string strResource = "PlayerShield/PlayerShield" + eShieldLayer.ToString();
        GameObject shieldPrefab = Resources.Load(strResource) as GameObject;
        if (shieldPrefab != null)
        {
            GameObject shieldObject =
                Instantiate(shieldPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            shieldObject.transform.parent = m_meshTransform;
            shieldObject.transform.localPosition = Vector3.zero;
            Shield shield = shieldObject.GetComponent<Shield>();
            if (shield != null)
            {
                shield.SetMaxHP(fVal);
                shield.RegisterEnableChangedDelegate(ShieldEnableChanged);

                int iIndex = (int)eShieldLayer;
                m_shields[iIndex] = shield;
                shield.SetLevel(iLv);
                if (iIndex > 0)
                {
                    m_shields[iIndex].SetParentLayerShield(m_shields[iIndex - 1]);
                }
            }
        }
    }

    /// <summary>
    /// Unregisters the callback before destroying, so the removed shield no longer notifies this
    /// player, then clears the slot.
    /// </summary>
    public void DetachShild(EShiledLayer eShieldLayer)
    {
        int iIndex = (int)eShieldLayer;
        Shield shield = m_shields[iIndex];
        if (shield != null)
        {
            shield.UnregisterEnableChangedDelegate(ShieldEnableChanged);
            Destroy(shield.gameObject);
            m_shields[iIndex] = null;
        }
    }

    /// <summary>
    /// Only lengthens the effect: a call whose duration is not above the remaining time is ignored,
    /// value included. Example: 3 seconds remaining and a 2 second call change nothing. It also
    /// does nothing when Main.g_pkMyBikeSystem is null.
    /// </summary>
    public void SetMaxMagnetResist(float fDuration, int iValue)
    {
        if (null != Main.g_pkMyBikeSystem && m_fMaxMagnetDuration < fDuration)
        {
            m_fMaxMagnetDuration = fDuration;
            Main.g_pkMyBikeSystem.SetMagnetResist(iValue);
        }
    }

    /// <summary>
    /// Turns the collider holder on only when no shield layer is enabled, and off as soon as any
    /// layer is. It is called by the shields through the delegate registered in AttachShield.
    /// </summary>
    private void ShieldEnableChanged()
    {
        if (m_colliderHolder != null)
        {
            bool bActive = false;
            for (EShiledLayer layer = EShiledLayer.Layer1; layer < EShiledLayer.Count; layer++)
            {
                Shield shield = m_shields[(int)layer];
                if (shield != null && shield.Enabled == true)
                {
                    bActive = true;
                    break;
                }
            }

            m_colliderHolder.SetActive(!bActive);
        }
    }

    /// <summary>
    /// Only enemy-layer hits during Playing count. The enemy's root EnemyBehavior and the ship both
    /// take damage equal to the enemy's armour HP, which is read before enemy.Damage changes it.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (m_state != EState.Playing)
        {
            return;
        }

        int iLayer = other.gameObject.layer;
        if (iLayer == GameManager.EnemyLayer)
        {
            GameObject root = other.gameObject.transform.root.gameObject;
            EnemyBehavior enemy = root.GetComponent<EnemyBehavior>();
            if (enemy != null)
            {
                float fDamage = enemy.ArmorHP;
                enemy.Damage(fDamage);
                Damage(fDamage);
            }
        }
    }

    /// <summary>
    /// Shows smoke and fire below 30 percent armour; for example, with a max of 50 it appears under
    /// 15.
    /// </summary>
    private void ArmorHPUpdated()
    {
        if (m_smokeFireLight != null)
        {
            bool bSmokeFireEnable = false;
            if (m_fArmorHP < m_fArmorMaxHP * 0.3f)
            {
                bSmokeFireEnable = true;
            }

            m_smokeFireLight.SetActive(bSmokeFireEnable);
        }
    }

    /// <summary>
    /// Ignored outside Playing, so no damage lands during the opening, a nuclear launch, a rush or
    /// destruction. Zero or negative damage is ignored. Damage at or above the remaining armour
    /// sets it to 0 and starts DestroyShip.
    /// </summary>
    public void Damage(float fDamage)
    {
        if (m_state != EState.Playing)
        {
            return;
        }

        if (fDamage > 0.0f)
        {
            if (m_fArmorHP > fDamage)
            {
                m_fArmorHP -= fDamage;
            }
            else
            {
                m_fArmorHP = 0.0f;

                // DestroyShip sets Destroying before its first yield, so later Damage calls return
                // early and destruction starts only once.
                this.StartCoroutine(DestroyShip());
            }
            ArmorHPUpdated();
        }
    }

    /// <summary>
    /// Spends one bomb only when at least one is left and the ship is in Playing, then notifies
    /// listeners of the new count.
    /// </summary>
    public void UseNuclearBomb()
    {
        if (m_state != EState.Playing)
        {
            return;
        }

        if (m_iNuclearBombRestCount > 0)
        {
            StartLaunchNuclear();
            m_iNuclearBombRestCount--;
            TriggerNuclearBombChangedDelegate();
        }
    }

    public void StartLaunchNuclear()
    {
        this.StartCoroutine(LaunchNuclear());
    }

    /// <summary>
    /// Loops the ship once around a circle in the y-z plane, whose centre lies 2 units toward -z.
    /// The bomb goes off halfway through, and the position and rotation are restored afterward. It
    /// exits at once if the transform, explosion prefab or weapon is missing, leaving the state
    /// unchanged.
    /// </summary>
    IEnumerator LaunchNuclear()
    {
        if (m_transform == null || m_nuclearExplosionPrefab == null || m_weapon == null)
        {
            yield break;
        }

        m_state = EState.LaunchNuclear;

        // 원위치에서 왼쪽세로로 회전하는 연출
        float fRotateRestTime = LAUNCH_NUCLEAR_ROTATE_TIME;
        Vector3 vOriPosition = m_transform.position;
        Vector3 vOriEulerAngles = m_transform.eulerAngles;
        // With the centre 2 units toward -z, angle 0 puts the ship back at its starting point. At
        // 90 degrees it is 2 units above the centre, level with it in z.
        Vector3 vRotateOrigin = m_transform.position - LAUNCH_NUCLEAR_ROTATE_RADIUS * Vector3.forward;
        Vector3 vRotatePosition = Vector3.zero;
        bool bNuclearLaunched = false;
        GameObject nuclearExplosionObject = null;

        // 핵폭탄의 데미지 결정
        float fDamage = m_weapon.GetPower() * m_iNuclearBombPower;

        while (fRotateRestTime > 0.0f)
        {
            // Ratio runs from 0 to 1 as the remaining time counts down; the pitch follows the same
            // angle, negated.
            float fRatio = 1.0f - fRotateRestTime / LAUNCH_NUCLEAR_ROTATE_TIME;
            float fAngle = 360 * fRatio;
            float fRadian = fAngle * Mathf.Deg2Rad;

            vRotatePosition.z = LAUNCH_NUCLEAR_ROTATE_RADIUS * Mathf.Cos(fRadian);
            vRotatePosition.y = LAUNCH_NUCLEAR_ROTATE_RADIUS * Mathf.Sin(fRadian);

            m_transform.position = vRotateOrigin + vRotatePosition;
            m_transform.eulerAngles = new Vector3(-fAngle, 0.0f, 0.0f);

            fRotateRestTime -= Time.deltaTime;

            // 회전이 LAUNCH_NUCLEAR_ROTATE_TIME의 50%만큼 진행했을때 핵을 쏜다.
            if (bNuclearLaunched == false && fRotateRestTime < LAUNCH_NUCLEAR_ROTATE_TIME * 0.5f)
            {
                nuclearExplosionObject =
                    Instantiate(m_nuclearExplosionPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                EnemyBehavior.DamageAllByNuclearExplosion(fDamage);
                EnemyBullet.DamageAllByNuclearExplosion(fDamage);
                GameManager.GetInstance().StartCameraShakeWithDecay(LAUNCH_NUCLEAR_CAMERASHAKE_INTENSITY, LAUNCH_NUCLEAR_CAMERASHAKE_DECAY);

                bNuclearLaunched = true;
            }

            if (GameManager.InGamePause == true)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        // Restores the exact start pose, because the last frame usually stops short of a full 360
        // degrees.
        m_transform.position = vOriPosition;
        m_transform.eulerAngles = vOriEulerAngles;

        // 핵은 0.5초 정도의 텀을 두고 사라지게 한다.
        Destroy(nuclearExplosionObject, 0.5f);

        // Returns to Playing, which re-enables steering and damage.
        m_state = EState.Playing;
    }

    /// <summary>
    /// After fStartDelay it fires iCount blasts, fInterval seconds apart. Each blast damages all
    /// enemies and enemy bullets by fDamage and shakes the camera, and its effect is removed after
    /// 1 second. A count of 0 only waits the delay.
    /// </summary>
    IEnumerator LaunchMultipleNuclearBombCoroutine(float fStartDelay, int iCount, float fInterval, float fDamage)
    {
        yield return new WaitForSeconds(fStartDelay);

        for (int i = 0; i < iCount; ++i)
        {
            GameObject nuclearExplosionObject =
                Instantiate(m_nuclearExplosionPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            EnemyBehavior.DamageAllByNuclearExplosion(fDamage);
            EnemyBullet.DamageAllByNuclearExplosion(fDamage);
            GameManager.GetInstance().StartCameraShakeWithDecay(LAUNCH_NUCLEAR_CAMERASHAKE_INTENSITY, LAUNCH_NUCLEAR_CAMERASHAKE_DECAY);
            Destroy(nuclearExplosionObject, 1.0f);

            yield return new WaitForSeconds(fInterval);
        }
    }

    public void StartRush(float fRushTime)
    {
        this.StartCoroutine(Rush(fRushTime));
    }

    /// <summary>
    /// Sets the Rush state, which blocks damage and steering, and raises forward speed. It also
    /// starts the rush on the Background/Layer3 asteroid layer, attaches a timed effect and runs a
    /// camera shake for the same length.
    /// </summary>
    IEnumerator Rush(float fRushTime)
    {
        m_state = EState.Rush;
        m_fMoveForwardSpeed = RUSH_SPEED;

        GameObject backgroundObject = GameObject.Find("Background");
        if (backgroundObject != null)
        {
            Transform tempTransform = backgroundObject.transform;
            if (tempTransform != null)
            {
                tempTransform = tempTransform.Find("Layer3");
                if (tempTransform != null)
                {
                    AsteroidLayer asteroidLayer = tempTransform.gameObject.GetComponent<AsteroidLayer>();
                    if (asteroidLayer != null)
                    {
                        asteroidLayer.StartRush(fRushTime, RUSH_SPEED);
                    }
                }
            }
        }

        if (m_rushEffectPrefab != null)
        {
            GameObject rushEffectObject =
                Instantiate(m_rushEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            rushEffectObject.transform.parent = m_meshTransform;
            rushEffectObject.transform.localPosition = Vector3.zero;
            Destroy(rushEffectObject, fRushTime);
        }

        GameManager.GetInstance().StartCameraShakeWithTime(RUSH_CAMERASHAKE_INTENSITY, fRushTime);

        Vector3 vEndPos = m_transform.position;
        // The ship pushes forward by 20 percent of the view height and later returns to where it
        // started.
        vEndPos.y += m_cameraViewRect.height * 0.2f;
        float fStartDuration = 0.2f;
        float fEndDuration = 1.0f;
        // Phases: 0.2 seconds out, hold for fRushTime minus 1.2 seconds, 1 second back. Example: a
        // 3 second rush holds for 1.8 seconds.
        this.StartCoroutine(MoveFowardBack(m_transform.position, vEndPos, fStartDuration, fRushTime - fStartDuration - fEndDuration, fEndDuration));

        float fStartTime = Time.time;
        // For the whole rush, every 0.1 seconds, enemies and bullets touching the point above the
        // ship are handled by their own classes.
        while (Time.time - fStartTime <= fRushTime)
        {
            Vector3 vRushDamagePos = m_transform.position;
            vRushDamagePos.y += RUSH_DAMAGE_OFFSET_Y;
            EnemyBehavior.CheckAllTouchedByPlayerRush(vRushDamagePos);
            EnemyBullet.CheckAllTouchedByPlayerRush(vRushDamagePos);

            yield return new WaitForSeconds(RUSH_CHECK_TOUCH_INTERVAL);
        }

        // Returns control to Update and restores the normal forward speed.
        m_state = EState.Playing;
        m_fMoveForwardSpeed = 1.0f;
    }

    /// <summary>
    /// Lerps from start to destination, holds, then lerps back, using elapsed Time.time. After each
    /// moving phase it snaps to the exact endpoint, since the last frame's lerp is below 1.
    /// </summary>
    protected IEnumerator MoveFowardBack(Vector3 vStartPos, Vector3 vDestPos, float fStartDuration, float fStopDuration, float fEndDuration)
    {
        float fStartTime = Time.time;
        float fElapsedTime;
        while ((fElapsedTime = Time.time - fStartTime) < fStartDuration)
        {
            float fLerp = fElapsedTime / fStartDuration;
            m_transform.position = Vector3.Lerp(vStartPos, vDestPos, fLerp);
            if (GameManager.InGamePause == true)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        m_transform.position = vDestPos;

        yield return new WaitForSeconds(fStopDuration);

        fStartTime = Time.time;
        while ((fElapsedTime = Time.time - fStartTime) < fEndDuration)
        {
            float fLerp = fElapsedTime / fEndDuration;
            m_transform.position = Vector3.Lerp(vDestPos, vStartPos, fLerp);
            if (GameManager.InGamePause == true)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        m_transform.position = vStartPos;
    }

    /// <summary>
    /// Overwrites, rather than adds to, the chosen slot's time and multiple. It starts the
    /// coroutine only when both slots were idle, so a running coroutine simply picks up the
    /// refreshed slot.
    /// </summary>
    public void StartAttractItem(float fAttractTime, int iDistNum, bool bActiveByAccessory = true)
    {
        bool bAlreadyActive = true;
        if (m_fAttractItemTime[0] == 0.0f &&
            m_fAttractItemTime[1] == 0.0f)
        {
            bAlreadyActive = false;
        }

        if (bActiveByAccessory == true)
        {
            m_fAttractItemTime[0] = fAttractTime;
            m_iAttractItemMultiple[0] = iDistNum;
        }
        else
        {
            m_fAttractItemTime[1] = fAttractTime;
            m_iAttractItemMultiple[1] = iDistNum;
        }

        if (bAlreadyActive == false)
        {
            this.StartCoroutine(AttractItemCoroutine());
        }
    }

    /// <summary>
    /// With both slots cleared, the coroutine sums a multiple of 0 on its next frame, exits and
    /// destroys its effect.
    /// </summary>
    public void StopAttractItem()
    {
        for (int i = 0; i < m_fAttractItemTime.Length; i++)
        {
            m_fAttractItemTime[i] = 0.0f;
            m_iAttractItemMultiple[i] = 0;
        }
    }

    /// <summary>
    /// Grows a detection radius from the Layer1 shield radius, read once at start (0 if no shield).
    /// It marks nearby unclaimed items to be drawn to the ship until every slot's time runs out,
    /// then removes the detector effect.
    /// </summary>
    IEnumerator AttractItemCoroutine()
    {
        float fAttractRadius = 0.0f;
        Shield shield = m_shields[(int)EShiledLayer.Layer1];
        if (shield != null)
        {
            fAttractRadius = shield.Radius;
        }

        float fRadius = 0.0f;
        float fDetectCheckTime = CHECK_ITEM_INTERVAL;
        GameObject itemDetectorEffect = null;
        ParticleSystem particleSystem = null;
        if (m_itemDetectorEffectPrefab != null)
        {
            itemDetectorEffect = Instantiate(m_itemDetectorEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            itemDetectorEffect.transform.parent = m_meshTransform;
            itemDetectorEffect.transform.localPosition = Vector3.zero;
            particleSystem = itemDetectorEffect.GetComponentInChildren<ParticleSystem>();
        }

        while (true)
        {
            int iMultiple = 0;
            // Counts down each slot that still has time and adds up their multiples. A slot that
            // reaches zero this frame still counts once more.
            for (int i = 0; i < 2; i++)
            {
                if (m_fAttractItemTime[i] > 0.0f)
                {
                    m_fAttractItemTime[i] -= Time.deltaTime;
                    if (m_fAttractItemTime[i] < 0.0f)
                    {
                        m_fAttractItemTime[i] = 0.0f;
                    }
                    iMultiple += m_iAttractItemMultiple[i];
                }
                else if (m_fAttractItemTime[i] < 0)
                {
                    iMultiple += m_iAttractItemMultiple[i];
                }
            }

            if (iMultiple == 0)
            {
                break;
            }

            // Example: a shield radius of 2 and a summed multiple of 1 give a radius of 3; two
            // active multiples of 1 give 5.
            fRadius = fAttractRadius * (iMultiple + 0.5f);

            if (particleSystem != null)
            {
                // Particle size is the radius times 8/3, so a radius of 3 gives 8.
                particleSystem.startSize = fRadius * 4.0f / 3.0f * 2.0f;
            }

            // 일정시간마다 체크한다.
            fDetectCheckTime += Time.deltaTime;
            // fDetectCheckTime starts at the interval, so the first frame already scans.
            if (fDetectCheckTime >= CHECK_ITEM_INTERVAL)
            {
                fDetectCheckTime = 0.0f;

                // 아이템의 크기가 0이란 가정하에 아이템의 크기를 더해서 체크한다.
                fRadius += ITEM_RADIUS;
                // fRadius is recomputed from scratch each frame, so the item padding added here
                // never accumulates.
                float fRadiusSqr = fRadius * fRadius;
                List<Item> itemList = Item.GetActiveList();
                foreach (var item in itemList)
                {
                    // Only items without an attractor are claimed. Once pointed at this transform,
                    // an item stays claimed regardless of later radius changes.
                    if (item.AttractorTransform == null)
                    {
                        Vector3 vDiff = m_transform.position - item.GetTransform().position;
                        if (vDiff.sqrMagnitude <= fRadiusSqr)
                        {
                            item.AttractorTransform = m_transform;
                        }
                    }
                }
            }

            if (GameManager.InGamePause == true)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        if (itemDetectorEffect != null)
        {
            Destroy(itemDetectorEffect);
        }
    }

    /// <summary>
    /// Runs the countdown to zero and clamps it there; WeaponEnhanced reads the same field.
    /// </summary>
    IEnumerator EnhanceWeaponCoroutine()
    {
        while (m_fWeaponEnhanceTime > 0.0f)
        {
            m_fWeaponEnhanceTime -= Time.deltaTime;
            if (GameManager.InGamePause == true)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        m_fWeaponEnhanceTime = 0;
    }

    /// <summary>
    /// While a countdown is running it only resets the remaining time, to the new value rather than
    /// the sum. Starting a second coroutine would drain the time twice per frame.
    /// </summary>
    public void StartEnhanceWeapon(float fEnhanceTime)
    {
        if (m_fWeaponEnhanceTime > 0)
        {
            m_fWeaponEnhanceTime = fEnhanceTime;
        }
        else
        {
            m_fWeaponEnhanceTime = fEnhanceTime;
            this.StartCoroutine(EnhanceWeaponCoroutine());
        }
    }

    /// <summary>
    /// Destroying blocks damage, steering and nuclear use. It spawns a 1 second explosion and
    /// removes the Layer1 shield and the accessory. After a 1 second pause the ship falls with
    /// growing speed, shrinking and spinning, until it passes below the enlarged camera rect, and
    /// only then records a death.
    /// </summary>
    IEnumerator DestroyShip()
    {
        m_state = EState.Destroying;
        GameManager.GetInstance().StartCameraShakeWithDecay(0.4f, 0.1f);

        // 폭발 파티클 생성
        if (m_explosionPrefab != null)
        {
            GameObject explosionObject =
                Instantiate(m_explosionPrefab, m_transform.position, Quaternion.identity) as GameObject;
            Destroy(explosionObject, 1.0f);
        }

        DetachShild(EShiledLayer.Layer1);
        DetachAccessory();

        yield return new WaitForSeconds(1.0f);

        float fSpeed = 0.0f;
        Vector3 vScale = m_transform.localScale;
        Vector3 vEulerAngles = m_transform.localEulerAngles;

        // 화면 아래로 이동
        Rect rect = GameManager.GetInstance().GetCamerViewBiggerRect();
        while (true)
        {
            Vector3 vPos = m_transform.position;
            if (vPos.y <= rect.yMin)
            {
                break;
            }

            // 이동하면서 찌그러진다.
            float fShrink = Time.deltaTime * DESTROY_SHRINK_RATE;
            vScale -= new Vector3(fShrink, fShrink, fShrink);
            m_transform.localScale = vScale;

            // 이동하면서 회전한다.
            vEulerAngles.y += Time.deltaTime * DESTROY_ROTATION_RATE;
            m_transform.localEulerAngles = vEulerAngles;

            // Speed grows linearly; after 2 seconds of falling the ship moves down at 0.6 units
            // per second.
            fSpeed += Time.deltaTime * DESTROY_MOVE_ACCEL;
            vPos.y -= Time.deltaTime * fSpeed;
            m_transform.position = vPos;

            yield return null;
        }

        GameManager gameManager = GameManager.GetInstance();
        if (gameManager != null)
        {
            gameManager.AddPlayerDeath();
        }
    }

    /// <summary>
    /// Records the type even before Start. Only once m_transform exists does it destroy the current
    /// weapon and instantiate "PlayerWeapon/PlayerWeapon" plus the type name under the mesh.
    /// </summary>
    public void AttachWeapon(PlayerWeapon.EType eType)
    {
        m_eWeaponType = eType;

        if (m_transform == null)
        {
            return;
        }

        if (m_weapon != null)
        {
            Destroy(m_weapon.gameObject);
        }

        string strResource = "PlayerWeapon/PlayerWeapon" + eType.ToString();
        GameObject weaponPrefab = Resources.Load(strResource) as GameObject;
        if (weaponPrefab != null)
        {
            GameObject weaponObject =
                Instantiate(weaponPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            weaponObject.transform.parent = m_meshTransform;
            weaponObject.transform.localPosition = Vector3.zero;
            m_weapon = weaponObject.GetComponent<PlayerWeapon>();
        }
    }

    /// <summary>
    /// Levels below 1 are raised to 1. Levels above MAX_WEAPON_LEVEL are ignored entirely, leaving
    /// the stored levels unchanged. Otherwise the levels are stored even when no weapon exists, and
    /// options receive them as well.
    /// </summary>
    public void SetWeaponLevel(int iLevel, int iEngineLv = 0)
    {
        if (iLevel < 1)
        {
            iLevel = 1;
        }

        if (iLevel > MAX_WEAPON_LEVEL)
        {
            return;
        }

        m_iWeaponLevel = iLevel;
        m_iEngineLevel = iEngineLv;

        float fPower = 8.0f;
        if (m_weapon != null)
        {
            WeaponUpgrade weaponItem = DataManager.getWeaponItem(m_eWeaponType, m_iWeaponLevel);
            if (weaponItem == null)
            {
                // Fallback when DataManager has no entry: power is level times 10, so level 3
                // gives 30, with 0.15 and a single bullet.
                m_weapon.SetVal(m_iWeaponLevel, m_iWeaponLevel * 10, 0.15f, 1);
            }
            else
            {
                // Per-bullet power is total power divided by bullet count, and each engine level
                // subtracts 0.01 from the attack speed value. Example: power 60 with 3 bullets
                // gives 20; attack speed 0.2 with engine level 5 gives 0.15.
                fPower = weaponItem.fPower / weaponItem.iBullet;
                m_weapon.SetVal(weaponItem.iLv, fPower, weaponItem.fAttSpeed - iEngineLv * 0.01f, weaponItem.iBullet);
                Debug.Log("Lv:" + weaponItem.iLv +
                    " power:" + fPower +
                    " speed:" + weaponItem.fAttSpeed +
                    " engine:" + iEngineLv +
                    " bullet;" + weaponItem.iBullet + " ");
            }
        }

        for (int i = 0; i < m_options.Length; i++)
        {
            PlayerOption option = m_options[i];
            if (option != null)
            {
                option.SetWeaponLevel(m_iWeaponLevel, iEngineLv);
            }
        }
    }

    /// <summary>
    /// Refills armour to the new max and stores the shield base and level. Shields already attached
    /// keep their values; only later AttachShield calls, including the one in Start, use the new
    /// ones.
    /// </summary>
    public void setShipData(int HP_Lv , int iShieldLv)
    {      
        m_fArmorHP = DataManager.getMaxHp(HP_Lv);
        m_fArmorMaxHP = m_fArmorHP;
        m_fBaseShield = DataManager.getMaxShield(iShieldLv);
        m_iShieldLv = iShieldLv;
        ArmorHPUpdated();
    }

    /// <summary>
    /// Raises the max when the new rest count exceeds it; for example, max 2 and rest 3 make the
    /// max 3.
    /// </summary>
    public void SetNuclearBombRestCount(int iRestCount)
    {
        m_iNuclearBombRestCount = iRestCount;

        if (m_iNuclearBombMaxCount < m_iNuclearBombRestCount)
        {
            m_iNuclearBombMaxCount = m_iNuclearBombRestCount;
        }

        TriggerNuclearBombChangedDelegate();
    }

    /// <summary>
    /// The rest count is not reduced to fit the new max.
    /// </summary>
    public void SetNuclearBombMaxCount(int iMaxCount)
    {
        m_iNuclearBombMaxCount = iMaxCount;
        TriggerNuclearBombChangedDelegate();
    }
    
    public void SetNuclearBombPower(int iPower)
    {
        m_iNuclearBombPower = iPower;
    }

    /// <summary>
    /// Stops only on exact equality with the max, then notifies listeners.
    /// </summary>
    public void AddNuclearBomb()
    {
        if (m_iNuclearBombRestCount == m_iNuclearBombMaxCount)
        {
            return;
        }

        m_iNuclearBombRestCount += 1;
        TriggerNuclearBombChangedDelegate();
    }

    /// <summary>
    /// Passes 0 as the engine level, so m_iEngineLevel becomes 0 and the engine speed reduction is
    /// no longer applied.
    /// </summary>
    public void WeaponPowerUp()
    {
        SetWeaponLevel(m_iWeaponLevel + 1, 0);
    }

    /// <summary>
    /// Fills the first empty slot, Left before Right; does nothing when both are taken.
    /// </summary>
    public void AddOption()
    {
        for (EOptionPosition ePosition = EOptionPosition.Left; ePosition < EOptionPosition.Count; ePosition++)
        {
            if (m_options[(int)ePosition] == null)
            {
                AddOption(ePosition);
                break;
            }
        }
    }

    /// <summary>
    /// Loads the shared option prefab and stores it in the slot, even when the mesh or the
    /// "Option&lt;Position&gt;Holder" child is missing. In that case the option stays unparented at
    /// the world origin.
    /// </summary>
    public void AddOption(EOptionPosition ePosition)
    {
        GameObject optionPrefab = Resources.Load("Others/PlayerOption") as GameObject;
        if (optionPrefab != null)
        {
            GameObject optionObject =
                Instantiate(optionPrefab, Vector3.zero, Quaternion.identity) as GameObject;

            PlayerOption playerOption = optionObject.GetComponent<PlayerOption>();
            if (playerOption == null)
            {
                return;
            }

            int iIndex = (int)ePosition;
            m_options[iIndex] = playerOption;
            if (m_meshTransform != null)
            {
                string strPath = "Option" + ePosition.ToString() + "Holder";
                Transform optionHolderTransform = m_meshTransform.Find(strPath);
                if (optionHolderTransform != null)
                {
                    optionObject.transform.parent = optionHolderTransform;
                    optionObject.transform.localPosition = Vector3.zero;
                    optionObject.transform.localEulerAngles = Vector3.zero;
                }
            }
        }
    }

    public void RemoveOption(EOptionPosition ePosition)
    {
        int iIndex = (int)ePosition;
        PlayerOption playerOption = m_options[iIndex];
        if (playerOption != null)
        {
            Destroy(playerOption.gameObject);
            m_options[iIndex] = null;
        }
    }

    /// <summary>
    /// Finds which slot holds this option and removes it through the position overload; an option
    /// not held is ignored.
    /// </summary>
    public void RemoveOption(PlayerOption playerOption)
    {
        for (EOptionPosition ePosition = EOptionPosition.Left; ePosition < EOptionPosition.Count; ePosition++)
        {
            int iIndex = (int)ePosition;
            if (m_options[iIndex] == playerOption)
            {
                RemoveOption(ePosition);
                break;
            }
        }
    }

    /// <summary>
    /// Replaces any current accessory with "PlayerAccessory/" plus the type name, sets its level
    /// and records it in m_accessoryInfo.
    /// </summary>
    public void AttachAccessory(Accessory.EType eType, int iLevel)
    {
        if (m_accessoryInfo != null)
        {
            DetachAccessory();
        }

        string strResource = "PlayerAccessory/" + eType.ToString();
        GameObject accessoryPrefab = Resources.Load(strResource) as GameObject;
        if (accessoryPrefab != null)
        {
            GameObject accessoryObject =
                Instantiate(accessoryPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            accessoryObject.transform.parent = m_meshTransform;
            accessoryObject.transform.localPosition = Vector3.zero;
            Accessory accessory = accessoryObject.GetComponent<Accessory>();
            if (accessory != null)
            {
                accessory.SetLevel(iLevel);
                m_accessoryInfo = new AccessoryInfo();
                m_accessoryInfo.m_eType = eType;
                m_accessoryInfo.m_accessory = accessory;
            }
        }
    }

    public void DetachAccessory()
    {
        if (m_accessoryInfo != null)
        {
            Destroy(m_accessoryInfo.m_accessory.gameObject);
            m_accessoryInfo = null;
        }
    }

    /// <summary>
    /// Parents the effect to the ship's root transform rather than the mesh. The caller receives
    /// the instance, and null when no prefab is assigned.
    /// </summary>
    public GameObject AttachScoreBonusEffect()
    {
        if (m_bonusEffectPrefab == null)
        {
            return null;
        }

        GameObject bonusEffectObject =
            Instantiate(m_bonusEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        bonusEffectObject.transform.parent = m_transform;
        bonusEffectObject.transform.localPosition = Vector3.zero;

        return bonusEffectObject;
    }

    public EState GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Returns zero before Start has cached the transform.
    /// </summary>
    public Vector3 GetPosition()
    {
        if (m_transform != null)
        {
            return m_transform.position;
        }

        return Vector3.zero;
    }

    public Transform GetTransform()
    {
        return m_transform;
    }

    /// <summary>
    /// Caps armour at its max and refreshes the smoke effect; unlike Damage, it ignores state and
    /// never starts DestroyShip.
    /// </summary>
    public void AddArmorHP(float fValue)
    {
        m_fArmorHP += fValue;

        if (m_fArmorHP > m_fArmorMaxHP )
        {
            m_fArmorHP = m_fArmorMaxHP;
        }
        ArmorHPUpdated();
    }

    public AccessoryInfo GetAccessoryInfo()
    {
        return m_accessoryInfo;
    }

    public float GetMoveForwardSpeed()
    {
        return m_fMoveForwardSpeed;
    }

    /// <summary>
    /// Waits until the current sequence has set Playing again, then enters WaitCutscene.
    /// </summary>
    IEnumerator WaitCutscene()
    {
        while (m_state != EState.Playing)
        {
            if (GameManager.InGamePause == true)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }

        m_state = EState.WaitCutscene;
    }

    public bool IsInWaitCutsceneState()
    {
        return (m_state == EState.WaitCutscene);
    }

    /// <summary>
    /// Enters WaitCutscene immediately from Playing. From any other state it defers to the
    /// coroutine, so the running sequence finishes and its return to Playing does not overwrite the
    /// cutscene state.
    /// </summary>
    public void StartWaitCutscene()
    {
        if (m_state != EState.Playing)
        {
            // 플레이 상태가 되면 컷씬 대기 상태로
            this.StartCoroutine(WaitCutscene());
        }
        else
        {
            m_state = EState.WaitCutscene;
        }
    }

    /// <summary>
    /// Leaves WaitCutscene only; any other state is left as is.
    /// </summary>
    public void StopWaitCutscene()
    {
        if (m_state == EState.WaitCutscene)
        {
            m_state = EState.Playing;
        }
    }

    /// <summary>
    /// Eases the ship down to the bottom of the enlarged camera rect over fTotalTime, snapping
    /// exactly there at the end. It then stops forward motion and the burner. The -10 is always
    /// replaced by the rect's yMin.
    /// </summary>
    IEnumerator MoveOutCoroutine(float fTotalTime)
    {
        Vector3 vPos = m_transform.position;
        float fStartY = vPos.y;
        float fTargetY = -10.0f; // [NOTE] 화면의 절대 좌표가 아니라 보이지 않는 Y위치를 임의로 지정한다.

        // 보이지 않는 지점까지 이동한다.
        Rect rect = GameManager.GetInstance().GetCamerViewBiggerRect();
        fTargetY = rect.yMin;

        float fElapsedTime = 0.0f;
        while (true)
        {
            fElapsedTime += Time.deltaTime;
            float fLerp = fElapsedTime / fTotalTime;
            if (fLerp >= 1.0f)
            {
                vPos.y = fTargetY;
                m_transform.position = vPos;
                break;
            }

            vPos.y = Mathf.SmoothStep(fStartY, fTargetY, fLerp);
            m_transform.position = vPos;

            if (GameManager.InGamePause == true)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }
        }


        StopMoveForward();
    }

    public void StartMoveOut(float fTotalTime)
    {
        this.StartCoroutine(MoveOutCoroutine(fTotalTime));
    }

    /// <summary>
    /// Restarts the burner and forward motion first, then eases the ship back up to the same start
    /// height used by the opening.
    /// </summary>
    IEnumerator MoveInCoroutine(float fTotalTime)
    {
        ResumeMoveForward();

        Vector3 vPos = m_transform.position;
        float fStartY = vPos.y;
        float fTargetY = GetPlayerStartPosY();

        float fElapsedTime = 0.0f;
        while (true)
        {
            fElapsedTime += Time.deltaTime;
            float fLerp = fElapsedTime / fTotalTime;
            if (fLerp >= 1.0f)
            {
                vPos.y = fTargetY;
                m_transform.position = vPos;
                break;
            }

            vPos.y = Mathf.SmoothStep(fStartY, fTargetY, fLerp);
            m_transform.position = vPos;

            if (GameManager.InGamePause == true)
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
    /// Looks the burner parts up on each call. The particles are paused rather than stopped, so
    /// Play resumes them, and the burner animation is stopped or played. It requires the mesh
    /// transform to exist.
    /// </summary>
    private void SetBurnerActive(bool bActive)
    {
        Transform burnerHolder = m_meshTransform.Find("BurnerHolder");
        if (burnerHolder != null)
        {
            Transform burnerLightTransform = burnerHolder.Find("Burnerlight");
            if (burnerLightTransform != null)
            {
                ParticleSystem particleSystem = burnerLightTransform.gameObject.GetComponent<ParticleSystem>();
                if (bActive == true)
                {
                    particleSystem.Play();
                }
                else
                {
                    particleSystem.Pause();
                }
            }

            Transform burnerDummyTransform = burnerHolder.Find("BurnerDummy");
            if (burnerDummyTransform != null)
            {
                Animation animation = burnerDummyTransform.gameObject.animation;
                if (bActive == true)
                {
                    animation.Play();
                }
                else
                {
                    animation.Stop();
                }
            }
        }
    }

    public void StartMoveIn(float fTotalTime)
    {
        this.StartCoroutine(MoveInCoroutine(fTotalTime));
    }

    public void StopMoveForward()
    {
        SetBurnerActive(false);
        m_fMoveForwardSpeed = 0.0f;
    }

    public void ResumeMoveForward()
    {
        SetBurnerActive(true);
        m_fMoveForwardSpeed = 1.0f;
    }

    /// <summary>
    /// From Destroying it switches to EndGame at once. Otherwise it waits until the current
    /// sequence has set Playing first. EndGame stops steering, damage and nuclear use.
    /// </summary>
    public IEnumerator LoseGameAnimationCoroutine()
    {
        if (m_state == EState.Destroying)
        {
            m_state = EState.EndGame;
        }
        else
        {
            while (m_state != EState.Playing)
            {
                yield return null;
            }

            m_state = EState.EndGame;
        }
    }

    /// <summary>
    /// Waits for Playing so a running sequence is not cut off, locks the state to EndGame, then
    /// runs the two win steps in order.
    /// </summary>
    public IEnumerator WinGameAnimationCoroutine()
    {
        while (m_state != EState.Playing)
        {
            yield return null;
        }

        m_state = EState.EndGame;

        yield return StartCoroutine(WinGameAnimationStep1());
        yield return StartCoroutine(WinGameAnimationStep2());
    }

    /// <summary>
    /// Over 3 seconds, moves the ship to x 0 while spinning about one full turn, then snaps to x 0
    /// with zero rotation. The direction depends on the side of the screen. Examples: on the right
    /// with yaw 20 the target is 360, a 340 degree turn; with yaw 340 it is 720. On the left, yaw
    /// 20 goes to -360 and yaw 340 goes to 0.
    /// </summary>
    IEnumerator WinGameAnimationStep1()
    {
        float fElapsedTime = 0.0f;
        float fStepTotalTime = 3.0f;

        float fStartX = m_transform.position.x;
        Vector3 vPos = m_transform.position;

        // 승리 모션은 최단거리 형태로 도는 모습으로 보여야 하므로 각도를 계산
        float fStartAngle = m_transform.eulerAngles.y;
        float fTargetAngle;
        if (fStartX >= 0.0f)
        {
            if (fStartAngle <= 90.0f)
            {
                fTargetAngle = 360.0f;
            }
            else
            {
                fTargetAngle = 720.0f;
            }
        }
        else
        {
            if (fStartAngle <= 90.0f)
            {
                fTargetAngle = -360.0f;
            }
            else
            {
                fTargetAngle = 0.0f;
            }
        }

        while (true)
        {
            fElapsedTime += Time.deltaTime;
            float fLerp = fElapsedTime / fStepTotalTime;
            if (fLerp >= 1.0f)
            {
                vPos.x = 0.0f;
                m_transform.position = vPos;
                m_transform.eulerAngles = Vector3.zero;
                break;
            }

            // 중앙으로 이동하면서 회전
            vPos.x = Mathf.SmoothStep(fStartX, 0.0f, fLerp);
            m_transform.position = vPos;

            float fNewAngle = Mathf.SmoothStep(fStartAngle, fTargetAngle, fLerp);
            m_transform.eulerAngles = new Vector3(0.0f, fNewAngle, 0.0f);

            yield return null;
        }
    }

    /// <summary>
    /// Over 2 seconds, eases the ship up toward 10 units above the enlarged camera rect. The loop
    /// exits without a final snap, so the last position is the one set just before fLerp reached 1.
    /// </summary>
    IEnumerator WinGameAnimationStep2()
    {
        Rect rect = GameManager.GetInstance().GetCamerViewBiggerRect();

        float fStartY = m_transform.position.y;
        float fEndY = rect.yMax + 10.0f;
        Vector3 vPos = m_transform.position;
        float fElapsedTime = 0.0f;
        float fStepTotalTime = 2.0f;
        while (true)
        {
            fElapsedTime += Time.deltaTime;
            float fLerp = fElapsedTime / fStepTotalTime;
            if (fLerp >= 1.0f)
            {
                break;
            }

            vPos.y = Mathf.SmoothStep(fStartY, fEndY, fLerp);
            m_transform.position = vPos;

            yield return null;
        }
    }

    public IEnumerator StartPlayWinGameAnimation()
    {
        yield return StartCoroutine(WinGameAnimationCoroutine());
    }

    /// <summary>
    /// Multicast; each added listener is called with the rest count and then the max count.
    /// </summary>
    public void AddNuclearBombChangedDelegate(IntPropertyChangedDelegate nuclearBombChangedDelegate)
    {
        m_nuclearBombChangedDelegate += nuclearBombChangedDelegate;
    }

    private void TriggerNuclearBombChangedDelegate()
    {
        if (m_nuclearBombChangedDelegate != null)
        {
            m_nuclearBombChangedDelegate(m_iNuclearBombRestCount, m_iNuclearBombMaxCount);
        }
    }

    /// <summary>
    /// Layer1 shield HP, or 0 when that layer is empty.
    /// </summary>
    public int ShieldHP
    {
        get
        {
            int iIndex = (int)EShiledLayer.Layer1;
            if (m_shields[iIndex] != null)
            {
                return m_shields[iIndex].ShieldHP;
            }

            return 0;
        }
    }

    public int ShieldMaxHP
    {
        get
        {
            int iIndex = (int)EShiledLayer.Layer1;
            if (m_shields[iIndex] != null)
            {
                return (int)m_shields[iIndex].ShieldMaxHP;
            }

            return 0;
        }
    }

    /// <summary>
    /// Same as ShieldHP but for the Layer2 shield.
    /// </summary>
    public int ShieldDxHP
    {
        get
        {
            int iIndex = (int)EShiledLayer.Layer2;
            if (m_shields[iIndex] != null)
            {
                return m_shields[iIndex].ShieldHP;
            }

            return 0;
        }
    }

    public int ShieldDxMaxHP
    {
        get
        {
            int iIndex = (int)EShiledLayer.Layer2;
            if (m_shields[iIndex] != null)
            {
                return m_shields[iIndex].ShieldMaxHP;
            }

            return 0;
        }
    }

    /// <summary>
    /// Truncates the float armour, so 12.7 reads as 12.
    /// </summary>
    public int ArmorHP
    {
        get
        {
            return (int)m_fArmorHP;
        }
    }
    
    public int ArmorMaxHP
    {
        get
        {
            return (int)m_fArmorMaxHP;
        }
    }

    public PlayerWeapon.EType WeaponType
    {
        get
        {
            return m_eWeaponType;
        }
    }

    public int WeaponLevel
    {
        get
        {
            return m_iWeaponLevel;
        }
    }

    public int EngineLevel
    {
        get
        {
            return m_iEngineLevel;
        }
    }

    public float ShieldBaseHP
    {
        get
        {
            return m_fBaseShield;
        }
    }

    public int ShieldLV
    {
        get
        {
            return m_iShieldLv;
        }
    }

    public bool WeaponEnhanced
    {
        get
        {
            return (m_fWeaponEnhanceTime > 0.0f);
        }
    }

    public Transform FireLightTransform
    {
        get
        {
            return m_fireLightTransform;
        }
    }

}
