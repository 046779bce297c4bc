/*
 * A floating copy of an attribute row. Setup copies the source's position, type and texts, Update
 * moves it to the mouse each frame, and Drop posts MsgDraggableAttributeWasDropped through the Hub
 * and hides it.
 */
using UnityEngine;

public class DraggableAttributeVC : MonoBehaviour
{
    public Attr Type;
    [SerializeField] private UnityEngine.UI.Text _abbreviature;
    [SerializeField] private UnityEngine.UI.Text _value;
    [SerializeField] private UnityEngine.UI.Text _modifier;

    public void Setup(AttributeVC source)
    {
        transform.position = source.transform.position;
        Type = source.Type;
        _abbreviature.text = source.Abbreviature.text;
        _value.text = source.Value.text;
        _modifier.text = source.Modifier.text;
    }

    private void Update()
    {
        transform.position = Input.mousePosition;
    }

    public void Drop()
    {
        // Sent before deactivation, so listeners see the copy where it was released.
        Hub.H.Send(new MsgDraggableAttributeWasDropped(this));
        gameObject.SetActive(false);
    }
}
