/*
 * While following in a solo Complex game, plays a valid Queen or the card whose string is "KH"
 * when some player still to act holds the led suit and every card of it in their hand is higher
 * than that card. The rule only runs when complexSubGame.tricks holds more than two tricks of the
 * led suit.
 */
using System.Linq;

internal class ComplexRuleSmartDumpHighCard : AiPlayRule
{
    public ComplexRuleSmartDumpHighCard() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        if (game.scoreType != TrixGame.ScoringType.Solo)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;
        ComplexSubGame.Trick currentTrick = game.complexSubGame.currentTrick;
        var Suit = currentTrick.Suit;

        if (Suit == null)
            return null;

        // Example: two tricks of this suit in the list return null; a third lets the rule proceed.
        if (game.complexSubGame.tricks.Count(t => t.Suit == Suit.Value) <= 2)
            return null;

        var ValidCards = CurrentPlayer.FilterValidCards();
        var CheckForHighCards = ValidCards.Where(pc => pc.value == PlayableCard.Value.Queen || pc.ToString() == "KH").ToList();

        foreach (var card in CheckForHighCards)
        {
            foreach (var player in game.players)
            {
                if (player.playerIndex == CurrentPlayer.playerIndex) continue;
                if (currentTrick.plays.Any(te => te.playerIndex == player.playerIndex)) continue;

                var cardsOfSuit = player.hand.cards.Where(pc => pc.suit == Suit.Value).ToList();
                if (cardsOfSuit.Count <= 0)
                    continue;

                // Candidates are tried in ValidCards order and players in seat order; the first
                // player whose cards of the suit all exceed the candidate decides the play.
                if (cardsOfSuit.All(pc => pc.value > card.value))
                {
                    return card;
                }
            }
        }

        return null;
    }
}
