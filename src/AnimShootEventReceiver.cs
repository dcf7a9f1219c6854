using UnityEngine;

// 怪物攻擊
public class AnimShootEventReceiver : MonoBehaviour
{
    private EnemyBehavior m_enemyBehavior;

    // Use this for initialization
    void Start()
    {
        // The enemy is found at the root, so this receiver sits on a child that carries the
        // Animator.
        m_enemyBehavior = transform.root.GetComponent<EnemyBehavior>();
    }

    //! Animation Weapon Shoot At Time Event
    void AnimWeaponShootEvent(int iWeaponID)
    {
        if (null != m_enemyBehavior)
        {
            m_enemyBehavior.AnimWeaponShootEvent(iWeaponID);
        }
    }
}
