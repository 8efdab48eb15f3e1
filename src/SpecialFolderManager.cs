/*
 * On Start, creates a fixed subfolder under the user's application data folder and later returns
 * its path, which is null before Start runs. GetTimeStamp returns local time with dots, spaces and
 * colons turned into dashes.
 */
using UnityEngine;
using System.IO;

public class SpecialFolderManager : MonoBehaviour
{
    string special_folder;
    void Start()
    {
        special_folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\FairyTale\\";
        Directory.CreateDirectory(special_folder);
    }

    public string GetTimeStamp()
    {
        string s = System.DateTime.Now.ToString();
        s = s.Replace(".", "-");
        s = s.Replace(" ", "-");
        s = s.Replace(":", "-");
        return s;
    }

    public string GetSpecialFolderPath()
    {
        return special_folder;
    }

}
