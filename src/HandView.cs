using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A seat's hand: the card views it holds, as children, fanned in one row along x centred on the
/// hand's position, in hand order.
/// </summary>
public class HandView : MonoBehaviour
{
    public List<CardView> handCards = new List<CardView>();

    // Distance along x between two neighbouring cards
    public float cardSpacing = 30f;

    public void AddCard(CardView card)
    {
        if (handCards.Contains(card))
        {
            return;
        }

        handCards.Add(card);
        card.transform.SetParent(transform);
    }

    public void RemoveCard(CardView card)
    {
        handCards.Remove(card);
    }

    /// <summary>
    /// Moves every card to its place in the row and draws the later cards over the earlier ones.
    /// </summary>
    public void ArrangeCards()
    {
        Vector3 center = transform.position;
        float zAngle = transform.rotation.eulerAngles.z;
        float first = -0.5f * (handCards.Count - 1) * cardSpacing;

        for (int i = 0; i < handCards.Count; i++)
        {
            PlayableCardView view = handCards[i] as PlayableCardView;

            if (view != null)
            {
                view.MoveTo(new Vector3(center.x + first + i * cardSpacing, center.y, center.z), zAngle, transform.localScale);
            }

            handCards[i].SetOrder(i);
        }
    }
}
