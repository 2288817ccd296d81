/*
 * On Awake, collects every Renderer under this object, inactive ones included, and gives each
 * non-null shared material the shader that Shader.Find returns for that shader's own name.
 */
using UnityEngine;

public class FindShader : MonoBehaviour {
    Renderer[] rends;
	// Use this for initialization
    void Awake()
    {
        rends = transform.GetComponentsInChildren<Renderer>(true);
        FindShader_CK();
    }

    void FindShader_CK()
    {
        if (rends == null || rends.Length==0) {
            return;
        }
        for (int i = 0; i < rends.Length; i++)
        {
            for (int j = 0; j < rends[i].sharedMaterials.Length; j++)
            {
                if (rends[i].sharedMaterials[j] != null)
                {
                    // Editing sharedMaterials changes the material itself, so every renderer that
                    // uses it is affected.
                    rends[i].sharedMaterials[j].shader = Shader.Find(rends[i].sharedMaterials[j].shader.name);
                }
            }
        }
    }



}
