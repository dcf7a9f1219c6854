/*
 * Queues texture requests and loads them one at a time. The first request into an empty queue
 * starts GetTextureInOrder. That coroutine requests the head item, waits for it, passes the
 * texture and index to the caller's delegate, notifies GUIManager and moves to the next item. Jobs
 * stay in m_jobList until unload or clear deletes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TextureLoader : MonoBehaviour {
	
	private class LoadInfo
	{
		public eResourceType m_eType;
		public string m_szName;
		public SetIndexedTexture m_delegate;
		public int m_iIndex;
		public eGUIType m_eGUIType;
		
		public void callback(Texture2D tex)
		{
			if(m_delegate != null)
				m_delegate(tex, m_iIndex);
			
			GUIManager.OKLoaded(m_eGUIType, m_szName);
		}
	}
	
	public delegate void SetIndexedTexture(Texture2D tex, int iIndex);
	
	List<WWWLoadingJob> m_jobList;
	List<LoadInfo> m_loadInfoList;
	WWWLoadingJob m_curLoadingJob;
	void Awake()
	{
		m_jobList = new List<WWWLoadingJob>();
	}
	
	public void coroutineGetTexture(eGUIType GUIType, eResourceType eType, string szName, SetIndexedTexture setTexture, int iIndex)
	{
		LoadInfo load = new LoadInfo();
		load.m_eGUIType = GUIType;
		load.m_eType = eType;
		load.m_szName = szName;
		load.m_delegate = setTexture;
		load.m_iIndex = iIndex;
		
		// A null list means no coroutine is running, so only then is one started. The string form
		// lets clear stop it by name.
		if(m_loadInfoList == null)
		{
			m_loadInfoList = new List<LoadInfo>();
			m_loadInfoList.Add(load);
			
			StartCoroutine("GetTextureInOrder");
		}
		else
		{
			m_loadInfoList.Add(load);
		}
	}
	
	public IEnumerator GetTextureInOrder()
	{
		// Waiting one frame lets requests made in the same frame join the queue before loading
		// starts.
		yield return null;
		while(m_loadInfoList != null)
		{
			if(m_curLoadingJob != null)
			{
				// Once the head finishes, the loop starts the next request without waiting a
				// frame.
				if(m_curLoadingJob.isDone() == true)
				{
					LoadInfo loadInfo = m_loadInfoList[0];
					// The callback receives null if the asset is not a Texture2D.
					Texture2D curTexture = m_curLoadingJob.getAsset() as Texture2D;
					
					loadInfo.callback(curTexture);
					m_loadInfoList.RemoveAt(0);
					m_curLoadingJob = null;
				}
				else
					yield return null;
			}
			else
			{
				if(m_loadInfoList.Count > 0)
				{
					LoadInfo loadInfo = m_loadInfoList[0];
					WWWLoadingJob wwwJob = WWWManager.getWWWLoadingJob(loadInfo.m_eType, eAssetType.TEXTURE, loadInfo.m_szName);
					m_jobList.Add(wwwJob);			
					m_curLoadingJob = wwwJob;
				}
				else
				{
					// A null list ends the coroutine, so the next request starts a new one.
					m_loadInfoList = null;
				}
			}
		}
	}
	
	public void unload(string szID)
	{
		// Dropping the current job makes the coroutine request the next head. Only the first
		// matching queue entry and job are removed.
		if(m_curLoadingJob != null && m_curLoadingJob.AssetName == szID)
		{
			m_curLoadingJob = null;
		}
		
		// remove Info List
		if(m_loadInfoList != null)
		{
			int size = m_loadInfoList.Count;
			for(int i = 0; i < size; ++i)
			{
				if(m_loadInfoList[i].m_szName == szID)
				{
					m_loadInfoList.RemoveAt(i);
					break;
				}
			}
		}
		
		int count = m_jobList.Count;
		for(int i = 0; i < count; ++i) {

			if(szID == m_jobList[i].AssetName) {
				
				WWWLoadingJob job = m_jobList[i];
				WWWManager.delWWWLoadingJob(ref job);
				m_jobList.RemoveAt(i);
				Debug.LogWarning("[TextureLoader] remove texture " + szID);
				break;
			}
		}
	}
	
	public void OnDestroy()
	{
		clear();
	}
	
	public void clear() {
		StopCoroutine("GetTextureInOrder");
		m_curLoadingJob = null;
		
		if(m_loadInfoList != null)
		{
			m_loadInfoList.Clear();
			m_loadInfoList = null;
		}
		
		if(m_jobList != null) { 
			int size = m_jobList.Count;
			
			for(int i = 0; i < size; ++i) {
				WWWLoadingJob job = m_jobList[i];
				WWWManager.delWWWLoadingJob(ref job);
			}
			
			m_jobList.Clear();
		}
	}
}
