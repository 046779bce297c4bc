/*
 * Recolors a Selectable's Image background and its Text labels from a SelectableColorScheme
 * whenever the state reported by the subclass changes. Each frame, Update asks the subclass for
 * its state through ActualState and calls UpdateColors only when that state differs from the last
 * one, and Start runs the same check once. The pointer handlers set the pressed and hover flags at
 * once, and Invoke clears them 0.1 seconds later. Subclasses can read these flags when they work
 * out their state.
 */
using TCG_CS_Engine;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(Selectable))]
public abstract class ColoredSelectable :
	MonoBehaviour,
	IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private SelectableColorScheme	_scheme = null;
	protected SelectableColorScheme	Scheme			{ get { return _scheme; } }

	protected Selectable	Self {
		get {
			if (_selectable == null) {
				_selectable = GetComponent<Selectable>();
			}
			return _selectable;
		}
	}
	private Selectable	_selectable = null;

	private Image	Background {
		get {
			if (_background == null) {
				_background = GetComponent<Image>();
			}
			return _background;
		}
	}
	private Image	_background = null;


	[SerializeField]
	Text[]		_colorOnlyThoseLablels = null;

	/// <summary>
	/// An explicit, non-empty serialized list takes priority; otherwise every Text in the children,
	/// including inactive ones, is used. Either result is cached on first access, so Text
	/// components added later are never recolored.
	/// </summary>
	private Text[]	Labels {
		get {
			if (_labels == null) {
				if (_colorOnlyThoseLablels != null && !(_colorOnlyThoseLablels.Length == 0)) {
					_labels = _colorOnlyThoseLablels;
				} else {
					_labels = GetComponentsInChildren<Text>(true);
				}
			}
			return _labels;
		}
	}
	private Text[]	_labels = null;


	private SelectableColorScheme.SelectableState	state;

	//must be overridden by childs
	protected abstract	SelectableColorScheme.SelectableState	ActualState();


	protected virtual void	UpdateColors() {
		if (Scheme == null) {
			Debug.LogError("no color scheme assigned to this toggle: " + transform.Path());
			return;
		}
		if (state == SelectableColorScheme.SelectableState.UNDEFINED) {
			Debug.LogError("selectable should never be in undefined state: " + transform.Path());
			return;
		}
		UIColor	background = Scheme.BackgroundColor(state);
		// NOT_SET leaves the current color as it is, so a scheme can recolor only the text or only
		// the background.
		if (background != UIColor.NOT_SET) {
			Background.color = UIColorValues.Color(background);
		}
		foreach (var lbl in Labels) {
			var textColor = Scheme.TextColor(state);
			if (textColor != UIColor.NOT_SET) {
				lbl.color = UIColorValues.Color(textColor);
			}
		}
	}


	private void Start() {
		Update();
	}
	private void Update() {
		var	newState = ActualState();
		// Colors are reapplied only on a state change, so editing the scheme while the state stays
		// the same has no visible effect until the next change.
		if (newState != state) {
			state = newState;
			UpdateColors();
		}
	}


	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
		if (!Self.interactable) {
			return;
		}
		IsPressed = true;
	}
	void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
		if (!Self.interactable) {
			return;
		}
		// Invoke finds the method by its name string, so renaming ClearPressedFlag or
		// ClearPointerFlag silently stops the flags from being cleared.
		Invoke("ClearPressedFlag", 0.1f);
	}
	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
		if (!Self.interactable) {
			return;
		}
		IsPointerOver = true;
	}
	void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
		if (!Self.interactable) {
			return;
		}
		Invoke("ClearPointerFlag", 0.1f);
	}


	protected bool IsPointerOver {get; private set;} = false;

	private void ClearPointerFlag() {
		IsPointerOver = false;
	}

	protected bool IsPressed {get; private set;} = false;

	private void ClearPressedFlag() {
		IsPressed = false;
	}
}
