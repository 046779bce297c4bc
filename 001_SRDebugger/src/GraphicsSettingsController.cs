using UnityEngine;

/// <summary>
/// The settings panel the sheet menu opens; CloseSettingsPanel on its close button hides it again.
/// </summary>
public class GraphicsSettingsController : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }
}
