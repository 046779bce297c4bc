using UnityEngine;
using UnityEngine.UI;

/* this script is an UI that manages a color meter that can visually show a current value,
 * an increase to that value, and a decrease to that value.
 */ 

public class FFD_ChangeMeter : MonoBehaviour {

    //images hold the scaled version of the colors
    public Image bottomMeter;
    public Image topMeter;

    //Started with was a color button. Did what we could to keep the stuff that existed and just made some scale work.
    public float minScale = 0.1f; //represents the img being 10% of original size
    public float maxScale = 1f; //represents the img being 100% of original size

    //the float for the current level of the meter, the float for any proposed change
    public float value;
    public float change;

    //colors used in the meters if there is an increase or decrease
    public Color baseColor;
    public Color lessColor;
    public Color moreColor;


    // Use this for initialization
    void Start () {
        SetMeter(0, 0);
    }
	
    /*all of the functions are just being specific about the value and change, there are multiple ways to call these and UpdateMeter
      SetMeter lets you input the current value and a proposed change, leaving it as 0
      ApplyChange adds in the change input
     */
    public void SetMeter(float _value) {
        SetMeter(_value, 0);
    }

    /// <summary>
    /// value is expected in 0..1 because Lerp clamps it, e.g. 0.5 gives scale 0.55 with the default
    /// 0.1 to 1.
    /// </summary>
    public void SetMeter(float _value, float _change)
    {
        value = _value;
        change = _change;
        UpdateMeter();
    }

    public void SetChange(float _change) {
        change = _change;
        UpdateMeter();
    }

    /// <summary>
    /// Commits the previewed change into value so the meter then shows it with no preview.
    /// </summary>
    public void ApplyChange() {
        value += change;
        change = 0;
        UpdateMeter();
    }
     

    //checks to see what the value of the change is, then scales images accordingly and colors adjacent
    private void UpdateMeter() {
        float height = Mathf.Lerp(minScale, maxScale, value);
        // For a rise, the larger bottom image shows the new level in moreColor behind the current
        // level.
        if (change > 0) {
            float height2 = Mathf.Lerp(minScale, maxScale, value + change);
            bottomMeter.transform.localScale = new Vector3(height2, height2, height2);
            topMeter.transform.localScale = new Vector3(height, height, height);

            bottomMeter.color = moreColor;
            topMeter.color = baseColor;
        }
        else if (change < 0) {
            float height2 = Mathf.Lerp(minScale, maxScale, value + change);
            bottomMeter.transform.localScale = new Vector3(height, height, height);
            topMeter.transform.localScale = new Vector3(height2, height2, height2);

            topMeter.color = baseColor;
            bottomMeter.color = lessColor;
        }
        else {
            topMeter.transform.localScale = new Vector3(height, height, height);
            // With no change the bottom image is scaled to zero so only the current level shows.
            bottomMeter.transform.localScale = new Vector3(0, 0, 0);
        }
    }
}
