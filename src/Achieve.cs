/*
 * Tracks integer properties by ID and a list of achievements, each tied to a set of property IDs,
 * and reports which achievements become unlocked. Callers first define properties with
 * DefineProperty, then achievements whose PropIDs refer to them, then change values through
 * SetValue or AddValue and call CheckAchievements with a flag mask. CheckAchievements asks each
 * Property whether its value passes its threshold. It marks an achievement unlocked once, and
 * skips it on later checks. ClearAllDatas drops both collections, so definitions must be repeated
 * before further use.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achieve
{
    public enum EActivation
    {
        GREATER_THAN = 0,
        LESS_THAN
    }
    
    /// <summary>
    /// Keyed by property ID; defining the same ID again replaces the earlier Property.
    /// </summary>
    private Dictionary<int, Property> m_props = new Dictionary<int, Property>();
    private List<Achievement> m_achievements = new List<Achievement>();
    
    public Achieve()
    {
    }
    
    public void DefineProperty(int iPropertyID, int iInitialValue, EActivation eActivation,
                               int iActivationValue, int iFlags = 0)
    {
        Property prop = new Property(iPropertyID, iInitialValue, eActivation, iActivationValue, iFlags);
        if (null != prop)
        {
            m_props[iPropertyID] = prop;
        }
    }
    
    public void DefineAchievement(int iAchievementID, int[] iPropIDs, bool bUnlockByAny = false)
    {
        Achievement achieve = new Achievement(iAchievementID, iPropIDs, bUnlockByAny);
        if (null != achieve)
        {
            m_achievements.Add(achieve);
        }
    }
    
    /// <summary>
    /// Unknown IDs read as 0, so AddValue on an undefined property computes a value, but SetValue
    /// then drops it.
    /// </summary>
    public int GetValue(int iPropertyID)
    {
        Property prop = GetProperty(iPropertyID);
        if (null != prop)
        {
            return prop.Value;
        }
        return 0;
    }
    
    public int GetActivationValue(int iPropertyID)
    {
        Property prop = GetProperty(iPropertyID);
        if (null != prop)
        {
            return prop.ActivationValue;
        }
        return 0;
    }
    
    public void SetValue(int iPropertyID, int iValue)
    {
        Property prop = GetProperty(iPropertyID);
        if (null != prop)
        {
            prop.Value = iValue;
        }
    }
    
    public void AddValue(int iPropertyID, int iValue)
    {
        SetValue(iPropertyID, GetValue(iPropertyID) + iValue);
    }
    
    private Property GetProperty(int iPropertyID)
    {
        if (m_props.ContainsKey(iPropertyID))
        {
            return m_props[iPropertyID];
        }
        return null;
    }
    
    private bool HasFlag(Property property, int iFlags)
    {
        if ((property.Flags & iFlags) != 0)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// return value:
    /// The achievements unlocked by this check, counting only properties whose flags share a bit with iFlag.
    /// null : No achievement got unlocked.
    /// </summary>
    public List<Achievement> CheckAchievements(int iFlag)
    {
        List<Achievement> unlockedAchievements = null;

        for (int i = 0; i < m_achievements.Count; i++)
        {
            Achievement achievement = m_achievements[i];
            if (!achievement.Unlocked)
            {
                int iActiveCount = 0;
                int[] iPropIDs = achievement.PropIDs;
                int iCount = iPropIDs.Length;
                for (int j = 0; j < iCount; j++)
                {
                    // Uses the indexer rather than GetProperty, so every ID listed in an
                    // achievement must have been defined, or a KeyNotFoundException is thrown.
                    Property prop = m_props[iPropIDs[j]];
                    // Properties whose flags share no bit with iFlag are not counted, so an
                    // all-required achievement can only unlock when the check's mask covers every
                    // one of its properties.
                    if (HasFlag(prop, iFlag))
                    {
                        if (prop.IsActive())
                        {
                            ++iActiveCount;
                        }
                    }
                }
                bool bUnlocked = false;
                // With UnlockedByAny, one active property is enough; otherwise all listed
                // properties must be active, e.g. 3 IDs with 2 active stays locked. An empty
                // PropIDs array gives 0 == 0 and unlocks on the first check.
                if (achievement.UnlockedByAny && iActiveCount > 0)
                {
                    achievement.Unlocked = true;
                    bUnlocked = true;
                }
                else if (iActiveCount == iCount)
                {
                    achievement.Unlocked = true;
                    bUnlocked = true;
                }

                if (bUnlocked)
                {
                    if (null == unlockedAchievements)
                    {
                        unlockedAchievements = new List<Achievement>();
                    }
                    unlockedAchievements.Add(achievement);
                }
            }
        }
        return unlockedAchievements;
    }
    
    public void ClearAllDatas()
    {
        m_props.Clear();
        m_achievements.Clear();
    }
}
