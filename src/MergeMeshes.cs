/*
 * Packs the main textures of several materials into one atlas of up to 2048 pixels. It then
 * rewrites each renderer's UVs so its old texture lands in its own rectangle of that atlas, and
 * gives every such renderer one shared material. MergeMaterials copies the textures, packs them,
 * clones the first material with the atlas as its main texture, and passes the packed rectangles
 * to ChangeObjectsInScene. The rectangles come back in material-list order, which is how each
 * renderer finds its slot. Merge does this for the renderers under this object; Start calls it when
 * mergeOnAwake is set.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[SelectionBase]
public class MergeMeshes : MonoBehaviour
{
    public struct MaterialsInfo
    {
        public Material material;
        public Rect uvInfoAtlas;
    }

    public bool mergeOnlyMaterials = false;

    public List<MaterialsInfo> materials;

    public Texture2D textureAtlas;

    public bool mergeOnAwake = true;

    // Use this for initialization
    public void Start()
    {
        if (mergeOnAwake)
            Merge();
    }
    public void Merge()
    {
        MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
        MergeMaterials(meshes.Select(m => m.sharedMaterial).Distinct().ToList(), meshes);
    }

    void CombineMeshes(MeshRenderer[] meshes, Material mat)
    {
    }
    /// <summary>
    /// Projects vertices onto the XZ plane divided by the bounds size, so on a 4 by 2 mesh vertex
    /// (2, 0, 1) maps to (0.5, 0.5); no bounds offset is subtracted, and zero size along x or z
    /// gives non-finite values.
    /// </summary>
    void SetMeshUvs(Mesh mesh)
    {
        Vector2[] uvs = new Vector2[mesh.vertices.Length];
        Bounds bounds = mesh.bounds;
        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2(mesh.vertices[i].x / bounds.size.x, mesh.vertices[i].z / bounds.size.z);
        }
        mesh.uv2 = uvs;
    }
    /// <summary>
    /// Merges all materials and return new
    /// </summary>
    Material MergeMaterials(List<Material> mats, MeshRenderer[] meshes)
    {
        var texturesCopy = TexturesCopy(mats);
        textureAtlas = new Texture2D(2048, 2048);
        // Padding is zero and the limit is 2048; PackTextures may shrink textures to fit and
        // returns normalized rectangles in input order.
        Rect[] uvs = textureAtlas.PackTextures(texturesCopy, 0, 2048);
        textureAtlas.Apply();
        foreach (var copy in texturesCopy)
            Destroy(copy);
        // mats needs at least one entry; every property except the main texture comes from the
        // first material.
        var newMaterial = new Material(mats[0]);
        newMaterial.mainTexture = textureAtlas;

        ChangeObjectsInScene(uvs, meshes, mats.ToArray(), newMaterial);
        return newMaterial;
    }

    void ChangeObjectsInScene(Rect[] uvs, MeshRenderer[] meshes, Material[] materials, Material newMaterial)
    {
        meshes.ToList().ForEach(m =>
        {
            int index = System.Array.IndexOf(materials, m.sharedMaterial);
            var meshFilter = m.GetComponent<MeshFilter>();
            if (index != -1 && meshFilter != null && meshFilter.mesh != null)
            {
                var mesh = meshFilter.mesh;
                Vector2[] newuv = new Vector2[mesh.vertexCount];
                Vector2[] newuv2 = new Vector2[mesh.vertexCount];

                for (int i = 0; i < mesh.vertexCount; i++)
                {
                    // Repeat with period 1 + Epsilon folds tiled coordinates into one tile while
                    // leaving exactly 1 at 1; with rectangle (0.5, 0, 0.5, 0.5), uv (0.5, 1)
                    // becomes (0.75, 0.5).
                    Vector2 uv = new Vector2(Mathf.Repeat(meshFilter.mesh.uv[i].x, 1 + Mathf.Epsilon), Mathf.Repeat(meshFilter.mesh.uv[i].y, 1 + Mathf.Epsilon));
                    Vector2 finalUVOffSet = Vector2.Scale(uv, new Vector2(uvs[index].width, uvs[index].height)) + new Vector2(uvs[index].x, uvs[index].y);
                    newuv[i] = finalUVOffSet;
                }

                if (mesh.uv2.Length == 0)
                    mesh.uv2 = meshFilter.mesh.uv;
                mesh.uv = newuv;
                meshFilter.mesh = mesh;
                m.material = newMaterial;
            }
        });
    }

    Texture2D[] TexturesCopy(List<Material> materials)
    {
        Debug.Log("GetMaterials");
        Texture2D[] textures = new Texture2D[materials.Count];
        for (int i = 0; i < textures.Length; i++)
        {
            var texture = materials[i].mainTexture as Texture2D;
            if (texture == null)
            {
                texture = new Texture2D(64, 64);
            }

            // The copy keeps the source size and format, with mipmaps only if the source has more
            // than one level; reading raw data needs a CPU-readable source.
            Texture2D copyTexture = new Texture2D(texture.width, texture.height, texture.format, texture.mipmapCount > 1);
            copyTexture.LoadRawTextureData(texture.GetRawTextureData());
            Debug.Log("Texture: " + texture.name + " " + texture.GetRawTextureData().Length);
            copyTexture.Apply();
            textures[i] = copyTexture;
        }
        return textures;
    }
}
