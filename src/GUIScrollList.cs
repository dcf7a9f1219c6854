/*
 * A vertical list of labels inside a scroll view, with one selected row. Rows sit m_fOffset apart
 * in the content rectangle m_rAll. m_fCurrentY tracks the selection in content coordinates,
 * m_iCurrent is its row index, and m_rCurrent is its screen-space rectangle, exposed through Rect.
 * scrollUp and scrollDown move the selection one row and wrap at either end. A tap in draw selects
 * the row under the pointer, and both draw and click report m_iCurrent to the click callback.
 */
using UnityEngine;

public class GUIScrollList : GUIUtilityBase
{	
	//수치...
	protected	int			m_iCurrent;
	protected	Rect		m_rCurrent;
	
	//위치 데이터..
	protected	string[]	m_szContents;
	protected	Rect		m_rViewArea;
	protected	Rect		m_rAll;
	protected	Rect		m_rGrid;
	
	//구성내용...
	protected	GUILabel[]	m_labels;
	
	protected Vector2 m_scrollPosition;
	
	protected	float	m_fCurrentY;
	protected	float	m_fMaxViewY; // 스크롤시 움직이는 부분 뷰사이즈
	protected	float	m_fMaxScrollY; // 스크롤바가 움직이는 사이즈보다 약간 크게 
	protected	float	m_fOffset = 10.0f;
	protected	float	m_fDownOffset = 10.0f;
	protected	float	m_fScrollSpeed = 5.0f;

	public	enum eDirection
	{
		UP,
		DOWN
	}
	
	//설정...
	public	GUIScrollList(string[] szContents, float fGridHeight, Rect viewArea)
	{
		Debug.LogError(szContents.Length);
		m_szContents = szContents;
		
		m_rViewArea = viewArea;
		m_rGrid = new Rect(0, 0, viewArea.width - 20, fGridHeight);
		m_iCurrent = 0;
		
		init();
	}
	
	//처리루틴
	private void init()
	{
		if(null == m_szContents || 0 == m_szContents.Length)
		{
			Debug.LogWarning("[GUIScrollList] not detect 0 == szContents");
			m_labels = new GUILabel[0];
			return;
		}
		m_scrollPosition = new Vector2(0, 0);
		
		// Row pitch is the grid height plus 1% of the screen height; for example, a 50-pixel grid
		// on an 800-pixel screen gives 58.
		m_fOffset = m_rGrid.height + Screen.height * 0.01f;
		
		m_labels = new GUILabel[m_szContents.Length];
		
		m_rAll		= new Rect(0, 0, m_rGrid.width, m_fOffset * m_szContents.Length);

		// Largest scroll position, clamped at 0 when the content fits in the view; with ten rows
		// of 58 and a 300-high view it is 580 - 300 = 280.
		m_fMaxViewY = m_rAll.yMax - m_rViewArea.height;
					
		// Continuing the example, 580 - 50 = 530, just past the last row's top at 522, so
		// scrollDown from row 9 wraps while row 8 can still move to 522.
		m_fMaxScrollY = m_rAll.yMax - m_rGrid.height;
		
		if(0 > m_fMaxViewY)
			m_fMaxViewY = 0;
		
		m_rCurrent = new Rect( m_rViewArea.x, m_rViewArea.y, m_rGrid.width, m_rGrid.height );
		
		GUIStyle style = GUIManager.getInstance.getStyle("btn_blue");

		// Each scroll step moves exactly one row.
		m_fScrollSpeed = m_fOffset;
		
		Debug.Log(m_fMaxViewY +" "+ m_rAll.yMax+" "+m_rViewArea.height);
		
		Rect pos = new Rect(0, 0, m_rGrid.width, m_rGrid.height);
		
		for(int i = 0; i <m_szContents.Length; ++i)
		{
			m_labels[i] = new GUILabel(pos, m_szContents[i], style);
			pos.y += m_fOffset;
		}
		
		Debug.LogWarning("!!!!!!!!"+m_fOffset);
		m_fDownOffset = m_fOffset + Screen.height * 0.011f;

		m_fCurrentY = 0;
	}
	public	void scrollUp()
	{
		m_fCurrentY -= m_fScrollSpeed;
		
		m_scrollPosition.y -= m_fScrollSpeed;
		
		if(0 > m_scrollPosition.y)
			m_scrollPosition.y = 0;
		
		if(0 > m_fCurrentY )
		{
			Debug.Log ("!");
			
			m_scrollPosition.y = m_fMaxViewY;
			// Scrolling up past the top jumps to the last row, with the view scrolled fully down.
			m_fCurrentY = m_fMaxScrollY;
			m_iCurrent = m_labels.Length - 1;
		}
		else
		{
			m_iCurrent = (int)(Mathf.Floor(m_fCurrentY / m_fOffset));
		}
		
		m_rCurrent.y = m_rViewArea.y + (m_iCurrent * m_fOffset) - m_scrollPosition.y;

		Debug.Log(m_iCurrent);
	}

	public void scrollDown()
	{
		m_scrollPosition.y += m_fScrollSpeed;
		
		if(m_scrollPosition.y > m_fMaxViewY)
			m_scrollPosition.y = m_fMaxViewY;
		
		if(m_fCurrentY + m_fScrollSpeed > m_fMaxScrollY)
		{			
			m_fCurrentY = 0;
			m_scrollPosition.y = 0;
			m_iCurrent = 0;
			m_rCurrent.y = 0;
		}
		else
		{
			m_fCurrentY += m_fScrollSpeed;
			m_iCurrent = (int)m_fCurrentY / (int)m_fOffset;
			
			m_rCurrent.y = m_rViewArea.y + (m_iCurrent * m_fOffset) - m_scrollPosition.y;
		}
		
		Debug.Log(m_iCurrent+" "+m_fCurrentY+" "+m_fOffset);
	}
		
	public void draw() 
	{	
		GUI.BeginScrollView(m_rViewArea, m_scrollPosition, m_rAll);
		
		if(GUI.Button( m_rAll, string.Empty))
		{
			float fInputY = Input.mousePosition.y;
			
			// Input.mousePosition counts y from the bottom, so subtracting it from Screen.height
			// gives GUI space; the view origin is then removed and the scroll offset added to get
			// content y.
			m_fCurrentY = Screen.height - fInputY - m_rViewArea.y + m_scrollPosition.y;
			
			// Both values are truncated to int, so a content y of 130 with a pitch of 58 selects
			// row 2.
			m_iCurrent = (int)m_fCurrentY / (int)m_fOffset;
			
			m_rCurrent.y = m_rViewArea.y + (m_iCurrent * m_fOffset) - m_scrollPosition.y;
		
			if(null != m_onClick)
			{
				m_onClick(m_iCurrent);
			}
		}		
		
		for(int i = 0; i <m_labels.Length; ++i)
		{
			m_labels[i].draw();
		}		
		
		GUI.Box( new Rect(0, m_fMaxScrollY, 100, m_fOffset), string.Empty );
		GUI.Box( new Rect(0, m_fCurrentY, 200, m_fOffset), string.Empty );
		GUI.EndScrollView();
	}
	
	public override void Destroy()
	{
		if(m_labels != null)
		{
			for(int i = 0; i < m_labels.Length; ++i)
			{
				if(m_labels[i] != null)
				{
					m_labels[i].Destroy();
				}
			}
		}
	}
	
	public override void click()
	{
		if(null != m_onClick)
		{
			m_onClick(m_iCurrent);
		}
	}
	
	public	override Rect	Rect
	{
		get { return m_rCurrent; }
	}
}
