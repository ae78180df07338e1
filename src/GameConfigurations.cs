using UnityEngine;

public class GameConfigurations : BitStrap.Singleton<GameConfigurations>
{
    public bool singlePlayerOnly;
    /// <summary>
    /// These are inspector defaults; values serialized in the scene take precedence.
    /// </summary>
    public string gameVersion = "2.2";

    public float mediumAiKnowledge = 0.8f;
    public float mediumAiTime = 0.5f;
    public float hardAiKnowledge = 1.0f;
    public float hardAiTime = 1;
}
