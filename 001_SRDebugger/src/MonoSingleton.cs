/*
 * Gives a MonoBehaviour subclass one shared instance. Instance returns the registered one; if
 * there is none, it finds one in the scene or creates a new game object named after the type.
 * Awake registers the first instance and destroys the game objects of later ones. OnDestroy clears
 * the reference.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;
    public static T Instance 
    {
        get
        {
            if (_instance == null)
            {
                // try to find an instance in the scene
                _instance = FindObjectOfType<T>();
                // instantiate the script if it doesn't exist in the scene
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject();
                    _instance = singletonObject.AddComponent<T>();
                    singletonObject.name = typeof(T).ToString();
                }
            }
            return _instance;
        }
    }

    protected void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }
}
