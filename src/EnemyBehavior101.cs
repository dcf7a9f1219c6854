/*
 * Adds a nuclear bomb countdown to EnemyBehavior8's movement. ResetData shows a GUI timer set to
 * the level time plus 60. It reuses the cached bomb or spawns a pooled one parented to this enemy,
 * then starts its flash. When the inherited movement sequence completes, the bomb is launched and
 * the reference is dropped, so the next reset spawns a fresh one. OnDisable turns the bomb and
 * timer displays off.
 */
using UnityEngine;
using System.Collections;

public class EnemyBehavior101 : EnemyBehavior8
{
    /// <summary>
    /// Serves as the GUI countdown length, the flash duration, and the total of the default
    /// movement times in InitialParams.
    /// </summary>
    private const float LAUNCH_NUCLEARBOMB_TIME = 60.0f;
    
    /// <summary>
    /// Holds the attached bomb until launch; it is null both before the first spawn and after a
    /// launch.
    /// </summary>
    private EnemyNuclearBomb m_enemyNuclearBomb = null;
    

    #region --- Overrides to EnemyBehavior0
    protected override void ResetData()
    {
        base.ResetData();

        // Launch countdown timer
        GUIProtoTypeGame gui = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;
        if (gui != null)
        {
            // Show timer text
            float fValue = GameManager.GetInstance().GetLevelTime() + LAUNCH_NUCLEARBOMB_TIME;
            // The cast truncates the value, so a level time of 12.7 shows 72.
            gui.SetRestTimeVisible(true, (int)fValue);
        }
        SetArmorHPVisible(true);

        // Flash
        if (m_enemyNuclearBomb != null)
            m_enemyNuclearBomb.enabled = true;
        else
        {
            // The prefab is loaded only when no bomb is cached; if the load or pooling fails, no
            // bomb exists and no flash starts.
            GameObject prefab = Resources.Load("Others/EnemyNuclearBomb") as GameObject;
            if (prefab != null)
            {
                GameObject obj = ObjectPoolManager.CreatePooled(prefab,
                                                                m_transform.position,
                                                                Quaternion.identity);
                if (obj != null)
                {
                    Transform objTransform = obj.transform;
                    objTransform.parent = m_transform;
                    // The bomb follows the enemy as a child, offset only in local z to
                    // GameManager.BULLET_DISPLAY_Z.
                    objTransform.localPosition = new Vector3(0.0f, 0.0f, GameManager.BULLET_DISPLAY_Z); 
                    m_enemyNuclearBomb = obj.GetComponent<EnemyNuclearBomb>();
                }
            }
        }
        // The flash restarts for the full 60 seconds whether the bomb was reused or newly created.
        if (m_enemyNuclearBomb != null)
            m_enemyNuclearBomb.StartFlash(LAUNCH_NUCLEARBOMB_TIME);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_enemyNuclearBomb != null)
            m_enemyNuclearBomb.enabled = false;
        SetArmorHPVisible(false);

        GUIProtoTypeGame gui = GUIManager.getInstance.getGUI(eGUIType.PROTOTYPE_GAME) as GUIProtoTypeGame;
        if (gui != null)
            gui.SetRestTimeVisible(false, 0);
    }

    protected override void InitialParams()
    {
        base.InitialParams();
        float[] fParams = m_data.m_fTypeParams;
        if (fParams == null)
        {
        	// Defaults are filled in only when no parameters exist. EnemyBehavior8 reads index 0
        	// as move-down time and index 1 as figure-eight time, so 2 + 58 adds up to
        	// LAUNCH_NUCLEARBOMB_TIME. An existing but short array is kept unchanged.
        	fParams = new float[2];
            fParams[0] = 2.0f;
            fParams[1] = LAUNCH_NUCLEARBOMB_TIME - fParams[0];
            m_data.m_fTypeParams = fParams;
        }
    }
    #endregion // Overrides to EnemyBehavior0




	#region --- Member Functions
    protected override IEnumerator UpdateMoveDirCoroutine()
    {
        // Waits for EnemyBehavior8's whole movement coroutine, including its figure-eight, before
        // launching.
        yield return StartCoroutine(base.UpdateMoveDirCoroutine());
        LaunchNuclearBomb();
    }

	protected void LaunchNuclearBomb()
    {
        if (m_enemyNuclearBomb != null)
        {
            // Clearing the reference keeps OnDisable from disabling a launched bomb and makes the
            // next ResetData spawn a new one.
            m_enemyNuclearBomb.StartLaunch();
            m_enemyNuclearBomb = null;
        }
    }
	#endregion  // Member Functions
}
