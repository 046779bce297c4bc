/*
 * Runs one screen change in a fixed order. The next screen is shown and set up, then each screen
 * prepares through callbacks, then the start hooks run and the transition plays. When it ends, the
 * previous screen is told and deactivated, Cleanup runs, and the next screen's end hook lets the
 * manager know. With no next screen, the manager is told at once, with null, once the previous
 * screen is ready.
 */
using UnityEngine;

namespace TorbeLio.NavigationStack
{
	public class NavigationTransition
	{
		protected NavigationManager _sharedNavigationManager;
		protected NavigationScreen _previous;
		public ScreenID PreviousId { get; private set; }
		protected NavigationScreen _next;
		public ScreenID NextId { get; private set; }
		public System.Action<NavigationScreen> Setup { get; private set; }

		public void Launch(NavigationManager sharedNavigationManager, NavigationScreen previous, ScreenID previousId, NavigationScreen next, ScreenID nextId, System.Action<NavigationScreen> setup)
		{
			_sharedNavigationManager = sharedNavigationManager;
			_previous = previous;
            PreviousId = previousId;
			_next = next;
            NextId = nextId;
            Setup = setup;

			if (_next != null)
			{
				_next.gameObject.SetActive(true);
				ApplyTransformToNext();
                // Setup runs before PrepareForIncomingTransition, which may ready the transition
                // synchronously, so the hooks see a configured screen.
                if (setup != null)
                    setup.Invoke(_next);
				// Control continues only when the screen calls OnNextScreenReadyForTransition,
				// which may be later than this call.
				_next.PrepareForIncomingTransition(this, OnNextScreenReadyForTransition);
			}
			else
			{
				OnNextScreenReadyForTransition();
			}
        }

		protected virtual void ApplyTransformToNext()
		{ }
		
		private void OnNextScreenReadyForTransition()
		{
			if (_previous != null)
				_previous.PrepareForOutgoingTransition(this, OnPreviousScreenReadyForTransition);
			else
				OnPreviousScreenReadyForTransition();
		}

		private void OnPreviousScreenReadyForTransition()
		{
			if (_next != null)
			{
				if (_previous != null)
					_previous.OnOutgoingTransitionStarted(this);
				_next.OnIncomingTransitionStarted(this);
				PlayTransition();
			}
			else
			{
                // No start or end hooks run on this path.
                _sharedNavigationManager.OnScreenTransitionFinished(null);
			}
		}

		/// <summary>
		/// Subclasses that animate must call OnTransitionPlayed when done, or the end hooks and the
		/// manager callback never run.
		/// </summary>
		protected virtual void PlayTransition()
		{
			OnTransitionPlayed();
		}

		protected void OnTransitionPlayed()
		{
			// Unity's bool test on the object is false for null and for destroyed objects.
			if (_previous)
			{
				_previous.OnOutgoingTransitionEnded(this);
				ManagePreviousScreen();
			}
			Cleanup();
			// This runs last, after the previous screen is hidden and Cleanup is done, so the
			// manager hears of completion only then.
			_next.OnIncomingTransitionEnded(this);
		}

		protected virtual void ManagePreviousScreen()
		{
			_previous.gameObject.SetActive(false);
		}

		protected virtual void Cleanup()
		{ }
	}
}
