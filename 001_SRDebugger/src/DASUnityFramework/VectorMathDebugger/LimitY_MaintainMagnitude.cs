/*
 * Keeps the input vector's vertical part within ±yMax by turning the vector toward the x/z plane,
 * so its length stays the same. Vectors already within the limit pass through unchanged.
 */
using UnityEngine;

namespace DASUnityFramework.VectorMathDebugger
{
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

                    // For example, (3,4,0) with yMax 3 has an elevation of 53.13° and a target of
                    // 36.87°. Turning it by -16.26° about Cross(input, up) gives (4,3,0).
                    float angleToRotateE = angleOfD - angleOfE;

                    Vector3 rotationAxis = Vector3.Cross(input, Vector3.up);
                    
                    input = Quaternion.AngleAxis(angleToRotateE, rotationAxis) * input;
                }
                
                return input;
            }
        }

        public override Color Color => Color.yellow;
    }
}
