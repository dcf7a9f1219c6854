/*
 * Adds a dissolve transition to the scrolling background. Each tile gets its own copy of the
 * dissolve material carrying its current texture, then a coroutine raises the cutoff on both
 * tiles.
 */
using UnityEngine;
using System.Collections;

//! 背景
public class BackgroundLayer2 : BackgroundLayer
{
    public override void ShowDissolveEffect()
    {
        Material mat = Resources.Load("Materials/Dissolve") as Material;
        if (null == mat)
        {
            return;
        }

        for (int i = 0; i < OBJECT_COUNT; i++)
        {
            MeshRenderer mr = m_meshRenderes[i];
            Texture tex = mr.material.mainTexture;

            Material newMaterial = Object.Instantiate(mat) as Material;
            newMaterial = Object.Instantiate(mat) as Material;
            newMaterial.mainTexture = tex;

            // A random offset into the dissolve pattern keeps the two tiles from breaking up
            // identically.
            Vector2 offSet = new Vector2(Random.value, Random.value);
            newMaterial.SetTextureOffset("_DissolveTex", offSet);

            mr.material = newMaterial;
        }

        StartCoroutine(UpdateMaterialCutoff());
    }

    private IEnumerator UpdateMaterialCutoff()
    {
        float fStartCutoff = 0.001f;

        while (fStartCutoff <= 1.0f)
        {
            // The cutoff rises by 0.02 per second of frame time, so going from 0.001 to past 1
            // takes roughly 50 seconds.
            fStartCutoff += Time.deltaTime * 0.02f;
            for (int i = 0; i < OBJECT_COUNT; i++)
            {
                MeshRenderer mr = m_meshRenderes[i];
                mr.material.SetFloat("_Cutoff", fStartCutoff);
            }

            if (GameManager.InGamePause)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }

        }
    }
}
