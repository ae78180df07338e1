/*
 * Chooses a lead for the current player in a solo Complex game when no trick suit is set yet,
 * trying each suit in which the player holds exactly two valid cards. A suit is passed over if any
 * of its valid cards is Queen or higher. It is also passed over when exactly four cards of it
 * remain across all hands and an opponent holding two of them has neither above the player's
 * lowest, or when another player holds none of it but has a card in DoubledCards. The first suit
 * that passes gives its highest valid card; otherwise the result is null.
 */
using System.Linq;
using System.Collections.Generic;

public class ComplexRuleLeadTrickSuitWith2Cards : AiPlayRule
{
    public ComplexRuleLeadTrickSuitWith2Cards() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        if (game.scoreType != TrixGame.ScoringType.Solo)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;
        var Suit = game.complexSubGame.currentTrick.Suit;

        // A set trick suit means a card has already been led, so this rule only picks the opening
        // card of a trick.
        if (Suit != null)
            return null;

        var Valids = CurrentPlayer.FilterValidCards();

        var SuitCount = RulesUtil.GetSuitCount(Valids);

        // Example: valid counts of Hearts 2 and Spades 3 let Hearts be tried, while a hand with no
        // suit of exactly two returns null here.
        if (SuitCount.All(kvp => kvp.Value != 2))
            return null;

        // Every card still held by all players, the current one included, so the remaining count
        // of a suit can be measured.
        var HandCards = new List<PlayableCard>();
        foreach (var player in game.players)
        {
            HandCards.AddRange(player.hand);
        }

        foreach (var kvp in SuitCount.Where(kvp => kvp.Value == 2))
        {
            PlayableCard.Suit Key = kvp.Key;
            // Taken from the full hand, not only the valid cards, and compared against an
            // opponent's pair further down.
            var minValue = CurrentPlayer.hand.Where(pc => pc.suit == Key).Select(pc => pc.value).Min();

            bool SuitToAvoid = false;

            //Hack: Check if Suit is worth avoiding, Don't play if suit is high
            if (Valids.Where(pc => pc.suit == Key).Any(pc => pc.value >= PlayableCard.Value.Queen))
                continue;

            int Count = HandCards.Where(pc => pc.suit == Key).Count();
            // The scan over the other players stops without avoiding the suit at the first one
            // holding a single card. Example: the player holds 5 and 9, and an opponent holds 3
            // and 4; neither is above 5, so the suit is avoided.
            if (Count == 4)
            {
                SuitToAvoid = false;
                foreach (var player in game.players)
                {
                    if (player.playerIndex == CurrentPlayer.playerIndex)
                        continue;

                    int count = player.hand.Where(pc => pc.suit == Key).Count();
                    if (count == 1)
                        break;

                    if (count == 2)
                    {
                        var Values = player.hand.Where(pc => pc.suit == Key).Select(pc => pc.value);
                        if (Values.Any(x => x > minValue))
                            continue;

                        SuitToAvoid = true;
                        break;
                    }
                }

                if (SuitToAvoid)
                    continue;
            }

            // Don't lead to a player that can double
            SuitToAvoid = false;
            // Another player who is out of this suit but holds a card in DoubledCards could
            // discard it on this lead, so the suit is skipped.
            foreach (var player in game.players)
            {
                if (player.playerIndex == CurrentPlayer.playerIndex) continue;
                if (player.hand.Where(pc => pc.suit == Key).Count() > 0) continue;
                if (player.hand.Any(pc => game.complexSubGame.DoubledCards.Contains(pc)))
                {
                    SuitToAvoid = true;
                    break;
                }
            }

            if (SuitToAvoid)
                continue;

            // The highest valid card of the first suit that survives every check.
            return Valids.Where(pc => pc.suit == Key).OrderByDescending(pc => pc.value).FirstOrDefault();
        }

        return null;
    }
}
