/*
 * A button whose image cycles through a set of textures, each shown for its own duration.
 * setShowType maps a preset to image names and times and hands them to SetShow, which requests
 * every texture. Each texture arrives through SetTexture and is stored by index. Every draw calls
 * chkTime, which moves to the next frame, wrapping to the first, once Time.time passes the stored
 * deadline, but only while doShow is enabled.
 */
using UnityEngine;

/// <summary>
/// 지정된 시간마다 돌아가는 이미지 출력 버튼...
/// </summary>
public class GUITextureTurn : GUIButton
{
	public GUITextureTurn(GUIData data, eGUIType eType = eGUIType.NUM)
		:base(data,eType)
	{
	}
	public GUITextureTurn(GUIData data, eGuiTurnType eTurnType, OnClick onClick, bool bEnable = false, eGUIType eType = eGUIType.NUM)
		: base(data, eType)
	{
		setShowType(eTurnType, bEnable);
		m_onClick = onClick;
	}

	public void setShowType(eGuiTurnType eTurnType, bool bEnable = false)
	{
		string[] szImgs;
		float[] fTurnTimes;
		
		switch(eTurnType)
		{
		case eGuiTurnType.ARROW_RIGHT: 
			szImgs = new string [] { "UI_Arrow_R00", "UI_Arrow_R01"};
			fTurnTimes = new float[] {0.3f, 0.3f};			
			break;
			
		case eGuiTurnType.ARROW_LEFT: 
			szImgs = new string [] { "UI_Arrow_L00", "UI_Arrow_L01"};
			fTurnTimes = new float[] {0.3f, 0.3f};			
			break;
			
		case eGuiTurnType.GO: 
			szImgs = new string [] { "UI_Share_Btn01-00", "UI_Share_Btn01-01"};
			fTurnTimes = new float[] {0.3f, 0.3f};			
			break;
		case eGuiTurnType.ARROW_STAR_Y:
			szImgs = new string [] { "UI_Map_Index_Y000", "UI_Map_Index_Y001", "UI_Map_Index_Y002"};
			fTurnTimes = new float[] {0.3f, 0.3f, 0.3f};
			break;
		case eGuiTurnType.ARROW_STAR_R:
			szImgs = new string [] { "UI_Map_Index_R000", "UI_Map_Index_R001", "UI_Map_Index_R002"};
			fTurnTimes = new float[] {0.3f, 0.3f, 0.3f};
			break;
		case eGuiTurnType.ARROW_STAR_RIGHT:
			szImgs = new string [] { "UI_Map_Arr0", "UI_Map_Arr1", "UI_Map_Arr2"};
			fTurnTimes = new float[] {0.3f, 0.3f, 0.3f};
			break;
		case eGuiTurnType.DoorL:
			szImgs = new string [] { "UI_Door_L00", "UI_Door_L01", "UI_Door_L02"};
			fTurnTimes = new float[] {0.3f, 0.3f, 0.3f};
			break;
		case eGuiTurnType.DoorR:
			szImgs = new string [] { "UI_Door_R00", "UI_Door_R01", "UI_Door_R02"};
			fTurnTimes = new float[] {0.3f, 0.3f, 0.3f};
			break;
		case eGuiTurnType.MainR:
			szImgs = new string [] { "UI_Camp_Animation01-00", "UI_Camp_Animation01-01", "UI_Camp_Animation01-02"};
			fTurnTimes = new float[] {0.5f, 0.5f, 0.5f};
			break;
		case eGuiTurnType.MainL:
			szImgs = new string [] { "UI_Camp_Animation02-00", "UI_Camp_Animation02-01", "UI_Camp_Animation02-02"};
			fTurnTimes = new float[] {0.5f, 0.5f, 0.5f};
			break;
		default:
			// Unknown types return here, leaving any earlier images and timings in place.
			return;
		}
		SetShow(szImgs, fTurnTimes, bEnable);
	}

	public void SetShow(string[] szImgs, float[] fTurnTimes, bool bEnable = false)
	{
		if(null == szImgs || null == fTurnTimes)
			return;
		
		m_iImgSize = szImgs.Length;
		// The name and time arrays must be the same length; otherwise no textures are requested.
		if(m_iImgSize != fTurnTimes.Length)
			return;
		
		m_fTurnTimes = fTurnTimes;
		m_textures = new Texture2D[m_iImgSize];
		for(int i = 0; i < m_iImgSize; ++i)
		{
			GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szImgs[i], new TextureLoader.SetIndexedTexture(SetTexture), i);
		}
		
		doShow	= bEnable;
	}
	public void SetTexture(Texture2D tex, int iIndex)
	{
		// m_textures is null after Destroy, so late arrivals are not stored.
		if(null!= m_textures)
			m_textures[iIndex] = tex;
		// A texture that arrives after its frame was reached is applied at once, since chkTime
		// sets Texture only when the frame changes.
		if(m_iCurrentTurn == iIndex)
			Texture = tex;
	}
	
	public	override bool draw()
	{
		bool bClick = base.draw();
		chkTime();
		return bClick;
	}
	
	private void	chkTime()
	{
		if(!m_bEnable)
			return;
		if(null == m_fTurnTimes || null == m_textures || 0 == m_fTurnTimes.Length)
			return;
		float fTime = Time.time;
		// m_fNextTime starts at 0, so on a new object the first check after enabling moves
		// straight from frame 0 to frame 1.
		if(m_fNextTime < fTime)
		{
			++m_iCurrentTurn;
			if(m_iCurrentTurn >= m_iImgSize)
				m_iCurrentTurn = 0;
			
			// The deadline uses the duration of the frame just shown; for ARROW_RIGHT the two
			// images alternate every 0.3 seconds.
			m_fNextTime = fTime + m_fTurnTimes[m_iCurrentTurn];
			Texture = m_textures[m_iCurrentTurn]; 
		}
	}
	
	public	int		CurrentTurn 	{ get { return m_iCurrentTurn; } }
	/// <summary>
	/// Setting the property checks the timer at once, so enabling it can switch frame before the
	/// next draw.
	/// </summary>
	public	bool	doShow		{ get { return m_bEnable; } set { m_bEnable = value; chkTime(); } }
	
	public override void	Destroy()
	{
		base.Destroy();
		m_textures = null;
		m_fTurnTimes = null;
	}
	
	private Texture2D[]	m_textures;
	private int			m_iImgSize;
	private float[]		m_fTurnTimes;
	
	private int			m_iCurrentTurn;
	private float		m_fNextTime;
	
	
	private bool		m_bEnable = true;
}
