/*
 * Each frame, draws every listed vector source as an arrow model. It colours the model by the
 * source's Color, stretches it along its z axis to the vector's length, and turns it toward the
 * vector's point in this object's space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DASUnityFramework.VectorMathDebugger
{
    public class VectorDebuggerController : MonoBehaviour
    {
        public List<VectorSourceBehaviour> vectors = new List<VectorSourceBehaviour>();
        private List<VectorModel> vectorModels = new List<VectorModel>();

        public VectorModel vectorPrefab;

        void Update()
        {
            // Models match sources by index. Models are only added here, starting at the first
            // source that has no model yet.
            for (int i = vectorModels.Count; i < vectors.Count; i++)
            {
                vectorModels.Add(Instantiate(vectorPrefab, Vector3.zero, Quaternion.identity, transform));
            }

            for (var v = 0; v < vectors.Count; v++)
            {
                VectorSourceBehaviour vectorSource = vectors[v];
                foreach (Renderer r in vectorModels[v].renderers)
                {
                    r.material.color = vectorSource.Color;
                }

                vectorModels[v].transform.localScale = new Vector3(1, 1, vectorSource.Output.magnitude);
                vectorModels[v].transform.LookAt(transform.TransformPoint(vectorSource.Output), Vector3.up);
                vectorModels[v].currentValue = vectorSource.Output;
            }
        }
    }
}
