/// <summary>
/// Base for every AI rule, holding the lowest AI level the rule applies at.
/// </summary>
public abstract class AiRule {
  public AiLevel minimumLevel;

  protected AiRule(AiLevel minLevel = AiLevel.Easy) {
    minimumLevel = minLevel;
  }
}
