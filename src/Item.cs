/*
 * Base pickup that moves each frame, either along its own path or toward an attractor, and
 * recycles itself when it leaves the camera view or touches the player or shield. A static list
 * holds every item from ResetData until OnDisable, so other code can fetch it through
 * GetActiveList and assign an AttractorTransform. On contact with a Playing player, ApplyEffect
 * runs, and subclasses override it to grant their effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : ReusableMover
{
    public enum EType
    {
        Armor = 1,   // 1
        Shield,      // 2
        Nuclear,     // 3
        Rush,        // 4
        Bonus,       // 5
        Enhance,     // 6
        Attractor,   // 7
        Gold,        // 8
        Goldx10,     // 9
        Goldx20      // 10
    }

    
    /// <summary>
    /// Added to the move speed per second while attracted: starting from the setter's 10, the speed
    /// reaches 20 after two seconds.
    /// </summary>
    private const float           ATTRACT_ACCEL_SPEED = 5.0f;

    /// <summary>
    /// Shared by all items; an entry lives from ResetData until OnDisable.
    /// </summary>
    private static List<Item> m_activeList = new List<Item>();

    private Transform m_attractorTransform = null;


    protected override void ResetData()
    {
        m_fMoveSpeed = 1.0f;
        m_attractorTransform = null;

        m_activeList.Add(this);
    }

    void OnDisable()
    {
        // active list에서 제거
        int index = m_activeList.IndexOf(this);
        // IndexOf gives -1 for an item that was never added, and then the removal is skipped.
        if (index != -1)
        {
            m_activeList.RemoveAt(index);
        }
    }

    void Update()
    {
        // 흡수 설정시
        if (m_attractorTransform != null)
        {
            UpdatePositionByAttractor();
        }
        else
        {
            UpdatePosition();
        }

        // 화면 바깥으로 나갈 때 recycle
        if (!GameManager.GetInstance().IsInCameraView(m_transform.position))
        {
            Recycle();
        }
    }

    protected void UpdatePositionByAttractor()
    {
        m_fMoveSpeed += ATTRACT_ACCEL_SPEED * Time.deltaTime;

        // The direction is recomputed every frame so the item follows an attractor that moves.
        m_vMoveDir = m_attractorTransform.position - m_transform.position;
        m_vMoveDir.Normalize();

        base.UpdatePosition();
    }

    void OnTriggerEnter(Collider other)
    {
        // Skips the trigger when the object is already inactive, so one item cannot be picked up
        // twice.
        if (!gameObject.activeSelf) return;

        int layer = other.gameObject.layer;
        if ((layer == GameManager.PlayerLayer)
            || (layer == GameManager.ShieldLayer))
        {
            GameObject go = other.gameObject.transform.root.gameObject;
            Player player = go.GetComponent<Player>();
            if ((player != null) && (player.GetState() == Player.EState.Playing)) // wounded 상태에서 획득 방지
            {
                ApplyEffect(player);
            }

            // Recycled on any player or shield contact, even when the state check blocked the
            // effect.
            Recycle();
        }
    }

    // 효과
    protected virtual void ApplyEffect(Player player)
    {
        Main.g_soundManager.PlayOneShot(eSoundID.GET_ITEM, 1.0f);
    }

    
    public Transform GetTransform()
    {
        return m_transform;
    }



    public Transform AttractorTransform
    {
        get { return m_attractorTransform; }
        // Assigning a target resets the speed to 10, and UpdatePositionByAttractor accelerates
        // from there.
        set {
            m_attractorTransform = value;
            m_fMoveSpeed = 10.0f;
        }
    }

    public static List<Item> GetActiveList()
    {
        return m_activeList;
    }
}
