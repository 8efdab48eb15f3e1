/*
 * Shows the coin count from InsertHighScore as text on this object's GText each time the object is
 * enabled.
 */
using UnityEngine;
using System.Collections;

public class CoinsLogic : MonoBehaviour {

  GText gtext;
  bool started;

  int coinz;

  void Start () {
    started = true;

    gtext = gameObject.GetComponent<GText>();
  }

  void _OnEnable () {
    if (!started) return;

    Rewrite();
  }

  void Rewrite () {
    coinz = InsertHighScore.GetCoins();
    StartCoroutine(CO_Rewrite());
  }

  void OnEnable() {
    Rewrite();
  }

  IEnumerator CO_Rewrite () {
    // OnEnable can run before Start has set gtext, so the write waits three fixed-update steps.
    yield return new WaitForFixedUpdate();
    yield return new WaitForFixedUpdate();
    yield return new WaitForFixedUpdate();
    gtext.RewriteText(coinz.ToString());
  }
}
