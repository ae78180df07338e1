/*
 * Animates the trick area. Each played card moves to its player's slot. When a trick clears, the
 * cards wait 1.5 seconds, then slide one by one, 0.05 seconds apart, to the winner's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeartsTrickView : MonoBehaviour
{
    public HeartsGameView gameView;
    public Transform[] cardPositions;
    public Transform[] playerPositions;

    void Start()
    {
        gameView.game.onTrickCleared += ClearTrick;
        gameView.game.onCardPlayed += MoveCardToTrickSlot;
    }

    void MoveCardToTrickSlot(HeartsPlayer p, PlayableCard c)
    {
        // The view must already be in modelToView, or the dictionary lookup throws
        // KeyNotFoundException.
        PlayableCardView view = gameView.modelToView[c];
        view.MoveTo(cardPositions[p.playerIndex], false);
    }

    void ClearTrick(HeartsGame.Trick t)
    {
        StartCoroutine(MoveCardsToPlayer(t));
    }

    IEnumerator MoveCardsToPlayer(HeartsGame.Trick t)
    {
        yield return new WaitForSeconds(1.5f);

        foreach (HeartsGame.TrickEntry te in t.plays)
        {
            PlayableCardView view = gameView.modelToView[te.card];

            yield return new WaitForSeconds(0.05f);

            // winner is set in ClearTrick before onTrickCleared fires, so it is known here.
            view.MoveTo(playerPositions[t.winner.playerIndex]);
        }
    }
}
