using System;
using UnityEngine;

/// <summary>
/// A card on the table. The seat that holds the card sets onCardSelected; a tap or a drop calls it.
/// </summary>
public abstract class CardView : MonoBehaviour
{
    public Action<CardView> onCardSelected;

    /// <summary>
    /// Drawing order among the card's siblings; i = 0 is drawn first.
    /// </summary>
    public abstract void SetOrder(int i);
}
