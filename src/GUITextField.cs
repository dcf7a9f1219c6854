/*
 * A touch text field that shows its text as a SysFont texture rather than through the IMGUI label.
 * draw lays an invisible button over the field, and tapping it, or calling click, opens the
 * on-screen keyboard. Once the keyboard closes, its text is passed to getKeyboardInput, which
 * stores the text, fires the callbacks and calls init. init rebuilds the font texture, recomputes
 * its rectangle through setRect and tints the material. The Text setter and setFontSize also
 * rebuild through init.
 */
using UnityEngine;

/// <summary>
/// 문자 입력용 텍스트 필드
/// </summary>
public class GUITextField : GUIUtilityBase
{
	protected SysFontTexture_GUI m_fontTexture;
	protected Rect m_fontTextureRect;
	protected OnTextChanged m_onTextChanged;
	protected OnFixTextChanged m_onFixTextChanged;
	protected TouchScreenKeyboard m_keyboard;
    protected TouchScreenKeyboardType m_eTouchKeyboardType;
	protected Material m_sysFontMaterial;
		
	protected int m_iMaxCount = 25;
	protected Color m_color = Color.white;
	protected	string m_szText = string.Empty;
	
	private int m_iFontSize = 40;

	//텍스트 변경 콜백....
	public delegate void OnTextChanged(int iControlIndex);
	
	//텍스트 변경별로 다른 문자열 보여주고 싶을경우
	public delegate string OnFixTextChanged(string tmp);
	
	//외부에서 호출.
	// 다수의 텍스트 필드를 이용할 경우, this.FocusControl에 대한 구별처리가 필요..
	//  : GUI.FocusControl 을 호출해야후 돌아가면 다른 텍스트 필드에 포커스 이동을 알아차림.
	//    index="string( m_iControlIndex )"로 처리함.
	public GUITextField( Rect rect, string text, int maxCount)
	{
		m_rect = rect;
		m_szText = text;
		m_iMaxCount = maxCount;
		
		m_iFontSize = GUIManager.getFontSize(eFontSize.NORMAL);
		init();
	}
	
	public GUITextField( Rect rect, string text, int maxCount, 
		string	szStyleName,
		OnTextChanged onChange, OnFixTextChanged onFixChange = null,
		TouchScreenKeyboardType type = TouchScreenKeyboardType.Default)
	{
		m_rect		= rect;
		m_szText	= text;
		m_iMaxCount = maxCount;
		m_iFontSize  = GUIManager.getFontSize(eFontSize.NORMAL);
		
		// A style is looked up only when the manager instance exists and the name is non-empty;
		// its normal text colour then tints the rendered text.
		if(GUIManager.getInstance && null != szStyleName && 0<szStyleName.Length)
		{
			m_style = GUIManager.getInstance.getStyle(szStyleName);
			if(null!=m_style)
			{
				m_color = m_style.normal.textColor;
			}	
		}
		
		m_onTextChanged	= onChange;
		m_onFixTextChanged = onFixChange;

        m_eTouchKeyboardType = type;
		
		init();
	}

	public GUITextField( Rect rect, string text, int maxCount, OnTextChanged onChange , OnFixTextChanged onFixChange = null,TouchScreenKeyboardType type = TouchScreenKeyboardType.Default)
	{
		m_rect		= rect;
		m_szText	= text;
		m_iMaxCount = maxCount;
		
		m_onTextChanged	= onChange;
		m_onFixTextChanged = onFixChange;

        m_eTouchKeyboardType = type;
		
		m_iFontSize  = GUIManager.getFontSize(eFontSize.NORMAL);
		init();
	}

	//********************
	//* 수동 텍스트 필드 포커스 이동(씬 이동, 버튼클릭 이후에..)
	public void releaseFocus()
	{
		// Only an Up or Down arrow press in this frame clears focus; passing an empty name to
		// GUI.FocusControl leaves no control focused.
		if(Input.GetKeyDown(KeyCode.UpArrow)
			||Input.GetKeyDown(KeyCode.DownArrow))
			{
				GUI.FocusControl(string.Empty);
				Debug.Log("!!!!!!!!!!!!!!");
		}
	}
	
	public	void draw()
	{
		Color prevColor = GUI.contentColor;
		// Alpha 0 hides the button's own caption, so only the SysFont texture shows the text.
		GUI.contentColor = new Color(1, 1, 1, 0);
		GUI.SetNextControlName(m_iControlIndex.ToString());
		
		string szText = m_szText;
			
		if( null == m_style )
		{
			// 터치 처리용 버튼...
			if(GUI.Button( m_rect, m_szText ))
			{
				// Any keyboard still open is closed before a new one replaces it.
				if( null != m_keyboard && m_keyboard.active == true)
				{
					m_keyboard.active = false;
				}
				m_keyboard = TouchScreenKeyboard.Open( m_szText, m_eTouchKeyboardType );
			}
		}
		else
		{
			if(GUI.Button( m_rect, m_szText, m_style ))
			{
				if( null != m_keyboard && m_keyboard.active == true)
				{
					m_keyboard.active = false;
				}			
				m_keyboard = TouchScreenKeyboard.Open( m_szText, m_eTouchKeyboardType );
			}
		}
		
		if( null != m_keyboard )
		{
			// The text is read once the keyboard is closed or finished, and the reference is
			// dropped so later frames do not read it again.
			if( !m_keyboard.active || m_keyboard.done)
			{
				szText = m_keyboard.text;
				m_keyboard = null;
			}
		}

		if ( m_fontTexture.Texture )
		{
			if( null == m_sysFontMaterial )
				GUI.DrawTexture( m_fontTextureRect, m_fontTexture.Texture );
			else if( Event.current.type.Equals(EventType.Repaint))
				Graphics.DrawTexture(m_fontTextureRect, m_fontTexture.Texture, m_sysFontMaterial);
		}
		
		if(m_szText != szText)	// changed
		{
			getKeyboardInput(szText);
		}
		
		GUI.contentColor = prevColor;
	}
	
	protected virtual void init()
	{
		m_fontTexture 
			= new SysFontTexture_GUI(
			m_iFontSize,
			m_szText,
			GUIManager.g_szNormalFontName,
			m_color,
			(int)Mathf.Max(0, m_rect.width-10),
			(int)Mathf.Max(0, m_rect.height-10)
			);
		
		setRect();
		
		if(m_sysFontMaterial == null)
		{
			Shader shader = Shader.Find( "SysFont/Unlit Transparent");
			m_sysFontMaterial = new Material( shader );
		}
		
		m_sysFontMaterial.color = m_color;
	}
	
	protected void getKeyboardInput(string szNewText)
	{
		if(null != m_onFixTextChanged)
		{
			// When a fix callback is set, its return value becomes the text and OnTextChanged is
			// not called.
			m_szText = m_onFixTextChanged(szNewText);
		}
		else
		{
			m_szText = szNewText;
			Debug.Log("!!!!!!!!!!!!!! "+m_szText);
			if(null!= m_onTextChanged)
				m_onTextChanged(m_iControlIndex);
		}
		
		init();
	}
	public void setFontSize(eFontSize eSize)
	{
		m_iFontSize = GUIManager.getFontSize(eSize);
		init();
	}
	
	protected void setRect()
	{
		// 폰트 출력크기가 텍스트보다 적으면 크기 오버!
		if(m_fontTexture.TextWidthPixels <= m_rect.width)
		{
			if(null != m_style)	// style에 padding정보 있으면 오프셋 적용하도록.
			{
				// Places the texture bottom half a text height below the field centre; for y 100,
				// height 60, text height 24 and texture height 32, the top is 100 + 42 - 32 = 110.
				m_fontTextureRect = new Rect(
				    		m_rect.x+m_style.padding.left,
				    		m_rect.y +(m_rect.height+m_fontTexture.TextHeightPixels) /2 -m_fontTexture.HeightPixels +m_style.padding.top,
				                    (float)m_fontTexture.WidthPixels,
				                    (float)m_fontTexture.HeightPixels);
			}
			else
			{
				m_fontTextureRect = new Rect(
				    		m_rect.x,
				    		m_rect.y +(m_rect.height+m_fontTexture.TextHeightPixels) /2 -m_fontTexture.HeightPixels,
				                    (float)m_fontTexture.WidthPixels,
				                    (float)m_fontTexture.HeightPixels);
			}
		}
	}
	
	public override void Destroy()
	{
		m_fontTexture.Destroy();
		
		if(null != m_sysFontMaterial)
		{
			GameObject.Destroy( m_sysFontMaterial );
		}
	}
	public string Text
	{
		get { return m_szText; }
		set 
		{ 
			// Unlike keyboard input, setting Text skips OnFixTextChanged and always fires
			// OnTextChanged.
			m_szText = value;
			Debug.Log("!!!!!!!!!!!!!! "+m_szText);
			if(null!= m_onTextChanged)
				m_onTextChanged( m_iControlIndex );
			init();
		}
	}
	
	public	override Rect	Rect
	{
		get { return m_rect; }
	}
	
	/// <summary>
	/// Opens the keyboard just as a tap on the field would.
	/// </summary>
	public	override void	click()
	{
		if(  null != m_keyboard && m_keyboard.active == true )
		{
			m_keyboard.active = false;
		}
		
		m_keyboard = TouchScreenKeyboard.Open( m_szText, m_eTouchKeyboardType );
	}
}
