using UnityEngine;
using System.IO;

//
// Simple RadialBlur Effect
//
public class SimpleRadialBlur : MonoBehaviour 
{
	//
	// Fields
	//		
	public Shader m_shader;
	public float m_blurAmount = 0.65f;
	public Vector3 m_vOrigin;

	private Material m_material;

	void Start()
	{
		// is this platform support Image effect?
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
		// is my image Effect Shader support?
		if (!m_shader || !m_shader.isSupported)
		{
			enabled = false;
			return;
		}
	}

	void OnEnable()
	{
		if( m_material == null)
		{
			m_material = new Material(m_shader);
		}
	}

	void OnDisable()
	{
	    if (m_material)
		{
	        DestroyImmediate(m_material);
			m_material = null;
		}
	}

	// for Print image debugging
	void Save(RenderTexture renderTexture, string szName)
	{
		RenderTexture save = renderTexture;
		RenderTexture.active = renderTexture;
		Texture2D t2d = new Texture2D(renderTexture.width, renderTexture.height);
		// Read screen contents into the texture
		t2d.ReadPixels(new Rect(0, 0, t2d.width, t2d.height), 0, 0);
		// Encode screenshot into PNG
		byte[] bytes = t2d.EncodeToPNG();
		// Save screenshot as a file
		File.WriteAllBytes(szName, bytes);
		Destroy(t2d);
		RenderTexture.active = save;
	}

	/// <summary>
	/// The source is copied first so each quad can sample it as the material's main texture.
	/// </summary>
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// 要特殊處理  因為 RadialBlurShader Quad 0~1 會造成內縮
		RenderTexture renderTexture = RenderTexture.GetTemporary(source.width, source.height);

		// render like default
		Graphics.Blit(source, renderTexture);
		RenderTexture.active = null;

		m_material.mainTexture = renderTexture;

		// Six passes drawn from the largest scale to the smallest stack up to form the blur.
		RenderQuad(0.12f);
		RenderQuad(0.09f);
		RenderQuad(0.07f);
		RenderQuad(0.05f);
		RenderQuad(0.03f);
		RenderQuad(0.01f);

		RenderTexture.ReleaseTemporary(renderTexture);
	}

	void Update()
	{
		m_material.SetFloat("_Blur", m_blurAmount);
	}

	// 因為 RadialBlurShader Quad 0~1 會造成內縮 所以需要依比率拉大在軸向
	void RenderQuad(float fScale)
	{
		// 換算歸一化的 -1~1 成以 原點為0.5,0.5 往外擴大 Scale
		float fMin = 0 - (fScale * m_vOrigin.x);
		float fMinY = 0 - (fScale * m_vOrigin.y);
		float fMax = 1 + (fScale * (1 - m_vOrigin.x));
		float fMaxY = 1 + (fScale * (1 - m_vOrigin.y));

		// quad
		GL.PushMatrix();
		for (int i = 0; i < m_material.passCount; ++i)
		{
			m_material.SetPass(i);
			GL.LoadOrtho();
			GL.Begin(GL.QUADS);
			GL.Color(new Color(1f,1f,1f,1f));

			// left/bottom
			GL.MultiTexCoord(0, new Vector3(0, 0, 0));
			GL.Vertex3(fMin, fMinY, 0);
			// left/top
			GL.MultiTexCoord(0, new Vector3(0, 1, 0));
			GL.Vertex3(fMin, fMaxY, 0);
			// right/top
			GL.MultiTexCoord(0, new Vector3(1, 1, 0));
			GL.Vertex3(fMax, fMaxY, 0);
			// right/bottom
			GL.MultiTexCoord(0, new Vector3(1, 0, 0));
			GL.Vertex3(fMax, fMinY, 0);

			GL.End();
		}
		GL.PopMatrix();
	}
}
