/*
 * Serializable lists of texture names for three background layers.
 */
using System;

[Serializable]
public class BackgroundTextureData
{
    public string[] m_layer1TextureNames;

    public string[] m_layer2TextureNames;

    public string m_layer3TextureName;
}
