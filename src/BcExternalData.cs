/// <summary>
/// Holds two data containers, one for Facebook and one for brainCloud, neither with fields.
/// </summary>
public class BcExternalData {
    public class FacebookData{}
    public class BraincloudData{}
    public FacebookData Facebook;
    public BraincloudData brainCloud;
}
