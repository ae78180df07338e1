/*
 * Each frame this writes every player's name, their per-round scores up to CurrentRound, their
 * total score and a winner circle. Winners are matched by playerIndex.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoloScoreboard : MonoBehaviour
{
    public Text[] playerNames;
    public Text[] playerSubScores;
    public Text[] playerFinalScores;
    public Image[] winnerCircles;

    public TrixGame game;

    private void Update()
    {
        for (int i = 0; i < game.players.Count; ++i)
        {
            bool isWinner = false;

            for (int j = 0; j < game.winners.Count; ++j)
            {
                TrixPlayer p = game.winners[j];
                if (p.playerIndex == i)
                {
                    isWinner = true;
                    break;
                }
            }

            playerNames[i].text = game.players[i].playerName;

            for (int j = 0; j < 8; ++j)
            {
                // Four cells per round: round j of player i is cell j*4+i, so round 2 of player 3
                // is cell 11.
                if (j <= game.CurrentRound)
                    playerSubScores[j * 4 + i].text =
                        BitStrap.StringHelper.ToStringSmart(game.GetPlayerScore(i, j), "{0}");
                else
                    playerSubScores[j * 4 + i].text = string.Empty;
            }

            playerFinalScores[i].text = BitStrap.StringHelper.ToStringSmart(game.GetPlayerScore(i), "{0}");
            winnerCircles[i].enabled = isWinner;
        }
    }
}
