using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

public class FFD_ExpandToChild : MonoBehaviour
{
	
	public RectTransform child;
	RectTransform parent;
	
	// Start is called before the first frame update
    void Start()
    {
        parent = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Copied every frame so this rect always matches the child's size; Start must have run
        // first.
        parent.sizeDelta = child.sizeDelta;
    }
}
