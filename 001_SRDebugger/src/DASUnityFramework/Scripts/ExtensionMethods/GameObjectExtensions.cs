using UnityEngine;

namespace DASUnityFramework.Scripts.ExtensionMethods
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Zeroes the local position and rotation and sets the local scale to one.
        /// </summary>
        public static void Reset(this Transform self)
        {
            self.localPosition = Vector3.zero;
            self.localRotation = Quaternion.identity;
            self.localScale = Vector3.one;
        }

        /// <summary>
        /// Puts the object and all its children, active or not, on the layer.
        /// </summary>
        public static void SetLayerRecursively(this GameObject self, int layer)
        {
            self.layer = layer;
            foreach (Transform child in self.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }
    }
}
