/*
 * Moves keyboard focus with Tab: the selected UI element's downward navigation neighbour becomes
 * selected, and an input field there is also clicked so it starts editing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class NavigationController : MonoBehaviour
{
    //ログインのTabフォーカス操作

    EventSystem system;

    void Start()
    {
        system = EventSystem.current;    
    }

    void Update()
    {
        // Does nothing when nothing is selected or the selected object has no Selectable
        // component.
        if(Input.GetKeyDown(KeyCode.Tab) && system.currentSelectedGameObject != null && system.currentSelectedGameObject.GetComponent<Selectable>() != null)
        {
            Selectable next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();

            if(next != null)//系統が残っているかどうか
            {
                InputField inputField = next.GetComponent<InputField>();
                if(inputField != null)//次がInputFieldか
                {
                    // A simulated pointer click puts the field straight into edit mode, which
                    // selection alone would not do.
                    inputField.OnPointerClick(new PointerEventData(system));//Clickしたのと同様  
                }

                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
            }
        }
    }
}
