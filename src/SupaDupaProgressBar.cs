/*
 * Draws a centered IMGUI test panel: a bar whose fill tracks a 0..1 progress value, a percentage
 * label centered on the bar, an Increase button that raises the value while held, and a Reset
 * button that zeroes it. OnGUI keeps the value in a field and passes it through the static
 * ProgressBarTest, which returns the updated value.
 */
using UnityEngine;

public class SupaDupaProgressBar : MonoBehaviour {

    private float progress = 0;
    public float progressBarWidth = 300;
    
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect((Screen.width - progressBarWidth + 12)/2, (Screen.height - 100)/2, progressBarWidth + 12, 100));
        GUILayout.Label("Progress bar test");
        progress = ProgressBarTest("Working", progress, progressBarWidth);
        GUILayout.EndArea();
    }

    public static float ProgressBarTest(string title, float progress, float width)
    {
        // RepeatButton keeps reporting true while held, adding 0.01 each time until the value
        // reaches 1.
        progress = GUILayout.RepeatButton ("Increase") && progress < 1.0f ? progress + 0.01f : progress;
        GUILayout.BeginHorizontal(GUI.skin.GetStyle("Box"), GUILayout.Width(width + 12));
	        // The fill width scales with progress, for example 150 pixels at 0.5 with the default
	        // width of 300.
	        GUILayout.Box(string.Empty, GUILayout.Width(width * progress) );
        GUILayout.EndHorizontal();

        Rect progressBarPos = GUILayoutUtility.GetLastRect();
        
        Vector2 progressBarValueSize;
        // The cast truncates, so 0.456 shows as 45%.
        string progressBarValue = title + " " + (int)(progress * 100f) + "%";
        
		progressBarValueSize = GUI.skin.GetStyle("Label").CalcSize(new GUIContent(progressBarValue));
        // Centers the label inside the rect of the bar just drawn, as reported by GetLastRect.
        progressBarPos = new Rect(progressBarPos.x + (progressBarPos.width - progressBarValueSize.x) / 2, 
            progressBarPos.y + (progressBarPos.height - progressBarValueSize.y) / 2, progressBarValueSize.x, progressBarValueSize.y);
        
		GUI.Label(progressBarPos, progressBarValue);
		
        progress = GUILayout.Button ("Reset") ? 0 : progress;
        return progress;
    }
}
