/*
 * In a partnership Complex game, chooses a discard when the current player holds no card of the
 * led suit, always returning the valid card with the lowest GetComplexValue or null. With exactly
 * two plays made, the partner led and the second play is weighed against the partner's card. With
 * fewer, the first card played is checked against the partner's and the first opponent's lowest
 * cards of the suit. With three plays, no card is chosen.
 */
using System.Linq;

public class ComplexRuleSmartDumpPartnership : AiPlayRule
{
    public ComplexRuleSmartDumpPartnership() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        if (game.scoreType != TrixGame.ScoringType.Partnership)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;
		ComplexSubGame.Trick currentTrick = game.complexSubGame.currentTrick;
        var Suit = currentTrick.Suit;
        if (Suit == null)
            return null;

        var SuitCount = RulesUtil.GetSuitCount(CurrentPlayer.hand);

        // The count covers the full hand; any card of the led suit means the player must follow,
        // so no discard is picked.
        if (SuitCount[Suit.Value] > 0)
            return null;

        // With two plays made, the partner two seats on is the one who led, which is why plays[0]
        // is read as the partner's play.
        bool PartnerPlayed = currentTrick.plays.Count >= 2;

        var ValidCards = CurrentPlayer.FilterValidCards();

        TrixPlayer Partner = game.players[(CurrentPlayer.playerIndex + 2) % 4];
        var OtherPlayers = GetPartnershipOpponents(game);

        if (PartnerPlayed)
        {
            if (currentTrick.plays.Count == 3)
                return null;

            var partnerPlay = currentTrick.plays[0];
            var secondPlayerPlay = currentTrick.plays[1];
            var partnerCard = partnerPlay.Card;
            var secondPlayerCard = secondPlayerPlay.Card;

            // Example: the partner's Jack against a second card of 9 of the same suit counts as
            // winning, as does any second card off the suit.
            bool PartnerWinningTrick = (secondPlayerCard.suit != Suit.Value) || (secondPlayerCard.value < partnerCard.value);

            var otherSuitCount = RulesUtil.GetSuitCount(OtherPlayers[0].hand);
            // An opponent out of the suit cannot overtake, so a discard is made only when the
            // partner is already beaten.
            if (otherSuitCount[Suit.Value] == 0)
            {
                if (PartnerWinningTrick) return null;

                return ValidCards.OrderBy(x => GetComplexValue(x)).FirstOrDefault();
            }

            // Any card of the suit in the opponent's hand below the partner's card; when there is
            // none, the discard goes ahead.
            var OtherPlayerCards = OtherPlayers[0].hand.FirstOrDefault(x => x.suit == Suit.Value && x.value < partnerCard.value);

            if (OtherPlayerCards == null)
            {
                return ValidCards.OrderBy(x => GetComplexValue(x)).FirstOrDefault();
            }
            return null;
        }
        else
        {
            // The only card played so far, which the partner's lowest card is compared with when
            // the opponent is out of the suit.
            var currentHighCardOp1 = currentTrick.plays[0].Card;

            // The partner's lowest card of the suit; a void partner means a discard is made right
            // away.
            var PartnerCardsOfSuit = Partner.hand.Where(x => x.suit == Suit.Value).OrderBy(x => x.value);
            var partnerLowestCard = PartnerCardsOfSuit.FirstOrDefault();

            // The partner being out of the suit is enough for the discard.
            if (partnerLowestCard == null)
            {
                return ValidCards.OrderBy(x => GetComplexValue(x)).FirstOrDefault();
            }

            var OtherPlayers2CardsOfSuit = OtherPlayers[0].hand.Where(x => x.suit == Suit.Value).OrderBy(x => x.value);
            var opponentLowestCard = OtherPlayers2CardsOfSuit.FirstOrDefault();

            if (opponentLowestCard == null)
            {
                // Example: the partner's lowest is 6 against a first card of 10, so the discard is
                // made; a partner lowest of Queen returns null.
                if (partnerLowestCard.value < currentHighCardOp1.value)
                    return ValidCards.OrderBy(x => GetComplexValue(x)).FirstOrDefault();

                return null;
            }

            // Both still hold the suit: discard when the partner's lowest is below the opponent's
            // lowest, e.g. partner 4 against opponent 8.
            if (partnerLowestCard.value < opponentLowestCard.value)
            {
                return ValidCards.OrderBy(x => GetComplexValue(x)).FirstOrDefault();
            }
        }

        return null;
    }
}
