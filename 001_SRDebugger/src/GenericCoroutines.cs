/*
 * Builds coroutines that run an action after a condition becomes true, after a delay in seconds,
 * or after a number of frames. A MonoBehaviour's StartCoroutine has to run them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class GenericCoroutines {

	public delegate bool	Condition();

	public static IEnumerator DoAfterCondition(Action action, Condition condition) {
		// If the condition is already true, the action runs in the first step without waiting.
		if (!condition()) {
			yield return new WaitUntil(() => { return condition(); });
		}
		action();
	}

	public static IEnumerator DoAfterSeconds(Action action, float seconds) {
		yield return new WaitForSeconds(seconds);
		action();
	}

	public static IEnumerator DoAfterFrames(Action action, int numFrames) {
		// A numFrames of 0 or less runs the action at once; a value of 2 waits for two
		// end-of-frame points.
		for (var framesWaited = 0; framesWaited < numFrames; framesWaited += 1) {
			yield return new WaitForEndOfFrame();
		}
		action();
	}
}
