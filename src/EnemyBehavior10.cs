/*
 * Mirrors the move angle: π − θ keeps the sine and negates the cosine, so 0 becomes π and
 * rightward motion becomes leftward.
 */
using UnityEngine;

public class EnemyBehavior10 : EnemyBehavior9
{
	private const float RADIAN_180_DEGREE = 3.1415927f;
	
	protected override void SetupMoveDir(float fRadian)
	{
		fRadian = RADIAN_180_DEGREE - fRadian;

		base.SetupMoveDir(fRadian);
	}
}
