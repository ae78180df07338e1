/*
 * Unity UI view of one playing card. SetModel takes the front and back sprites from the decksheet.
 * Each frame Update shows the face or the back from the card's visibility and owner, tints it by
 * whether it is playable, and switches button and canvas group input to match. A double tap, or a
 * drag dropped on a CardDropArea, calls Click, which raises onCardSelected. MoveTo runs one
 * movement coroutine at a time, easing position, z rotation and scale over half a second.
 */
using System.Collections;
using System.Collections.Generic;
using BitStrap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PlayableCardView : CardView, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region Params
    /// <summary>
    /// Cards whose Owner is this same object always show their face and may be interactive.
    /// </summary>
    public static Player playerPointOfView = null;
    public PlayableCardDecksheet decksheet;
    public PlayableCard model;
    public Image cardImage;
    public Button button;
    public Color activeColor;
    public Color inactiveColor;
    public AnimationCurve movementCurve;
    /// <summary>
    /// Seconds within which a second tap counts as a double tap.
    /// </summary>
    public float doubleTapDelay = 1f;

    private RectTransform rectTransform;
    private Sprite cardBack;
    private Sprite cardFront;
    private float lastTapTime;

    // for dragging
    private CanvasGroup canvasGroup;
    private bool beingDragged = false;
    private Vector2 dragPivot;
    private Vector3 preDragScale = Vector3.one;

    /// <summary>
    /// The running Move coroutine, kept so a new MoveTo can stop it first.
    /// </summary>
    private Coroutine currentCoroutine = null;
    /// <summary>
    /// Must be true, together with an interactable button, before a drag can start.
    /// </summary>
    public bool viewInteractable = false;

    #endregion

    #region Properties
    public Sprite CardFrontSprite { get { return cardFront; } }

    #endregion

    void Awake()
    {
        // The canvas group may be absent, in which case EnableCanvasGroup and DisableCanvasGroup
        // do nothing.
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    public override void SetOrder(int i)
    {
        transform.SetSiblingIndex(i);
    }

    public void SetModel(PlayableCard card)
    {
        model = card;

        // decksheet must be assigned before SetModel is called.
        cardBack = decksheet.cardBack;
        cardFront = decksheet.GetSprite(model);
    }

    void Update()
    {
        // Starts false, so a card with no model is never made interactive.
        bool interactable = false;
        // Visual Stuff
        if (model != null)
        {
            // Check if the card is to show 
            if (model.visible && model.Owner != playerPointOfView)
            {
                // Visible card of another owner: face up at full colour, never interactive.
                cardImage.sprite = cardFront;
                cardImage.color = activeColor;
            }

            // If they can interacrt
            else if (model.Owner == playerPointOfView)
            {
                // Own cards always show their face; playable decides both tint and interaction.
                cardImage.sprite = cardFront;

                if (model.playable)
                {
                    cardImage.color = activeColor;
                    interactable = true;
                }
                
                else
                    cardImage.color = inactiveColor;
            }

            // Cant interact
            else
            {
                // Hidden card of another owner shows the back.
                cardImage.sprite = cardBack;
                cardImage.color = activeColor;
            }

        }

        // Acts only when the state changes, so a canvas group that OnBeginDrag turned off stays
        // off while the button stays interactable.
        if (interactable != button.interactable)
        {
            button.interactable = interactable;

            if (interactable)
                EnableCanvasGroup();
            else
                DisableCanvasGroup();
        }
            


    }

    public void Click()
    {
        if (onCardSelected != null)
        {
            onCardSelected(this);
        }
    }
    // Animating card movement
    public void MoveTo(Vector3 pos, float zAngle, Vector3 scale)
    {
        // Stopping the running move first keeps two coroutines from writing to the transform at
        // once.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(Move(pos, zAngle, scale));
    }

    public void MoveTo(Transform t, bool randomNudge = false)
    {
        // With a nudge, the int Range(-5, 5) adds a tilt of -5 to 4 degrees.
        int randomMod = randomNudge ? 1 : 0;

        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(Move(t.position, t.rotation.eulerAngles.z + (randomMod * Random.Range(-5, 5)), t.localScale));
    }

    IEnumerator Move(Vector3 pos, float zAngle, Vector3 scale)
    {
        float time = 0.5f;
        float elapsedTime = 0;
        Vector3 originalPos = transform.position;
        float originalZAngle = transform.rotation.eulerAngles.z;
        Vector3 originalScale = transform.localScale;

        // Ensure rotation always goes the right direction
        if (originalZAngle > 180)
        {
            // eulerAngles.z lies in 0..360; for example 350 becomes -10, so easing to 0 turns 10
            // degrees instead of 350.
            originalZAngle -= 360;
        }

        while (elapsedTime < time)
        {
            float unscaledT = elapsedTime / time;
            // The curve maps linear progress from 0 to 1 onto eased progress.
            float t = movementCurve.Evaluate(unscaledT);

            transform.position = Vector3.Lerp(originalPos, pos, t);
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(originalZAngle, zAngle, t));
            transform.localScale = Vector3.Lerp(originalScale, scale, t);

            yield return null;
            elapsedTime += Time.deltaTime;
        }

        // Snaps to the exact target, since the loop ends before the eased value reaches 1.
        transform.position = pos;
        transform.rotation = Quaternion.Euler(0, 0, zAngle);
        transform.localScale = scale;

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The first tap only records its time. A second tap within doubleTapDelay seconds plays
        // the card, and the tap after it is a first tap again.
        if (Time.time <= (lastTapTime + doubleTapDelay))
        {
            Click();
            // MinValue plus the delay stays below any Time.time, so the next tap fails the check.
            lastTapTime = float.MinValue;
            return;
        }

        lastTapTime = Time.time;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!button.interactable || !viewInteractable)
        {
            // Consumes the event and leaves beingDragged false, so OnDrag and OnEndDrag ignore
            // this drag.
            eventData.Use();
            return;
        }

        beingDragged = true;
        // Save original scale for after dragging
        preDragScale = rectTransform.localScale;
        // Example: a scale of 1 becomes 1.5 while dragged; OnEndDrag restores preDragScale.
        rectTransform.localScale *= 1.5f;

        // Disable until the card is played
        DisableCanvasGroup();

        // Put on top
        transform.SetAsLastSibling();

    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!beingDragged)
        {
            return;
        }

        // Moves the card to the pointer's screen position on each drag event.
        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!beingDragged)
        {
            return;
        }

        // If on the trick zone, play the card
        GameObject dropTarget = eventData.pointerCurrentRaycast.gameObject;
        // With the canvas group not blocking raycasts, the hit is whatever lies under the card
        // rather than the card itself.
        CardDropArea cda = dropTarget != null ? dropTarget.GetComponent<CardDropArea>() : null;
        
        // Otherwise the first player's hand in the TrixGameView singleton rearranges its cards.
        if (cda != null)
        {
            // Click only raises onCardSelected; that handler decides whether the play is accepted.
            Click();
        }
        else
        {
            // Otherwise, revert back
            Singleton<TrixGameView>.Instance.players[0].handView.ArrangeCards();
        }

        rectTransform.localScale = preDragScale;
        beingDragged = false;
        
        // Restores raycast blocking so the card can be hit again.
        EnableCanvasGroup();
    }

    private void DisableCanvasGroup()
    {
        if (canvasGroup == null)
        {
            return;
        }

        // Lets pointer events pass through the card to what lies beneath it.
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    private void EnableCanvasGroup()
    {
        if (canvasGroup == null)
        {
            return;
        }

        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
    }
}
