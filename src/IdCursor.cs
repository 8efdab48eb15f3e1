/*
 * Three cursor identifiers, magicOff, magicOn and click, numbered zero to two in order.
 */
using UnityEngine;


public enum IdCursor
{
	magicOff,
	magicOn,
	click
}
