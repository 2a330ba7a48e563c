using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the store page. Clicking it opens the item menu for its item.
/// </summary>
public class WeaponStoreUI : MonoBehaviour
{
    [SerializeField]
    private Image Icon;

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
    public void SetData(GameManager.Item Item, int count, int i)
    {
        item = Item;
        Icon.sprite = item.Sprite;
    }
}
