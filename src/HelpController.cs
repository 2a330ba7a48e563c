/*
 * Each frame picks the help image's sprite from the input in use: joystick first, then mouse or
 * keyboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpController : MonoBehaviour
{
    [SerializeField] private Image HelpObject;
    [SerializeField] private Sprite HelpPrefabMouse;
    [SerializeField] private Sprite HelpPrefabJoystick;
    [SerializeField] private Sprite HelpPrefabKeyboard;

    public void Update()
    {
        if (!GameManager.ActiveJoystick())
        {
            // ActiveMouse stays true until the mouse has been still for three seconds.
            if (UIManager.uiManager.ActiveMouse())
                HelpObject.sprite = HelpPrefabMouse;
            else
                HelpObject.sprite = HelpPrefabKeyboard;
        }
        else
            HelpObject.sprite = HelpPrefabJoystick;
    }
}
