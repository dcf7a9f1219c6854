/*
 * Cross-fades through a list of textures drawn in one rectangle, looping back to the first.
 * setSplit records the names, creates the texture array and requests the first two textures, which
 * arrive through setTex. update then shifts alpha from the current image to the next on a timer,
 * and draw paints the current image with the next laid over it. Each later texture is requested
 * only when it becomes the next one.
 */
using UnityEngine;

/// <summary>
/// 개행으로 나눠진 이미지를 보여준다.
///  일단은 2개만 보여지고, 
///  시간이 지나면서 교체된다.
/// </summary>
public class GUILabelSplit:GUIUtilityBase
{
	//텍스쳐의 갯수만큼 보여진다...
	private int m_iMaxStep = 1;

	private Rect m_rRect;
	private Texture2D[] m_textBGs;

	private int m_iStep;
	private int m_iStepNext;
	private Color m_cStep;
	private Color m_cStepNext;

	/// <summary>
	/// Time.time at which update applies its next fade step; steps are m_fMoveTime seconds apart.
	/// </summary>
	private float m_fNextTime = 0.1f;
	private float m_fDefStarRate = 1.5f;
	private float m_fDefStarNextRate = 0.0f;
	private float m_fDecRate = 0.15f;
	private float m_fMoveTime = 0.2f;

	public	GUILabelSplit(GUIData data, eGUIType eType = eGUIType.NUM)
	{
		m_rRect = data.rect;
	}

	//교체용 이미지를 가지고 있다...
	public void setSplit(string[] zImgNames,
		float fDefStartRate = 1.5f, float fDefStarNextRate = 0.0f, float fDecRate = 0.05f, float fMoveTime = 0.5f)
	{
		m_iMaxStep = zImgNames.Length;
		m_fDecRate = fDecRate;
		m_fMoveTime = fMoveTime;
		m_fDefStarRate = fDefStartRate;
		m_fDefStarNextRate = fDefStarNextRate;
		zBgNames = zImgNames;

		m_textBGs = new Texture2D[m_iMaxStep];
		GUIManager.GetTexture(
			eResourceType.GUI_TEXTURE, zBgNames[0], new TextureLoader.SetIndexedTexture(setTex), 0);
		if (m_iMaxStep > 1)
			GUIManager.GetTexture(
				eResourceType.GUI_TEXTURE, zBgNames[1], new TextureLoader.SetIndexedTexture(setTex), 1);

		m_cStep = new Color(1, 1, 1, m_fDefStarRate);
		m_cStepNext = new Color(1, 1, 1, m_fDefStarNextRate);

		// When only one name is given, ChkStep wraps 1 to 0, so both indices point at the same
		// image.
		m_iStep = ChkStep(0);
		m_iStepNext = ChkStep(1);
		m_fNextTime = Time.time + m_fMoveTime;
	}

	private string []zBgNames;

	private int ChkStep(int iIdx)
	{
		if (iIdx < 0)
			iIdx = m_iMaxStep - 1;
		else if (iIdx >= m_iMaxStep)
			iIdx = 0;
		return iIdx;
	}

	private void setTex(Texture2D kTexture, int iIdx)
	{
		m_textBGs[iIdx] = kTexture;
	}

	//다음 이동 체크...
	public void update()
	{
		if (Time.time < m_fNextTime)
			return;
		m_fNextTime = Time.time + m_fMoveTime;
		if (m_textBGs == null)
			return;
		
		if (null != m_textBGs[m_iStepNext])
		{
			// With a rate of 0.25 the next alpha goes 0, 0.25, 0.5, 0.75, 1.0, 1.25; 1.0 does not
			// pass this test, so the swap happens on the sixth step.
			if (m_cStepNext.a > 1)
			{
				m_iStep = ChkStep(m_iStep + 1);
				m_iStepNext = ChkStep(m_iStepNext + 1);

				if (null == m_textBGs[m_iStepNext])
					GUIManager.GetTexture(
					eResourceType.GUI_TEXTURE, zBgNames[m_iStepNext], new TextureLoader.SetIndexedTexture(setTex), m_iStepNext);
				
				m_cStep.a = m_fDefStarRate;
				m_cStepNext.a = m_fDefStarNextRate;
			}

			// This also runs right after a swap, so the new pair starts one step into its fade.
			m_cStep.a -= m_fDecRate;
			m_cStepNext.a += m_fDecRate;
		}
	}

	public void draw()
	{
		Color color = GUI.color;

		GUI.color = m_cStep;
		if (null != m_textBGs[m_iStep])
			GUI.DrawTexture(m_rRect, m_textBGs[m_iStep]);
		
		GUI.color = m_cStepNext;
		if (null != m_textBGs[m_iStepNext])
			GUI.DrawTexture(m_rRect, m_textBGs[m_iStepNext]);
		GUI.color = color;
	}

	public override void Destroy()
	{
		m_textBGs = null;
	}
}
