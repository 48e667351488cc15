using UnityEngine;


[ExecuteInEditMode]
public class TestShaderHolographic : MonoBehaviour
{

    // Renderers for swap changes etc etc
    Renderer[] renderers;



    [Range(-1, 1)]
    public float dot;
    public Color col = Color.white;
    // Use this for initialization
    void Start()
    {
        renderers = GetComponentsInChildren<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].sharedMaterial.HasProperty("_Glossiness"))
            {
                renderers[i].sharedMaterial.color = col;
                renderers[i].sharedMaterial.SetFloat("_Glossiness", dot);
            }
        }




    }

}
