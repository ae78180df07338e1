/*
 * Passes chat events for one channel to its listeners: ChatController calls ReceiveMessage,
 * OnSubscribed and OnUnsubscribed, and each of these invokes its registered delegates if there are
 * any.
 */
using System;
using BitStrap;

public class Channel
{
    public Action onSubscribed;

    public Action onUnsubscribed;

    public Action<string, string> onMessageReceived;

    /// <summary>
    /// Clears only the message handlers; the subscribe and unsubscribe handlers stay attached.
    /// </summary>
    public void Unsubscribe()
    {
        onMessageReceived = null;
    }

    public void ReceiveMessage(string sender, string msg)
    {
        if (this.onMessageReceived != null)
        {
            this.onMessageReceived(sender, msg);
        }
    }

    public void OnSubscribed()
    {
        if(this.onSubscribed != null)
        {
            this.onSubscribed();
        }
    }

    public void OnUnsubscribed()
    {
        if(this.onUnsubscribed != null)
        {
            this.onUnsubscribed();
        }
    }
}
