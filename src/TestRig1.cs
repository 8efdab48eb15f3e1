/*
 * Survives level loads and, after a five-second delay, steps through SceneManager's test scene
 * list, loading one scene every ten seconds for 1000 steps.
 */
using UnityEngine;
using System.Collections;

public class TestRig1 : MonoBehaviour
{
    private int counter = 0;
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        StartCoroutine("RigCor");
    }

    IEnumerator RigCor()
    {
        yield return new WaitForSeconds(5f);

        for (int i = 0; i < 1000; i++)
        {
            string current_name = SceneManager.I.scene_names_for_test_rig[counter];
            Debug.Log("test rig counter: " + i);

            if (current_name == "_Game_scene")
            {
                // Integer Random.Range excludes its maximum, so the pack is 1 or 2 and the level
                // is 0 to 9.
                GameSettings.pack_to_launch = Random.Range(1, 3);
                GameSettings.level_to_launch = Random.Range(0, 10);
            }

            SceneManager.LoadLevel(current_name);

            counter++;
            // Wraps the index back to zero after the last name, so the list repeats.
            if (counter > SceneManager.I.scene_names_for_test_rig.Length - 1)
                counter = 0;

            yield return new WaitForSeconds(10);
        }
    }

}
