/*
 * Base for pooled objects that move in a straight line: each frame it advances the position by
 * direction times speed times frame time, and returns the object to the pool once it leaves the
 * camera view.
 */
using UnityEngine;

public class ReusableMover : MonoBehaviour
{
	protected Transform m_transform = null;
	public float m_fMoveSpeed = 0f;

	protected Vector3 m_vMoveDir = Vector3.zero;

	//===================================================================================
	protected virtual void Awake()
	{
		m_transform = gameObject.transform;
	}

	void OnEnable()
	{
		// Runs each time the pool reactivates the object, so subclasses reset per-use state in
		// ResetData.
		ResetData();
	}

	protected virtual void ResetData()
	{	
	}
	protected virtual void Recycle()
	{
		ObjectPoolManager.DestroyPooled(gameObject);
	}

	//
	// Update is called once per frame
	//
	private void Update()
	{
		UpdatePosition();
		if (!GameManager.GetInstance().IsInCameraView(m_transform.position))
		{
			Recycle();
		}
	}

	//
	// Private Methods
	//
	protected virtual void UpdatePosition()
	{
		if (m_transform != null)
		{
			Vector3 vMovePos = m_transform.position;
			vMovePos += (m_vMoveDir * Time.deltaTime * m_fMoveSpeed);
			m_transform.position = vMovePos;
		}
	}
	//
	// Public Methods
	//
	public virtual void SetMoveSpeed(float fMoveSpeed)
	{
		m_fMoveSpeed = fMoveSpeed;
	}
}
