/*
 * Tracks which of several buttons is chosen. The button and name overloads find the first match in
 * options and pass its position to the integer overload, which stores it, selects that button and
 * raises onSelectionChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ClickSet : MonoBehaviour
{
    /// <summary>
    /// A value of -1 means nothing is chosen yet, so Awake picks option 0.
    /// </summary>
    public int index = -1;
    public Button[] options;
    [SerializeField]
    public ItemClickEvent onSelectionChanged;

    private void Awake()
    {
        if(index == -1)
        {
            SetIndex(0);
        }
    }

    public void SetIndex(Button _button)
    {
        Debug.Log("Clicked: " + _button.name);

        for (int i = 0; i < options.Length; i++)
        {
            // If nothing matches, index stays unchanged and no event fires.
            if (options[i].Equals(_button))
            {
                SetIndex(i);
                return;
            }
        }
    }

    public void SetIndex(string _name)
    {
        Debug.Log("Clicked: " + _name);

        for (int i = 0; i < options.Length; i++)
        {
            if (options[i].name == _name)
            {
                SetIndex(i);
                return;
            }
        }
    }

    /// <summary>
    /// The value must lie within 0 to options.Length - 1, or reading options[index] fails.
    /// </summary>
    public void SetIndex(int _index)
    {
        Debug.Log("Clicked: " + _index);

        index = _index;

        for (int i = 0; i < options.Length; i++)
        {
            if(index == i)
            {
                options[i].Select();
            }
        }

        onSelectionChanged.Invoke(index, options[index].name);
    }

    /// <summary>
    /// Serializable lets the Inspector show and wire this two-argument event.
    /// </summary>
    [System.Serializable]
    public class ItemClickEvent : UnityEvent<int, string>
    {

    }
}
