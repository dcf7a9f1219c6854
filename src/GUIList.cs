/*
 * Lays out one GUILabel per string in a vertical stack inside a rectangle, then draws or destroys
 * them as a group.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 세로로 정렬 되는 GUI List
/// </summary>
public class GUIList : GUIUtilityBase
{
	//수치...
	protected	int			m_iCurrent;
	
	//위치 데이터..
	protected	string[]	m_szContents;
	protected	Rect		m_rRect;
	
	//구성내용...
	protected	GUILabel[]	m_labels;
	
	//설정...
	public	GUIList(string[] szContents, Rect rect, int iCurrent, GUIStyle style)
	{
		m_szContents = szContents;
		m_rRect = rect;
		m_iCurrent = iCurrent;
		
		init();
	}
	
	//처리루틴
	private void init()
	{
		if(null == m_szContents || 0 == m_szContents.Length)
		{
			return;
		}
		m_labels = new GUILabel[m_szContents.Length];
		// A single string gets the whole rectangle; several strings share 90% of the height as
		// label height and spread the remaining 10% evenly as gaps.
		if(1 == m_szContents.Length)
		{
			m_labels[0] = new GUILabel(m_rRect, m_szContents[0]);
		}
		else if(1 < m_szContents.Length)
		{
			float fSpace = m_rRect.height * 0.9f / m_szContents.Length;
			// Example: a height of 100 with three strings gives labels 30 high at offsets 0, 35
			// and 70, so the last one ends exactly at the bottom.
			float fOffset = m_rRect.height * 0.1f / (m_szContents.Length - 1)+fSpace;
			Rect pos = new Rect(m_rRect.x, m_rRect.y, m_rRect.width, fSpace);
			
			for(int i = 0; i <m_szContents.Length; ++i)
			{
				m_labels[i] = new GUILabel(pos, m_szContents[i]);
				pos.y+=fOffset;
			}
		}
		else
		{
			Debug.LogWarning("[GUIList] not detect 0 == szContents");
		}
	}
	
	public void draw()
	{
		// An empty or null content array leaves m_labels null, so there is nothing to draw.
		if(null == m_labels)
		{
			return;
		}
		for(int i = 0; i < m_labels.Length; ++i)
		{
			m_labels[i].draw();
		}			
	}
	public override void Destroy()
	{
		if(m_labels != null)
		{
			for(int i = 0; i < m_labels.Length; ++i)
			{
				if(m_labels[i] != null)
				{
					m_labels[i].Destroy();
				}
			}
		}
	}
}
