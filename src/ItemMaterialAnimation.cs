/*
 * Flips the material's horizontal texture offset between 0 and 0.5 every 0.3 seconds, alternating
 * between the two halves of the texture. Awake caches the material, and OnEnable starts the loop
 * only when a material was found.
 */
using UnityEngine;
using System.Collections;

public class ItemMaterialAnimation : MonoBehaviour
{
    private const float  ANIMATION_CHANGE_TIME = 0.3f;  // 텍스처 변경 주기

    private Material m_material;
	
    protected void Awake()
    {
        Renderer renderer = gameObject.GetComponent<Renderer>();
        if (renderer != null)
        {
            // Renderer.material gives this renderer its own material instance, so offset changes
            // do not reach other objects that share the material.
            m_material = renderer.material;
        }
    }


    protected void OnEnable()
    {
        if (m_material != null)
        {
            StartCoroutine(TextureAnimationCoroutine());
        }
    }


    private IEnumerator TextureAnimationCoroutine()
    {
        Vector2 vTextureOffset = Vector2.zero;

        // Loops until the GameObject is deactivated, which stops its coroutines; OnEnable starts a
        // fresh loop from offset zero.
        while (true)
        {
            if (vTextureOffset.x == 0)
            {
                vTextureOffset.x = 0.5f;
            }
            else
            {
                vTextureOffset.x = 0;
            }

            m_material.mainTextureOffset = vTextureOffset;

            yield return new WaitForSeconds(ANIMATION_CHANGE_TIME);
        }
    }
}
