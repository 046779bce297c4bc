/*
 * Slides one panel out and another in horizontally with DOTween; Setup must name both panels
 * before Launch, and user input stays disabled until the incoming panel arrives.
 */
using DG.Tweening;
using UnityEngine;

public class PanelTransition {
	#region Fields
	public float VisiblePosition;

	private RectTransform _prevPanel;
	private RectTransform _nextPanel;
	#endregion

	public PanelTransition(MonoBehaviour visiblePanel) {
		VisiblePosition = visiblePanel.GetComponent<RectTransform>().localPosition.x;
	}

	public void Setup (MonoBehaviour prevPanel, MonoBehaviour nextPanel) {
		_prevPanel = prevPanel.GetComponent<RectTransform>();
		_nextPanel = nextPanel.GetComponent<RectTransform>();
	}
	
	public void Launch (bool forward = true) {
		App.DisableInput();

		// The off-screen distance is 1.1 times the incoming width: at 400 wide, a forward launch
		// starts the next panel at +440 and sends the previous one to -440, both over 0.2 s.
		float offset = _nextPanel.rect.width * 1.1f;

		float startPosition = forward ? offset : -offset;
		float endPosition = forward ? -offset : offset;
		X_GameObject.SetLocalPositionX(_nextPanel, startPosition);
		_nextPanel.gameObject.SetActive(true);
		_prevPanel.DOLocalMoveX(endPosition, 0.2f);
		_nextPanel.DOLocalMoveX(VisiblePosition, 0.2f).OnComplete(OnCompleted);
	}		

	private void OnCompleted() {
		_prevPanel.gameObject.SetActive(false);
		App.EnableInput();
	}
}
