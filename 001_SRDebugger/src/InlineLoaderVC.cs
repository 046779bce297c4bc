/*
 * Animates a loading indicator by showing one of six frame images at a time, advancing every 0.1 s
 * through a DOTween delayed call that reschedules itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InlineLoaderVC : MonoBehaviour {
	
	[SerializeField] private System.Collections.Generic.List<Image> _frames;

	private int _frameIndex;
	private DG.Tweening.Tween _delay;
	private const int kTotalFrames = 6;

	private void OnEnable() {
		_frameIndex = 0;
		NextFrame();
	}

	private void OnDisable() {
		// Killing the pending call stops the loop; OnEnable restarts it from frame 0.
		if (_delay != null) {
			_delay.Kill();
		}
	}

	private void NextFrame() {
		for (int i = 0; i < kTotalFrames; i++) {
			_frames[i].gameObject.SetActive(_frameIndex == i);
		}
		_frameIndex++;
		if (_frameIndex == kTotalFrames) {
			_frameIndex = 0;
		}
		if (_delay != null) {
			_delay.Kill();
		}
		_delay = DG.Tweening.DOVirtual.DelayedCall(0.10f, NextFrame);
	}
}
