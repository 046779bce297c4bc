using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar for used versus total; -1/-1 and 0/0 are treated as special cases.
/// </summary>
public class Computer_Bandwidth_Display : MonoBehaviour
{
    public Text textLink;

    public RectTransform bar; //reference to the AMMO display bar Rect

    // Start is called before the first frame update
    void Start(){
        
    }

    public void SetValue(int _value, int _Max)
    {
        // -1/-1 means unlimited and shows a full bar.
        if(_value == -1 && _Max == -1)
        {
            Debug.Log("Infinite Ammo!");
            textLink.text = "INFINITE";
            bar.localScale = Vector3.one; //Have display get full
            return;
        }
        else if(_value == 0 && _Max == 0)
        {
            Debug.Log("No ammo loaded!");
            textLink.text = "Unloaded";
            // Scaling all axes to zero hides the bar completely.
            bar.localScale = Vector3.zero; //empty ammo display
            return;
        }

        Debug.Log("Bandwidth Levels: " + _value.ToString() + "/" + _Max.ToString());
        textLink.text = _value.ToString() + "/" + _Max.ToString();
        Vector3 newScale = Vector3.one;
        // A max below 1 shows a full bar, which also avoids dividing by zero.
        if( _Max < 1 )
        {
            newScale.x = 1f;
        }
        else
        {
            // Example: 3 of 4 gives x = 0.75. A value above max gives a scale above 1.
            newScale.x = ((float)_value) / _Max;
        }

        bar.localScale = newScale;
    }
}
