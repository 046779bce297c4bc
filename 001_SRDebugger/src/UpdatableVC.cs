/*
 * Base view controller that redraws through UpdateView when enabled and whenever a
 * MsgDataModelWasUpdated message arrives while enabled, and lazily resolves the shared data model
 * and navigation manager through Locator.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdatableVC : MonoBehaviour {

	#region Fields

	public bool IS_WEB_GL
	{
		get { return false; }
	}

	protected IDataModel DataModel {
		get {
			if(_dataModel == null) {
				// Resolved on first use and kept; a null result is requested again on the next
				// read.
				_dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
			} 
			return _dataModel;
		}
	}

	protected NavigationManager NavManager {
		get {
			if(_navManager == null) {
				_navManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
			} 
			return _navManager;
		}
	}

	bool _subscribed;
	IDataModel _dataModel;	
	NavigationManager _navManager;		
	UpdatableVC[] _children;
	UpdatableVC[] Children {
		get {
			if(_children == null) {
				// Includes inactive children and this object itself, cached after the first read.
				_children = GetComponentsInChildren<UpdatableVC>(true);
			}
			return _children;
		}
	}

	#endregion

	#region Overrides

	protected virtual void Awake ()
	{
		_subscribed = false;
	}

	protected virtual void OnEnable ()
	{
		// The flag stops a second subscription when OnEnable runs again without OnDisable in
		// between.
		if(!_subscribed) {
			_subscribed = true;
			Hub.H.Subscribe<MsgDataModelWasUpdated>(OnDataModelWasUpdated);
		}
		UpdateView();
	}

	protected virtual void OnDisable() {
		_subscribed = false;
		Hub.H.Unsubscribe<MsgDataModelWasUpdated>(OnDataModelWasUpdated);
	}

	private void OnDataModelWasUpdated (MsgDataModelWasUpdated msg) {
		UpdateView();
	}

	#endregion
			
	public virtual void UpdateView () {}
}
