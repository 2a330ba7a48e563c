/*
 * Builds a localized string as Before, then the text stored under Key, then After, and passes it
 * to a serialized UnityEvent. It does this once in Awake and again each time the language manager
 * reports a change.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;

public class Language : MonoBehaviour
{
    [SerializeField]
    public string Before;
    [SerializeField]
    public string Key;
    [SerializeField]
    public string After;
    [SerializeField]
    private EventLanguageText languageText;

    [System.Serializable]
    private class EventLanguageText : UnityEvent<string>{}

    private void Awake()
    {
        if (!LanguageManager.Instance)
        {
            // With no language manager the component removes itself, and OnDestroy then has
            // nothing to unsubscribe.
            Destroy(this);
            return;
        }
        languageText.Invoke(Before + LanguageManager.Instance.GetTextValue(Key) + After);
        LanguageManager.Instance.OnChangeLanguage += NewLanguage;
    }

    public void NewLanguage(LanguageManager languageManager)
    {
        languageText.Invoke(Before + languageManager.GetTextValue(Key) + After);
    }
    /// <summary>
    /// This overload reads the current manager instance, for callers without a manager reference.
    /// </summary>
    public void NewLanguage()
    {
        languageText.Invoke(Before + LanguageManager.Instance.GetTextValue(Key) + After);
     
    }

    private void OnDestroy()
    {
        if (LanguageManager.Instance)
        {
            // Unsubscribing stops the manager from calling into a destroyed component.
            LanguageManager.Instance.OnChangeLanguage -= NewLanguage;
        }
    }
}
