/*
 * Caches one post-processing Material per shader name. Get builds the material on the first
 * request and returns that same instance afterwards. Dispose destroys every cached material and
 * empties the cache, so a later Get builds a new one.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            // The cache key is the full shader path, so two different paths create two materials
            // even if they resolve to related shaders.
            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // A missing shader throws instead of caching null, so the next Get with the same
                // name tries Shader.Find again.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                material = new Material(shader);
                // Only the text after the last '/' goes into the name, e.g. "Hidden/Post FX/Bloom"
                // gives "PostFX - Bloom"; with no '/' LastIndexOf returns -1 and the whole name is
                // kept.
                material.name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1));
                // DontSave keeps these runtime materials out of saved scenes, so Dispose is the
                // way they get released.
                material.hideFlags = HideFlags.DontSave;
                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            foreach (var material in m_Materials.Values)
            {
                GraphicsUtils.Destroy(material);
            }

            // Clearing after destroying stops Get from returning a destroyed material.
            m_Materials.Clear();
        }
    }
}
