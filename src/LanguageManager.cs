using UnityEngine;

/// <summary>
/// Sits on the "Language" object. Answers the chosen language and holds the localised button
/// textures that the scene sets for that language.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	public static LanguageManager I;

	/// <summary>
	/// Localised textures by index, set in the scene: menu buttons 0 to 8, hint plates 28 to 36,
	/// character plates 38 to 40. Read only when the language is not English.
	/// </summary>
	public Texture[] button_textures;

	/// <summary>Set when texture 28 is not to be had, so the waiters for it go on with the scene's own textures.</summary>
	public bool fail;

	void Awake()
	{
		I = this;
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
