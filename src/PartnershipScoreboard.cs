/*
 * Each frame this fills two team rows, where team i pairs seats i and i+2. It sums their per-round
 * and total scores and marks the winning team's circle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PartnershipScoreboard : MonoBehaviour {
	public Text[] playerNames;
	public Text[] playerSubScores;
	public Text[] playerFinalScores;
	public Image[] winnerCircles;

	public TrixGame game;

	void Update () {
		for (int i = 0; i < 2; i++)
		{
			bool isWinner = game.winners.Any(p => p.playerIndex == i);

			playerNames[i].text = string.Format("{0} + {1}", game.players[i].playerName, game.players[i+2].playerName);
			
			for (int j = 0; j < 8; j++)
			{
				// Round cells come two per round: round j of team i is cell j*2+i, so round 3 of
				// team 1 is cell 7. Rounds after CurrentRound stay blank.
				if (j <= game.CurrentRound)
					playerSubScores[j * 2 + i].text = (game.GetPlayerScore(i, j) + game.GetPlayerScore(i+2, j)).ToString();
				else
					playerSubScores[j * 2 + i].text = string.Empty;
			}
			
			playerFinalScores[i].text = (game.GetPlayerScore(i) + game.GetPlayerScore(i+2)).ToString();
			winnerCircles[i].enabled = isWinner;
		}
	}
}
