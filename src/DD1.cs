/*
 * Shows an IMGUI drop-down of the screen resolutions the display reports, and switches to the
 * chosen one in full screen. Start turns each Screen.resolutions entry into a GuiListItem at the
 * same index. OnGUI draws a fixed caption box with a toggle button and, while the toggle is open,
 * a scrollable list under it. SelectedListItem is the index into that list, or -1 before any
 * choice, and only the matching item keeps Selected true.
 */
using UnityEngine;
using System.Collections.Generic;


public class DD1 : MonoBehaviour
{
    /// <summary>
    /// One list entry holding a width, a height, a caption and a selection flag. Name is built once
    /// in the constructor, so changing X or Y later does not update it.
    /// </summary>
    public class GuiListItem
    {
        public bool Selected;
        public int X;
        public int Y;
        public string Name;

        public GuiListItem(bool mSelected, int wX, int hY)
        {
            Selected = mSelected;
            X = wX;
            Y = hY;
            // For width 1280 and height 720 the caption is "1280x720".
            Name = System.Convert.ToString(X) + "x" + System.Convert.ToString(Y);
        }

        public GuiListItem(int wX, int hY)
        {
            Selected = false;
            X = wX;
            Y = hY;
            Name = System.Convert.ToString(X) + "x" + System.Convert.ToString(Y);
        }

        public void enable()
        {
            Selected = true;
        }

        public void disable()
        {
            Selected = false;
        }

    }

    /// <summary>
    /// The caption box sits at (100, 100) and is 160 wide and 28 high. The list box is positioned
    /// from this rectangle.
    /// </summary>
    Rect DropDownRect = new Rect(100, 100, 160, 28);
    Vector2 ListScrollPos = new Vector2();
    public bool DropdownVisible = false;
    List<GuiListItem> MyListOfStuff;
    public int SelectedListItem = -1;
    public string SelectedItemCaption;
    public string ButtonText;

    Resolution[] resolutions;
    void Start()
    {
        resolutions = Screen.resolutions;
        MyListOfStuff = new List<GuiListItem>();

        for ( int i = 0; i < resolutions.Length; i++ )
        {
            MyListOfStuff.Add(new GuiListItem(resolutions[i].width, resolutions[i].height));
        }
    }

    void OnGUI()
    {
        if (DropdownVisible)
        {
            // The list starts at y = 100 + 28 = 128, the bottom edge of the caption box, with the
            // same 160 width and a fixed 128 height.
            GUILayout.BeginArea(new Rect(DropDownRect.xMin, DropDownRect.yMin + DropDownRect.height, 160, 128), string.Empty, "box");

            ListScrollPos = GUILayout.BeginScrollView(ListScrollPos, false, true);
            GUILayout.BeginVertical(GUILayout.Width(120));

            //Each button you place in the scroll view has to placed inside the BeginVertical and EndVertical tags
            for (int i = 0; i < MyListOfStuff.Count; i++)
            {
                // The currently selected entry gets no button, so it cannot be picked again while
                // it is selected.
                if (!MyListOfStuff[i].Selected)
                {
                    if (GUILayout.Button(MyListOfStuff[i].Name))
                    {
                        // Clears the previous item's flag first, so at most one item is Selected.
                        if (SelectedListItem != -1)
                        {
                            MyListOfStuff[SelectedListItem].disable();
                        }
                        SelectedListItem = i;
                        MyListOfStuff[SelectedListItem].enable();

                        DropdownVisible = false;
                        Screen.SetResolution(MyListOfStuff[SelectedListItem].X, MyListOfStuff[SelectedListItem].Y, true, 0);
                    }
                }
            }

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        GUILayout.BeginArea(DropDownRect, string.Empty, "box");
        GUILayout.BeginHorizontal();

        // Rebuilt on every OnGUI pass, so it follows the selection without extra bookkeeping.
        SelectedItemCaption = ((SelectedListItem == -1) ? "Select an item..." : MyListOfStuff[SelectedListItem].Name);
        ButtonText = ((DropdownVisible) ? "<<" : ">>");
        // The returned text is discarded, so typing in the field does not change the caption.
        GUILayout.TextField(SelectedItemCaption);

        // A click flips DropdownVisible, and the new state takes effect on the next pass.
        DropdownVisible = GUILayout.Toggle(DropdownVisible, ButtonText, "button", GUILayout.Width(32), GUILayout.Height(20));

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }
}
