/*
 * Follows suit low in the Complex game: returns the lowest-valued valid card of the led suit, or
 * null in other game types, when leading, or with no card of that suit.
 */
using System.Linq;

/// <summary>
/// Decides the play with the minium value card
/// </summary>
public class ComplexRuleDefault : AiPlayRule
{
    public ComplexRuleDefault() : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
        {
            return null;
        }

        var tp = game.CurrentGamePlayer;

        PlayableCard.Suit? trickSuit = game.complexSubGame.currentTrick.Suit;
        if(trickSuit == null)
        {
            return null;
        }

        return tp.FilterValidCards().Where(pc=> pc.suit == trickSuit).OrderBy(pc=> pc.value).FirstOrDefault();
    }
}
