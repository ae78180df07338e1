/*
 * When leading in partnership Complex games, skips suits tied to the partner and leads the lowest
 * card of the suit RulesUtil.GetSuitWithFewerCards picks from the rest. GetPlay only checks game
 * type, scoring and that the trick is empty, then hands the valid cards to DecidePlay, which is
 * static and callable on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ComplexRuleLeadTrickPartnership : AiPlayRule
{
    public ComplexRuleLeadTrickPartnership() : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
        {
            return null;
        }

        if (game.scoreType != TrixGame.ScoringType.Partnership)
        {
            return null;
        }

        var tp = game.CurrentGamePlayer;
        var trickSuit = game.complexSubGame.currentTrick.Suit;
        if (trickSuit != null)
        {
            return null;
        }

        var validPlays = tp.FilterValidCards();
        return DecidePlay(game, validPlays);
    }

    public static PlayableCard DecidePlay(TrixGame game, List<PlayableCard> validCards)
    {
        var tp = game.CurrentGamePlayer;
        var partner = game.players[(tp.playerIndex + 2) % 4];

        // A suit is ruled out when the partner holds any visible card, a queen or the KH card in
        // it; for example, one visible spade in the partner's hand removes all spades from the
        // choice.
        var partnerDoubledCardsSuit = partner.hand.Where(pc=> pc.visible || pc.value == PlayableCard.Value.Queen || pc.ToString() == "KH").Select(pc => pc.suit).ToList();
        validCards = validCards.Where(pc => !partnerDoubledCardsSuit.Contains(pc.suit)).ToList();

        if(validCards.Count == 0)
        {
            return null; // lets wait for the next analyzer in queue since this one failed
        }

        var chosenSuit = RulesUtil.GetSuitWithFewerCards(validCards);
        return validCards.Where(pc=> pc.suit == chosenSuit).OrderBy(pc=> pc.value).FirstOrDefault();
    }
}
