using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Sits on the "Language" object. Answers the chosen language and, for any language but English,
/// loads the localised button textures from &lt;dataPath&gt;/_text/&lt;lang&gt;/buttons/&lt;index&gt;.png,
/// one per frame, beside the &lt;lang&gt;.xml that TextTmp reads.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	public static LanguageManager I;

	/// <summary>
	/// Localised textures by index: menu buttons 0 to 8, hint plates 28 to 36, character plates 38
	/// to 40; null where no file was found. Stays null in English, where the scene's own textures
	/// are used.
	/// </summary>
	public Texture[] button_textures;

	/// <summary>
	/// Set when loading has ended without texture 28, the one waiters take as the sign that the
	/// textures are ready, so they stop waiting and keep the scene's own textures.
	/// </summary>
	public bool fail;

	// The highest index read is 40 (Character).
	const int button_textures_count = 41;

	void Awake()
	{
		I = this;
	}

	IEnumerator Start()
	{
		string lang = GetLang();
		if (lang == "English")
		{
			yield break;
		}
		button_textures = new Texture[button_textures_count];
		string folder = Application.dataPath + "/_text/" + lang + "/buttons/";
		int missing = 0;
		for (int i = 0; i < button_textures.Length; i++)
		{
			string file_name = folder + i + ".png";
			byte[] bytes = null;
			if (File.Exists(file_name))
			{
				bytes = PublisherLogoHandler.FileToByteArray(file_name);
			}
			if (bytes == null)
			{
				missing++;
				continue;
			}
			Texture2D tx = new Texture2D(4, 4);
			tx.LoadImage(bytes);
			button_textures[i] = tx;
			yield return 0;
		}
		if (missing > 0)
		{
			Debug.Log(missing + " button textures NOT found in " + folder);
		}
		fail = button_textures[28] == null;
	}

	/// <summary>
	/// The language chosen in PlayerPrefs "language" (set by TextTmp or from logo.xml), English
	/// when none is set.
	/// </summary>
	public static string GetLang()
	{
		string lang = PlayerPrefs.GetString("language");
		if (lang == string.Empty)
		{
			return "English";
		}
		return lang;
	}
}
