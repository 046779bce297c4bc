/*
 * Slide-in personnel panel that previews the selected character. It shows either the stat sheet or
 * the notes text, chosen by two toggles. Show and Hide tween the panel's x anchor between 0 (on
 * screen) and 476 (off screen) over 0.3 s, with app input disabled until the tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using DG.Tweening;

using com.torbelio.Traveller.DataModel;

public class CharacterSelectionPersonnelPanelVC : MonoBehaviour
{
	[SerializeField] private CharacterSelectionPreviewSheetVC _sheet;
	[SerializeField] private GameObject _notes;
	[SerializeField] private ColoredToggleVC _characterSheetBtn;
	[SerializeField] private ColoredToggleVC _characterNotesBtn;
	[SerializeField] private Text _notesText;

	private void OnEnable()
	{
		// Each time the panel is enabled it jumps off screen with no tween.
		Hide(true);
	}

	public void Setup(com.torbelio.Traveller.DataModel.Character character)
	{
		_sheet.gameObject.SetActive(true);

		_sheet.Setup(character);
		_notes.SetActive(false);
		// A null Notes value is shown as empty text.
		_notesText.text = character.Notes ?? string.Empty;
	}

	public void OnPersonnelFileBtn()
	{
		// An x of exactly 0 means the panel is fully shown, so the button hides it; any other
		// position slides it in.
		if (GetComponent<RectTransform>().anchoredPosition.x == 0)
			Hide(false);
		else
			Show();
	}

	public void OnSheetNotesBtns()
	{
		// If both toggles are on, the sheet wins; if neither is on, the current view stays.
		if (_characterSheetBtn.IsOn == true)
		{
			_sheet.gameObject.SetActive(true);
			_notes.SetActive(false);
			return;
		}

		if (_characterNotesBtn.IsOn == true)
		{
			_sheet.gameObject.SetActive(false);
			_notes.SetActive(true);
		}
	}

	public void Show()
	{
		// Opening the panel always starts on the sheet view.
		_characterSheetBtn.IsOn = true;
		App.DisableInput();
		// App.EnableInput runs when the tween completes, so input stays blocked for the 0.3 s
		// slide.
		GetComponent<RectTransform>().DOAnchorPosX(0.0f, 0.3f).OnComplete(App.EnableInput);
	}

	public void Hide(bool instant)
	{
		if (instant)
		{
			GetComponent<RectTransform>().anchoredPosition = new Vector2(476.0f, 0.0f);
		}
		else
		{
			App.DisableInput();
			GetComponent<RectTransform>().DOAnchorPosX(476.0f, 0.3f).OnComplete(App.EnableInput);
		}
	}
}
