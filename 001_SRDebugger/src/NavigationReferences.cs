using System.Collections.Generic;
using UnityEngine;
using TorbeLio.NavigationStack;

// implementing class should be a component of a scene object, which will know what screens it has
//  (this info is not available in previous, and future, versions of scheme)
public class NavigationReferences : MonoBehaviour
{
    public ScreenID DefaultScreenId;

    protected Dictionary<ScreenID, NavigationScreen> _screens;

    private void Awake()
    {
        _screens = new Dictionary<ScreenID, NavigationScreen>();

        // Subclasses fill _screens here; the base adds none, so the default lookup below logs an
        // error for it.
        AddScreens();
        
        // turn off after init
        ScreenFromId(DefaultScreenId)?.gameObject.SetActive(false);
        
        if (DefaultScreenId == default(ScreenID))
        {
            Log.Error("No default screen ID!");
        }
    }
    
    protected virtual void AddScreens()
    {
    }

    public NavigationScreen ScreenFromId(ScreenID id)
    {
        // The zero value means unset and is an error; None is a valid "no screen" and quietly
        // returns null.
        if (id == default(ScreenID))
        {
            Log.Error("Wrong screen ID!");
            return null;
        }

        if (id == ScreenID.None)
        {
            return null;
        }

        if (_screens.ContainsKey(id))
        {
            return _screens[id];
        }

        Log.Error("No screen '" + id + "' in dictionary!");
        return null;
    }

    public ScreenID IdFromScreen(NavigationScreen screen)
    {
        foreach (KeyValuePair<ScreenID, NavigationScreen> kvp in _screens)
        {
            if (kvp.Value == screen)
            {
                return kvp.Key;
            }
        }

        // Error is returned for a screen not in this scene, including null.
        return ScreenID.Error;
    }
}
