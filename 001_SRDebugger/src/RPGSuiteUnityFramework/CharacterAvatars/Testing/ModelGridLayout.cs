using UnityEngine;

namespace RPGSuiteCharacterAvatars.Testing
{
    /// <summary>
    /// Lays its children out row by row on a grid in its local x/z plane, every frame, so models
    /// added or reset at any time take their cell.
    /// </summary>
    public class ModelGridLayout : MonoBehaviour
    {
        public int columns = 4;
        public Vector2 spacing = new Vector2(2f, 2f);

        void LateUpdate()
        {
            int perRow = Mathf.Max(1, columns);
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).localPosition = new Vector3(i % perRow * spacing.x, 0f, -(i / perRow) * spacing.y);
            }
        }
    }
}
