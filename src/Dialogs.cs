/*
 * Runs scripted dialogues. ActiveDialog picks the dialogue for a level and wave and starts a
 * coroutine that shows each message on its panel. The coroutine types each localized line letter
 * by letter with a sound and waits for a key press between lines. After each message it plays the
 * panel's exit animation, and at the end it clears dialogActive and fires the dialogue's end
 * event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SmartLocalization;

public class Dialogs : MonoBehaviour
{
    [SerializeField] DialogPanel[] panels;
    [SerializeField] ArrayDialog[] LevelsDialogs;
    [SerializeField] AudioSource audioSource;
    ArrayDialog currentArrayDialog;
    Dialog currentDialog;
    DialogPanel currentPanel;
    bool dialogActive;

    WaitForSeconds WFS = new WaitForSeconds(0.05f);
    /// <summary>
    /// These yield instructions are reused for every line. InputSubmit keeps waiting while the game
    /// is paused (timeScale 0) or no key went down this frame.
    /// </summary>
    WaitWhile InputSubmit = new WaitWhile(() => Time.timeScale == 0 || !Input.anyKeyDown);
    [SerializeField, Header("Время анимации закрытия")] WaitForSeconds WFSAnimationExit = new WaitForSeconds(0.5f);

    [System.Serializable]
    class ArrayDialog
    {
        public Dialog[] dialogs;
    }

    [System.Serializable]
    class Dialog
    {
        public int NumberWave;
        public Message[] message;
        [Header("Вызов метода по окончанию диалога")]
        public UnityEvent EndDialog;
    }

    [System.Serializable]
    class Message
    {
        [Range(0, 3)] public int NumberPanel;
        [SerializeField] public string[] Keys;
        public Sprite image;
        public string TriggerName;
    }

    [System.Serializable]
    class DialogPanel
    {
        public GameObject Panel;
        public Image Icon;
        public RectTransform PanelText;
        public Text Text;
        public Animator Animator;
        public Animator AnimatorIcon;
    }

    public void ActiveDialog(int level, int index)
    {
        // The level's dialogue set is cached on the first successful call, so later calls ignore
        // level. An out-of-range level on the first call does nothing.
        if (currentArrayDialog == null)
        {
            if (level >= 0 && level < LevelsDialogs.Length)
            {
                currentArrayDialog = LevelsDialogs[level];
            }
            else
            {
                return;
            }
        }
        // Only the first dialogue whose NumberWave equals index runs, and a wave with no match
        // starts nothing.
        for (int i = 0; i < currentArrayDialog.dialogs.Length; i++)
        {
            if (index == currentArrayDialog.dialogs[i].NumberWave)
            {
                currentDialog = currentArrayDialog.dialogs[i];
                StartCoroutine(NextDialog());
                return;
            }
        }
    }

    public bool DialogActive()
    {
        return dialogActive;
    }

    IEnumerator NextDialog()
    {
        dialogActive = true;

        for (int i = 0; i < currentDialog.message.Length; i++)
        {
            Message message = currentDialog.message[i];
            currentPanel = panels[message.NumberPanel];

            // When the message names a trigger, the icon animator is enabled and fired. Otherwise
            // it is disabled so the icon holds still.
            if (message.TriggerName != string.Empty)
            {
                currentPanel.AnimatorIcon.enabled = true;
                currentPanel.AnimatorIcon.SetTrigger(message.TriggerName);
            }
            else
            {
                currentPanel.AnimatorIcon.enabled = false;
            }
            if (message.image)
            {
                currentPanel.Icon.sprite = message.image;
            }
            currentPanel.Animator.SetTrigger("Play");

            for (int j = 0; j < message.Keys.Length; j++)
            {
                string sOriginal = LanguageManager.Instance.GetTextValue(message.Keys[j]);
                
                audioSource.Play();
                currentPanel.Text.text = string.Empty;
                // One character appears per 0.05 s of scaled time, so a 40-character line takes
                // about 2 s and stops while timeScale is 0. After each character the text panel is
                // re-centred vertically by half its height.
                for (int k = 0; k < sOriginal.Length; k++)
                {
                    currentPanel.Text.text += sOriginal[k];
                    currentPanel.PanelText.anchoredPosition = new Vector3(currentPanel.PanelText.anchoredPosition.x, (int)-currentPanel.PanelText.sizeDelta.y / 2);
                    yield return WFS;
                }
                currentPanel.Text.text += string.Format("\n <color=#E7894EFF>{0}...</color>", LanguageManager.Instance.GetTextValue("Press any key"));
                // After one physics step the panel is re-centred once more, now with the prompt
                // line added.
                yield return new WaitForFixedUpdate();
                currentPanel.PanelText.anchoredPosition = new Vector3(currentPanel.PanelText.anchoredPosition.x, (int)-currentPanel.PanelText.sizeDelta.y / 2);
                audioSource.Stop();
                yield return InputSubmit;
            }
            currentPanel.Animator.SetTrigger("Exit");
            yield return WFSAnimationExit;
        }
        dialogActive = false;

        // EndDialog runs only after every message has finished and dialogActive is already false.
        if (currentDialog.EndDialog != null)
        {
            currentDialog.EndDialog.Invoke();
        }
    }
}
