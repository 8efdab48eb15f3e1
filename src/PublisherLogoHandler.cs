/*
 * Shows a series of logo images described by an XML config in the screenbranding folder under the
 * data path, then loads next_scene_name. Start reads and deserializes the config, stores its
 * language in PlayerPrefs and loads each listed image into a texture, one frame at a time. It then
 * starts ShowLogoCor if the config lists any entries. ShowLogoCor fades each loaded logo in and
 * out by setting current_id and gui_alpha, which OnGUI reads to draw that texture centred. A
 * missing or unparsable config goes straight to the next scene.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

using System.Xml;
using System.Xml.Serialization;

public class PublisherLogoHandler : MonoBehaviour
{
	Texture[] logos_to_show;
	bool[] loaded;
	
	LogoData logo_data;
	int len;

    string config_name = "logo.xml";
    string next_scene_name = "_ShowLogo";

    /// <summary>
    /// Reads the whole file into one buffer; if opening or reading throws, it logs the exception
    /// and returns null.
    /// </summary>
    public static byte[] FileToByteArray(string _FileName)
    {
        byte[] _Buffer = null;
        try
        {
            FileStream _FileStream = new FileStream(_FileName, FileMode.Open, FileAccess.Read);
            BinaryReader _BinaryReader = new BinaryReader(_FileStream);
            long totalBytes = new FileInfo(_FileName).Length;
            _Buffer = _BinaryReader.ReadBytes((Int32)totalBytes);

            _FileStream.Close();
            _FileStream.Dispose();
            _BinaryReader.Close();
        }
        catch (System.Exception _Exception)
        {
            Debug.Log("Exception caught in process: {0} " + _Exception.ToString());
        }
        return _Buffer;
    }


    IEnumerator Start ()
    {
        Screen.showCursor = false;
        string file_name = Application.dataPath + "/screenbranding/" + config_name;
        if (File.Exists(file_name))
        {
            byte[] bytes = FileToByteArray(file_name);
            Debug.Log("config found! " + file_name);



            MemoryStream stream = new MemoryStream(bytes);

            // A malformed config is read as no config, so the next scene loads at once.
            try
            {
                // XmlSerializer reports malformed XML as InvalidOperationException, which is the
                // exception caught here.
                logo_data = UnXmlMe(logo_data, stream);
            }
            catch (InvalidOperationException)
            {
                logo_data = null;
            }

            if (logo_data == null)
            {
                LoadNextScene();
                yield break;
            }

            len = logo_data.Logos.Length;
            logos_to_show = new Texture[len];
            loaded = new bool[len];

			// Saves the config's language under the PlayerPrefs key language for later scenes.
			PlayerPrefs.SetString("language", logo_data.language);



            for (int i = 0; i < len; i++)
            {
                file_name = Application.dataPath + "/screenbranding/" + logo_data.Logos[i].path;
                if (File.Exists(file_name))
                {
                    Debug.Log("logo found! " + file_name);
                    bytes = FileToByteArray(file_name);


                    // LOAD
                    Texture2D tx = new Texture2D(4, 4);
                    // LoadImage replaces the texture's size and contents with the decoded image.
                    tx.LoadImage(bytes);
                    logos_to_show[i] = tx;
                    // Yields once per found logo, spreading the decoding over several frames.
                    yield return 0;

                    // Only logos whose file existed are marked loaded, and ShowLogoCor skips the
                    // rest.
                    loaded[i] = true;

                }
                else
                {
                    Debug.Log("logo NOT found! " + file_name);
                }
            }

            // With no logo entries the next scene loads at once.
            if (len > 0)
            {
                StartShowingLogos();
            }
            else
            {
                LoadNextScene();
            }

        }
        else
        {
            Debug.Log("config NOT found! " + file_name);
            LoadNextScene();
        }
	}
	
	void StartShowingLogos()
	{
		StartCoroutine("ShowLogoCor");
	}
	
	int current_id;
	float gui_alpha;
	IEnumerator ShowLogoCor()
	{
		for (int i = 0; i < len; i++)
		{
			if (!loaded[i])
				continue;

			// current_id picks the texture OnGUI draws, and it keeps the last index after the loop
			// ends.
			current_id = i;

			float t = 0;
			// t rises from 0 to 1 at logo_speed_appear per second; a speed of 2 gives a
			// half-second fade-in.
			while(t < 1)
			{
				gui_alpha = Mathf.Lerp(0f, 1f, t);
				yield return 0;
				t += Time.deltaTime * logo_data.logo_speed_appear;
			}

			// A logo with show false skips its wait and fade-out, so the next loaded logo replaces
			// it and starts again from alpha 0.
			if (!logo_data.Logos[i].show)
				continue;
			
			yield return new WaitForSeconds(logo_data.Logos[i].sleep_sec);
			
			t = 1;
			while(t > 0)
			{
				gui_alpha = Mathf.Lerp(0f, 1f, t);
                yield return 0;
				t -= Time.deltaTime * logo_data.logo_speed_disappear;
			}
		}

        LoadNextScene();
	}
	
	void OnGUI()
	{
		if (logos_to_show != null && logos_to_show.Length > 0)
		{
			if (logos_to_show[current_id] != null)
			{
				// Projects the world origin to screen space and flips y, because GUI coordinates
				// grow downward and screen coordinates grow upward.
				Vector3 t = camera.WorldToViewportPoint(new Vector3(0, 0, 0));
				t = camera.ViewportToScreenPoint(t);
				t.y = camera.pixelHeight - t.y;

				// Scale factors against a 1024x768 reference; at 2048x1536 both are 2.
				float koef_x = camera.pixelWidth / 1024f;
				float koef_y = camera.pixelHeight / 768f;

				float sx = logos_to_show[current_id].width;
				float sy = logos_to_show[current_id].height;
				// Shifts by half the scaled size to centre the logo on the origin; a 200 px wide
				// logo at koef_x 2 moves left by 200.
				t.x = t.x - sx * koef_x * 0.5f;
				t.y = t.y - sy * koef_y * 0.5f;

				Rect r = new Rect(t.x, t.y, sx, sy);
				// Scales the GUI matrix around the rect's top-left corner, so the rect keeps the
				// texture's pixel size and is enlarged by the koef factors on screen.
				GUIUtility.ScaleAroundPivot(new Vector2(koef_x, koef_y), new Vector2(t.x, t.y));

				// Only the alpha changes; the red, green and blue of the current GUI colour are
				// kept.
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, gui_alpha);
				GUI.Label(r, logos_to_show[current_id]);
			}
		}
	}
	
	public static LogoData UnXmlMe (LogoData newList, Stream some_bytes)
	{
		XmlSerializer xml = new XmlSerializer (typeof (LogoData));
		TextReader stream = new StreamReader(some_bytes);
		XmlReaderSettings settings = new XmlReaderSettings();
		// DTDs are prohibited and no resolver is set, so no external entities are fetched while
		// parsing.
		settings.ProhibitDtd = true;
		settings.XmlResolver = null;
		XmlReader reader = XmlReader.Create(stream, settings);
		// The newList argument is overwritten and the deserialized object is returned.
		newList = (LogoData) xml.Deserialize(reader);
		reader.Close();
		stream.Close();
		return newList;
	}

    void LoadNextScene()
    {
        SceneManager.I.need_loading_screen = false;
        SceneManager.LoadLevel(next_scene_name);
    }
}
