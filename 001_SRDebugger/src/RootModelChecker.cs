using UnityEngine;

// check in all scenes for app root
[DefaultExecutionOrder(-4)]
public class RootModelChecker : MonoBehaviour
{
    /// <summary>
    /// This runs before most Awake calls. App is added only if this object lacks one and no
    /// instance exists. In every other case the whole object is destroyed.
    /// </summary>
    void Awake()
    {
        if (!GetComponent<App>() && MonoSingleton<App>.Instance == null)
        {
            gameObject.AddComponent<App>();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
