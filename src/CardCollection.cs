/*
 * Keeps an ordered list of cards of one type and raises onCollectionChanged after Reset, Draw and
 * both Add and Remove calls, so observers can redraw. Shuffle and Order rearrange the list without
 * raising it. Draw takes from index 0, so after Shuffle the list's front is the top of the deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardCollection<T> : IEnumerable<T>
    where T : Card
{
    public Action<CardCollection<T>> onCollectionChanged;

    // For sorting
    private static Comparison<T> comparison = (c1, c2) => { return c1.CompareTo(c2); };

    public List<T> cards = new List<T>();

    public CardCollection() { }
    /// <summary>
    /// The given list becomes the backing store itself, so later changes through either reference
    /// are shared.
    /// </summary>
    public CardCollection(List<T> c) { cards = c; }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return cards.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return cards.GetEnumerator();
    }

    public int Count { get { return cards.Count; } }

    public void Reset()
    {
        cards.Clear();
        FireChanged();
    }

    public T Draw()
    {
        // The List indexer throws ArgumentOutOfRangeException on an empty collection, so callers
        // check Count first.
        T card = cards[0];
        cards.RemoveAt(0);

        FireChanged();

        return card;
    }

    public void Add(T card)
    {
        cards.Add(card);
        FireChanged();
    }

    public void Add(IEnumerable<T> toAdd)
    {
        foreach (T t in toAdd)
        {
            cards.Add(t);
        }

        // Raised once for the whole batch rather than once per card.
        FireChanged();
    }

    public void Remove(T card)
    {
        cards.Remove(card);
        FireChanged();
    }

    public void FireChanged()
    {
        if (onCollectionChanged != null)
        {
            onCollectionChanged(this);
        }
    }

    public void Shuffle()
    {
        // Fisher–Yates shuffle: the int Range excludes its upper bound, so i + 1 lets a card stay
        // where it is; with 52 cards the first pass picks from 0..51.
        for (int i = (cards.Count - 1); i > 0; i--)
        {
            // Select a random index from the list
            int rnd = UnityEngine.Random.Range(0, i + 1);

            // Do the swap
            T aux = cards[i];
            cards[i] = cards[rnd];
            cards[rnd] = aux;
        }
    }

    public void Order()
    {
        cards.Sort(comparison);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return cards.GetEnumerator();
    }
}
