/*
 * Unity component that holds a Vector3 value and a list of renderers, and has no behaviour of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DASUnityFramework.VectorMathDebugger
{
    public class VectorModel : MonoBehaviour
    {
        public Vector3 currentValue;
        public List<Renderer> renderers;
    }
}
