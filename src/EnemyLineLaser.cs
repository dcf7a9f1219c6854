/*
 * Drives an enemy laser in two phases, using children of "MeshHolder". First a "Power" glow grows.
 * Then a "Line" beam raycasts each frame against the player, option and shield layers. StartShoot
 * runs ShootCoroutine, which scales the glow and then sets m_bShooting, so LateUpdate aims the
 * beam, moves "DamageFlash" to the hit point and applies damage per second. StopShoot, OnDisable
 * and the end of the coroutine each go through DisableAll, which hides every part and clears
 * m_bShooting.
 */
using System;
using UnityEngine;
using System.Collections;

public class EnemyLineLaser : MonoBehaviour {

	private const float LASER_RANDOM_ALPHA = 0.3f;

	protected float m_fWidth = 0.5f;
	protected float m_fPowerUpTotalTime;
	protected float m_fShootTotalTime;
	protected float m_fDamage;

	public float m_fPowerScale;
	public float m_fDamageFlashScale;
	public float m_fMaxLength;

	private Transform m_powerTransform;
	private LineRenderer m_lineRenderer;
	private Color m_lineTintColor;
	private Transform m_damageFlashTransform;
	private bool m_bShooting = false;
	protected SimpleTrail m_simpleTrail;

	/// <summary>
	/// Each part is looked up only if present, but ShootCoroutine and LateUpdate use the power,
	/// line and flash parts without checks, so the prefab is expected to provide all three.
	/// </summary>
	private void Awake()
	{
		Transform meshHolder = transform.Find ("MeshHolder");
		if (meshHolder == null) {
			return;
		}
		m_powerTransform = meshHolder.Find ("Power");

		Transform lineTransform = meshHolder.Find ("Line");
		if (lineTransform != null) {
			m_lineRenderer = lineTransform.gameObject.GetComponent<LineRenderer>();
			if( m_lineRenderer != null )
			{
				// The tint is read once, and afterwards only its alpha is rewritten each frame
				// while the authored RGB stays.
				m_lineTintColor = m_lineRenderer.material.GetColor("_TintColor");
			}
		}

		m_damageFlashTransform = meshHolder.Find ("DamageFlash");

		Transform trail = meshHolder.Find ("Trail");
		if( trail != null )
		{
			m_simpleTrail = trail.gameObject.GetComponent<SimpleTrail>();
			if( m_simpleTrail != null )
			{
				SetupTrail();
			}
		}
		DisableAll ();
	}

	private void OnDisable()
	{
		DisableAll ();
	}

	protected virtual void SetupTrail()
	{
	}

	public virtual void StartShoot()
	{
		StartCoroutine (ShootCoroutine ());
	}

	public virtual void StopShoot()
	{
		StopAllCoroutines ();
		DisableAll ();
	}

	protected IEnumerator ShootCoroutine()
	{
		// fTime is not reset between phases, so m_fShootTotalTime is measured from the start of
		// the power-up, not from when the beam appears.
		float fTime = 0;

		float fPowerMaxSize = m_fWidth * m_fPowerScale;
		Vector3 vPowerMaxSize = new Vector3 (fPowerMaxSize, fPowerMaxSize, fPowerMaxSize);

		m_powerTransform.gameObject.SetActive (true);
		while (true) {
			fTime += Time.deltaTime;
			if (fTime > m_fPowerUpTotalTime) {
				break;
			}
			// The glow grows linearly; halfway through the power-up it is half of m_fWidth *
			// m_fPowerScale.
			float fPowerSize = (fTime / m_fPowerUpTotalTime) * fPowerMaxSize;
			m_powerTransform.localScale = new Vector3 (fPowerSize, fPowerSize, fPowerSize);
			if (GameManager.InGamePause) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		m_bShooting = true;
		m_powerTransform.localScale = vPowerMaxSize;
		m_lineRenderer.enabled = true;
		if( m_simpleTrail != null )
		{
			m_simpleTrail.Update = true;
		}
		while (true) {
			fTime += Time.deltaTime;
			if (fTime > m_fShootTotalTime) {
				break;
			}

			//update color for random damaging alpha
			m_lineTintColor.a = 0.5f + (UnityEngine.Random.value - 0.5f) * LASER_RANDOM_ALPHA;
			// The alpha flickers between 0.35 and 0.65, that is 0.5 plus or minus 0.15.
			m_lineRenderer.material.SetColor ("_TintColor",m_lineTintColor);

			if (GameManager.InGamePause) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		DisableAll ();
	}

	void LateUpdate () {
		if (m_bShooting) {
			RaycastHit hit = new RaycastHit();
			Vector3 vectorToEndPos = new Vector3(0,0,0);
			Vector3 vectorFromPos, vectorDir;

			// Only these three layers stop the ray; anything else lets the beam pass through to
			// full length.
			int enemyLaserLayerMask = 1 <<GameManager.PlayerLayer
				| 1 << GameManager.PlayerOptionLayer| 1 << GameManager.ShieldLayer;

			LineRenderer lr = m_lineRenderer;

			//update color for random damaging alpha
			m_lineTintColor.a = 0.5f + (UnityEngine.Random.value - 0.5f) * LASER_RANDOM_ALPHA;
			lr.material.SetColor ("_TintColor",m_lineTintColor);

			Transform lineTransform = lr.gameObject.transform;
			lr.SetPosition(0,lineTransform.position);
			vectorFromPos = lineTransform.position;
			// The ray is cast in the z = 0 plane, while the drawn end point keeps the line's own
			// z.
			vectorFromPos.z = 0;
			// A z angle of 0 aims straight down; otherwise down is rotated by the line's z angle,
			// so 90 degrees aims at (1, 0, 0).
			if( lineTransform.eulerAngles.z == 0 ) {
				vectorDir = Vector3.down;
			} else {
				float fRadian = lineTransform.eulerAngles.z * Mathf.Deg2Rad;
				vectorDir = ComputeBulletMoveDir( fRadian );
			}
			if( Physics.Raycast(vectorFromPos,vectorDir,out hit, m_fMaxLength, enemyLaserLayerMask)) {
				vectorToEndPos.x = hit.point.x;
				vectorToEndPos.y = hit.point.y;
				vectorToEndPos.z = lineTransform.position.z;
				lr.SetPosition(1,vectorToEndPos);
				Debug.DrawLine(vectorFromPos,vectorToEndPos,Color.green);

				//fix position
				Vector3 vDamagePos = m_damageFlashTransform.position;
				vDamagePos.x = hit.point.x;
				vDamagePos.y = hit.point.y;
				m_damageFlashTransform.position = vDamagePos;

				m_damageFlashTransform.gameObject.SetActive(true);

				int otherLayer = hit.collider.gameObject.layer;
				// Damage is per second of contact; m_fDamage 10 at 60 fps applies about 0.167 each
				// frame.
				float fMoveDamage = m_fDamage * Time.deltaTime;
				if (otherLayer == GameManager.PlayerLayer) {
					Player player = hit.transform.gameObject.GetComponent<Player>();
					if (player != null) {
						player.Damage(fMoveDamage);
						player.SetMaxMagnetResist(1.5f,50);
					}
				} else if( otherLayer == GameManager.PlayerOptionLayer ) {
					PlayerOption option = hit.transform.gameObject.GetComponent<PlayerOption>();
					if( option != null )
					{
						option.Damage(fMoveDamage);
					}
					Player player = GameManager.GetPlayer();
					if( player != null )
					{
						player.SetMaxMagnetResist(1f,50);
					}
				} else if( otherLayer == GameManager.ShieldLayer) {
					Shield shield = hit.transform.gameObject.GetComponent<Shield>();
					if( shield != null ) {
						shield.Damage( fMoveDamage,Vector3.zero, false);
					}
					Player player = GameManager.GetPlayer();
					if( player != null )
					{
						player.SetMaxMagnetResist(1f,50);
					}
				}
			} else {
				// With nothing hit within m_fMaxLength, the beam is drawn at full length and the
				// flash is hidden.
				vectorToEndPos = lineTransform.position + vectorDir*m_fMaxLength;
				lr.SetPosition(1,vectorToEndPos);
				m_damageFlashTransform.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Rotates Vector3.down counter-clockwise about z, giving (sin, -cos, 0) for the angle.
	/// </summary>
	protected Vector3 ComputeBulletMoveDir( float fRadian )
	{
		Vector3 vBulletDir = Vector3.down;

		if ( fRadian != 0f) {
			float fCos = Mathf.Cos(fRadian);
			float fSin = Mathf.Sin(fRadian);
			vBulletDir.x = Vector3.down.x * fCos - Vector3.down.y * fSin;
			vBulletDir.y = Vector3.down.x * fSin + Vector3.down.y * fCos;
		}
		return vBulletDir;
	}

	private void DisableAll()
	{
		if (m_powerTransform != null) {
			m_powerTransform.gameObject.SetActive (false);
		}
		if (m_lineRenderer != null) {
			m_lineRenderer.enabled = false;
		}
		if (m_damageFlashTransform != null) {
			m_damageFlashTransform.gameObject.SetActive (false);
		}
		if (m_simpleTrail != null) {
			m_simpleTrail.Update = false;
		}
		m_bShooting = false;
	}

	/// <summary>
	/// The flash is sized to m_fDamageFlashScale times the width now, while the glow takes its size
	/// from m_fWidth when a shot starts.
	/// </summary>
	public void SetWidth( float fWidth )
	{
		m_fWidth = fWidth;
		if (m_lineRenderer != null) {
			m_lineRenderer.SetWidth(fWidth,fWidth);
		}
		if (m_damageFlashTransform != null) {
			float fDamageFlashSize = fWidth * m_fDamageFlashScale;
			Vector3 vDamageFlashMaxSize = new Vector3 (fDamageFlashSize, fDamageFlashSize, fDamageFlashSize);
			m_damageFlashTransform.localScale = vDamageFlashMaxSize;
		}
	}

	public void SetShootTotalTime( float fTotalTime )
	{
		m_fShootTotalTime = fTotalTime;
		// The power-up is a quarter of the total; 4 seconds gives 1 second of glow, then 3 of
		// beam.
		m_fPowerUpTotalTime = m_fShootTotalTime * 0.25f;
	}

	public void SetDamage( float fDamage )
	{
		m_fDamage = fDamage;
	}
}
