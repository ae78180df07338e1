/*
 * When the current player in a Complex game cannot follow the led suit, discards the highest valid
 * card of the suit that RulesUtil.GetSuitWithFewerCards returns; returns null when no suit has
 * been led or the player can still follow.
 */
using System.Linq;

public class ComplexRuleNoSuit : AiPlayRule
{
    public ComplexRuleNoSuit() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;

        if (game.complexSubGame.currentTrick.Suit == null)
            return null;

        var TrickSuit = game.complexSubGame.currentTrick.Suit.Value;

        var Valids = CurrentPlayer.FilterValidCards();

        if (Valids.Any(pc => pc.suit == TrickSuit)) return null;

        var Suit = RulesUtil.GetSuitWithFewerCards(Valids);
        return Valids.Where(pc => pc.suit == Suit).OrderByDescending(pc => pc.value).FirstOrDefault();
    }
}
