/*
 * Patches each resource type in enum order, one ResourceUpdateJob component at a time, starting at
 * the enum's default value and stopping at NUM. A failed type ends the whole run, and
 * UpdateFinished reports when the run has stopped.
 */
using UnityEngine;
using System.Collections;

public class ResourceUpdater : MonoBehaviour
{	
	private eResourceType 	m_curUpdateResType;
	private ResourceUpdateJob m_resUpdateJob;
	
	private	void Start()
	{
		StartCoroutine(StartPatch());
	}
	
	public IEnumerator StartPatch()
	{
		while (!UpdateFinished)
		{
			if (m_resUpdateJob == null)
			{
				m_resUpdateJob = gameObject.AddComponent<ResourceUpdateJob>();
				
				string szPatchServerAddress = WWWManager.getPatchServerAddress();
				
				// Map data is patched from the single named file instead of the whole server list.
				if (m_curUpdateResType == eResourceType.MAP)
				{
					System.Collections.Generic.List<string> resourceNameList = new System.Collections.Generic.List<string>();
					resourceNameList.Add("mapData.txt");
					
					m_resUpdateJob.StartPatch(szPatchServerAddress, m_curUpdateResType, resourceNameList);
				}
				else
				{
					m_resUpdateJob.StartPatch(szPatchServerAddress, m_curUpdateResType);
				}
			}
			else
			{
				if (m_resUpdateJob.IsDone())
				{
					/// 업데이트 실패
					if (m_resUpdateJob.IsSucceed() == false)
					{
						Destroy(m_resUpdateJob);
	                	m_resUpdateJob = null;
						
						// Jumping to NUM ends the loop, so later types are not patched.
						m_curUpdateResType = eResourceType.NUM;
					}
					else
					{
						Destroy(m_resUpdateJob);
	                	m_resUpdateJob = null;
						
						++m_curUpdateResType;
						
						// Music is skipped here. SOUND must follow MUSIC in the enum, or the same
						// types would be visited again without end.
						if(m_curUpdateResType == eResourceType.MUSIC)
							m_curUpdateResType = eResourceType.SOUND;
					}
				}
			}
			
			yield return null;
		}
	}
	
	private void OnGUI()
	{
	}
	
	public bool UpdateFinished
	{
		get{return m_curUpdateResType == eResourceType.NUM;}
	}
}
