using UnityEngine;

/// <summary>
/// Has no behaviour at present.
/// </summary>
public class FFD_GUI_Colors : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
