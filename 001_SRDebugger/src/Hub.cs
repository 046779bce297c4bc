/*
 * Routes messages by their static type to subscriber callbacks through a lazily created shared
 * instance H. Subscribe and Unsubscribe add or remove Action<T> delegates in one dictionary entry
 * per message type. Send and SendToTheLatest look that entry up and invoke it, logging a warning
 * when verbose logging is on and nobody listens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Hub
{
    private static Hub _defaultHub;

    /// <summary>
    /// One multicast delegate per message type, always an Action&lt;T&gt; for its key T, which the
    /// casts below rely on. Removing the last subscriber leaves the key with a null value rather
    /// than deleting it.
    /// </summary>
    private Dictionary<Type, Delegate> _actions;

    private bool _verboseLog = false;
    private bool _invertMessageOrder = false;
    public static Hub H
    {
        get
        {
            if (_defaultHub == null)
            {
                _defaultHub = new Hub();
            }

            return _defaultHub;
        }
    }

    public Hub()
    {
        _actions = new Dictionary<Type, Delegate>();
    }

    public void Send<T>(T message)
    {
        _actions.TryGetValue(typeof(T), out Delegate action);
        if (action != null)
        {
            if (_invertMessageOrder)
            {
                // Reversed order calls the newest subscriber first; subscriptions A then B run B,
                // then A.
                foreach (var multiDelegate in action.GetInvocationList().Reverse())
                {
                    (multiDelegate as Action<T>)(message);
                }
            }
            else
            {
                (action as Action<T>)(message);
            }
        }
        else if(_verboseLog)
        {
            Log.Warning("No subscribers for " + message);
        }
    }
    
    /// <summary>
    /// Only the most recently subscribed handler receives the message, and earlier ones are
    /// skipped.
    /// </summary>
    public void SendToTheLatest<T>(T message)
    {
        _actions.TryGetValue(typeof(T), out Delegate action);
        if (action != null)
        {
            ((Action<T>) action.GetInvocationList().Last()).Invoke(message);
        }
        else if(_verboseLog)
        {
            Log.Warning("No subscribers for " + message);
        }
    }

    public void Subscribe<T>(Action<T> action)
    {
        if (_actions.ContainsKey(typeof(T)))
        {
            // Delegate combination keeps duplicates, so subscribing the same handler twice makes
            // each Send call it twice.
            _actions[typeof(T)] = (Action<T>) _actions[typeof(T)] + action;
        }
        else
        {
            _actions.Add(typeof(T), action);
        }
    }

    public void Unsubscribe<T>(Action<T> action)
    {
        if (_actions.ContainsKey(typeof(T)))
        {
            _actions[typeof(T)] = (Action<T>) _actions[typeof(T)] - action;
        }
        else if (_verboseLog)
        {
            Log.Error("Action is unsubscribing but it has never been subscribed: " + action);
        }
    }

    public void LogSubscribed()
    {
        foreach (var pair in _actions)
        {
            Debug.Log("[MESSAGE]: " + pair.Key);
            foreach (var called in pair.Value?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                Debug.Log("> Subscribed: " + called.Target + " @ " + called);
            }
            Debug.Log("====================");
        }
    }
}
