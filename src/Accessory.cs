/*
 * Base for accessories mounted under a player. Start finds the Player on the root object, then
 * calls the InnerDoUse hook that subclasses override, so SetLevel must run before Start for
 * level-based values to apply.
 */
using UnityEngine;

//! 配件
public class Accessory : MonoBehaviour
{
    protected int m_iLevel;

    protected Player m_player;

    //! 配件類型
    public enum EType
    {
        NONE = 0,

        NuclearBombLauncher,

        ShieldEnhancer,

        Repairer,

        ItemDetector,

        Count,
    }

    // Use this for initialization
    protected virtual void Start()
    {
        GameObject playerObj = transform.root.gameObject;
        if (playerObj != null)
            m_player = playerObj.GetComponent<Player>();

        InnerDoUse();
    }

    protected virtual void InnerDoUse()
    {
    }

    //! 設定等級
    public virtual void SetLevel(int iLevel)
    {
        this.m_iLevel = iLevel;
    }
}
