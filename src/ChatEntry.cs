/*
 * One chat row with a sender label and message text, filled either from a player message or as a
 * server line.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChatEntry : MonoBehaviour
{
    public Text sender;
    public Text message;

    public string originalSender = string.Empty;

    public void SetSender(bool v)
    {
        sender.gameObject.SetActive(v);
    }

    public void SetColor(Color color)
    {
        sender.color = color;
    }

    public void Set(string senderId, string msg, bool self)
    {
        // Kept raw so ChatGUI can merge consecutive messages from the same sender.
        this.originalSender = senderId;
        sender.text = string.Empty;
        
        if (self)
        {
            sender.alignment = TextAnchor.MiddleRight;
            message.alignment = TextAnchor.MiddleRight;

            sender.text = LocalizationHelper.Localized("YOU");
        }
        else
        {
            // The name arrives later from the profile cache; until then, or if the lookup fails,
            // the sender label stays empty.
            BcProfileCache<PlayerSummaryData>.FindProfile(senderId, x =>
            {
                if (x != null)
                {
                    sender.text = x.DisplayName;
                }
            });
        }

        message.text = LocalizationHelper.TryFixArabic(msg);
    }

    public void Set(string msg)
    {
        sender.text = I2.Loc.LocalizationManager.GetTermTranslation("SERVER");
        message.text = msg;
    }

    public void AppendMessage(string msg)
    {
        // Appends on a new line, with the same text fix that Set uses.
        this.message.text += "\n" + LocalizationHelper.TryFixArabic(msg);
    }

}
