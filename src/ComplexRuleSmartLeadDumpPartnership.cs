/*
 * When leading in a partnership Complex game, looks for suits in which the partner holds no cards,
 * in the order RulesUtil.GetSuitCount yields them. For each such suit, it leads the highest valid
 * card that is below the lowest card of at least one opponent in that suit. The first card found
 * is returned; otherwise the result is null.
 */
using System.Linq;

public class ComplexRuleSmartLeadDumpPartnership : AiPlayRule
{
    public ComplexRuleSmartLeadDumpPartnership() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        if (game.scoreType != TrixGame.ScoringType.Partnership)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;
        var Suit = game.complexSubGame.currentTrick.Suit;

        if (Suit != null)
            return null;

        TrixPlayer Partner = game.players[(CurrentPlayer.playerIndex + 2) % 4];
        var SuitCount = RulesUtil.GetSuitCount(Partner.hand);

        var OtherPlayers = GetPartnershipOpponents(game);
        var ValidCards = CurrentPlayer.FilterValidCards();
        foreach (var kvp in SuitCount)
        {
            if (kvp.Value == 0)
            {
                PlayableCard OtherPlayerFirstCard = OtherPlayers[0].hand.Where(x => x.suit == kvp.Key).OrderBy(x => x.value).FirstOrDefault();
                PlayableCard OtherPlayerSecondCard = OtherPlayers[1].hand.Where(x => x.suit == kvp.Key).OrderBy(x => x.value).FirstOrDefault();

                // An opponent with no card of the suit is given 0 as their minimum, and the
                // comparison below uses that value.
                PlayableCard.Value minValueOp1 = OtherPlayerFirstCard == null ? 0 : OtherPlayerFirstCard.value;
                PlayableCard.Value minValueOp2 = OtherPlayerSecondCard == null ? 0 : OtherPlayerSecondCard.value;

                // Example: the opponents' lowest cards are 8 and Queen; holding 5, 10 and King of
                // the suit, the 5 and 10 qualify and the 10 is led.
                var card = ValidCards.Where(x => x.suit == kvp.Key && (x.value < minValueOp1 || x.value < minValueOp2))
                    .OrderByDescending(x => x.value)
                    .FirstOrDefault();
                if (card != null)
                    return card;
            }
        }

        return null;
    }
}
