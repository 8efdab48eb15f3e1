/*
 * Two slot kinds, Marka and PostCode, with values zero and one.
 */
using UnityEngine;

public enum SlotType
{
	Marka, PostCode
}
