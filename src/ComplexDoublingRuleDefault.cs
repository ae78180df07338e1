/*
 * Doubles each valid card of a suit in which the hand holds five or more cards, counting the whole
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ComplexDoublingRuleDefault : AiDoublingRule
{
    public ComplexDoublingRuleDefault() : base(AiLevel.Easy)
    {
    }

    public override List<PlayableCard> GetDoubledCards(TrixGame game, TrixPlayer trixPlayer)
    {
        return trixPlayer.FilterValidCards().Where(card => trixPlayer.hand.Count(pc => pc.suit == card.suit) >= 5).ToList();
    }
}
