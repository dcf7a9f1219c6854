/*
 * Builds a Material from a downloaded list of strings. load requests that description asset, and
 * repeated isDone polling first waits for it. It then creates the material from the named shader,
 * queues one texture job per listed texture property and applies color and float values. After
 * that it waits for every texture and assigns each one. getMaterial returns null until the
 * description has been handled, and clear releases all jobs and destroys the material.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialLoader
{
	/// <summary>
	/// Parallel arrays indexed by the numeric keys in the value section: key 0 sets the color
	/// "_Color" and key 1 sets the float "_Cutoff".
	/// </summary>
	private string[]	szList = new string[]{"_Color", "_Cutoff"};
	private bool[]		bIsColor = new bool[]{true, false};
	
	private eResourceType	m_eResourceType;
	private string 			m_szMatName = string.Empty;
	private WWWLoadingJob	m_job;

	private Material m_mat;
	
	private class TexLoadingJob
	{
		public WWWLoadingJob m_job;
		public bool m_isLoaded;
		public string m_szPropertyName = string.Empty;
		public bool IsDone
		{
			get
			{
				if(m_job == null) return true;
				return m_job.isDone();
			}
		}
	}
	
	private List<TexLoadingJob>	m_texLoadingList;
	
	/// <summary>
	/// Covers only the description job, not the texture jobs; 1 is returned once that job is gone
	/// or if it was never found.
	/// </summary>
	public float progress {
		get {
			if(m_job != null) {
				return m_job.getProgress();
			}
			return 1f;
		}
	}
	
	public void load(string szName, eResourceType eType = default(eResourceType)) {
		m_eResourceType = eType;
		m_szMatName = szName;
		
		m_job = WWWManager.getWWWLoadingJob(m_eResourceType, eAssetType.MATERIAL, m_szMatName);
		// With no job, isDone later returns true at once and getMaterial stays null.
		if( null == m_job )
		{
			Debug.LogWarning("[!] job not found " + m_szMatName);	
		}
	}
	
	public Material getMaterial() {
		return m_mat;
	}

	/// <summary>
	/// Description layout: entry 0 is the shader name, then pairs of texture property and texture
	/// asset name up to "_EndTex_", then pairs of key and value. Example: {shader, "_MainTex",
	/// "t1", "_EndTex_", "0", "1 0 0 1"} queues t1 for _MainTex and sets _Color to red (r 1, g 0, b
	/// 0, a 1).
	/// </summary>
	public bool isDone() {
		
		if( null != m_job )
		{
			/// 로딩 완료 여부 체크
			if( m_job.isDone() == false) return false;
				
			StringHolder pkMaterialInfoHolder = m_job.getAsset() as StringHolder;
			/// 에셋 로딩 여부 체크
			if( false == pkMaterialInfoHolder )
			{
				Debug.LogWarning("[!] error loading stringHolder " + m_szMatName);
			}
			else
			{
				if(pkMaterialInfoHolder.m_content != null && 0 < pkMaterialInfoHolder.m_content.Length)
				{
					Shader pkShader = Shader.Find(pkMaterialInfoHolder.m_content[0]);
					if(pkShader)
					{
						m_mat = new Material(pkShader);
						m_mat.name = m_szMatName;
						
						// texture loading
						m_texLoadingList = new List<TexLoadingJob>();
						
						var i = 1;
						// i steps by two, so the marker is only recognised at odd positions.
						// Properties the shader lacks get no job.
						for (; i < pkMaterialInfoHolder.m_content.Length - 1; i+=2)
						{
							if("_EndTex_" == pkMaterialInfoHolder.m_content[i]) break;
							
							if(m_mat.HasProperty(pkMaterialInfoHolder.m_content[i]))
							{
								TexLoadingJob texLoadingJob = new TexLoadingJob();
								texLoadingJob.m_szPropertyName = pkMaterialInfoHolder.m_content[i];
								texLoadingJob.m_isLoaded = false;
								texLoadingJob.m_job = WWWManager.getWWWLoadingJob(m_eResourceType, eAssetType.TEXTURE, pkMaterialInfoHolder.m_content[i+1]);
								m_texLoadingList.Add(texLoadingJob);			
							}
						}
						
						// Steps past the marker so the value pairs start right after it; a marker
						// at 3 gives i = 4.
						++i;
						
						// color & slider
						for (; i < pkMaterialInfoHolder.m_content.Length - 1; i+=2)
						{
							int index = 0;
							
							if(int.TryParse(pkMaterialInfoHolder.m_content[i], out index) && m_mat.HasProperty(szList[index]))
							{
								if(bIsColor[index])		// color
								{
									Color color = Color.white;
									
									// Needs at least four space-separated numbers (r g b a) and
									// ignores any extra ones. If any of the four fails to parse,
									// the color is not set.
									string[] colorToStr = pkMaterialInfoHolder.m_content[i+1].Split(' ');
									if( 4 <= colorToStr.Length 
									&& float.TryParse(colorToStr[0], out color.r)
									&& float.TryParse(colorToStr[1], out color.g)
									&& float.TryParse(colorToStr[2], out color.b)
									&& float.TryParse(colorToStr[3], out color.a))
									{
										m_mat.SetColor(szList[index], color);
									}
								}
								else					// slider
								{
									float val = 0.0f;
									
									if( float.TryParse(pkMaterialInfoHolder.m_content[i+1], out val))
									{
										m_mat.SetFloat(szList[index], val);
									}
								}
							}
						}
					}
					else
					{
						Debug.LogWarning("[MaterialLoader] not found shader " + pkMaterialInfoHolder.m_content[0]);
					}
				}
			}
			
			WWWManager.delWWWLoadingJob(ref m_job);
		}
		
		if(null != m_texLoadingList && null != m_texLoadingList && 0 < m_texLoadingList.Count)
		{
			// Returns false at the first unfinished texture. Textures before it are assigned now,
			// and m_isLoaded keeps them from being set again on later calls.
			foreach(TexLoadingJob texLoadInfo in m_texLoadingList)
			{
				if(false == texLoadInfo.IsDone) 
					return false;
				
				if(false == texLoadInfo.m_isLoaded && true == texLoadInfo.IsDone) 
				{
					// A missing job or an asset that is not a Texture still counts as loaded and
					// leaves the property unchanged.
					Texture tex = null != texLoadInfo.m_job ? texLoadInfo.m_job.getAsset() as Texture : null;
					if(tex) 
						m_mat.SetTexture(texLoadInfo.m_szPropertyName, tex);
					texLoadInfo.m_isLoaded = true;
				}
			}	
		}
				
		return true;
	}
	
	public void clear() {
		m_szMatName = null;
		
		if ( null != m_job ) 	
		{
			WWWManager.delWWWLoadingJob(ref m_job);		
		}
		
		if (null != m_mat ) 	
		{
			Object.Destroy(m_mat);
			m_mat = null;
		}
		
		if ( null != m_texLoadingList ) 	
		{
			for(int i = m_texLoadingList.Count -1; 0 <= i; --i)
			{
				if(null != m_texLoadingList[i] && null != m_texLoadingList[i].m_job ) 
				{
					WWWManager.delWWWLoadingJob(ref m_texLoadingList[i].m_job);	
				}
			}
			
			m_texLoadingList.Clear();
			m_texLoadingList = null;
		}
	}
}
