/*
 * Caches one Material per shader name for post-processing. Get looks the name up and, on a miss,
 * finds the shader, then builds and stores a material. Dispose destroys every cached material and
 * empties the cache, so later calls to Get build them again.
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

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // A missing shader throws ArgumentException naming it, and nothing is cached.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name keeps only the part after the last slash, so "Hidden/Post FX/Bloom"
                // gives "PostFX - Bloom". With no slash, LastIndexOf returns -1 and the full name
                // is used. DontSave keeps the material out of saved scenes and from being unloaded
                // with them.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            var enumerator = m_Materials.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var mat = enumerator.Current.Value;
                GraphicsUtils.Destroy(mat);
            }

            m_Materials.Clear();
        }
    }
}
