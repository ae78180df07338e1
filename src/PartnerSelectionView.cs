/*
 * Drives the partner-choosing popups: a main list of other room players to invite, and an ask
 * popup. The ask popup either shows an incoming invite with answer buttons or a waiting message
 * without them. Start builds three reusable entries under the layout group. Show fills them with
 * every Photon player whose name differs from the local one. Update keeps the timer text and the
 * invite title current, and Accept and Refuse forward the stored inviter to
 * PartnerSelectionController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartnerSelectionView : BitStrap.Singleton<PartnerSelectionView>
{
    //Objects References
    public PartnerSelectionViewEntry entryPrefab;
    public Text timeLeftText;
    public GameObject mainPopup;

    public GameObject askPopup;
    public List<Button> buttons;
    public LayoutGroup layoutGroup;

    //Object Data
    public string wantsToPartnerLocalizationKey;
    public string waitingAnswerKey;
    public Text askPopupTitle;

    private List<PartnerSelectionViewEntry> entries;
    private PhotonPlayer currentInvite;

    // Use this for initialization
    private void Start()
    {
        entries = new List<PartnerSelectionViewEntry>();

        // Only three entries exist, and Show fills them in order, one per other player, so it
        // relies on at most three other players.
        for (int i = 0; i < 3; ++i)
        {
            var entry = Instantiate(entryPrefab.gameObject);
            entry.transform.SetParent(layoutGroup.transform);
            entries.Add(entry.GetComponent<PartnerSelectionViewEntry>());
            entry.SetActive(true);
            // The entries start at sibling index 1, after the layout group's first child, and keep
            // their creation order.
            entry.transform.SetSiblingIndex(i + 1);
        }

        Hide();
    }

    // Update is called once per frame
    private void Update()
    {
        if (mainPopup.activeSelf)
        {
            // Hides the slots beyond the number of other players. For example, with 3 players in
            // the room the loop starts at 2 and hides entries[2] only, leaving two visible rows.
            for (int i = PhotonNetwork.playerList.Length - 1; i < entries.Count; ++i)
            {
                entries[i].Hide();
            }

            timeLeftText.text = PartnerSelectionController.Instance.TimeLeft.ToString();
        }

        if (askPopup.activeSelf && currentInvite != null)
        {
            // The invite title is rebuilt each frame from the inviter's display_name property; while
            // waiting for an answer there is no invite and the waiting title stays.
            var displayName = (string) currentInvite.customProperties["display_name"];
            CustomString customDisplay = displayName;
            if (!I2.Loc.LocalizationManager.IsRight2Left) askPopupTitle.text = LocalizationHelper.LocalizedFormat(wantsToPartnerLocalizationKey, customDisplay.String);
            else askPopupTitle.text = LocalizationHelper.LocalizedFormat(wantsToPartnerLocalizationKey, customDisplay.data);

        }
    }

    public void Hide()
    {
        mainPopup.SetActive(false);
        askPopup.SetActive(false);
        // Clearing currentInvite also stops Update from rewriting the ask title.
        currentInvite = null;
    }

    public void Show()
    {
        mainPopup.SetActive(true);
        askPopup.SetActive(false);


        int i = 0;
        foreach (var player in PhotonNetwork.playerList)
        {
            // The local player is skipped by name comparison, so i counts only the other players.
            if (player.name != PhotonNetwork.player.name)
            {
                entries[i].Show();
                entries[i].Setup(player.name);
                i++;
            }
        }
    }

    public void ReceivedInvite(PhotonPlayer inviter)
    {
        mainPopup.SetActive(false);
        askPopup.SetActive(true);
        // Stored so Update can build the title and AcceptInvite or RefuseInvite can pass the
        // inviter on.
        currentInvite = inviter;

        foreach (var button in buttons)
        {
            button.gameObject.SetActive(true);
        }
    }

    public void WaitForAnswer()
    {
        mainPopup.SetActive(false);
        askPopup.SetActive(true);
        askPopupTitle.text = LocalizationHelper.Localized(waitingAnswerKey);

        foreach (var button in buttons)
        {
            // The answer buttons are hidden because the waiting state has nothing to answer.
            button.gameObject.SetActive(false);
        }
    }

    public void AcceptInvite()
    {
        PartnerSelectionController.Instance.AcceptInvite(currentInvite);
        Hide();
    }

    public void RefuseInvite()
    {
        PartnerSelectionController.Instance.RefuseInvite(currentInvite);
        // The refused inviter is dropped before Show returns the view to the player list.
        currentInvite = null;
        Show();
    }
}
