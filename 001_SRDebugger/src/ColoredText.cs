/*
 * Colors an Image background and its child Text labels from a TextColorScheme, depending on
 * whether the single label has text. Start resets the state to UNDEFINED and calls Update. Update
 * reapplies colors only when the result of WhatState differs from the stored state.
 */
using TCG_CS_Engine;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Image))]
public class ColoredText : MonoBehaviour {
	[SerializeField]
	private TextColorScheme	_scheme = null;
	protected TextColorScheme	Scheme			{ get { return _scheme; } }

	private Image	Background {
		get {
			if (_background == null) {
				_background = GetComponent<Image>();
			}
			return _background;
		}
	}
	private Image	_background = null;

	protected Text[]	Labels {
		get {
			if (_labels == null) {
				_labels = GetComponentsInChildren<Text>(true);
			}
			return _labels;
		}
	}
	private Text[]	_labels = null;

	/// <summary>
	/// This throws if the object has no Text children.
	/// </summary>
	public Text		FirstLabel		{ get { return Labels[0]; } }

	protected TextColorScheme.LabelState	state		{ get; private set; } = TextColorScheme.LabelState.UNDEFINED;


	private void Start() {
		if (Scheme == null) {
			Debug.LogError("there is no Scheme set on: " + transform.Path());
		}
		state = TextColorScheme.LabelState.UNDEFINED;
		Update();
	}
	private void Update() {
		var newState = WhatState();
		if (newState != state) {
			state = newState;
			UpdateColors();
		}
	}


	/// <summary>
	/// Exactly one label is required. Zero or several labels give UNDEFINED, which matches the
	/// state Start sets, so no colors are applied at all. Null or empty text gives NO_TEXT.
	/// </summary>
	protected virtual TextColorScheme.LabelState	WhatState() {
		if (Labels.Length != 1) {
			Debug.LogError("");
			return TextColorScheme.LabelState.UNDEFINED;
		}
		if (string.IsNullOrEmpty(Labels[0].text)) {
			return TextColorScheme.LabelState.NO_TEXT;
		}
		return TextColorScheme.LabelState.STANDARD;
	}


	protected virtual void	UpdateColors() {
		if (Background != null) {
			UIColor background = Scheme.BackgroundColor(state);
			// Unlike ColoredSelectable, a missing color here is logged as an error rather than
			// skipped.
			if (background == UIColor.NOT_SET) {
				Debug.LogError("TextColorScheme ImageText not set for state" + state.ToString() + " on " + transform.Path());
			} else {
				Background.color = UIColorValues.Color(background);
			}
		}
		foreach (var lbl in Labels) {
			UIColor textColor = Scheme.TextColor(state);
			if (textColor == UIColor.NOT_SET) {
				Debug.LogError("TextColorScheme TextColor not set for state: " + state.ToString() + " on " + transform.Path());
			} else {
				lbl.color = UIColorValues.Color(textColor);
			}
		}
	}
}
