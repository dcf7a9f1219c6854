/*
 * Static entry point for avatar creation. init adds two AvatarSkeleton components, one per gender
 * index, plus the color plate, and returns a coroutine that waits for the skeletons.
 * getAvatarAssembler then clones a loaded skeleton and puts an AvatarAssembler on the clone. The
 * static helpers turn numeric part codes into model and material asset names and return colors,
 * with a gray fallback when no plate exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AvatarManager : MonoBehaviour
{
    private static AvatarSkeleton[] m_skeletons = null;
    /// <summary>
    /// Set by Awake, so getInstance is null until this component has woken up.
    /// </summary>
    private static AvatarManager m_instance = null;
    private static AvatarColorPlate m_colorPlate = null;
    
    public static AvatarManager getInstance { get { return m_instance; } }

    public AvatarColorPlate ColorPlate { get { return m_colorPlate; } }

    public void Awake()
    {
        m_instance = this;
    }

    public IEnumerator init()
    {
        m_skeletons = new AvatarSkeleton[2];
        
        for (int i = 0; i < m_skeletons.Length; ++i)
        {
            m_skeletons[i] = gameObject.AddComponent<AvatarSkeleton>();
            // The gender's enum name, such as MALE, becomes the skeleton's instance name.
            m_skeletons[i].load(((ePlayerGender)i).ToString());
        }
        m_colorPlate = gameObject.AddComponent<AvatarColorPlate>();
        yield return loading();
    }

    public static AvatarAssembler getAvatarAssembler(ePlayerGender eGender)
    {
        int i = (int)eGender;
        // Returns null until init has run, or while the skeleton's template has not loaded yet.
        if (null != m_skeletons && i < m_skeletons.Length)
        {
            GameObject go = m_skeletons[i].GetSkeletonInstance();
            
            if (go)
            {
                AvatarAssembler assembler = go.AddComponent<AvatarAssembler>();
                return assembler;
            }
        }
        return null;
    }

    public static AvatarAssembler getAvatarAssembler(CharShow charShow)
    {
        if (null == charShow)
        {
            return null;
        }
        // The gender is fixed to MALE; no field of charShow is read here.
        ePlayerGender ePlayerGender = ePlayerGender.MALE;
        AvatarAssembler tmpAssembler = getAvatarAssembler(ePlayerGender);
        if (null == tmpAssembler || !tmpAssembler.gameObject)
        {
            Debug.LogWarning("[AvatarAssembler] " +  ePlayerGender.ToString() + " null");
        }
        setAvatarAssembler(tmpAssembler, charShow);
        return tmpAssembler;
    }

    public static void setAvatarAssembler(AvatarAssembler assembler, CharShow charShow)
    {
        if (null == charShow || null == assembler)
        {
            return ;
        }
    }

    public static AvatarAssembler getAvatarAssembler(NetProtocol.S2C_CharList charShow)
    {
        return getAvatarAssembler(new CharShow(charShow));
    }

    public static void getModelMatString(int iCode, ePlayerGender eGender, eAvatarPart ePart, out string szModel, out string szMat)
    {
		if(ePart == eAvatarPart.UBODY)
		{
            // Example with code 2153: body effect 2, body 15, material 3, giving MALE_UBODY_15_2
            // and matMALE_UBODY_15_3 for a male. Code 0 clamps all three to 1.
            int iBodyEffect = iCode / 1000;
            iBodyEffect = iBodyEffect == 0 ? 1 : iBodyEffect;
			int iBody = (iCode / 10) % 100;
			int iMat = iCode % 10;
			
			if(iBody < 1) iBody = 1;
			if(iMat < 1) iMat = 1;
	
			string szModelAndMat = eGender.ToString() + "_" + ePart.ToString() + "_" + iBody;
			
			szModel = szModelAndMat + "_" + iBodyEffect;
			
			szMat = "mat" + szModelAndMat + "_" + iMat;
		}
		else
		if(ePart == eAvatarPart.FACE)
		{
			// Example with code 305: face 3 from the hundreds digit and expression 5 from the last
			// two digits, giving MALE_FACE_3 and matMALE_FACE_1_5. The material always uses face
			// 1.
			int iFace = (iCode / 100) % 10;
			int iExpression = (iCode) % 100;
			
			if(iFace < 1) iFace = 1;
			if(iExpression < 1) iExpression = 1;
			
			szModel = eGender.ToString() + "_" + ePart.ToString() + "_" + iFace;
			szMat = "mat" + eGender.ToString() + "_" + ePart.ToString() + "_1_" + iExpression;
		}
        else
        {
            // Digits from the thousands up are ignored: 1123 gives part 12 and material 3, which
            // for HAIR is MALE_HAIR_12 and matMALE_HAIR_12_3.
            int iPart = (iCode / 10) % 100;
            int iMat = iCode % 10;

            if (iPart < 1) iPart = 1;
            if (iMat < 1) iMat = 1;

            szModel = eGender.ToString() + "_" + ePart.ToString() + "_" + iPart;
            szMat = "mat" + szModel + "_" + iMat;
        }
    }

    public static void getFaceModelMatString(int iFace, int iEmote, ePlayerGender eGender, out string szModel, out string szMat)
    {
        if (iFace < 1) iFace = 1;
        if (iEmote < 1) iEmote = 1;

        szModel = eGender.ToString() + "_" + eAvatarPart.FACE.ToString() + "_" + iFace;
        szMat = "mat" + eGender.ToString() + "_" + eAvatarPart.FACE.ToString() + "_1_" + iEmote;

    }

    private static ePlayerGender charShowGetGender(int iGenderPart)
    {
        // Values 0 to 3 map to MALE and 4 upward to FEMALE. charShowGetPart strips the same
        // offset, so 5 gives FEMALE with part value 1.
        return (iGenderPart > 3 ? ePlayerGender.FEMALE : ePlayerGender.MALE);
    }

    private static eAvatarPart charShowGetPart(int iGenderPart)
    {
        if (iGenderPart >= 4)
        {
            iGenderPart -= 4;
        }

        return (eAvatarPart)(iGenderPart);
    }

    public static Color getColor(eAvatarColorType eType, int iIndex)
    {
        if (null != m_colorPlate)
        {
            return m_colorPlate.getColor(eType, iIndex);
        }
        else
		{
            return new Color(0.7f, 0.7f, 0.7f, 1f); // default
        }
    }

    /// <summary>
    /// Each pass that finds a skeleton still loading yields a nested run of this coroutine before
    /// checking again.
    /// </summary>
    private IEnumerator loading()
    {
        for (int i = 0; i < m_skeletons.Length; ++i)
        {
            if (null != m_skeletons[i] && !m_skeletons[i].isDone())
            {
                yield return loading();
                yield return false;
            }
        }

        yield return true;
    }
};
