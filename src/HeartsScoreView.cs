/*
 * Fills a results panel with a "Player N" label and score for each player of the current Hearts
 * game; the panel can also be hidden, and restarting goes through the UI singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartsScoreView : MonoBehaviour
{
    public GameObject panel;

    public Text[] playerNames;
    public Text[] playerScores;

    public void Show()
    {
        panel.SetActive(true);
        HeartsGame game = HeartsGameView.instance.game;
        for (int index = 0; index < game.players.Count; index++)
        {
            playerNames[index].text = "Player " + (index + 1);
            // Scores are shown with a leading minus sign, so a score of 26 appears as "-26".
            playerScores[index].text = string.Format("-{0}",game.GetPlayerScore(index).ToString());
        }
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    public void OnRestartClick()
    {
        HeartsUIView.instance.BeginGame();
    }
}
