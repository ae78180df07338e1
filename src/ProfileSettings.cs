namespace Assets.Scripts.Profile
{
    /// <summary>
    /// The player's settings, kept in the backend as the user entity named after this class.
    /// </summary>
    public class ProfileSettings
    {
        public GameLanguage Language = GameLanguage.English;

        public bool Audio = true;

        public AiLevel AiLevel = AiLevel.Easy;
    }
}
