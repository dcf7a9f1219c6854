/*
 * Shared base for widgets in a GUIBase list, holding the rect, style, click callback and sound,
 * and the control index that also serves as the control's name.
 */
using UnityEngine;

public class GUIUtilityBase
{
	public delegate void OnClick(int iControlIndex);

	protected Rect m_rect = new Rect();

	protected OnClick m_onClick = null;
	
	protected eSoundID m_clickSoundID = eSoundID.NONE;

	protected GUIStyle m_style = null;

	protected int m_iControlIndex = -1;
	public virtual int ControlIndex
	{
		get{ return m_iControlIndex; }
		set{ m_iControlIndex = value; }
	}
	public virtual string ControlText
	{
		get{ return ""+m_iControlIndex; }		
	}

	public virtual void setOnClick(OnClick onClick, eSoundID clickSoundID = eSoundID.NONE)
	{
		m_onClick = onClick;
		m_clickSoundID = clickSoundID;
	}

	public virtual void click()
	{
		if(m_onClick != null)
		{
			m_onClick(m_iControlIndex);
			// The sound plays only when a callback exists.
			if(eSoundID.NONE != m_clickSoundID)
			{
				Main.g_soundManager.PlayOneShot( m_clickSoundID, 1f );
			}
		}
	}

	public virtual GUIStyle GuiStyle
	{
		get{ return m_style; }
		set{ m_style = value; }
	}

	public virtual Rect Rect
	{
		get { return m_rect; }
		// Assignments are ignored here; subclasses such as GUIToogle override the setter.
		set {}
	}

	public virtual void Destroy(){}
}
