/*
 * In a partnership Complex game, acts only as the third card of a trick whose led suit the partner
 * no longer holds. The partner's seat is two places on, so with two plays made the partner played
 * first. If the current player can follow and IsPlayerWinningTrick says the partner is winning,
 * the highest valid card that is not visible is returned, provided the first opponent from
 * GetPartnershipOpponents has no card of the suit or has one lower than both the current player's
 * lowest of the suit and the first card played. Otherwise the result is null.
 */
using System.Linq;

public class ComplexRuleSmartDumpHighCardOnLostLead : AiPlayRule
{
    public ComplexRuleSmartDumpHighCardOnLostLead() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        if (game.scoreType != TrixGame.ScoringType.Partnership)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;
        // Seats run 0 to 3, so index 1 pairs with 3 and index 3 pairs with 1.
        TrixPlayer Partner = game.players[(CurrentPlayer.playerIndex + 2) % 4];
        var OtherPlayers = GetPartnershipOpponents(game);

        var currentTrick = game.complexSubGame.currentTrick;

        if (currentTrick.plays.Count != 2)
            return null;
        if (currentTrick.Suit == null)
            return null;

        int SuitCount = Partner.hand.Where(x => x.suit == currentTrick.Suit.Value).Count();

        // The rule continues only when the partner holds none of the led suit.
        if (SuitCount > 0) return null;

        PlayableCard CheckCard = currentTrick.plays[0].Card;

        var ValidCards = CurrentPlayer.FilterValidCards();
        var ValidCardsOfCurrentTrickSuit = ValidCards.Where(x => x.suit == currentTrick.Suit.Value).OrderBy(x => x.value);
        var CurrentTrickSuitCard = ValidCardsOfCurrentTrickSuit.FirstOrDefault();
        var OtherPlayerLowestTrickSuit = OtherPlayers[0].hand.Where(x => x.suit == currentTrick.Suit.Value).OrderBy(x => x.value);
        var OtherPlayerTrickSuitCard = OtherPlayerLowestTrickSuit.FirstOrDefault();

        if (CurrentTrickSuitCard == null)
            return null;

        bool PlayerWinningTrick = IsPlayerWinningTrick(currentTrick, Partner);


        // If I have low card AND partner has high card force Partner to use high
        if (PlayerWinningTrick)
        {
            // Example: the current player's lowest of the suit is 9, the first card played is a
            // Jack, and the opponent's lowest is 7; both are above 7, so a high card is dumped.
            if (OtherPlayerTrickSuitCard == null || (CurrentTrickSuitCard.value > OtherPlayerTrickSuitCard.value && CheckCard.value > OtherPlayerTrickSuitCard.value))
            {
                // Cards with visible set are left out; the pick may be of any suit and is null
                // when every valid card is visible.
                return ValidCards.Where(pc => !pc.visible).OrderByDescending(pc => pc.value).FirstOrDefault();
            }
        }

        return null;
    }
}
