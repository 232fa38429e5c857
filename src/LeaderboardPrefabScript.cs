/*
 * Fills one leaderboard row: the username, the type label joined directly to the score, and the
 * rank as text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPrefabScript : MonoBehaviour
{
    public TMP_Text Username;
    public TMP_Text TypeScore;
    public TMP_Text Rank;

    public void setLeaderboardPrefab(string username, string type, string score, int rank)
    {
        Username.text = username;
        TypeScore.text = type + score;
        Rank.text = rank.ToString();
    }
}
