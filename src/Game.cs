using System;
using JsonFx.Json;

/// <summary>
/// Base of every card game model: the rules (IsValidPlay, PlayCard), a fresh start (RestartGame)
/// and, after a restore, a re-raise of the saved turn (Resume). The events are not serialized.
/// </summary>
public abstract class Game<TCard, TPlayer>
{
    [JsonIgnore]
    public Action onGameEnded;
    [JsonIgnore]
    public Action<TPlayer, TCard> onCardPlayed;

    public abstract bool IsValidPlay(TPlayer p, TCard c);

    public abstract void PlayCard(TPlayer p, TCard c);

    public abstract void RestartGame();

    /// <summary>
    /// Games that cannot be restored keep this empty.
    /// </summary>
    public virtual void Resume()
    {
    }
}
