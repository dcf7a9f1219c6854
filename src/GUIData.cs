/*
 * Holds a GUI element's rectangles, text anchor, text and style indices, and font size.
 */
using UnityEngine;

public class GUIData
{
	public Rect rect;
	public Rect rawRect;
	
	public TextAnchor eTextAnchor;
	
	public int iTextIndex = -1;
	public int[] iContentIndexes;
	
	public string szStyleName;
	public string szImageName;
	public eFontSize eSize;
}
