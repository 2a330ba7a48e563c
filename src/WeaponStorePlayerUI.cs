/*
 * Shows one worn-item slot in the store. SetData keeps the item and shows its sprite, or IconNull
 * when the item is null. ClickButton plays a sound and asks UIMenu to open the item menu for the
 * kept item.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponStorePlayerUI : MonoBehaviour
{
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private Sprite IconNull;

    [SerializeField]
    private UIMenu _uiMenu;

    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private GameManager.Item _item;

    public GameManager.Item item { get { return _item; } private set { _item = value; } }

    public void ClickButton()
    {
        _audioSource.Play();
        _uiMenu.OpenItemMenuButton(item);
    }

    /// <summary>
    /// Задать данные объекта
    /// </summary>
    public void SetData(GameManager.Item Item)
    {
        item = Item;

        Icon.sprite = Item != null ? item.Sprite : IconNull;
    }
}
