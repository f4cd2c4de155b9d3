using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalrinor.Scenes
{
    public class MeshMerger : MonoBehaviour
    {
        public List<MeshFilter> meshFilters;

        /// <summary>
        /// Combines the filters' meshes into one mesh on this object and hides the originals.
        /// </summary>
        public void Merge()
        {
            var mesh = new Mesh();
            mesh.CombineMeshes(meshFilters.Select(f => new CombineInstance { mesh = f.mesh }).ToArray());
            gameObject.AddComponent<MeshFilter>().mesh = mesh;
            foreach (var meshFilter in meshFilters)
            {
                meshFilter.gameObject.SetActive(false);
            }
        }
    }
}
