/*
 * Holds one achievement's ID, the property IDs it depends on, whether any one of them suffices,
 * and its unlocked state, which Achieve.CheckAchievements sets.
 */
using UnityEngine;

public class Achievement
{
    private int m_iID;
    private int[] m_iPropIDs;
    private bool m_bUnlockByAny;
    private bool m_bUnlocked;
    
    public Achievement(int iID, int[] iPropIDs, bool bUnlockByAny)
    {
        m_iID = iID;
        // Keeps the caller's array reference, so later edits to that array change the
        // achievement's requirements.
        m_iPropIDs = iPropIDs;
        m_bUnlocked = false;
        m_bUnlockByAny = bUnlockByAny;
    }
    
    public int ID
    {
        get { return m_iID; }
    }
    
    public int[] PropIDs
    {
        get { return m_iPropIDs; }
    }
    
    public bool UnlockedByAny
    {
        get { return m_bUnlockByAny; }
    }
    
    public bool Unlocked
    {
        get { return m_bUnlocked; }
        set { m_bUnlocked = value; }
    }
}
