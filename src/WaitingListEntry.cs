/*
 * Records one waiting player's name and slot, with timeLeft starting at 20.
 */
using UnityEngine;

public class WaitingListEntry
{
	public string name;
	public int slot;
	public float timeLeft;

	public WaitingListEntry(string name, int slot)
	{
		this.name = name;
		this.slot = slot;
		this.timeLeft = 20f;
	}
}
