/// <summary>
/// Computer strength. The order matters: rules apply when their minimumLevel is at most this level.
/// </summary>
public enum AiLevel
{
    Easy,
    Medium,
    Hard
}
