/*
 * Notes editor that loads the character's notes when shown and writes them back when hidden.
 */
using UnityEngine;
using TMPro;

public class NotesVC : UpdatableVC
{
	[SerializeField] TMP_InputField _input;

	protected override void OnEnable()
	{
		base.OnEnable();
		_input.text = DataModel.Character.Notes;
		float canvasHeight = 628;
		_input.GetComponent<RectTransform>().sizeDelta = new Vector2(752f, canvasHeight);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// An empty field is not saved, so clearing the text keeps the previously stored notes.
		if (_input.text.Length > 0)
		{
			DataModel.Character.OverwriteNotes(_input.text);
		}
	}
}
