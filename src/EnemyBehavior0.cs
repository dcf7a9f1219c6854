/*
 * Moves an enemy through a script of timed directions read from EnemyData type parameters.
 * InitialParams clears the list, since pooled objects are reused, then fills it and starts a
 * coroutine that applies each direction for its duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyBehavior0 : EnemyBehavior
{
	private List<Vector3> m_vMoveDirAndTimeList = new List<Vector3>();
	
	protected override void InitialParams()
	{
		base.InitialParams();
		
		m_vMoveDirAndTimeList.Clear();
		m_fMoveSpeed = 1.0f;
		
		SetupMoveDirAndTimes();
		
		StartCoroutine(UpdateMoveDirCoroutine());
	}
	
	protected virtual void SetupMoveDirAndTimes()
	{
		float[] paramArray = m_data.m_fTypeParams;
		if (paramArray == null)
		{
			// With no parameters the enemy moves straight down with no time limit.
			paramArray = new float[3];
			paramArray[0] = 0.0f;
			paramArray[1] = -1.0f;
			paramArray[2] = -1.0f;
		}
		int iIndex = 0;
		int length = paramArray.Length;
		// Parameters come in triples of x direction, y direction and seconds, and any leftover
		// elements are ignored. For example, 1,0,2,0,-1,-1 means right for 2 seconds, then down
		// for good.
		int iArrayCount = length / 3;
		Vector3 vDirAndTime;
		for (int i = 0; i < iArrayCount; ++i)
		{
			vDirAndTime.x = paramArray[iIndex++];
			vDirAndTime.y = paramArray[iIndex++];
			vDirAndTime.z = paramArray[iIndex++];
			AddMoveDirAndTime(vDirAndTime);
		}
	}
	
	protected void AddMoveDirAndTime(Vector3 vMoveDirAndTime)
	{
		m_vMoveDirAndTimeList.Add(vMoveDirAndTime);
	}
	
	protected virtual IEnumerator UpdateMoveDirCoroutine()
	{
		int iIndex = 0;

		m_vMoveDir.z = 0.0f;
		while (iIndex < m_vMoveDirAndTimeList.Count)
		{
			m_vMoveDir.x = m_vMoveDirAndTimeList[iIndex].x;
			m_vMoveDir.y = m_vMoveDirAndTimeList[iIndex].y;
			// A negative time waits forever, so the enemy keeps this direction and later entries
			// never run. After the last entry the final direction stays in place.
			if (m_vMoveDirAndTimeList[iIndex].z < 0.0f)
			{
				yield return new WaitForSeconds(float.PositiveInfinity);
			}
			else
			{
				yield return new WaitForSeconds(m_vMoveDirAndTimeList[iIndex].z);
			}
			++iIndex;
		}
	}
}
