/*
 * Puts cards played in the complex sub-game into each player's trick slot, then sweeps a cleared
 * trick to its winner. It hooks the game's card-played and trick-cleared events once the
 * TrixGameView singleton reports a game. At that point it also replays the current trick, so a
 * resumed game shows the cards already on the table. Both arrays are indexed by PlayerToIndex.
 */
using BitStrap;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComplexSubGameTrickView : MonoBehaviour
{
	// Base view
    public ComplexSubGameView gameView;

    // Trick slots and player positions
	public Transform[] cardPositions;
    public Transform[] playerPositions;

	void Start()
	{
        Singleton<TrixGameView>.Instance.onGameCreated += OnGameCreated;
        Singleton<TrixGameView>.Instance.onPointOfViewChanged += OnPOVChange;
	}

    void OnPOVChange()
    {
        
    }

    void OnGameCreated(TrixEventHandler g)
    {
        g.onComplexTrickCleared += ClearTrick;
        g.onComplexCardPlayed += MoveCardToTrickSlot;

        if (g.game.complexSubGame.gameStarted && g.game.complexSubGame.currentTrick != null)
        {
            foreach (var trickEntry in g.game.complexSubGame.currentTrick.plays)
            {
                // Passing true also plays the card sound for each restored card.
                MoveCardToTrickSlot(trickEntry.Player, trickEntry.Card, true);
            }
        }
    }

	/*
		Moves a played card to its player's trick slot
	*/
	void MoveCardToTrickSlot(TrixPlayer p, PlayableCard c, bool realPlay)
    {
        var view = Singleton<TrixGameView>.Instance.GetCardViewForModel(c);
        Vector3 toPos = cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].position;
        
        // Integer Random.Range excludes its maximum, so randMove is -75 to 74 and randDir is 0 or
        // 1.
        int randMove = UnityEngine.Random.Range(-75, 75);
        int randDir = UnityEngine.Random.Range(0, 2);
        
        Vector3 scale = cardPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(p)].localScale;

        // With randMove -30 and randDir 1 the angle is -390, an extra full turn in the offset's
        // direction; with randDir 0 it is just -30.
        int angle = randMove < 0 ? randDir * - 360 : randDir * 360;
        angle += randMove;
		view.MoveTo(toPos, angle, scale);

        if (realPlay)
            AudioController.Play("PlayCard");
	}
    
    void ClearTrick(ComplexSubGame.Trick t)
	{
        StartCoroutine(MoveCardsToPlayer(t));
	}

	IEnumerator MoveCardsToPlayer(ComplexSubGame.Trick t)
	{
        // The finished trick stays visible for 1.5 seconds, then each card leaves 0.05 seconds
        // after the last.
        yield return new WaitForSeconds(1.5f);

        foreach (var playEntry in t.plays)
        {
            var view = Singleton<TrixGameView>.Instance.GetCardViewForModel(playEntry.Card);
            yield return new WaitForSeconds(0.05f);

            if (playEntry.Card.ToString() == "KH" && playEntry.doubled)
                AudioController.Play("DoubledKing");

            view.MoveTo(playerPositions[Singleton<TrixGameView>.Instance.PlayerToIndex(t.Winner)], false);
        }
	}
}
