/*
 * Moves an enemy bullet along a cubic Bezier curve set by SetBezierPoints, with a trail that
 * shrinks before the bullet is pooled. m_fT is the curve parameter, and -1 means idle: ResetData
 * parks the bullet until points arrive, and UpdatePosition advances it by m_fMoveSpeed per second.
 * Recycle starts a single fade, guarded by m_bFadeOut, and the bullet reaches the base Recycle
 * only after that fade ends.
 */
using UnityEngine;
using System.Collections;

public class EnemyBezierBullet : EnemyBullet {

	private const float TRAIL_TIME = 0.5f;
	private Vector3 m_vP0,m_vP1, m_vP2, m_vP3;
	private float m_fT;
	private bool m_bFadeOut = false;
	private MeshRenderer m_meshRenderer;
	private TrailRenderer m_trailRenderer;

	protected override void Awake ()
	{
		base.Awake ();
		Transform mesh = m_transform.Find ("MeshHolder");
		if (mesh != null) {
			m_meshRenderer = mesh.GetComponent<MeshRenderer> ();
			m_trailRenderer = mesh.GetComponent<TrailRenderer> ();
		}
	}

	protected override void ResetData ()
	{
		base.ResetData();
		m_fT = -1;
		m_trailRenderer.time = TRAIL_TIME;
		m_bFadeOut = false;
		m_meshRenderer.enabled = true;
	}
	
	public override void SetBezierPoints( Vector3 vP0, Vector3 vP1, Vector3 vP2, Vector3 vP3 )
	{
		m_vP0 = vP0;
		m_vP1 = vP1;
		m_vP2 = vP2;
		m_vP3 = vP3;
		m_fT = 0f;
	}
	
	protected override void Recycle ()
	{
		if (!m_bFadeOut) {
			m_fT = -1;
			// Leaves the active list as the fade starts, as AsteroidBullet does: a bomb or rush
			// loop steps back over each bullet it recycles and met this one again for ever.
			RemoveFromActiveList ();
			StartCoroutine (FadeOutCoroutine ());
		}
	}
	
	private IEnumerator FadeOutCoroutine()
	{
		m_bFadeOut = true;
		float fTime = 0.25f;
		while (fTime > 0 ) {
			m_trailRenderer.time -= Time.deltaTime;
			fTime -= Time.deltaTime;
			if (GameManager.InGamePause) {
				yield return new WaitForFixedUpdate ();
			} else {
				yield return null;
			}
		}
		m_meshRenderer.enabled = false;
		m_trailRenderer.time = 0;
		base.Recycle ();
	}
	
	// Update is called once per frame
	protected override void UpdatePosition () {
		if (m_fT < 0) {
			return;
		}
		if (m_transform != null) {
			// m_fMoveSpeed is the fraction of the curve covered per second, so speed 0.5 crosses
			// the whole curve in 2 seconds.
			m_fT += Time.deltaTime * m_fMoveSpeed;
			if (m_fT > 1) {
				m_fT = -1;
				Recycle();
				return;
			}

			// Three rounds of linear blending give the cubic point; at t 0.5 the result is (P0 +
			// 3P1 + 3P2 + P3) / 8.
			Vector3 p01 = (1- m_fT) * m_vP0 + m_fT * m_vP1;
			Vector3 p12 = (1- m_fT) * m_vP1 + m_fT * m_vP2;
			Vector3 p23 = (1- m_fT) * m_vP2 + m_fT * m_vP3;
			Vector3 p012 = (1 - m_fT) * p01 + m_fT * p12;
			Vector3 p123 = (1 - m_fT) * p12 + m_fT * p23;
			Vector3 res = (1 - m_fT) * p012 + m_fT * p123;
			m_transform.position = res;
		}
	}
}
