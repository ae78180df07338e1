/*
 * When the current player in a Complex game has no valid card of the led suit, discards the
 * highest valid diamond; returns null when no suit has been led or the player can follow.
 */
using System.Linq;
using System.Collections.Generic;

public class ComplexRuleNoSuitHasDiamond : AiPlayRule
{
    public ComplexRuleNoSuitHasDiamond() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;


        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;

        if (game.complexSubGame.currentTrick.Suit == null)
            return null;

        var TrickSuit = game.complexSubGame.currentTrick.Suit.Value;

        List<PlayableCard> Valids = CurrentPlayer.FilterValidCards();

        if (Valids.Any(pc => pc.suit == TrickSuit)) return null;

        IEnumerable<PlayableCard> DiamondCards = Valids.Where(pc => pc.suit == PlayableCard.Suit.Diamonds);

        // FirstOrDefault gives null when the player holds no valid diamond, so no card is chosen
        // here.
        return DiamondCards.OrderByDescending(pc => pc.value).FirstOrDefault();
    }
}
