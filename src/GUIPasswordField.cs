/*
 * A text field that reuses GUITextField input handling but renders a row of mask characters, one
 * per entered character, instead of the text itself.
 */
using UnityEngine;

/// <summary>
/// 패스워드 입력용 텍스트 필드
/// </summary>
public class GUIPasswordField : GUITextField
{
	public GUIPasswordField( Rect rect, string text, int maxCount)
		: base(rect, text, maxCount)
	{	}
	public GUIPasswordField( Rect rect, string text, int maxCount, string szStyleName, OnTextChanged onChange = null, OnFixTextChanged onFixChange = null, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default)
		: base(rect, text, maxCount, szStyleName, onChange, onFixChange, type)
	{	}
	public GUIPasswordField( Rect rect, string text, int maxCount, OnTextChanged onChange , OnFixTextChanged onFixChange = null, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default)
		:base(rect, text, maxCount, onChange, onFixChange, type)
	{}
	/// <summary>
	/// Runs from the base constructors and after every text change, so the mask length always
	/// follows the text.
	/// </summary>
	protected override void init()
	{
		string szBox = string.Empty;
		szBox = szBox.PadRight(m_szText.Length, '@');
		// The font size comes from eFontSize.NORMAL directly, not from m_iFontSize.
		m_fontTexture = new SysFontTexture_GUI(
			GUIManager.getFontSize(eFontSize.NORMAL),
			szBox,
			GUIManager.g_szNormalFontName,
			m_color,
			(int)Mathf.Max(0, m_rect.width - 10),
			(int)Mathf.Max(0, m_rect.height - 10)
			);
		
		setRect();
		
		if(m_sysFontMaterial == null)
		{
			Shader shader = Shader.Find( "SysFont/Unlit Transparent");
			m_sysFontMaterial = new Material( shader );
		}	
		m_sysFontMaterial.color = m_color;		
	}
}
