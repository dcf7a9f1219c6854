/*
 * Shows an image as a camera-facing billboard above the object this component is attached to. init
 * records the display settings and asks GUIManager for the texture, passing setTexture as the
 * callback. setTexture builds a separate "main_note" object holding a two-sided quad sized from
 * the texture's pixels. Update handles optional timed self-destruction, turning toward the camera
 * and an optional bobbing offset. OnDestroy removes the quad object and mesh.
 */
using System;
using UnityEngine;

public class TextureMesh : MonoBehaviour {
	Transform m_trans;
	Quaternion rota;
	
	float m_fDestroyTime = -1.0f;
	float m_fPosiY = 2.0f;
	bool m_bIsFloating; 
	Vector3 m_up;
	float m_fWidth = 2.4f;
	float m_fHeight = 0.31f;
	
	Color m_color = Color.white;
	GameObject m_bgGo;
	Mesh m_bgMesh;
	MeshFilter m_bgMeshFilter;
	MeshRenderer m_bgMeshRender;

	
	public void init(String szImage,Color tmpColor,float fYHeight,float fDsetroyTime = -1.0f,bool bIsFloating = false) {
		// A duration of zero or less means the image never expires. For example, a duration of 3
		// at Time.time 10 sets the expiry to 13.
		if(0 < fDsetroyTime)
			m_fDestroyTime = Time.time + fDsetroyTime;
		m_color = tmpColor;
		m_fPosiY = fYHeight;
		m_bIsFloating = bIsFloating;
		 
		GUIManager.GetTexture(eResourceType.GUI_TEXTURE,szImage,
		                      new TextureLoader.SetIndexedTexture(setTexture),
		                      0,eGUIType.NUM);
		 
	}
	
	/// <summary>
	/// A null texture destroys this component before anything is created.
	/// </summary>
	void setTexture(Texture m_bgTexture , int iIndex){
		if(null == m_bgTexture) {
			UnityEngine.Object.Destroy(this);
			return;
		}
			
		Shader shader = Shader.Find("Unlit/Transparent Cutout");
		if(m_bgTexture && shader) {
			m_bgGo = new GameObject("main_note");
			m_trans = m_bgGo.transform;
			m_trans.localPosition = Vector3.zero;
			m_trans.localEulerAngles = Vector3.zero;
			// Uses 70 pixels per world unit, so a 140×21 texture becomes a quad 2.0 wide and 0.3
			// tall.
			m_fWidth = m_bgTexture.width/70.0f;
			m_fHeight = m_bgTexture.height/70.0f;
			float hw = m_fWidth*0.5f;
			
			// These are the same two back-to-back quads, centered on x = 0, that a namecard label
			// uses, here both at z = 0.
			Vector3[] m_bgVertices = new Vector3[] {
			new Vector3(hw,m_fPosiY, 0),				
			new Vector3(hw,m_fPosiY+m_fHeight, 0),				
            new Vector3(hw-m_fWidth,m_fPosiY, 0),				
            new Vector3(hw-m_fWidth, m_fPosiY+m_fHeight, 0),			
			
			new Vector3(-hw+m_fWidth,m_fPosiY, 0),	
			new Vector3(-hw+m_fWidth,m_fPosiY+m_fHeight, 0),	
			new Vector3(-hw,m_fPosiY, 0),				
			new Vector3(-hw,m_fPosiY+m_fHeight, 0),				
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
			m_bgMesh = new Mesh();
			m_bgMeshFilter = m_bgGo.AddComponent<MeshFilter>();
			m_bgMeshFilter.mesh = m_bgMesh;
			m_bgMesh.vertices = m_bgVertices;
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

	public void Update () {
		// Expiry destroys only this component, and its OnDestroy then removes the quad object. The
		// rest of this Update still runs for the current frame.
		if(0 < m_fDestroyTime && m_fDestroyTime < Time.time) UnityEngine.Object.Destroy(this);
		
		if(null != m_trans) {
			rota.eulerAngles = new Vector3(0,Camera.main.transform.eulerAngles.y,0);
			m_trans.rotation = rota;
			if(m_bIsFloating) {
				// PingPong(t, 0.65) moves back and forth between 0 and 0.65, and multiplying by
				// 0.77 gives a lift between 0 and about 0.5 units.
				m_up = Vector3.up * 0.77f * Mathf.PingPong(Time.time, 0.65f);
				// Lerp with t = 1 returns the target itself, so the quad snaps to the position
				// each frame.
				m_trans.position = Vector3.Lerp(m_trans.position, this.transform.position + m_up, 1.0f);
			} else m_trans.position = Vector3.Lerp(m_trans.position, this.transform.position, 1.0f);
			
		}
	}

	public void OnDisable() {
		if(null != m_bgMeshRender) m_bgMeshRender.enabled = false;
	}

	public void OnEnable() {
		if(null != m_bgMeshRender) m_bgMeshRender.enabled = true;
	}

	public void OnDestroy() {
		if(null != m_bgGo) UnityEngine.Object.Destroy(m_bgGo);
		if(null != m_bgMesh) UnityEngine.Object.Destroy(m_bgMesh);
	}
}
