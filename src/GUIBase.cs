/*
 * Base for menu screens driven by a bike controller instead of a mouse. Subclasses register
 * widgets in m_guis, bike buttons move a wrapping selection index through that list, and the
 * middle button clicks the selected widget. Each widget's ControlIndex equals its list position,
 * and its ControlText names the control so that setGUIFocus can focus it. Subclasses call Awake
 * from PreLoad, checkBikeInput from Update and setGUIFocus from OnGUI, and tear down through
 * disableClear and clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIBase : MonoBehaviour {

	public eGUIType m_eType = eGUIType.NUM;
    public Main m_main = null;
	protected List<GUIUtilityBase> m_guis = null;

	protected int m_iCurrentGUI = 0;
	/// <summary>
	/// Pending focus target: set to the new index whenever the selection moves, then reset to -1 by
	/// setGUIFocus so that focus is applied once rather than on every OnGUI pass.
	/// </summary>
	protected int m_iHotCurrentGUI = 0;

	/// <summary>
	/// When false, checkBikeInput ignores all bike buttons.
	/// </summary>
	private	bool m_bPingButton = true;

	public virtual void Awake()
	{
		m_main = gameObject.GetComponent<Main>();
		m_guis = new List<GUIUtilityBase>();
		m_iHotCurrentGUI = m_iCurrentGUI;
	}

	public virtual void PreLoad()
	{
	}

	public virtual void disableClear() { }

	protected void registerGUIUtility(GUIUtilityBase utility, GUIUtilityBase.OnClick onclick = null, eSoundID clickSoundID = eSoundID.NONE)
	{
		// A selection grid adds its own entries to m_guis through its register call, so it skips
		// the handler and index assignment below.
		GUISelectionGrid utilityGrid = utility as GUISelectionGrid;
		if(utilityGrid != null)
		{
			utilityGrid.register(m_guis, onclick);
			return;
		}

		if(onclick != null)
		{
			utility.setOnClick(onclick, clickSoundID);
		}

		// Duplicates are matched by reference and keep their first index.
		foreach(GUIUtilityBase gui in m_guis)
		{
			if(gui == utility)
			{
				Debug.Log("regist multiple times " + utility);
				return;
			}
		}

		// The index equals the list position, so the third registered widget gets 2;
		// unRegisterGUIUtility relies on this.
		utility.ControlIndex = m_guis.Count;
		m_guis.Add(utility);
	}

	protected void unRegisterGUIUtility(GUIUtilityBase utility)
    {
		// Widgets that were never registered, or were already removed, carry -1 and are ignored.
		if(utility.ControlIndex < 0 || utility.ControlIndex > m_guis.Count -1)
			return;

		int removeIndex = utility.ControlIndex;
		utility.ControlIndex = -1;

		m_guis.RemoveAt (removeIndex);
		// Later widgets shift down one slot and are renumbered: removing index 1 from [a, b, c]
		// leaves c at index 1.
		for(int i= removeIndex; i <m_guis.Count; ++i)
		{
			m_guis[i].ControlIndex = i;
		}
	}

	protected void destroyGUIPartTitle(ref GUIPartTitle utility)
    {
		if(utility != null) 
		{
			utility.Destroy(); 
			utility = null; 
		}
	}

	protected void destroyGUIButton(ref GUIButton utility)
    {
		if(utility != null) 
		{
			utility.Destroy(); 
			utility = null; 
		}
	}

	protected void destroyGUILabel(ref GUILabel utility)
    {
		if(utility != null) 
		{
			utility.Destroy(); 
			utility = null; 
		}
	}
	
	protected void destroyGUIPartBg(ref GUIPartBg utility)
    {
		if(utility != null) 
		{
			utility.Destroy(); 
			utility = null; 
		}
	}

	protected void destroyGUICount(ref GUICount utility)
    {
		if(utility != null) 
		{
			utility.Destroy(); 
			utility = null; 
		}
	}


	protected void setGUIFocus(bool isDrawSel = true)
	{
		if(m_guis == null)
			return;
		// A screen that was disabled while drawing releases its widgets instead of focusing.
		if(enabled == false)
		{
			disableClear();
			return;
		}

		if(m_iCurrentGUI >= m_guis.Count)
			return;

		// Focus is requested only once per selection change, under the same name the widget gave
		// its control.
		if(m_iHotCurrentGUI >= 0)
		{
			GUI.SetNextControlName (""+m_guis[m_iCurrentGUI].ControlText);
			GUI.FocusControl (""+m_guis[m_iCurrentGUI].ControlText);

			m_iHotCurrentGUI = -1;
		}

		// The highlight is drawn over the selected widget's rect, using the shared selection style
		// if one is loaded and a plain box otherwise.
		if(isDrawSel && m_iCurrentGUI < m_guis.Count)
		{
			if(GUIManager.g_selectionBoxStyle != null)
			{
				GUI.Label(m_guis[m_iCurrentGUI].Rect, string.Empty, GUIManager.g_selectionBoxStyle);
			}
			else
			{
				GUI.Box(m_guis[m_iCurrentGUI].Rect, string.Empty);
			}
		}
	}

	protected virtual void checkBikeInput()
    {
		if (!m_bPingButton) return;
		BikeInput CheckBikeInput = Main.g_bikeInput;
		if (null != CheckBikeInput)
		{
			// Only the first pressed button in this order is handled per call; with none pressed,
			// the method returns before OnIndexChanged.
			if (CheckBikeInput.GetButton(eBikeButton.L_UP))			OnUpPushed();
			else if (CheckBikeInput.GetButton(eBikeButton.R_UP))	OnRUpPushed();
			else if (CheckBikeInput.GetButton(eBikeButton.L_LEFT))	OnLeftPushed();
			else if (CheckBikeInput.GetButton(eBikeButton.R_LEFT))	OnRLeftPushed();
			else if (CheckBikeInput.GetButton(eBikeButton.R_RIGHT))	OnMiddlePushed();
			else if (CheckBikeInput.GetButton(eBikeButton.R_DOWN))	OnCancelPushed();
			else if (CheckBikeInput.GetButton(eBikeButton.L_RIGHT))	OnRightPushed();
			else if (CheckBikeInput.GetButton(eBikeButton.L_DOWN))	OnDownPushed();
			else return;
		}	
		// Reached after a handler ran, or when no bike input exists; a handler that switched
		// screens may have disabled this component, so its widgets are released.
		OnIndexChanged();
		if(enabled == false)
		{
			disableClear();
		}
	}

	protected virtual void OnMiddlePushed()
	{
		if(m_guis == null)
			return;
		if(m_iCurrentGUI < 0 || m_guis.Count <= m_iCurrentGUI)
			return;
		m_guis[m_iCurrentGUI].click();
	}
	protected virtual void OnRLeftPushed()
	{}
	protected virtual void OnCancelPushed()
	{}
	/// <summary>
	/// Left and right reuse vertical navigation unless a subclass overrides them.
	/// </summary>
	protected virtual void OnRightPushed()
	{
		OnDownPushed();
	}
	protected virtual void OnLeftPushed()
	{
		OnUpPushed();
	}

	protected virtual void OnUpPushed()
	{
		if(m_guis == null || m_guis.Count == 0)
			return;

		PlaySelectItemSound();

		// Wraps around: with 3 widgets, up from 0 goes to 2.
		if(m_iCurrentGUI <= 0)
		{
			m_iCurrentGUI = m_guis.Count - 1;
		}
		else
		{
			--m_iCurrentGUI;
		}
		m_iHotCurrentGUI = m_iCurrentGUI;
	}
	protected virtual void OnRUpPushed()
	{}
	protected virtual void OnDownPushed()
	{
		if(m_guis == null || m_guis.Count == 0)
			return;

		PlaySelectItemSound();
		++m_iCurrentGUI;
		// Wraps around: with 3 widgets, down from 2 goes to 0.
		if(m_iCurrentGUI >= m_guis.Count)
		{
			m_iCurrentGUI = 0;
		}
		m_iHotCurrentGUI =m_iCurrentGUI;
	}
	
	protected virtual void OnIndexChanged()
	{}

	public virtual void setControlIndex(int iValue)
	{
		m_iCurrentGUI = iValue;
		// Out-of-range values snap to an end rather than wrapping by modulo: with 3 widgets, -5
		// gives 2 and 7 gives 0. m_guis must already exist, so Awake has to have run.
		if(m_iCurrentGUI < 0)
		{
			m_iCurrentGUI = m_guis.Count - 1;

		}
		if( m_iCurrentGUI >= m_guis.Count)
		{
			m_iCurrentGUI = 0;
		}
		m_iHotCurrentGUI = m_iCurrentGUI;

		OnIndexChanged();
	}

	public virtual void OnDestroy()
	{
		clear();
	}

	public virtual void clear()
	{
		if(m_guis != null)
		{
			// Null entries are skipped, and the list is emptied afterwards so that indexes start
			// from 0 again.
			for(int i = 0; i < m_guis.Count; ++i)
			{
                if (m_guis[i] != null)
                {
				    m_guis[i].Destroy();
                }
			}
			m_guis.Clear();
		}
	}
	
	public virtual void PlaySelectItemSound()
	{
		Main.g_soundManager.PlayOneShot( eSoundID.UI_SELECTITEM, 1f );
	}
	
	public virtual void PlayConfirmSound()
	{
		Main.g_soundManager.PlayOneShot( eSoundID.UI_CONFIRM, 1f );
	}
	
	public void SetIsPingButton(bool bValue)
    {
		 m_bPingButton = bValue;
	}
}
