/*
 * Forwards its own enabling to go_coins by sending it the _OnEnable message.
 */
using UnityEngine;

public class SplashLayerLogic : MonoBehaviour
{
	public GameObject go_coins;
	
    void OnEnable()
	{
		if (go_coins != null)
		{
			go_coins.SendMessage("_OnEnable");
		}
	}
}
