/*
 * Holds one integer counter for the achievement system with a threshold test: IsActive compares
 * the current value against the activation value in the chosen direction.
 */
using UnityEngine;

public class Property
{
    private int m_iID;
    private int m_iInitialValue;
    private Achieve.EActivation m_eActivation;
    private int m_iActivationValue;
    private int m_iValue;
    private int m_iFlags;

    public Property(int iID, int iInitialValue, Achieve.EActivation eActivation,
                    int iActivationValue, int iFlags)
    {
        m_iID = iID;
        m_iInitialValue = iInitialValue;
        m_eActivation = eActivation;
        m_iActivationValue = iActivationValue;
        m_iFlags = iFlags;
        // Value starts at the initial value; Reset later restores it without changing the
        // threshold.
        Reset();
    }

    public bool IsActive()
    {
        bool bIsActive = false;
        switch (m_eActivation)
        {
            case Achieve.EActivation.GREATER_THAN:
                // Strict comparison: with an activation value of 10, a value of 10 is inactive and
                // 11 is active.
                bIsActive = (m_iValue > m_iActivationValue);
                break;
            case Achieve.EActivation.LESS_THAN:
                bIsActive = (m_iValue < m_iActivationValue);
                break;
        }
        return bIsActive;
    }

    public void Reset()
    {
        m_iValue = m_iInitialValue;
    }

    public int ID
    {
        get { return m_iID; }
    }

    public int Value
    {
        get { return m_iValue; }
        set { m_iValue = value; }
    }

    public int ActivationValue
    {
        get { return m_iActivationValue; }
    }

    public int Flags
    {
        get { return m_iFlags; }
    }
}
