/*
 * Grows a player bullet's mesh and box collider with its level. Start records the original
 * collider size and mesh scale, then applies the stored level, and any SetLevel call made before
 * that only stores the level.
 */
using UnityEngine;

public class PlayerBullet1 : PlayerBullet
{
	private BoxCollider m_boxCollier = null;
	private Vector3 m_vOriBoxColliderSize = Vector3.zero;
	private Renderer m_renderer = null;
	private Vector3 m_vOriMeshScale = Vector3.zero;
	private int m_iLevel;

	void Start() {
		m_boxCollier = gameObject.GetComponent<BoxCollider> ();
		if (m_boxCollier != null) {
			m_vOriBoxColliderSize = m_boxCollier.size;
		}
		m_renderer = gameObject.GetComponentInChildren<Renderer> ();
		if (m_renderer != null) {
			m_vOriMeshScale = m_renderer.transform.localScale;
		}
		SetLevel (m_iLevel, true);
	}

	public override void SetLevel (int iLevel, bool bReset = false)
	{
		if (m_boxCollier == null) {
			m_iLevel = iLevel;
			return;
		}

		if (m_iLevel != iLevel || bReset) {
			m_iLevel = iLevel;
			// Each level adds 0.003 to every mesh axis, and the collider grows by the same ratio;
			// a scale of 0.1 at level 10 becomes 0.13, which multiplies the collider by 1.3.
			float fScale = 0.003f * m_iLevel;
			Vector3 vScale = new Vector3( fScale,fScale,fScale ) + m_vOriMeshScale;
			m_renderer.transform.localScale = vScale;
			Vector3 vColliderScale = new Vector3 (vScale.x / m_vOriMeshScale.x,
			                                      vScale.y / m_vOriMeshScale.y,
			                                      vScale.z / m_vOriMeshScale.z);
			m_boxCollier.size = Vector3.Scale(m_vOriBoxColliderSize,vColliderScale);
		}
	}
}
