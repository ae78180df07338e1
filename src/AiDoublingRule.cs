/*
 * Base for AI rules that choose which cards a player doubles in a game.
 */
using System.Collections.Generic;

public abstract class AiDoublingRule : AiRule {

  protected AiDoublingRule(AiLevel minLevel = AiLevel.Easy) : base(minLevel) {}

  public abstract List<PlayableCard> GetDoubledCards(TrixGame game, TrixPlayer trixPlayer);
}
