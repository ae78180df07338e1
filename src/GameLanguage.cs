namespace Assets.Scripts.Profile
{
    /// <summary>
    /// Names equal the language toggle names and the localization languages.
    /// </summary>
    public enum GameLanguage
    {
        English,
        Arabic
    }
}
