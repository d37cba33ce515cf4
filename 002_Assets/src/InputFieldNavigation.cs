/*
 * Moves keyboard focus with Tab from this object, while it is selected, to the next Selectable
 * below or above it in the UI navigation, as chosen by Direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class InputFieldNavigation : MonoBehaviour
{
	public enum NavigationDirection { Down, Up };
	public NavigationDirection Direction;
	EventSystem system;
	void Start()
	{
		this.system = EventSystem.current;
	}
    
    public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Tab) && system.currentSelectedGameObject == this.gameObject)
		{
			Selectable next = null;
			if (this.Direction == NavigationDirection.Down)
			{
				next = this.system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
			}
			else
			{
				next = this.system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
			}

			if (next != null)
			{

                system.SetSelectedGameObject(next.gameObject);
                next.Select();

                InputField inputfield = next as InputField;

				if (inputfield != null)
				{
					// A synthetic pointer click makes a newly selected InputField start editing,
					// as if it had been clicked.
					inputfield.OnPointerClick(new PointerEventData(system));
				}
			}
		}
	}
}
