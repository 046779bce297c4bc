/*
 * Declares a MonoBehaviour whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class DamageModalWindow : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
