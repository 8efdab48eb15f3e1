/*
 * When enabled, finds the MegaGUI on the main camera and, for any language other than English,
 * waits frame by frame until its language manager, its button texture array and texture 28 exist,
 * or loading reports failure.
 */
using UnityEngine;
using System.Collections;

public class ReactivateArtRewButtonTextures : MonoBehaviour
{
	private MegaGUI mg;

	private void OnEnable ()
	{
		if (Camera.main != null)
		{
			mg = Camera.main.GetComponent<MegaGUI> ();
		}

		if (mg != null)
		{
			// Started by name, so the string must match the coroutine method's name.
			StartCoroutine ("F");
		}
	}

	private IEnumerator F ()
	{
		if (LanguageManager.GetLang () == "English")
			yield break;

		while (mg.language_manager == null)
		{
			yield return null;
		}

		while (mg.language_manager.button_textures == null)
		{
			yield return null;
		}

		while (mg.language_manager.button_textures [28] == null && !mg.language_manager.fail)
		{
			yield return null;
		}
	} // private IEnumerator F ()
}
