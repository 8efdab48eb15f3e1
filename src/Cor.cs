/*
 * From Start, logs a message numbered 1 to 10, one every two seconds.
 */
using UnityEngine;
using System.Collections;

public class Cor : MonoBehaviour {

  int counter = 0;

  void Start () {
    StartCoroutine( Blabla() );
  }

  IEnumerator Blabla () {
    while (counter++ < 10) {
      Debug.Log("shit" + counter);
      yield return new WaitForSeconds(2.0f);
    }
  }
}
