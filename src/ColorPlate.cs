using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ColorPlate : MonoBehaviour
{
	protected List<Color[]> m_colorList = null;

    protected eResourceType m_eResourceType;
    
    protected IEnumerator loadColorFile(string szName)
    {
        string szWWWPath = WWWManager.getWWWLoadingPath(m_eResourceType, szName, eAssetType.TEXT);
        WWW www = new WWW(szWWWPath);
        Debug.Log("[ColorPlate] loading data path = " + szWWWPath);
        
        List<Color> lColor = new List<Color>();

        if (null == www)
        {
            Debug.LogWarning("[ColorPlate] null www");
            yield break;
        }
        while (!www.isDone)
        {
            yield return false;
        }
        // On a download error or empty text nothing is appended, which shifts later palettes down
        // one index.
        if (null != www.error)
        {
            Debug.LogWarning("[ColorPlate] loading data " + szName + " error = " + www.error);
            yield break;
        }

        string szContext = www.text;
        if (null == szContext || szContext.Length == 0)
        {
            Debug.Log("[ColorPlate] loaded text empty " + szContext);
            yield break;
        }

        string[] szLines = szContext.Split('\n');
        string[] szSplit = null;
        int[] iTmps = new int[3];
        Color tmpColor = Color.white;
        
        foreach (string szLine in szLines)
        {
            szSplit = szLine.Split();

            for (int i = 0; i + 2 < szSplit.Length ; i += 3 )
            {
                if (int.TryParse(szSplit[i], out iTmps[0])
                    && int.TryParse(szSplit[i + 1], out iTmps[1])
                    && int.TryParse(szSplit[i + 2], out iTmps[2]))
                {
                    // For example, 100 50 0 becomes red 1, green 0.5, blue 0, alpha 1. A triple
                    // with any non-integer token is skipped.
                    tmpColor = new Color(iTmps[0] * 0.01f, iTmps[1] * 0.01f, iTmps[2] * 0.01f, 1f);
                    lColor.Add(tmpColor);
                }
            }
            // The list is shared across lines, so this fires only while nothing has been added
            // yet: a first line with no valid triple puts gray at index 0.
            if (lColor.Count == 0)
            {
                lColor.Add(new Color(0.7f, 0.7f, 0.7f, 1f));
            }
        }

        m_colorList.Add(lColor.ToArray());
    }
};
