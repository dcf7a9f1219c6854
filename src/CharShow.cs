/*
 * Carries the camp and model fields of a character, copied from either the enter-map or the
 * character-list network message, and can print them to the Unity log.
 */
using UnityEngine;

public class CharShow
{
    public byte btCamp;
    public ushort	usModel;

    public CharShow() { }
    public CharShow(NetProtocol.G2C_EnterMap charShow)
    {
        copy(charShow);
    }
    public CharShow(NetProtocol.S2C_CharList charShow)
    {
        copy(charShow);
    }
    
    public void copy(NetProtocol.G2C_EnterMap charShow)
    {
        btCamp = charShow.btCamp;
        usModel = charShow.usModel;
    }
    public void copy(NetProtocol.S2C_CharList charShow)
    {
        btCamp = charShow.btCamp;
        usModel = charShow.usModel;
    }

    public void log()
    {
        Debug.Log("---------- CharShow -------------");
        Debug.Log("btCamp = " + btCamp);
        Debug.Log("usModel = " + usModel);
        Debug.Log("---------- CharShow -------------");
    }
};
