/*
 * Player profile summary read from brainCloud, with custom profile data of type T. DisplayName
 * wraps profileName in a CustomString that is created on first read. The setter updates both the
 * field and the wrapper, but writes made directly to profileName after that first read do not show
 * in DisplayName.
 */
using System;
using JsonFx.Json;

public class BcPlayer<T>
{
    #region Data
    public string profileId;
    public string pictureUrl;
    public string profileName;
    public T summaryFriendData;

    [JsonIgnore]
    private CustomString displayName;

    [JsonIgnore]
    public string DisplayName
    {
        get
        {
            if (displayName == null)
            {
                displayName = new CustomString { data = profileName };
            }

            return displayName.String;
        }
        
        set
        {
            if (displayName == null)
            {
                displayName = new CustomString();
            }

            profileName = value;
            displayName.data = profileName;
        }
    }
    #endregion

    #region Variables

    #endregion

    #region Public methods

    #endregion

    #region Private methods

    #endregion

}
