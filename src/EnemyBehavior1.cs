/*
 * Builds a single endless downward step whose speed comes from the first type parameter: 3 gives
 * direction (0, -3), and the default is 2.
 */
using UnityEngine;

public class EnemyBehavior1 : EnemyBehavior0
{
	private const float DEFAULT_MOVEDOWN_SPEED = 2.0f;
	
	protected override void SetupMoveDirAndTimes()
	{
		Vector3 vDirAndTime;
		float[] paramArray = m_data.m_fTypeParams;
		vDirAndTime.x = 0.0f;
		if (paramArray != null && paramArray.Length > 0)
		{
			vDirAndTime.y = -paramArray[0];
		}
		else
		{
			vDirAndTime.y = -DEFAULT_MOVEDOWN_SPEED;
		}
		vDirAndTime.z = -1.0f;
		AddMoveDirAndTime(vDirAndTime);
	}
}
