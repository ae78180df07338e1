/*
 * Sliding chat panel bound to one chat channel, by default the current Photon room. Start
 * registers its handlers with ChatController, and OnDestroy unregisters the same methods. Each
 * incoming message becomes a ChatEntry row, but consecutive messages from one sender are merged
 * into the previous row. Each sender gets a random title colour that stays fixed while the panel
 * exists. Animator triggers open and close the panel, and Update places it according to
 * inScreenAmount. New messages raise the unread count and play a sound only while the panel is
 * closed. Sending is rate-limited by delayBetweenMessages.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine.Assertions;

using UnityEngine.UI;
using BitStrap;

using ExitGames.Client.Photon.Chat;

public class ChatGUI : MonoBehaviour
{
    public ChatEntry chatEntryPrefab;
    public string roomToConnect;
    public ScrollRect scroll;
    public LayoutGroup messageGroup;
    public InputField chatInput;
    public GameObject clickToCloseCollider;

    [Range(0f, 1f)]
    public float inScreenAmount;

    public GameObject topSpacer;
    public GameObject bottomSpacer;

    public float delayBetweenMessages;

    public List<Color> possibleTitleColors;

    private bool state = false;
    private RectTransform rectTransform;
    private int unreadCount = 0;

    private ChatChannel channel;
    private Animator animator;

    private float messageTimer = 0f;
    public ChatChannel Channel
    {
        get
        {
            // Cached once found; while the lookup returns null it is retried on each access.
            return channel == null ? (channel = ChatController.instance.FindChannel(roomToConnect)) : channel;
        }
    }

    List<ChatEntry> entries = new List<ChatEntry>();

    Dictionary<string, Color> colorToClient = new Dictionary<string, Color>();

    private void Start()
    {
        if (string.IsNullOrEmpty(roomToConnect))
        {
            // Needs the player to be in a Photon room when no channel name is set.
            roomToConnect = PhotonNetwork.room.name;
        }
        // The same method groups are passed again in OnDestroy; they compare equal as delegates,
        // so removal works.
        ChatController.instance.RegisterToChannel(roomToConnect, OnMessageReceived, OnSub, OnUnsub);
        this.rectTransform = GetComponent<RectTransform>();
        this.animator = GetComponent<Animator>();

        clickToCloseCollider.SetActive(false);

        CheckSpacers();
    }

    private void CheckSpacers()
    {
        // Spacers keep room free for ad banners at the top and bottom.
        topSpacer.SetActive(AdsController.Instance.HasTopBanner());
        bottomSpacer.SetActive(AdsController.Instance.HasBottomBanner());
    }

    // Update is called once per frame
    void Update()
    {
        float width = rectTransform.rect.width;
        // Width 400 and inScreenAmount 0.25 move the panel 300 to the left, leaving a quarter of
        // it visible.
        float off = width * (1f - inScreenAmount);
        rectTransform.anchoredPosition = new Vector2(-off, 0f);

        messageTimer += Time.deltaTime;
    }

    public void Close()
    {
        this.SetState(false);
    }

    public void OnHandleClick()
    {
        SetState(!state);
    }

    private void SetState(bool st)
    {
        this.state = st;
        animator.SetTrigger(state ? "SlideIn" : "SlideOut");
        if(this.state)
        {
            unreadCount = 0;
        }

        clickToCloseCollider.SetActive(this.state);
    }

    public void OnDestroy()
    {
        if(ChatController.instance != null)
        {
            ChatController.instance.UnregisterFromChannel(roomToConnect, OnMessageReceived, OnSub, OnUnsub);
        }
    }

    private void OnMessageReceived(string sender, string msg)
    {
        ChatEntry last = entries.LastOrDefault();
        // Messages A, A, B produce two rows, the first holding both lines from A; server rows have
        // an empty originalSender.
        if(last != null && last.originalSender == sender)
        {
            last.AppendMessage(msg);
        }
        else
        {
            GameObject go = Instantiate(chatEntryPrefab).gameObject;
            ChatEntry entry = go.GetComponent<ChatEntry>();
            entry.Set(sender, msg, sender == PhotonNetwork.playerName);
            entry.transform.SetParent(messageGroup.transform, false);

            if (!colorToClient.ContainsKey(sender))
            {
                // Needs at least one colour; the int overload of Random.Range excludes its max, so
                // every index is valid.
                colorToClient[sender] = possibleTitleColors[Random.Range(0, possibleTitleColors.Count)];
            }
            entry.SetColor(colorToClient[sender]);

            entries.Add(entry);
        }

        this.OnNewMessage();
    }

    private void OnSub()
    {
        GameObject go = Instantiate(chatEntryPrefab).gameObject;
        ChatEntry entry = go.GetComponent<ChatEntry>();
        entry.Set(I2.Loc.LocalizationManager.GetTermTranslation("CHAT_JOIN"));
        entry.transform.SetParent(messageGroup.transform, false);

        entries.Add(entry);
        this.OnNewMessage();
    }

    private void OnNewMessage()
    {
        ResetScroll();

        if(state)
        {
            //Chat is open
            return;
        }

        unreadCount++;
        AudioController.Play("MessageReceived");
    }

    private void OnUnsub()
    {
        GameObject go = Instantiate(chatEntryPrefab).gameObject;
        ChatEntry entry = go.GetComponent<ChatEntry>();
        // Unlike OnSub, this skips OnNewMessage, so there is no scroll, unread count or sound.
        entry.Set("You have left the chat!");
        entry.transform.SetParent(messageGroup.transform, false);

        entries.Add(entry);
    }

    private void ResetScroll()
    {
        StartCoroutine(ResetScrollCoroutine());
    }

    IEnumerator ResetScrollCoroutine()
    {
        // Waits so the layout can place the new row before jumping; a normalized position of (0,0)
        // is the bottom of the list.
        yield return new WaitForSeconds(0.2f);

        scroll.normalizedPosition = new Vector2(0f, 0f);
    }

    public void SendChatMessage()
    {
        // With delayBetweenMessages 2 and a send 1.5 s ago, the text stays in the field and
        // nothing is sent.
        if (string.IsNullOrEmpty(chatInput.text) || messageTimer < delayBetweenMessages)
        {
            return;
        }

        ChatController.instance.Send(roomToConnect, chatInput.text);
        chatInput.text = string.Empty;

        messageTimer = 0f;
    }
}
