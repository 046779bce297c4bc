/*
 * Base class for screens in the navigation stack. It finds the NavigationManager on first use and
 * supplies default transition hooks. The default prepare hooks call their callback at once, so the
 * transition is not held back. The incoming-ended hook reports completion to the manager.
 */
using UnityEngine;
using UIAGERTHRUST.Audio;

namespace TorbeLio.NavigationStack
{
	public class NavigationScreen : MonoBehaviour
	{
		private NavigationManager m_navigationManager;
	    protected NavigationManager navigationManager
	    {
	        get
	        {
	            // The manager is looked up through the locator first and then by a scene search;
	            // once found it is cached.
	            if (m_navigationManager == null)
	                m_navigationManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
	            if (m_navigationManager == null)
	                m_navigationManager = FindObjectOfType<NavigationManager>();
	            return m_navigationManager;
	        }
	    }

	    protected virtual void Awake()
	    { }

		/// <summary>
		/// Plays a tap sound and then goes up one screen in the stack.
		/// </summary>
		protected virtual void OnBackBtn()
        {
			Hub.H.Send(new MsgPlaySound(ClipID.UiTap));
			navigationManager.GoUp();
        }
		
		public virtual void PrepareForOutgoingTransition(NavigationTransition transition, System.Action onReadyForTransition)
		{
			onReadyForTransition.Invoke();
		}
		public virtual void OnOutgoingTransitionStarted(NavigationTransition transition)
		{ }
		public virtual void OnOutgoingTransitionEnded(NavigationTransition transition)
		{ }
		public virtual void PrepareForIncomingTransition(NavigationTransition transition, System.Action onReadyForTransition)
		{
			onReadyForTransition.Invoke();
		}
		public virtual void OnIncomingTransitionStarted(NavigationTransition transition)
		{ }
		/// <summary>
		/// Overrides must call this base method, or the manager is never told the transition
		/// finished.
		/// </summary>
		public virtual void OnIncomingTransitionEnded(NavigationTransition transition)
		{
			navigationManager.OnScreenTransitionFinished(this);
		}
	}
}
