/*
 * Reports the joystick flag that SetActiveJoystick refreshes every two seconds.
 */
using System.Xml.Serialization;
using SmartLocalization;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    public static bool ActiveJoystick()
    {
        return activeJoystick;
    }
}
