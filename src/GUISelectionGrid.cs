using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 세로로 정렬 되는 GUI
/// </summary>
public class GUISelectionGrid : GUIUtilityBase
{
	//수치...
	protected	int			m_iCurrent;
	
	//위치 데이터..
	protected	string[]	m_szContents;
	protected	Rect		m_rRect;
	
	//버튼 구성요소..
	protected	GUIButton[]	m_bButtons;
	
	public delegate void OnSelectionOn(int i);
	
	private OnSelectionOn m_onSelectionOn;
	
	//설정...
	public	GUISelectionGrid(string[] szContents, Rect rect, int iCurrent, GUIStyle style, OnSelectionOn onSelectionOn = null)
	{
		m_szContents = szContents;
		m_rRect		= rect;
		m_iCurrent	= iCurrent;
		m_onSelectionOn = onSelectionOn;
		
		init();
	}
	
	public void register( List<GUIUtilityBase> guis, OnClick onclick )
	{
		// Each button gets its position in the shared list as its control index, so indices stay
		// unique across widgets.
		foreach( GUIButton button in m_bButtons )
		{
			button.ControlIndex = guis.Count;
			button.setOnClick( onclick );
			guis.Add( button );
		}
		m_onClick = onclick;
	}
	
	//처리루틴
	private void init()
	{
		if(null == m_szContents || 0 == m_szContents.Length)
		{
			return;
		}
		
		m_bButtons = new GUIButton[m_szContents.Length];
		
		if(1 == m_szContents.Length)
		{
			m_bButtons[0] = new GUIButton(m_rRect, m_szContents[0]);
		}
		else if(1 < m_szContents.Length)
		{
			float fSpace = m_rRect.height * 0.9f / m_szContents.Length;
			float fOffset = m_rRect.height * 0.1f / (m_szContents.Length - 1)+fSpace;
			Rect pos = new Rect(m_rRect.x, m_rRect.y, m_rRect.width, fSpace);
			
			for(int i = 0; i <m_szContents.Length; ++i)
			{
				m_bButtons[i] = new GUIButton(pos, m_szContents[i]);
				pos.y+=fOffset;
			}
		}
		else
		{
			Debug.LogWarning("[GUISelectionGrid] not detect 0 == szContents");
		}
	}
	
	public void draw()
	{		
		if( m_onSelectionOn == null )
		{
			for(int i = 0; i <m_bButtons.Length; ++i)
			{
				// Control names combine the grid's index with the row, e.g. 3 and 1 give "31".
				GUI.SetNextControlName (m_iControlIndex.ToString() + i);
				m_bButtons[i].draw();
			}
		}
		else
		{
			Vector2 mousePos = Input.mousePosition;
			// Flip y coord from unity space to GUI space
			mousePos.y = Screen.height-mousePos.y;
			
			// With no button under the pointer, the hover callback gets the current selection
			// instead.
			int hoveredItem = m_iCurrent;
			
			for(int i = 0; i <m_bButtons.Length; ++i)
			{
				// if draw reports the button was clicked on
				if(m_bButtons[i].draw())
				{
					// set the current (selected button index)
					m_iCurrent = i;
					
					// if we have a onClick callback, call it, passing the index of the selected string as a param
					if(null != m_onClick)
					{
						// The callback receives the button's control index from register, not the
						// row number.
						m_onClick(m_bButtons[m_iCurrent].ControlIndex);
					}
				}
				if( m_bButtons[i].containsPosition( mousePos ) )
				{
					hoveredItem = i;
				}
			}
			
			// call other button callback
			m_onSelectionOn( hoveredItem );
		}
	}
	
	public void setIndex(int iIndex)
	{
		// Out-of-range values wrap: too high goes to 0, negative goes to the last row.
		if(iIndex >= m_bButtons.Length)
		{
			m_iCurrent = 0;
		}
		else if(0 > iIndex)
		{
			m_iCurrent = m_bButtons.Length - 1;
		}
		else
		{
			m_iCurrent = iIndex;
		}
	}
	public int getIndex()
	{
		return m_iCurrent;
	}
	
	public	override void Destroy()
	{
		if(m_bButtons != null)
		{
			for(int i = 0; i < m_bButtons.Length; ++i)
			{
				if(m_bButtons[i] != null)
				{
					m_bButtons[i].Destroy();
				}
			}
		}
	}
}
