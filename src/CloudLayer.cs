/*
 * Scrolls two child materials, "Far" at index 0 and "Near" at index 1, downward through their main
 * texture offsets to form layered clouds. Start caches each found child's material and starting
 * offset. Update then moves each offset by its m_fSpeeds entry, scaled by the player speed that
 * GameManager reports.
 */
using UnityEngine;

public class CloudLayer : MonoBehaviour {

	private const int LAYER_COUNT = 2;
	private Vector2[] m_vOffsets = new Vector2[LAYER_COUNT];
	private Material[] m_materials = new Material[LAYER_COUNT];
	public float[] m_fSpeeds = new float[LAYER_COUNT];

	void Start ()
	{
		Transform child = null;
		for (int i = 0; i < LAYER_COUNT; i++) {
			switch (i) {
			case 0:
				child = transform.FindChild ("Far");
				break;
			case 1:
				child = transform.FindChild ("Near");
				break;
			}
			if (child != null) {
				Renderer renderer = child.gameObject.GetComponent<Renderer> ();
				if (renderer) {
					m_materials [i] = renderer.material;
					m_vOffsets [i] = m_materials [i].GetTextureOffset ("_MainTex");
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

		GameManager gm = GameManager.GetInstance ();
		for (int i = 0; i < LAYER_COUNT; i++) {
			if (m_materials [i] != null) {
				m_vOffsets [i].y -= m_fSpeeds[i] * Time.deltaTime;
				if( gm != null )
				{
					float fPlayerSpeed = GameManager.GetInstance().GetPlayerSpeed();
					if( fPlayerSpeed != 1f )
					{
						// Together with the step above, the total per frame is fPlayerSpeed *
						// m_fSpeeds[i] * deltaTime; player speed 1.5 and layer speed 0.2 give 0.3
						// per second.
						m_vOffsets[i].y -= ( fPlayerSpeed - 1 ) * m_fSpeeds[i] * Time.deltaTime;
					}
				}
				// Adding one whenever the offset passes -1 keeps it in about [-1, 0) instead of
				// growing without bound.
				if( m_vOffsets[i].y < -1 )
				{
					m_vOffsets[i].y += 1;
				}
				m_materials[i].SetTextureOffset("_MainTex",m_vOffsets[i]);
			}
		}
	}

	public void SetFarSpeed( float fSpeed )
	{
		m_fSpeeds [0] = fSpeed;
	}

	public void SetNearSpeed( float fSpeed )
	{
		m_fSpeeds [1] = fSpeed;
	}
}
