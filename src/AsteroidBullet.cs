/*
 * Runs an enemy projectile that falls straight down, spins its mesh as it moves, and deals
 * int.MaxValue damage on contact through the EnemyBullet trigger. m_bAlive gates Update. Recycle
 * clears it, hides the mesh, stops the particles and leaves the active list at once, but the
 * object goes back to the pool only two seconds later. ResetData restores the flag, mesh and
 * particles before it rejoins the list.
 */
using UnityEngine;

public class AsteroidBullet : EnemyBullet {

	private ParticleSystem m_particle = null;
	private Transform m_meshTransform = null;
	private bool m_bAlive = true;

	// Use this for initialization
	void Start () {
		m_fDamage = int.MaxValue;
		m_vMoveDir = Vector3.down;
		m_particle = (ParticleSystem)GetComponentInChildren<ParticleSystem> ();
		MeshRenderer mesh = (MeshRenderer)GetComponentInChildren<MeshRenderer> ();
		if (mesh != null) {
			m_meshTransform = mesh.gameObject.transform;
		}
	}
	
	protected override void ResetData ()
	{
		if (m_particle != null) {
			m_particle.Play();
		}
		m_bAlive = true;
		if (m_meshTransform != null) {
			m_meshTransform.gameObject.SetActive(m_bAlive);
		}
		base.ResetData ();
	}

	protected override void Recycle ()
	{
		Debug.Log ("@!! asteroid destroy");
		m_bAlive = false;
		if (m_meshTransform != null) {
			m_meshTransform.gameObject.SetActive(m_bAlive);
		}
		RemoveFromActiveList ();
		if (m_particle != null) {
			m_particle.Stop ();
		}
		ObjectPoolManager.DestroyPooled (gameObject, 2f);
	}

	// Update is called once per frame
	void Update () {
		if (m_bAlive) {
			UpdatePosition ();
			if (!GameManager.GetInstance ().IsInCameraView (m_transform.position)) {
				Recycle ();
			}
		}
	}
	
	protected override void UpdatePosition ()
	{
		if (m_meshTransform != null) {
			// The spin rate is 90 degrees per second per unit of m_fMoveSpeed about negative x, so
			// speed 2 turns the mesh 180 degrees each second.
			m_meshTransform.Rotate (new Vector3 (-90f,0f,0f) * m_fMoveSpeed * Time.deltaTime);
		}
		base.UpdatePosition ();
	}
}
