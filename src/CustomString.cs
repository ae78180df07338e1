/*
 * Wraps a raw string for serialization and returns it through LocalizationHelper.TryFixArabic for
 * display.
 */
using System;
using JsonFx.Json;

[Serializable]
public class CustomString
{
    #region Data

    public string data;

    #endregion

    #region Variables
    [JsonIgnore]
    public string String
    {
        get
        {
            // Null and empty both give empty without calling the fixer; the setter stores text
            // unprocessed.
            if (data == string.Empty || data == null)
            {
                return string.Empty;
            }

            return LocalizationHelper.TryFixArabic(data);
        }

        set
        {
            this.data = value;
        }
    }
    #endregion

    #region Public methods
    
    /// <summary>
    /// Lets a plain string be assigned wherever a CustomString is expected.
    /// </summary>
    public static implicit operator CustomString(string value)
    {
        CustomString cs = new CustomString();
        cs.data = value;
        return cs;
    }
    #endregion

    #region Private methods

    #endregion

}
