/*
 * Base for AI rules that choose the card to play in a game, with helpers for card values and trick
 * state.
 */
using System.Collections.Generic;

public abstract class AiPlayRule : AiRule {

  protected AiPlayRule(AiLevel minLevel = AiLevel.Easy) : base(minLevel) {}

  public abstract PlayableCard GetPlay(TrixGame game);
  
  /// <summary>
  /// Scores a card: any Queen gives 40, the card whose string form is "KH" gives 50, a Diamond
  /// gives its value plus 10 (a Diamond of value 5 gives 15), and any other card gives its plain
  /// value.
  /// </summary>
  protected int GetComplexValue(PlayableCard c) {
    if (c.value == PlayableCard.Value.Queen) return 40;
    if (c.ToString() == "KH") return 50;

    if (c.suit == PlayableCard.Suit.Diamonds) return (int)c.value + 10;
    else return (int)c.value;
  }

  /// <summary>
  /// Returns the players one seat and three seats after the current player and leaves out the seat
  /// two away, so seat 2 gets players 3 and 1.
  /// </summary>
  protected List<TrixPlayer> GetPartnershipOpponents(TrixGame game) {
    TrixPlayer currentPlayer = game.CurrentGamePlayer;
    return new List<TrixPlayer> { 
      game.players[((currentPlayer.playerIndex+1)%4)], 
      game.players[((currentPlayer.playerIndex+3)%4)] };
  }

  /// <summary>
  /// True when the trick already holds three entries.
  /// </summary>
  protected bool IsLastPlay(ComplexSubGame.Trick trick) {
    return trick.plays.Count == 3;
  }

  /// <summary>
  /// Finds the highest card of the led suit and checks whether player p played it; cards off the
  /// led suit never win, and equal values keep the earlier play because the comparison is strict.
  /// </summary>
  protected bool IsPlayerWinningTrick(ComplexSubGame.Trick trick, TrixPlayer p) {
    // When no suit has been led yet, no player is winning.
    if (!trick.Suit.HasValue) {
      return false;
    }

    int highestValue = -1;
    int highestPlayerIndex = -1;
    foreach (ComplexSubGame.TrickEntry entry in trick.plays) {
      if (entry.Card.suit == trick.Suit.Value) {
        int value = entry.Card.NumericalCardValue();
        if (value > highestValue) {
          highestPlayerIndex = entry.playerIndex;
          highestValue = value;
        }
      }
    }
    // If p played nothing in the led suit, the index stays -1 and this is false.
    return highestPlayerIndex == p.playerIndex;
  }
}
