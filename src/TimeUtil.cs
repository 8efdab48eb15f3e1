/*
 * Provides a wait that counts game time rather than real time. WaitForGameSeconds starts a
 * coroutine that subtracts Level.game_delta_time each frame until the time runs out, and callers
 * yield on the returned Coroutine. Start runs a demo that logs after two game seconds.
 */
using UnityEngine;
using System.Collections;

public class TimeUtil : MonoBehaviour {

    public Coroutine WaitForGameSeconds (float time)
    {
        return StartCoroutine(WaitForGameSecondsImpl(time));
    }

    private IEnumerator WaitForGameSecondsImpl (float time)
    {        
        while (time > 0)
        {
            // While Level.game_delta_time is 0, the remaining time does not shrink, so the wait
            // holds.
            time -= Level.game_delta_time;
            yield return 1;            
        }          
    }


    void Start()
    {
        StartCoroutine(C());
    }

    IEnumerator C()
    {
        yield return WaitForGameSeconds(2.0f);
        Debug.Log("Blabla!");
    }
}
