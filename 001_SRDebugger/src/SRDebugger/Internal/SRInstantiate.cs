/*
 * Thin wrappers over Unity's Object.Instantiate for a component, a GameObject, or a component
 * placed at a given position and rotation, each returning the new copy.
 */
using UnityEngine;

namespace SRDebugger.Internal
{
    public static class SRInstantiate
    {
        public static T Instantiate<T>(T prefab) where T : Component
        {
            return Object.Instantiate(prefab);
        }

        public static GameObject Instantiate(GameObject prefab)
        {
            return Object.Instantiate(prefab);
        }

        public static T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            return Object.Instantiate(prefab, position, rotation);
        }
    }
}
