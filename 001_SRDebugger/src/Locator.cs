/*
 * Maps each request type to a single function that produces a response, giving callers a service
 * lookup through the lazily created shared instance L. Providers call Register with a Func<T, R>,
 * and consumers call Request with a T value and get back an R. Unregister removes the function so
 * another can later take its place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Locator
{
    private static Locator _instance;
    public static Locator L
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Locator();
            }

            return _instance;
        }
    }

    private Dictionary<Type, Delegate> _functions;

    public Locator()
    {
        _functions = new Dictionary<Type, Delegate>();
    }
    
    public R Request<T, R>(T parameter)
    {
        _functions.TryGetValue(typeof(T), out Delegate function);
        // The pattern check also fails when the function was registered with a different return
        // type, such as Func<ReqX, int> requested as long, which takes the error path.
        if (function != null && function is Func<T, R> func)
        {
            return func.Invoke(parameter);
        }
        else
        {
            Log.Error("No registered function for request: " + parameter);
            // Callers get null for reference types or zero for value types and must handle it.
            return default;
        }
    }

    // One-argument forms for the two requests some callers make without type arguments.
    public NavigationManager Request(ReqNavigationManager parameter) => Request<ReqNavigationManager, NavigationManager>(parameter);
    public IDataModel Request(ReqSharedDataModel parameter) => Request<ReqSharedDataModel, IDataModel>(parameter);

    public void Register<T, R>(Func<T, R> function)
    {
        if (_functions.ContainsKey(typeof(T)))
        {
            // A null value means the previous function was unregistered, so the slot is reused
            // instead of being reported as a conflict.
            if (_functions[typeof(T)] != null)
            {
                Log.Error("Request " + typeof(T) + " is already registered to function " + function);
            }
            else
            {
                _functions[typeof(T)] = (Func<T, R>) _functions[typeof(T)] + function;
            }
        }
        else
        {
            _functions.Add(typeof(T), function);
        }
    }

    public void Unregister<T, R>(Func<T, R> function)
    {
        if (_functions.ContainsKey(typeof(T)))
        {
            // Removing the only function leaves null under the key.
            _functions[typeof(T)] = (Func<T, R>) _functions[typeof(T)] - function;
        }
        else
        {
            Log.Error("Function is unregistering but it has never been registered: " + function);
        }
    }

    public void LogRegistered()
    {
        foreach (var pair in _functions)
        {
            Debug.Log("[REQUEST]: " + pair.Key);
            foreach (var called in pair.Value?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                Debug.Log("> Registered: " + called.Target + " @ " + called);
            }
            Debug.Log("====================");
        }
    }
}
