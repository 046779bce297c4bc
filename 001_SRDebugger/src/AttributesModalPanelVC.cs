/*
 * Builds one editable row per attribute by cloning a hidden template row. The character's own
 * attributes come first, then each optional attribute the character lacks. UpdateView rebuilds the
 * rows when the expected row count no longer matches. Save makes each row write its pending edits
 * into the model, then sends one update message.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttributesModalPanelVC : UpdatableVC
{
    [SerializeField] EditableAttributeVC templateAttributeVC;
    List<EditableAttributeVC> attrFields = new List<EditableAttributeVC>();

    protected override void Awake() {
        base.Awake();
        // The template stays hidden while each clone is activated on its own, so only real rows
        // are visible.
        templateAttributeVC.gameObject.SetActive(false);
        PopulateList();
    }

    public override void UpdateView() {
        base.UpdateView();

        //if someone changes this Model from any other screen
        // (a row for each attribute, plus one for each optional attribute the character lacks)
        int rows = DataModel.Character.Attributes().Count + AttributeDM.OptionalAttributes().Count(attr => DataModel.Character.FindAttribute(attr) == null);
        // Only the count is compared. For example, 6 attributes plus 2 missing optional ones
        // expect 8 rows.
        if (rows != attrFields.Count) {
            PopulateList();
        }
    }

    private void PopulateList() {
        // Old clones are destroyed before the list is cleared. The template is never added to this
        // list, so it survives.
        foreach (EditableAttributeVC editable in attrFields) {
            Destroy(editable.gameObject);
        }
        attrFields.Clear();

        // Clones are placed beside the template in its parent.
        Transform container = templateAttributeVC.transform.parent;
        List<AttributeDM> atribs = DataModel.Character.Attributes();
        List<Attr> attribTypes = new List<Attr>();
        foreach (AttributeDM attribute in atribs) {
            attribTypes.Add(attribute.Type);
        }

        // Optional types the character already has are skipped, so no type gets two rows.
        foreach (Attr attr in AttributeDM.OptionalAttributes()) {
            if (!attribTypes.Contains(attr)) {
                attribTypes.Add(attr);
            }
        }

        foreach (Attr attr in attribTypes) {
            EditableAttributeVC attributeVC = Instantiate(templateAttributeVC, container);
            attributeVC.Setup(attr);
            attributeVC.gameObject.SetActive(true);
            attrFields.Add(attributeVC);
        }
    }

    public void Save() {
        foreach (EditableAttributeVC editable in attrFields) {
            editable.Save();
        }

        // Sent once, after every row has saved.
        DataModel.Character.ForceModelUpdatedMessage();
    }
}
