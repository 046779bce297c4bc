using UnityEngine;

/// <summary>
/// Signup panel v c.
/// </summary>
public class SignupPanelVC : MonoBehaviour
{
	/// <summary>
	/// Both Unity callbacks are empty, so the component has no behaviour of its own.
	/// </summary>
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
