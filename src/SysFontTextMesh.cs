/*
 * Builds a camera-facing name label above the object this component is attached to. init renders
 * the text into a texture through SysFontTexture_GUI and creates a separate "namecard" GameObject
 * holding a two-sided quad. When the background texture and its shader both load, init also adds a
 * background quad as a child of that label. Because the label is not parented to this transform,
 * LateUpdate copies this object's position and the camera's yaw onto it each frame. OnEnable and
 * OnDisable toggle the renderers, and OnDestroy releases the font texture, the label object and
 * the meshes.
 */
using System;
using UnityEngine;
public class SysFontTextMesh : MonoBehaviour {
	String m_szText = "ttttt";
	
	Quaternion rota;
	SysFontTexture_GUI m_fontTexture;
	Texture2D m_bgTexture;
	Rect m_fontTextureRect;
	 
	float m_fPosiY = 1.0f;
	float m_fBgWidth = 1.34f;
	float m_fWidth = 1.2f;
	float m_fHeight = 0.2f;
	float m_fBgHeight = 0.2375f;
	int m_iFontSize = 20;
	Color m_color = Color.white;
	GameObject m_go;
	Transform m_trans;
	Mesh m_mesh;
	MeshFilter m_meshFilter;
	MeshRenderer m_meshRender;
	Mesh m_bgMesh;
	MeshFilter m_bgMeshFilter;
	MeshRenderer m_bgMeshRender;
	
	public void init(String szText,Color tmpColor,float fYHeight) {
		m_color = tmpColor;
		m_szText = szText;
		m_fPosiY = fYHeight;
		// Null or empty text returns before anything is created, so m_trans stays null and
		// LateUpdate does nothing.
		if(null == m_szText || 0 >= m_szText.Length) return;
		// Keeps at most the first 9 characters, so a 12-character name shows only its first 9.
		if(9 < m_szText.Length) m_szText = m_szText.Substring(0,9);
		// The requested texture size is the world size times 100: a width of 1.2 gives 120 px and
		// a height of 0.2 gives 20 px.
		m_fontTexture = new SysFontTexture_GUI(m_iFontSize,m_szText,GUIManager.g_szNormalFontName,
		                                       Color.black,
		                                       (int)(m_fWidth*100),(int)(m_fHeight*100),
		                                       true,0.0f);

		m_go = new GameObject("namecard");
		m_trans = m_go.transform;
		m_trans.localPosition = Vector3.zero;
		m_trans.localEulerAngles = Vector3.zero;
		// Width and height are recomputed from the pixel size of the texture actually created, at
		// 100 pixels per world unit.
		m_fWidth = m_fontTexture.WidthPixels * 0.01f;
		m_fHeight = m_fontTexture.HeightPixels * 0.01f;
		// u = 0 sits at x = +hw and u grows toward negative x. The text's share of the texture
		// therefore spans +hw to -hw, which centers the text on x = 0. For example, WidthPixels
		// 120 and TextWidthPixels 60 give m_fWidth 1.2 and hw 0.3.
		float hw = m_fWidth * 0.5f * (m_fontTexture.TextWidthPixels * 1.0f/m_fontTexture.WidthPixels);
		// This is half of the background height not covered by text, used to center the text
		// vertically. For example, TextHeightPixels 16 of 20 gives 0.2375 × 0.5 × 0.2 ≈ 0.024.
		float adjHeight = m_fBgHeight*0.5f*(1-m_fontTexture.TextHeightPixels * 1.0f/m_fontTexture.HeightPixels);
		 
		// Builds two quads back to back, the first at z = 0.05 and the second at z = -0.05. The
		// second has mirrored x and u values and opposite triangle winding, so the text reads left
		// to right from either side.
		Vector3[] m_vertices = new Vector3[] {
			new Vector3(hw,m_fPosiY+adjHeight, 0.05f),				
			new Vector3(hw,m_fPosiY+m_fHeight + adjHeight, 0.05f),				
            new Vector3(hw-m_fWidth,m_fPosiY+adjHeight, 0.05f),				
            new Vector3(hw-m_fWidth, m_fPosiY+m_fHeight+adjHeight, 0.05f),			
			
			new Vector3(-hw+m_fWidth,m_fPosiY+adjHeight, -0.05f),	
			new Vector3(-hw+m_fWidth,m_fPosiY+m_fHeight+adjHeight, -0.05f),	
			new Vector3(-hw,m_fPosiY+adjHeight, -0.05f),				
			new Vector3(-hw,m_fPosiY+m_fHeight+adjHeight, -0.05f),				
		};	
		
		Vector2[] m_uv = new Vector2[] {
			new Vector2(0,0),	
			new Vector2(0,1),	
			new Vector2(1,0),	
			new Vector2(1,1),
			
			new Vector2(1,0),	
			new Vector2(1,1),	
			new Vector2(0,0),	
			new Vector2(0,1),	
		};	
		
		int[] m_triangles = new int[] {			
			0,1,3,0,3,2,
			7,5,6,6,5,4,
		};	
		m_mesh = new Mesh();
		m_meshFilter = m_go.AddComponent<MeshFilter>();
		m_meshFilter.mesh = m_mesh;
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uv;
		m_mesh.triangles = m_triangles;
		m_meshRender = m_go.AddComponent<MeshRenderer>();
		// If this shader is not found, the text renderer is left without the text material.
		Shader shader = Shader.Find("Unlit/Transparent Cutout");
		if(null != shader) {
			Material materia = new Material(shader);
			materia.mainTexture = m_fontTexture.Texture;
			materia.color = tmpColor;
			m_meshRender.material = materia;
		}
		// The background reuses m_uv and m_triangles and sits at z = 0, between the two text
		// faces. It overwrites m_fWidth and m_fHeight with the background size.
		m_bgTexture = Resources.Load("bike_playerUIs_team") as Texture2D;
		shader = Shader.Find("SysFont/Unlit Transparent");
		if(m_bgTexture && shader) {
			GameObject m_bgGo = new GameObject("namecardBG");
			m_bgGo.transform.parent = m_trans;
			m_bgGo.transform.localPosition = Vector3.zero;
			m_bgGo.transform.localEulerAngles = Vector3.zero;
			hw = m_fBgWidth*0.5f;
			m_fWidth = m_fBgWidth;
			m_fHeight = m_fBgHeight;
			m_vertices = new Vector3[] {
			new Vector3(hw,m_fPosiY, 0),				
			new Vector3(hw,m_fPosiY+m_fHeight, 0),				
            new Vector3(hw-m_fWidth,m_fPosiY, 0),				
            new Vector3(hw-m_fWidth, m_fPosiY+m_fHeight, 0),			
			
			new Vector3(-hw+m_fWidth,m_fPosiY, 0),	
			new Vector3(-hw+m_fWidth,m_fPosiY+m_fHeight, 0),	
			new Vector3(-hw,m_fPosiY, 0),				
			new Vector3(-hw,m_fPosiY+m_fHeight, 0),				
		};	
			m_bgMesh = new Mesh();
			m_bgMeshFilter = m_bgGo.AddComponent<MeshFilter>();
			m_bgMeshFilter.mesh = m_bgMesh;
			m_bgMesh.vertices = m_vertices;
			m_bgMesh.uv = m_uv;
			m_bgMesh.triangles = m_triangles;
			m_bgMeshRender = m_bgGo.AddComponent<MeshRenderer>();
			if(null != shader) {	
				Material materia = new Material(shader);
				materia.mainTexture = m_bgTexture;
				materia.color = m_color;
				m_bgMeshRender.material = materia;
			}
		}
	}
	
	public void LateUpdate () {
		if(null == m_trans) return;
		// Only the camera's yaw is copied, so the label turns to face the camera but stays
		// upright.
		rota.eulerAngles = new Vector3(0,Camera.main.transform.eulerAngles.y,0);
		m_trans.rotation = rota;
		// World position is copied every frame because the label object is not a child of this
		// transform.
		m_trans.position = this.transform.position;
	}
	
	public void OnDisable() {
		if(null != m_meshRender) m_meshRender.enabled = false;
		if(null != m_bgMeshRender) m_bgMeshRender.enabled = false;
	}

	public void OnEnable() {
		if(null != m_meshRender) m_meshRender.enabled = true;
		if(null != m_bgMeshRender) m_bgMeshRender.enabled = true;
	}
	
	public void OnDestroy() {
		if(null != m_fontTexture) m_fontTexture.Destroy();
		if(null != m_go) GameObject.Destroy(m_go);
		if(null != m_trans) UnityEngine.Object.Destroy(m_trans);
		if(null != m_mesh) UnityEngine.Object.Destroy(m_mesh);
		if(null != m_bgMesh) UnityEngine.Object.Destroy(m_bgMesh);
	}
}
