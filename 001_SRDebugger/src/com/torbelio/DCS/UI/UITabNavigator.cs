/*
 * Moves UI selection with the keyboard: Tab goes to the selectable below, and Shift+Tab to the one
 * above. When nothing is selected or no neighbor exists, selection jumps to the first entry of
 * `Selectable.allSelectables`. An input field target also receives a synthetic pointer click
 * before it is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	/// <summary>UI Tab Navigator for page-less setup  </summary>
	/// <remarks>For pages, implement tab navigation individually for each page.</remarks> 
	[RequireComponent(typeof(EventSystem))]
	public class UITabNavigator : MonoBehaviour
	{

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Tab))
			{
				var next = FindNextSelectable();
				if (next != null)
				{

					var inputfield = next.GetComponent<InputField>();
					if (inputfield != null)
					{
						// Sends the same click event a pointer would, so that the field reacts as
						// if clicked.
						inputfield.OnPointerClick(new PointerEventData(EventSystem.current));
					}
					EventSystem.current.SetSelectedGameObject(next.gameObject);
				}
				else
				{ // no next selectable, go to first
					next = Selectable.allSelectables[0];
					EventSystem.current.SetSelectedGameObject(next.gameObject);
				}
			}
		}


		private Selectable FindNextSelectable()
		{

			if (EventSystem.current.currentSelectedGameObject == null)
			{
				return null;
			}

			// Either Shift key reverses the direction.
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				return EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
			}
			else

				return EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
		}
	}
}
