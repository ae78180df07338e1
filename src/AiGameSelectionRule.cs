/*
 * Base for AI rules that may pick a game type for a player.
 */
using System;

public abstract class AiGameSelectionRule : AiRule {

  protected AiGameSelectionRule(AiLevel minLevel = AiLevel.Easy) : base(minLevel) {}

  public abstract Nullable<TrixGame.GameType> GetGameType(TrixPlayer trixPlayer);
}
