/*
 * Drives one seat on screen. Setup binds it to a HeartsPlayer, fetches a card view for each card
 * in the hand, hides the cards unless the seat is local, and passes the views to the HandView.
 * OnTurnBegin opens the turn; an AI seat picks a random valid card and plays it half a second
 * later, while local clicks arrive through SelectCard. PlayCurrentCard asks the game to validate
 * and play the card, then removes its view and closes the turn. canChooseCard blocks any play
 * outside the seat's own turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeartsPlayerView : MonoBehaviour
{
    public enum Type
    {
        Local,
        AI,
        Remote
    }

    public Type playerType = Type.Local;
    public HandView handView;


    protected HeartsPlayer playerModel;
    protected PlayableCardView currentSelectedCard = null;
    protected bool canChooseCard = false;
    

    public void Setup(HeartsPlayer hp)
    {
        playerModel = hp;

        foreach (PlayableCard c in hp.hand)
        {
            PlayableCardView pcv = HeartsGameView.instance.GetCardViewForModel(c);
            // Clicks on this card view are routed to this seat's SelectCard.
            pcv.onCardSelected = SelectCard;
            // Hide all of it - for now
            c.visible = (playerType == Type.Local);
            handView.AddCard(pcv);

            // If it's a remote or AI player, we need to hide the cards
            if (playerType != Type.Local)
            {
                c.visible = false;
            }
        }
    }

    public void OnTurnBegin()
    {
        canChooseCard = true;

        if (playerType == Type.AI)
        {
            List<PlayableCard> cards = playerModel.FilterValidCards();
            // The int Range excludes its upper bound, so any index from 0 to Count - 1 can be
            // chosen.
            PlayableCard chosenCard = cards[UnityEngine.Random.Range(0, cards.Count)];
            // Finds the hand view that shows the chosen model.
            PlayableCardView pcv = handView.handCards.Where(p => ((PlayableCardView)p).model == chosenCard).First() as PlayableCardView;
            currentSelectedCard = pcv;
            // Simulate the "Thinking" process
            Invoke("PlayCurrentCard", 0.5f);
        }
        else
        {
        }
    }

    private void SelectCard(CardView pc)
    {
        if (canChooseCard)
        {
            currentSelectedCard = pc as PlayableCardView;
            PlayCurrentCard();
        }
    }

    public void PlayCurrentCard()
    {
        if (!canChooseCard)
        {
            return;
        }

        if (currentSelectedCard != null)
        {
            if (HeartsGameView.instance.game.IsValidPlay(playerModel, currentSelectedCard.model))
            {
                currentSelectedCard.model.visible = true;
                HeartsGameView.instance.game.PlayCard(playerModel, currentSelectedCard.model);
                handView.RemoveCard(currentSelectedCard);
                // Only a successful play ends the turn; an invalid pick just clears the selection
                // and leaves canChooseCard set so the player can try again.
                canChooseCard = false;
            }

            currentSelectedCard = null;
        }
    }
}
