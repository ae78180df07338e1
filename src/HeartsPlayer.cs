/*
 * Model of one Hearts seat: its index, its game and its hand, plus suit counts and the hand cards
 * the game accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

public class HeartsPlayer : Player
{
    
    public int playerIndex;
    public HeartsGame game;
    public CardCollection<PlayableCard> hand = new CardCollection<PlayableCard>();

    public HeartsPlayer(int index, HeartsGame game)
    {
        this.playerIndex = index;
        this.game = game;
    }

    public int SuitCount(PlayableCard.Suit s)
    {
        return hand.Count(p => p.suit == s);
    }

    public List<PlayableCard> FilterValidCards()
    {
        // IsValidPlay rejects anyone not on turn, so this list is empty outside this player's
        // turn.
        return hand.Where(p => game.IsValidPlay(this, p)).ToList();
    }
}
