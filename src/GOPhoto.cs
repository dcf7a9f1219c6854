/*
 * Renders a bike or character model into an off-screen RenderTexture. initial puts this object on
 * a chosen layer and creates a texture and a dedicated camera, with a directional light, that see
 * only that layer. It also sets the main camera to draw layer 0 alone. Camera and texture are
 * created on the first call and reused afterwards; OnDestroy removes the camera object and
 * releases the texture.
 */
using UnityEngine;

public class GOPhoto : MonoBehaviour
{
    private RenderTexture m_texture = null;
    private Camera m_camera = null;
    private int m_iLayer;
    public GOPhoto()
    {

    }

    public RenderTexture initialBike(int iLayer, float fWidth, float fHeight)
    {
        initRenderLayer(gameObject, iLayer);
        // Unlike initialCharater, this also moves every child renderer onto the layer and swaps
        // shaders, since setting gameObject.layer in initial changes only this object.
        return initial(iLayer, fWidth, fHeight, new Vector3(0f, 1.033f, 16.78f), 8f);
    }
    
    public RenderTexture initialCharater(int iLayer, float fWidth, float fHeight)
    {
        return initial(iLayer, fWidth, fHeight, new Vector3(0f, 0.81f, 5.54f), 19f);
    }

    public RenderTexture initial(int iLayer, float fWidth, float fHeight,
        Vector3 posi, float fFOV)
    {
        m_iLayer = iLayer;
        gameObject.layer = m_iLayer;
        transform.position = Vector3.zero;

        if (null == m_texture)
        {
            // Created once, so later calls keep the first size; the float sizes are truncated,
            // e.g. 256.9 becomes 256, while aspect below uses the unrounded floats.
            m_texture = new RenderTexture((int)fWidth, (int)fHeight, 16, RenderTextureFormat.ARGB32);
        }

        if (Camera.main)
        {
            Camera.main.cullingMask = 1 << 0;
        }

        if (null == m_camera)
        {
            GameObject camObj = new GameObject("cam_layer" + iLayer);
            camObj.transform.position = posi;
            // A yaw of 180 degrees points the camera along negative Z, back toward the model
            // placed at the origin.
            camObj.transform.eulerAngles = new Vector3(0f, 180f, 0f);
            m_camera = camObj.AddComponent<Camera>();
            m_camera.fieldOfView = fFOV;
            m_camera.farClipPlane = 25f;

            GameObject lightObj = new GameObject("light");
            lightObj.transform.parent = camObj.transform;
            lightObj.transform.eulerAngles = new Vector3(10.89f, 157f, 355.28f);
            Light light = lightObj.AddComponent<Light>();
            light.cullingMask = 1 << m_iLayer;
            light.type = LightType.Directional;
            light.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
            light.intensity = 0.58f;
        }
        
        // Reapplied on every call, so a reused camera follows a new layer and aspect.
        m_camera.cullingMask = 1 << m_iLayer;
        m_camera.aspect = fWidth / fHeight;
        m_camera.targetTexture = m_texture;
        m_camera.backgroundColor = Color.clear;

        return m_texture;
    }

    public static void initRenderLayer(GameObject go, int iLayer)
    {
        Shader shaderDifussueTrans = Shader.Find("Diffuse");
		Shader shaderBikeAlphaMask = Shader.Find("Bike/AlphaMaskDiffuse");

        Renderer[] sms = go.GetComponentsInChildren<Renderer>();
        if (sms == null)
            return;
        foreach (Renderer s in sms)
        {
            s.gameObject.layer = iLayer;
            
            if (shaderDifussueTrans && s.material.shader.name == "Transparent/Cutout/Diffuse")
            {
                s.material.shader = shaderDifussueTrans;
            }
			else if(shaderDifussueTrans && s.material.shader.name == "Bike/AlphaMask Cutout Diffuse")
			{
                s.material.shader = Shader.Find("Bike/AlphaMask Cutout Diffuse for UI");
			}
			else if(shaderBikeAlphaMask && s.material.shader.name == "Self-Illumin/Diffuse")
			{
				s.material.shader = shaderBikeAlphaMask;
			}
        }
    }

    void OnDisable()
    {

    }

    void OnDestroy()
    {
        if (null != m_camera)
        {
            Destroy(m_camera.gameObject);
        }
        if (null != m_texture)
        {
            m_texture.Release();
            m_texture = null;
        }
        gameObject.layer = 0;
    }

    void Awake()
    {
    }
}
