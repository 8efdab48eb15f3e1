/*
 * Loads game text at startup: picks the saved language, reads its XML from the data folder when
 * that file exists, else uses the english asset's bytes, and deserializes them into game_text,
 * reachable through the static I.
 */
using UnityEngine;
using System.Text;
using System.Xml.Serialization;
using System.IO;

public class TextTmp : MonoBehaviour
{
	public GameText	game_text;
	public TextAsset xml_asset;
	public TextAsset english;

	public static TextTmp I;

	private void Awake()
	{
		I = this;
		game_text = new GameText();

		string lang = string.Empty;
		if (PlayerPrefs.HasKey("language"))
		{
			lang = PlayerPrefs.GetString("language");
		}
		else
		{
			lang = "English";
			// Saving the default means later runs take the HasKey branch with the same value.
			PlayerPrefs.SetString("language", lang);
		}
				
		string language_name = string.Empty;
		language_name = lang;

		byte[] bytes = null;
		if (language_name != "English")
		{
			// Both folder and file name come from the language, so "German" gives
			// /_text/German/German.xml.
			string custom_path = Application.dataPath + "/_text/" + lang + "/" + language_name + ".xml";
			if (System.IO.File.Exists(custom_path))
			{
				Debug.Log("xml found! " + custom_path);
				bytes = PublisherLogoHandler.FileToByteArray(custom_path);
			}
			else
			{
				Debug.Log("xml NOT found! " + custom_path);
			}
		}

		if (bytes == null)
			bytes = english.bytes;

		if (bytes != null)
			game_text = GameTextUtility.DeserializeGameText(game_text, bytes);
		else
			Debug.Log("No xmltext file with game text!");
	}
}
