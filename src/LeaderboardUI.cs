/*
 * Shows one leaderboard entry as a row, with the Steam persona name, global rank and score, and
 * places the row by its list index.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class LeaderboardUI : MonoBehaviour
{
    public Image Icon;
    [SerializeField]            
    private Text Name;
    [SerializeField]
    private Text Index;
    [SerializeField]
    private Text Score;
    [SerializeField]
    private RectTransform _rectTransform;


    public void SetData(int index, LeaderboardEntry_t leaderboardEntry_t)
    {
        Name.text = SteamFriends.GetFriendPersonaName(leaderboardEntry_t.m_steamIDUser);
        Index.text = leaderboardEntry_t.m_nGlobalRank.ToString();
        Score.text = leaderboardEntry_t.m_nScore.ToString();
        // Rows sit 21 units apart from y -11: index 0 goes to -11, index 2 to -53.
        _rectTransform.anchoredPosition = new Vector2(120.5f, -11 - 21*index);
    }
}
