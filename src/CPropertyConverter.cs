/*
 * Converts colors, floats and ints to and from text, writing fractional values with five decimals
 * and parsing with the current culture's number rules.
 */
using System;
using UnityEngine;

[Serializable]
public class CPropertyConverter
{
	public static string convertColorToString(Color color)
	{
		return string.Format("{0:0.00000} {1:0.00000} {2:0.00000} {3:0.00000}", color.r, color.g, color.b, color.a);
	}

	public static Color convertStringToColor(string szContents)
	{
		string[] szValues = szContents.Split(new char[]{' '});
		Color result = default(Color);
		// Anything but exactly four space-separated parts returns an all-zero Color; a doubled
		// space, for example, yields five parts.
		if (4 == szValues.Length)
		{
			result.r = Convert.ToSingle(szValues[0]);
			result.g = Convert.ToSingle(szValues[1]);
			result.b = Convert.ToSingle(szValues[2]);
			result.a = Convert.ToSingle(szValues[3]);
		}
		return result;
	}

	public static string convertFloatToString(float fValue)
	{
		return string.Format("{0:0.00000}", fValue);
	}

	public static float convertStringToFloat(string szContents)
	{
		try
		{
			return Convert.ToSingle(szContents);
		}
		catch (Exception ex)
		{
			// Unparsable text is logged and read as zero instead of throwing.
			Debug.LogError((object)("Exception : " + ex.Message + "\nconvertStringToFloat() = " + szContents));
			return 0f;
		}
	}

	public static string convertIntToString(int iValue)
	{
		return string.Format("{0:0}", iValue);
	}

	public static int convertStringToInt(string szContents)
	{
		// Unlike the float reader, bad or out-of-range text throws here.
		return Convert.ToInt32(szContents);
	}
}
