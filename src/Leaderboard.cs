/*
 * Fills a leaderboard list from Steam entries, reusing rows already in waeponUIInventory, cloning
 * the row template for extra entries and hiding leftover rows. Awake starts a fill in a coroutine
 * when the game manager already holds entries, and each uploadLeaderBoard event starts another.
 * For each row it requests the large avatar. avatarInt is shared by the coroutine and the
 * AvatarImageLoaded_t callback: the coroutine waits frame by frame while it is -1, and the
 * callback stores the handle once Steam has loaded the image. SetIconSprite then turns that handle
 * into a sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class Leaderboard : MonoBehaviour
{
    [SerializeField]
    private LeaderboardUI waeponUIInventoryPrefab;
    private GameObject waeponUIInventoryPrefabObj;
    [SerializeField]
    private RectTransform RectTransformInventoryContent;
    [SerializeField]
    private List<LeaderboardUI> waeponUIInventory;

    private Callback<AvatarImageLoaded_t> m_AvatarImageLoaded_t;
    private int avatarInt;

    private void OnEnable()
    {

    }

    private void Awake()
    {

        if (SteamManager.Initialized)
        {
            // The callback is registered only when Steam is initialized, which is also the only
            // case where LoadUser does any work.
            m_AvatarImageLoaded_t = Callback<AvatarImageLoaded_t>.Create(NewIconAvatarInt);

        }
        waeponUIInventoryPrefabObj = waeponUIInventoryPrefab.gameObject;
        if (GameManager.gameManager.GetLeaderboarInitialized())
        {
            StartCoroutine(LoadUser(GameManager.gameManager.GetListEntriesLeaderboard()));
        }

        GameManager.gameManager.uploadLeaderBoard += UploadInventory;
    }

    /// <summary>
    /// A call made while an earlier fill is still waiting starts a second coroutine that shares
    /// avatarInt and the row list.
    /// </summary>
    public void UploadInventory(List<LeaderboardEntry_t> ListEntriesLeaderboard)
    {
        StartCoroutine(LoadUser(ListEntriesLeaderboard));
    }

    private void OnDestroy()
    {
        GameManager.gameManager.uploadLeaderBoard -= UploadInventory;
    }
    private void NewIconAvatarInt(AvatarImageLoaded_t pCallback)
    {
        avatarInt = pCallback.m_iImage;
    }

    private IEnumerator LoadUser(List<LeaderboardEntry_t> ListEntriesLeaderboard)
    {
        if (SteamManager.Initialized)
        {
            // The template is active during the fill so its clones start active, and it is
            // switched off again at the end.
            waeponUIInventoryPrefabObj.SetActive(true);
            for (int i = 0; i < ListEntriesLeaderboard.Count; ++i)
            {
                Debug.Log(i);
                if (i < waeponUIInventory.Count)
                {
                    waeponUIInventory[i].gameObject.SetActive(true);
                    Debug.Log("__0_0");
                    waeponUIInventory[i].SetData(i, ListEntriesLeaderboard[i]);
                    avatarInt = SteamFriends.GetLargeFriendAvatar(ListEntriesLeaderboard[i].m_steamIDUser);

                    // -1 means the avatar is still loading, 0 means there is none, and a positive
                    // value is an image handle.
                    while (avatarInt == -1)
                    {
                        yield return null;
                    }
                    if (avatarInt > 0)
                    {
                        SetIconSprite(ref waeponUIInventory[i].Icon);
                    }


                }
                else
                {
                    // The clone is parented to the content; SetData overwrites its anchored
                    // position.
                    GameObject ob = Instantiate(waeponUIInventoryPrefabObj, RectTransformInventoryContent.anchoredPosition, RectTransformInventoryContent.localRotation, RectTransformInventoryContent);
                    LeaderboardUI lui = ob.GetComponent<LeaderboardUI>();
                    waeponUIInventory.Add(lui);
                    Debug.Log("__0");
                    lui.SetData(i, ListEntriesLeaderboard[i]);
                    avatarInt = SteamFriends.GetLargeFriendAvatar(ListEntriesLeaderboard[i].m_steamIDUser);

                    while (avatarInt == -1)
                    {
                        yield return null;
                    }
                    if(avatarInt > 0)
                    {
                        SetIconSprite(ref lui.Icon);
                    }
                }
            }
            // Example: 3 entries and 5 rows hide rows 3 and 4.
            for (int c = ListEntriesLeaderboard.Count; c < waeponUIInventory.Count; c++)
            {
                waeponUIInventory[c].gameObject.SetActive(false);
            }
            waeponUIInventoryPrefabObj.SetActive(false);

        }
    }
    /// <summary>
    /// Copies the RGBA pixels of the avatarInt image into a new texture and assigns it as the
    /// sprite of the passed Image.
    /// </summary>
    private void SetIconSprite(ref Image image)
    {
        Debug.Log("__1");
        SteamUtils.GetImageSize(avatarInt, out uint Width, out uint Height);
        if (Width > 0 && Height > 0)
        {
            // Four bytes per pixel: a 64 by 64 avatar needs 16384 bytes, the size
            // LoadRawTextureData expects for RGBA32.
            byte[] Image = new byte[4 * (int)Width * (int)Height];

            SteamUtils.GetImageRGBA(avatarInt, Image, 4 * (int)Width * (int)Height);

            Texture2D texture = new Texture2D((int)Width, (int)Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(Image);
            texture.Apply();

            // The sprite covers the whole avatar, Width by Height.
            image.sprite = Sprite.Create(texture, new Rect(0f, 0f, Width, Height), new Vector2(0.5f, 0.5f));
        }
        Debug.Log("__2");
    }
}
