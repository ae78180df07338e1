/*
 * One row of the partner list. Setup records a player id, clears the shown name and asks the
 * profile cache for that id, and the name is filled only when the answer matches the id. Ask sends
 * the id to PartnerSelectionController, and Show and Hide toggle both the object and its
 * CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;


public class PartnerSelectionViewEntry : MonoBehaviour
{
    public Text nameText;
    private CanvasGroup canvas;

    private string playerName = string.Empty;
    
    private void Awake()
    {
        canvas = GetComponent<CanvasGroup>();
    }

    public void Setup(string pName)
    {
        playerName = pName;
        nameText.text = string.Empty;
        BcProfileCache<PlayerSummaryData>.FindProfile(pName, OnReceivedProfile);
    }

    private void OnReceivedProfile(BcPlayer<PlayerSummaryData> partner)
    {
        // Rows are reused by Setup, so this id check drops a late answer that belongs to an
        // earlier player.
        if (partner.profileId == playerName)
            nameText.text = partner.DisplayName; //set the text to the name retrieved by the summary
    }

    public void Ask()
    {
        PartnerSelectionController.Instance.Ask(playerName);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        canvas.alpha = 1f;
        canvas.interactable = true;
        canvas.blocksRaycasts = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        canvas.alpha = 0f;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
    }
}
