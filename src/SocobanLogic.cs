/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class SocobanLogic : MonoBehaviour
{
	void Start() {}

	void Update()
	{
	}
}
