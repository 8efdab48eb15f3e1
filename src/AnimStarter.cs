/*
 * Each frame, pressing A queues the "start" animation clip behind whatever is playing.
 */
using UnityEngine;

public class AnimStarter : MonoBehaviour {

  void Update () {
    if (Input.GetKeyDown(KeyCode.A))
      animation.PlayQueued("start");
  }
}
