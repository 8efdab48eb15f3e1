/*
 * Holds one level's settings as an XML-serializable object with root element someInfo: grid size,
 * tile layers, lighting, fog, sky, weather, bottle and autofill flags, plus lists of Flower and
 * Dialogue items. XmlSerializer fills the public fields directly. The two private ArrayLists are
 * reached only through the Flowers and Dialogues array properties, which copy data in and out of
 * them. When a new level is built rather than loaded, SetLevelInfo must run first, because it
 * sizes the per-cell arrays that are later written by index.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Xml.Serialization;

[XmlRoot("someInfo")]
public class SomeInfo
{
    [XmlElement("levelsize_x")]
    public int levelsize_x;

    [XmlElement("levelsize_y")]
    public int levelsize_y;

    [XmlElement("light_color")]
    public Color light_color;

    [XmlElement("light_intensity")]
    public float light_intensity;

    [XmlElement("Quest1")]
    public int quest_1;

    [XmlElement("Quest2")]
    public int quest_2;

    [XmlElement("scroll_allowed")]
    public bool scroll_allowed;

    /// <summary>
    /// The five per-cell arrays (back, level1, level2, crosses and nospawns) use short element
    /// names and are written as repeated elements with no wrapper element. SetLevelInfo gives each
    /// of them levelsize_x * levelsize_y entries.
    /// </summary>
    [XmlElement("b")]
    public int[] back;

    [XmlElement("l1")]
    public int[] level1;

    [XmlElement("l2")]
    public int[] level2;

    /// <summary>
    /// Unlike the per-cell arrays, SetLevelInfo always gives this a fixed length of 14, whatever
    /// the grid size.
    /// </summary>
    [XmlElement("ch")]
    public int[] block_chances;

    [XmlElement("cr")]
    public int[] crosses;

    [XmlElement("blocks_per_turn")]
    public int blocks_per_turn;

    [XmlElement("block_on_level_to_start_decreasing_blocks_per_turn")]
    public int block_on_level_to_start_decreasing_blocks_per_turn;

    [XmlElement("level_scroll_limit_low")]
    public int level_scroll_limit_low;

    [XmlElement("level_scroll_limit_high")]
    public int level_scroll_limit_high;

    /// <summary>
    /// Backing store for Flowers and AddItem(Flower). It is private, so XmlSerializer skips it and
    /// its contents travel only through the Flowers property.
    /// </summary>
    ArrayList listShopping;
    /// <summary>
    /// Backing store for Dialogues and AddItem(Dialogue), serialized the same way through its
    /// property.
    /// </summary>
    ArrayList listDialogues;

    [XmlElement("no")]
    public int[] nospawns;

    [XmlElement("sky")]
    public int sky;

    [XmlElement("weather_effect_1")]
    public int weather_effect_1;

    [XmlElement("weather_effect_2")]
    public int weather_effect_2;

    [XmlElement("weather_effect_3")]
    public int weather_effect_3;

    [XmlElement("fog_color")]
    public Color fog_color;

    [XmlElement("fog_density")]
    public float fog_density;

    [XmlElement("sunlight_color")]
    public Color sunlight_color;

    [XmlElement("sunlight_intensity")]
    public float sunlight_intensity;

    [XmlElement("sunlight_color_2")]
    public Color sunlight_color_2;

    [XmlElement("sunlight_intensity_2")]
    public float sunlight_intensity_2;

    [XmlElement("fog_color_2")]
    public Color fog_color_2;

    [XmlElement("fog_density_2")]
    public float fog_density_2;

    [XmlElement("light_color_2")]
    public Color light_color_2;

    [XmlElement("light_color_change")]
    public bool light_color_change;

    [XmlElement("light_color_pingpong")]
    public bool light_color_pingpong;

    [XmlElement("fog_color_change")]
    public bool fog_color_change;

    [XmlElement("fog_color_pingpong")]
    public bool fog_color_pingpong;

    [XmlElement("sunlight_color_change")]
    public bool sunlight_color_change;

    [XmlElement("sunlight_color_pingpong")]
    public bool sunlight_color_pingpong;

    [XmlElement("fog_density_change")]
    public bool fog_density_change;

    [XmlElement("fog_density_pingpong")]
    public bool fog_density_pingpong;

    [XmlElement("sunlight_intensity_change")]
    public bool sunlight_intensity_change;

    [XmlElement("sunlight_intensity_pingpong")]
    public bool sunlight_intensity_pingpong;

    [XmlElement("light_color_time")]
    public float light_color_time;

    [XmlElement("fog_color_time")]
    public float fog_color_time;

    [XmlElement("fog_density_time")]
    public float fog_density_time;

    [XmlElement("sunlight_color_time")]
    public float sunlight_color_time;

    [XmlElement("sunlight_intensity_time")]
    public float sunlight_intensity_time;

    [XmlElement("mouse_light_color")]
    public Color mouse_light_color;

    [XmlElement("mouse_light_color_2")]
    public Color mouse_light_color_2;

    [XmlElement("mouse_light_color_time")]
    public float mouse_light_color_time;

    [XmlElement("mouse_light_color_change")]
    public bool mouse_light_color_change;

    [XmlElement("mouse_light_color_pingpong")]
    public bool mouse_light_color_pingpong;

    [XmlElement("mouse_light_intensity")]
    public float mouse_light_intensity;

    [XmlElement("mouse_light_intensity_2")]
    public float mouse_light_intensity_2;

    [XmlElement("mouse_light_intensity_time")]
    public float mouse_light_intensity_time;

    [XmlElement("mouse_light_intensity_change")]
    public bool mouse_light_intensity_change;

    [XmlElement("mouse_light_intensity_pingpong")]
    public bool mouse_light_intensity_pingpong;

    [XmlElement("bottle_dirty_1")]
    public bool bottle_dirty_1;

    [XmlElement("bottle_dirty_2")]
    public bool bottle_dirty_2;

    [XmlElement("bottle_dirty_3")]
    public bool bottle_dirty_3;

    [XmlElement("bottle_dirty_4")]
    public bool bottle_dirty_4;

    [XmlElement("bottle_dirty_5")]
    public bool bottle_dirty_5;

    [XmlElement("bottle_dirty_6")]
    public bool bottle_dirty_6;

    [XmlElement("bottle_dirty_7")]
    public bool bottle_dirty_7;

    [XmlElement("bottle_dirty_8")]
    public bool bottle_dirty_8;

    [XmlElement("autofill_gift")]
    public bool autofill_gift;

    [XmlElement("autofill_chain")]
    public bool autofill_chain;

    [XmlElement("autofill_bomb")]
    public bool autofill_bomb;

    [XmlElement("autofill_clone")]
    public bool autofill_clone;

    [XmlElement("autofill_teleport")]
    public bool autofill_teleport;

    [XmlElement("autofill_tile")]
    public bool autofill_tile;

    [XmlElement("autofill_impuls")]
    public bool autofill_impuls;

    [XmlElement("autofill_earthquake")]
    public bool autofill_earthquake;

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor. Creating both lists here means
    /// the property getters and setters never meet a null list after deserialization.
    /// </summary>
    public SomeInfo()
        :
        base()
    {
        listShopping = new System.Collections.ArrayList();
        listDialogues = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Sets the grid to sx by sy and replaces every per-cell array with a zeroed one, discarding
    /// earlier contents. Example: SetLevelInfo(10, 8) gives each of the five arrays 80 entries. A
    /// zero size gives empty arrays, and a negative product throws OverflowException.
    /// </summary>
    public void SetLevelInfo(int sx, int sy)
    {
        levelsize_x = sx;
        levelsize_y = sy;
        back = new int[levelsize_x * levelsize_y];
        level1 = new int[levelsize_x * levelsize_y];
        level2 = new int[levelsize_x * levelsize_y];
        crosses = new int[levelsize_x * levelsize_y];
        nospawns = new int[levelsize_x * levelsize_y];
        block_chances = new int[14];
    }

    /// <summary>
    /// Exposes listShopping as repeated flower elements. The getter builds a new array on every
    /// call, so storing a different element into the returned array does not change the list.
    /// XmlSerializer uses the setter to hand over the array it read.
    /// </summary>
    [XmlElement("flower")]
    public Flower[] Flowers
    {
        get
        {
            var items = new Flower[listShopping.Count];
            listShopping.CopyTo(items);
            return items;
        }
        set
        {
            // A null value leaves the current list untouched instead of clearing it.
            if (value == null) return;
            var items = value;
            listShopping.Clear();
            foreach (var item in items)
                listShopping.Add(item);
        }
    }

    /// <summary>
    /// Appends to the list that Flowers reads and returns the index the item landed at, which
    /// equals the count before the call.
    /// </summary>
    public int AddItem(Flower flower)
    {
        return listShopping.Add(flower);
    }

    /// <summary>
    /// Uses the same copy-in, copy-out scheme as Flowers, over listDialogues and repeated dialogue
    /// elements; a null value is ignored.
    /// </summary>
    [XmlElement("dialogue")]
    public Dialogue[] Dialogues
    {
        get
        {
            var items = new Dialogue[listDialogues.Count];
            listDialogues.CopyTo(items);
            return items;
        }
        set
        {
            if (value == null) return;
            var items = value;
            listDialogues.Clear();
            foreach (var item in items)
                listDialogues.Add(item);
        }
    }

    /// <summary>
    /// This overload is chosen by argument type: a Dialogue goes to listDialogues, and its new
    /// index is returned.
    /// </summary>
    public int AddItem(Dialogue d)
    {
        return listDialogues.Add(d);
    }
}
