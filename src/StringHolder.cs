/*
 * Plain string array holders: one as a scene component, one as an asset.
 */
using UnityEngine;

public class StringComponent : MonoBehaviour
{
	public eInfoType	m_eInfoType;
	
	public string[]	m_content = null;		
}

public class StringHolder : ScriptableObject
{
	public string[]	m_content = null;		
}
