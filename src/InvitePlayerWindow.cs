using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the online friends who can be invited to the current room, one entry each with its
/// invite state and a button that sends the invite.
/// </summary>
public class InvitePlayerWindow : BitStrap.Singleton<InvitePlayerWindow>
{
    //Objects References
    public GameObject panel;
    public Transform entryParent;
    // Holds a Text and a Button on the same object.
    public GameObject entryPrefab;

    private List<GameObject> entries = new List<GameObject>();
    private List<string> ids = new List<string>();
    private Dictionary<string, string> names = new Dictionary<string, string>();

    private void Start()
    {
        panel.SetActive(false);
    }

    public void Open()
    {
        foreach (GameObject entry in entries)
            Destroy(entry);

        entries.Clear();
        ids = InviteController.Instance.InvitableFriends();

        foreach (string id in ids)
        {
            string friendId = id;
            GameObject entry = Instantiate(entryPrefab);
            entry.transform.SetParent(entryParent, false);
            entry.SetActive(true);
            entry.GetComponent<Button>().onClick.AddListener(() => Invite(friendId));
            entries.Add(entry);

            if (!names.ContainsKey(friendId))
                names[friendId] = friendId;

            BcProfileCache<PlayerSummaryData>.FindProfile(friendId, profile =>
            {
                if (profile != null)
                {
                    names[friendId] = profile.DisplayName;
                    Refresh();
                }
            });
        }

        Refresh();
        panel.SetActive(true);
    }

    public void Close()
    {
        panel.SetActive(false);
    }

    private void Update()
    {
        // Rejections and joins arrive while the window is open.
        if (panel.activeSelf)
            Refresh();
    }

    private void Invite(string id)
    {
        InviteController.Instance.SendInvite(id);
        Refresh();
    }

    /// <summary>
    /// A friend can be invited again only after a rejection.
    /// </summary>
    private void Refresh()
    {
        for (int i = 0; i < entries.Count; i++)
        {
            InviteController.InviteStatus status = InviteController.Instance.GetInviteStatus(ids[i]);
            string line = status == InviteController.InviteStatus.None
                ? names[ids[i]]
                : string.Format("{0} ({1})", names[ids[i]], status);

            Text text = entries[i].GetComponent<Text>();
            if (text.text != line)
                text.text = line;

            entries[i].GetComponent<Button>().interactable = status == InviteController.InviteStatus.None
                || status == InviteController.InviteStatus.Rejected;
        }
    }
}
