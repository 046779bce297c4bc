using System.Collections.Generic;
using UnityEngine;

namespace DASUnityFramework.VectorMathDebugger
{
    /// <summary>
    /// Limits |y| to yMax without changing the length by rotating the vector toward the horizontal
    /// plane. Example: (3,4,0) with yMax 3 has length 5. It is rotated from 53.13° to 36.87° of
    /// elevation, giving (4,3,0).
    /// </summary>
    public class LimitY_MaintainMagnitude : VectorSourceBehaviour
    {
        public float yMax = 1;
        public VectorSourceBehaviour inputVectorSource;

        public override Vector3 Output
        {
            get
            {
                Vector3 input = inputVectorSource.Output;
                
                if (Mathf.Abs(input.y) > yMax)
                {
                    float magnitude = input.magnitude;
                    
                    float angleOfE = Mathf.Asin(input.y / magnitude) * Mathf.Rad2Deg;
                    float angleOfD = Mathf.Asin(Mathf.Sign(input.y)*yMax / magnitude) * Mathf.Rad2Deg;

                    float angleToRotateE = angleOfD - angleOfE;

                    // Axis perpendicular to both the input and up, so the rotation changes only
                    // the elevation and keeps the horizontal heading.
                    Vector3 rotationAxis = Vector3.Cross(input, Vector3.up);
                    
                    input = Quaternion.AngleAxis(angleToRotateE, rotationAxis) * input;
                }
                
                return input;
            }
        }

        public override Color Color => Color.yellow;
    }

    public class SimpleVectorSourceBehaviour : VectorSourceBehaviour
    {
        public Vector3 vector;
        public override Vector3 Output => vector;

        public override Color Color => Color.white;
    }


    /// <summary>
    /// Keeps one arrow per vector source. Arrows are added when sources are added and never
    /// removed.
    /// </summary>
    public class VectorDebuggerController : MonoBehaviour
    {
        public List<VectorSourceBehaviour> vectors = new List<VectorSourceBehaviour>();
        private List<VectorModel> vectorModels = new List<VectorModel>();

        public VectorModel vectorPrefab;

        void Update()
        {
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

                // Stretches the arrow's local z to the vector's length, and LookAt turns that z
                // axis toward the vector's tip in this object's space.
                vectorModels[v].transform.localScale = new Vector3(1, 1, vectorSource.Output.magnitude);
                vectorModels[v].transform.LookAt(transform.TransformPoint(vectorSource.Output), Vector3.up);
                vectorModels[v].currentValue = vectorSource.Output;
            }
        }
    }
}
