/*
 * Loads the glade unlock table from the "glade_data" XML resource and answers whether an item id
 * is unlocked at the player's progress. Deserialize parses packs of levels, each level holding a
 * '|'-separated item list, then reads the last reached level from InsertHighScore.
 * IsGladeObjectEnabled searches every level of the earlier packs and the earlier levels of the
 * current pack.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

public class GladeData {
    
    [XmlElement("pack")]
    public GladeItemPack[] packs;
    
    int glade_pack;
    int glade_level;
    
    public static GladeData Deserialize() {
        TextAsset asset = (TextAsset)Resources.Load("glade_data");
        XmlSerializer serializer=new XmlSerializer(typeof(GladeData));
        GladeData obj=(GladeData)serializer.Deserialize(new MemoryStream(asset.bytes));
        
        obj.UpdateLevelInfo();
        
        return obj;
    }
    
    void UpdateLevelInfo() {
        int last_level = InsertHighScore.GetLastLevelEasy();
        
        glade_pack = InsertHighScore.GetPackNum(last_level);
        // One below the level within the pack, so a level-in-pack of 4 checks levels 1 to 3.
        glade_level = InsertHighScore.GetLevelInPackNum(last_level)-1;
    }
    
    public bool IsGladeObjectEnabled(string item_id) { //i.e. item_id = "..1_11" for glade button it is right, but glade_object instance name will be "... 1_11(clone)"
        
        string search_item_id = item_id;
        
        // Earlier packs are assumed to hold 10 levels each; for glade_pack 3, packs 1 and 2 are
        // searched.
        for(int i_pack = 1;i_pack<glade_pack;i_pack++)
            for(int i_lev = 1;i_lev<11;i_lev++)
                if(!String.IsNullOrEmpty(packs[i_pack-1].levels[i_lev-1].items)) {
                    // Ids must match a list entry exactly, including case.
                    string[] cur_items = packs[i_pack-1].levels[i_lev-1].items.Split('|');
                    
                    foreach(var item in cur_items)
                        if(item==search_item_id) {
                            return true;
                        }
                }
                    
        for(int i_lev = 1;i_lev<=glade_level;i_lev++)
            if(!String.IsNullOrEmpty(packs[glade_pack-1].levels[i_lev-1].items)) {
                string[] cur_items = packs[glade_pack-1].levels[i_lev-1].items.Split('|');
                
                foreach(var item in cur_items)
                    if(item==search_item_id) {
                        return true;
                    }
            }
            
        return false;
    }
}

public class GladeItemPack {
    
    [XmlAttribute("id")]
    public int id;
    
    [XmlElement("level")]
    public GladeItemLevel[] levels;
}

public class GladeItemLevel {

    [XmlAttribute("id")]
    public int id;
    
    [XmlAttribute("items")]
    public string items;    
}
