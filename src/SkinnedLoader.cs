/*
 * Loads one avatar part, a skinned mesh asset plus its MaterialLoader, and feeds it into a mesh
 * combine. load starts both requests, and isDone must be polled until true so the material gets
 * built. generate then appends the part's bones, material and sub-meshes to the caller's shared
 * lists. clear releases the jobs and drops the references.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinnedLoader {
	public string m_szModel		= string.Empty;
	public string m_szMat		= string.Empty;
	
	
	private WWWLoadingJob 		m_modelJob;
	private MaterialLoader 		m_matLoader; 
	private GameObject 			m_modelGO;
	private SkinnedMeshRenderer m_smr;
	private List<Transform> 	m_transList;
	
	public void load(string szModel, string szMat) { 
		m_szModel 	= szModel;
		m_szMat 	= szMat;
		
		// With no model name nothing is requested, so isDone returns true and generate adds
		// nothing.
		if(m_szModel != null && 0 < m_szModel.Length)
		{
			m_modelJob 	= WWWManager.getWWWLoadingJob(eResourceType.AVATAR, eAssetType.SKINNEDMESH, m_szModel);
			
			m_matLoader = new MaterialLoader();
			m_matLoader.load(m_szMat, eResourceType.AVATAR);
		}
		
	}
	
	public void clear() {
		if(m_matLoader != null) {
			m_matLoader.clear();
			m_matLoader = null;
		}
		
		if(m_modelJob != null) {
			WWWManager.delWWWLoadingJob(ref m_modelJob);			
		}
		
		if(m_modelGO) {
			m_modelGO = null;
		}
		
		if(m_transList != null) {
			m_transList.Clear();
			m_transList = null;
		}
	}
	
	public void generate(ref Dictionary<string, Transform> boneDictionary, List<CombineInstance> combineInstances, List<Material> materials, List<Transform> transList) {
		if ( null != m_modelJob )
		{
			m_modelGO = m_modelJob.getAsset() as GameObject;
			
			if(false == m_modelGO)
			{
				Debug.LogWarning("[!] error loading skinnedMesh " + m_modelJob.AssetName);
				
				return;
			}
			
			m_smr = m_modelGO.GetComponent<SkinnedMeshRenderer>() as SkinnedMeshRenderer;
		}
	
		if(m_modelGO) 
		{
			// A model without a SkinnedMeshRenderer or mesh adds nothing.
			if(null == m_smr || null == m_smr.sharedMesh) return;
			
			StringComponent infoList = m_modelGO.GetComponent<StringComponent>() as StringComponent;
			
			m_transList = new List<Transform>();
			
			if(infoList) {
				// get bone info
				
				foreach(string boneName in infoList.m_content) {
					// Bones follow the order of the name list, and names missing from the
					// dictionary are skipped, not padded.
					if(boneDictionary.ContainsKey(boneName)) {
						transList.Add(boneDictionary[boneName]);
						m_transList.Add(boneDictionary[boneName]);
					}
				}
				
			} else {
				Debug.LogWarning("[!] sk not found boneInfo " + m_szModel);
			} 
			
			Material mat = m_matLoader.getMaterial();
			if(mat) {
				materials.Add(mat);
			}
			
			// One combine entry per sub-mesh, all sharing the same mesh.
			for(int i = 0; i < m_smr.sharedMesh.subMeshCount; ++i)  {
				CombineInstance combine = new CombineInstance();
				combine.mesh = m_smr.sharedMesh;
				combine.subMeshIndex = i;
				combineInstances.Add(combine);
			}
		}
	}
	
	public bool isDone() {
		if(m_modelJob == null) // bundle Null
			return true;
		
		// The material loader's isDone also builds the material, so polling here drives it
		// forward.
		if(m_modelJob.isDone() && m_matLoader.isDone()) // succeed
			return true;
		
		return false;
	}
}
