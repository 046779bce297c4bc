/*
 * A screen that holds the login, loading and addressable download panels and lets the login panel
 * show, hide and update them.
 */
using UnityEngine;
using com.torbelio.DCS.UI;
using TorbeLio.NavigationStack;
using DataModelManager = com.torbelio.Traveller.DataManager;

public class LoginScreen : NavigationScreen
{
    [SerializeField]
    private LoginPanelVC _loginPanel;

    [SerializeField]
    private LoadingPanelVC _loadingPanel;
    
    [SerializeField]
	private AddressableDownloadPanelVC _addressableDownloadPanel;

    public override void OnIncomingTransitionStarted(NavigationTransition transition)
    {
        base.OnIncomingTransitionStarted(transition);
        // The loading panel starts hidden on every incoming transition, so it appears only when a
        // login calls ShowLoadingPanel.
        _loadingPanel.gameObject.SetActive(false);
    }

    public void ShowLoadingPanel(bool show)
    {
        _loadingPanel.gameObject.SetActive(show);
    }

    public void UpdateLoadingPercentage(float percent, string message = null)
    {
        // A null message leaves the panel's current message as it is; otherwise the message
        // replaces it.
        if(message!=null)
        {            
            _loadingPanel.ShowPercentage(percent, message);
        }
        else
        {            
            _loadingPanel.ShowPercentage(percent);
        }
    }

    public void ShowGreeting(string text)
    {
        _loadingPanel.ShowGreeting(text);
    }
	
	public void ShowAddressablesPanel(bool show, DataModelManager dm)
	{
		_addressableDownloadPanel.gameObject.SetActive(show);
		// Initialize runs even when show is false, so this call always starts a new download wait.
		_addressableDownloadPanel.Initialize(dm);        
	}
}
