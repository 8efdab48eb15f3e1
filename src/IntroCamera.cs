/*
 * An empty component that appears under the intro scripts menu.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Intro/IntroCamera")]


public class IntroCamera : MonoBehaviour {
	
}
