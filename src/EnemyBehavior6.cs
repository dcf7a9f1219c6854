/*
 * Mirrors EnemyBehavior5: enters moving left, rotated -90°, with weapons off for parameter 0
 * seconds (default 1). Its heading then sweeps from left to right along a flattened downward half
 * circle over parameter 1 seconds (default 5) with weapons on. It leaves moving right with weapons
 * off. Weapons are collected only for IDs below MIDDLE_BOSS_START_ID.
 */
using UnityEngine;
using System.Collections;

public class EnemyBehavior6 : EnemyBehavior
{
    #region --- Private Member Varialbes
    private const float DEFAULT_MOVERIGHT_TIME = 1.0f;
    private const float DEFAULT_ROTATE_TOTALTIME = 5.0f;
    #endregion // Private Member Varialbes




    #region --- Overrides to EnemyBehavior
    protected override void InitialParams()
    {
        base.InitialParams();
        if (m_data != null && m_data.m_iID < MIDDLE_BOSS_START_ID)
            m_weapons = GetComponents<EnemyWeapon>();
        m_vMoveDir = Vector3.left;
        m_fMoveSpeed = 2.0f;
        m_transform.localEulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
        StartCoroutine(UpdateMoveDirCoroutine());
    }

    private IEnumerator UpdateMoveDirCoroutine()
    {
        float[] fParams = m_data.m_fTypeParams;
        float fMoveLeftTime;
        if (fParams != null && fParams.Length > 0)
            fMoveLeftTime = fParams[0];
        else
            fMoveLeftTime = DEFAULT_MOVERIGHT_TIME;
        float fRotateTotalTime;
        if (fParams != null && fParams.Length > 1)
            fRotateTotalTime = fParams[1];
        else
            fRotateTotalTime = DEFAULT_ROTATE_TOTALTIME;

        SetWeaponsEnable(false);
        yield return new WaitForSeconds(fMoveLeftTime);
        SetWeaponsEnable(true);
        float fRotateTime = 0.0f;
        // A total rotate time of zero or less skips the sweep, so the enemy turns right
        // immediately.
        while (fRotateTime < fRotateTotalTime)
        {
            fRotateTime += Time.deltaTime;
            if (fRotateTime > fRotateTotalTime)
                fRotateTime = fRotateTotalTime;

            // The angle runs from -180° to 0°. At the start the direction is (-1, 0) with z
            // rotation -90°. Halfway it is (0, -0.25) with rotation 0°. At the end it is (1, 0)
            // with rotation 90°.
            float fAngle = -180.0f + 180.0f*fRotateTime/fRotateTotalTime;
            float fRadian = fAngle * Mathf.Deg2Rad;
            m_vMoveDir.x = Mathf.Cos(fRadian);
            m_vMoveDir.y = Mathf.Sin(fRadian) * 0.25f;
            m_transform.localEulerAngles = new Vector3(0.0f, 0.0f, fAngle + 90.0f);

            if (GameManager.InGamePause)
                yield return new WaitForFixedUpdate();
            else
                yield return null;
        }
        // After the sweep the enemy moves straight right.
        m_vMoveDir = Vector3.right;
        SetWeaponsEnable(false);
    }
    #endregion // Overrides to EnemyBehavior




    #region --- Member Functions
    private void SetWeaponsEnable(bool bEnable)
    {
        if (m_weapons != null)
            for (int i = 0; i < m_weapons.Length; ++i)
                m_weapons[i].enabled = bEnable;
    }
	#endregion  // Member Functions
}
