/*
 * Shows one row for each enabled attribute of the current character, cloning a hidden template row
 * under the template's own parent, and rebuilds the rows on Awake and on each UpdateView. While
 * enabled it answers ReqAttributeList requests through the Locator with itself, so other code can
 * reach the list, set a pointer callback on its rows and switch them into drag mode. A cover image
 * takes pointer hits whenever dragging is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries no data; its type alone is the key under which the list answers Locator requests.
/// </summary>
public class ReqAttributeList
{
    
}
public class AttributeListVC : UpdatableVC
{
    [SerializeField] private Image _cover;
	[SerializeField] private AttributeVC attrViewTemplate;
	private List<AttributeVC> AttributesVCs = new List<AttributeVC>();

	protected override void Awake()
    {
        base.Awake();
        // The template stays hidden, so only its clones appear as rows.
        attrViewTemplate.gameObject.SetActive(false);
        RepopulateList();
    }

    private void RepopulateList()
    {
        // Old clones are destroyed before new ones are made, so repeated updates never stack rows.
        foreach (AttributeVC attributeVC in AttributesVCs)
            Destroy(attributeVC.gameObject);
        AttributesVCs.Clear();
        foreach (AttributeDM attributeDM in DataModel.Character.Attributes())
        {
            if (!attributeDM.IsEnabled) continue;
            AttributeVC attribute = Instantiate(attrViewTemplate, attrViewTemplate.transform.parent);
            attribute.gameObject.SetActive(true);
            attribute.Setup(attributeDM.Type);
            AttributesVCs.Add(attribute);
        }
    }
    public override void UpdateView()
    {
        base.UpdateView();
        RepopulateList();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        _cover.raycastTarget = true;
        Locator.L.Register<ReqAttributeList, AttributeListVC>(new Func<ReqAttributeList, AttributeListVC>(OnAttributeListRequest));
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Locator.L.Unregister<ReqAttributeList, AttributeListVC>(new Func<ReqAttributeList, AttributeListVC>(OnAttributeListRequest));
    }

    private AttributeListVC OnAttributeListRequest(ReqAttributeList req)
    {
        return this;
    }

	/// <summary>
	/// Only rows that exist now get the callback; rows made by a later RepopulateList start without
	/// one, and with dragging off.
	/// </summary>
	public void SetOnPointerDownCallback(Action<bool> callback)
	{
		foreach (AttributeVC attributeVC in AttributesVCs)
		{
			attributeVC.OnPointerDownCallback = callback;
		}
	}

	public void EnableDraggableAttributes(bool enable)
	{
		_cover.raycastTarget = !enable;
		foreach (AttributeVC attributeVC in AttributesVCs)
		{
			attributeVC.EnableDragging(enable);
		}
	}

	public void OnShowAttributeModalBtn()
	{
		NavManager.ShowModalWindow(ModalID.ATTRIBUTES, null, ModalWindowMode.NEXT);
	}
}
