/*
 * Serves avatar hair and skin palettes loaded through ColorPlate and returns a gray fallback when
 * a type or index has no loaded entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarColorPlate : ColorPlate
{
    protected const string m_szHairFileName = "hairColor";
    protected const string m_szSkinFileName = "skinColor";

    public static string SkinFileName { get { return m_szSkinFileName; } }
    public static string HairFileName { get { return m_szHairFileName; } }

    public IEnumerator Start()
    {
        m_eResourceType = eResourceType.AVATAR;
        m_colorList = new List<Color[]>();
        yield return true;
    }

    public Color getColor(eAvatarColorType eType, int iIndex)
    {
        int iColorType = (int)eType;

        // The enum value picks the palette by the order in which files were appended to
        // m_colorList.
        if (m_colorList.Count > iColorType && null != m_colorList[iColorType] && m_colorList[iColorType].Length > iIndex)
        {
            return m_colorList[iColorType][iIndex];
        }

        return new Color(0.7f, 0.7f, 0.7f, 1f); // default
    }
};
