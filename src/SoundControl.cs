/*
 * Plays named sounds described by data from XmlSoundLoader, using static tables that every
 * instance shares and that LoadSoundNames fills once. PlaySound resolves a key to a group, picks a
 * member sound either by shuffle or in sequence, and enforces the group's channel limit on live
 * sound objects. It then spawns a sound prefab and loads or reuses the clip for it. Keys
 * containing "hero" also mark older hero sounds for Update to fade, and may swap the pitch. Reset
 * destroys every tracked sound object but keeps the loaded tables.
 */
using System;
using System.Collections;
using UnityEngine;

public class SoundControl : MonoBehaviour
{
    /// <summary>
    /// Clip cache keyed by the key passed to LoadSound or WaitWWW. An entry is added only when
    /// missing, so the first clip stored for a key stays.
    /// </summary>
    static private Hashtable clips;
    /// <summary>
    /// Maps sound name to SoundItem. When the data has duplicate names, the first one wins.
    /// </summary>
    static private Hashtable sound_file_data;
    static private Hashtable group_data;
    /// <summary>
    /// Maps group name to an ArrayList of member sound names, built from each SoundItem's
    /// group_name. group_last_played_num holds the index last played in each group.
    /// </summary>
    static private Hashtable group_arrays;
    static private Hashtable group_last_played_num;

    /// <summary>
    /// Maps group key to the live sound GameObjects spawned for it, used to enforce max_channels.
    /// Reset destroys the entries of this table and of sound_objects.
    /// </summary>
    static private Hashtable group_objects;
    static private Hashtable sound_objects;

    private string sound_path = "_sounds/";

    private ArrayList hero_sounds = new ArrayList();
    private string current_hero_sound = string.Empty;

    /// <summary>
    /// Static, so the tables load once per run however many SoundControl instances start.
    /// LoadSoundNames sets it before loading, which keeps a second call from reloading.
    /// </summary>
    static bool is_load;

    bool stop_all_hero_sounds;

    /// <summary>
    /// Pitch override for the current call. Any value other than 1 replaces the group's randomized
    /// pitch outright rather than scaling it.
    /// </summary>
    float pitch_coeff = 1.0f;

    /// <summary>
    /// When set, every computed volume is multiplied by 0.2.
    /// </summary>
    bool half_volume = false;

    #region SINGLETON

    static public SoundControl I = null;
    void Awake()
    {
        I = this;
    }

    #endregion


    void Start()
    {
        if (!is_load)
        {
            LoadSoundNames();
        }
    }

    public void Reset()
    {
        // StopCoroutine with a string stops only coroutines started under the same string name;
        // here that means pending WaitWWW loads.
        StopCoroutine("WaitWWW");

        if (sound_objects != null)
        {
            // Destroys every tracked object and empties both tables, so later PlaySound calls
            // start with no channels in use for any group.
            foreach (DictionaryEntry entry in sound_objects)
            {
                ArrayList list = (ArrayList)entry.Value;
                
                if (list != null)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        Destroy((GameObject)list[i]);
                    }
                    list.Clear();
                }
            }
            sound_objects.Clear();
        }

        if (group_objects != null)
        {
            foreach (DictionaryEntry entry in group_objects)
            {
                ArrayList list = (ArrayList)entry.Value;

                if (list != null)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        Destroy((GameObject)list[i]);
                    }
                    list.Clear();
                }
            }
            group_objects.Clear();
        }
        
    }



    private void LoadSoundNames()
    {
        is_load = true;
        sound_file_data = new Hashtable();
        group_data = new Hashtable();
        clips = new Hashtable();
        sound_objects = new Hashtable();
        group_arrays = new Hashtable();
        group_last_played_num = new Hashtable();
        group_objects = new Hashtable();

        var sdata = XmlSoundLoader.LoadSounds("_sounds/sounds");
        sound_path = "_sounds/";
    
        for (int i = 0; i < sdata.Sounds.Length; ++i)
        {
            if (sound_file_data[sdata.Sounds[i].name] == null)
            {
                sound_file_data.Add(sdata.Sounds[i].name, sdata.Sounds[i]);
            }
        }

        for (int i = 0; i < sdata.Groups.Length; ++i)
        {
            if (group_data[sdata.Groups[i].name] == null)
            {
                group_data.Add(sdata.Groups[i].name, sdata.Groups[i]);
                group_last_played_num.Add(sdata.Groups[i].name, 0);
            }
        }

        // Member order comes from Hashtable enumeration, not from the order in the data, and
        // sequential groups play in this order.
        foreach (DictionaryEntry entry in sound_file_data)
        {
            if (((SoundItem)entry.Value).group_name != null)
            {
                var group = (ArrayList)group_arrays[((SoundItem)entry.Value).group_name];
                if (group == null)
                {
                    group = new ArrayList();
					group.Add(((SoundItem)entry.Value).name);
                    group_arrays.Add(((SoundItem)entry.Value).group_name, group);
                }
                else
                {
					group.Add(((SoundItem)entry.Value).name);
                }
            }
        }

    }

    /// <summary>
    /// Loads the file through WWW and waits for the download to finish. It then caches the clip and
    /// configures and plays the source the same way LoadSound does.
    /// </summary>
    private IEnumerator WaitWWW(string _key, string _name, AudioSource _source, GroupItem _group_item)
    {     
        WWW www = new WWW(sound_path + _name);
        yield return www;

        // Checked after the yield because another load for the same key may have finished during
        // the wait, and Hashtable.Add throws on a duplicate key.
        if (clips[_key] == null)
        {
            string file_ext = _name;
            // Keeps the last four characters as the extension, so "step.ogg" gives ".ogg". Names
            // shorter than four characters throw.
            file_ext = file_ext.Remove(0, file_ext.Length - 4);

            if (file_ext == ".ogg")
            {
                clips.Add(_key, www.oggVorbis);
            }
            else
            {
                clips.Add(_key, www.audioClip);
            }
        }

        if (_source != null)
        {
            _source.clip = (AudioClip)clips[_key];
            _source.loop = _group_item.loop;

            // Picks a random pitch within plus or minus pitch_randomization, then clamps it to
            // 0.5..2. Example: pitch 1.8 with randomization 0.4 ranges over 1.4..2.2, and anything
            // above 2 becomes 2.
            float pitch = _group_item.pitch + UnityEngine.Random.Range(-_group_item.pitch_randomization, _group_item.pitch_randomization);
            if (pitch < 0.5f)
            {
                pitch = 0.5f;
            }
            if (pitch > 2.0f)
            {
                pitch = 2.0f;
            }

            // A hero pitch replaces the clamped value outright, so it is not held to the 0.5..2
            // range.
            if (pitch_coeff != 1.0f)
            {
                pitch = pitch_coeff;
            }

            _source.pitch = pitch;

            // Volume is randomized the same way and clamped to 0..1 before half_volume applies.
            float volume = _group_item.volume + UnityEngine.Random.Range(-_group_item.volume_randomization, _group_item.volume_randomization);
            if (volume < 0)
            {
                volume = 0;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            _source.volume = half_volume ? volume * 0.2f : volume;
            _source.Play();
        }
    }

    /// <summary>
    /// Loads from Resources on the first use of _key. The last four characters are stripped because
    /// Resources.Load takes paths without an extension, so "jump.wav" becomes "_sounds/jump". Later
    /// calls with the same key reuse the cached clip, then randomize pitch and volume as WaitWWW
    /// does.
    /// </summary>
    private void LoadSound(string _key, string _name, AudioSource _source, GroupItem _group_item)
    {
        if (clips[_key] == null)
        {
             _name = _name.Remove(_name.Length - 4);

             AudioClip clip = (AudioClip)Resources.Load(sound_path + _name);
             clips.Add(_key, clip);
        }

        if (_source != null)
        {
            _source.clip = (AudioClip)clips[_key];
            _source.loop = _group_item.loop;

            float pitch = _group_item.pitch + UnityEngine.Random.Range(-_group_item.pitch_randomization, _group_item.pitch_randomization);
            if (pitch < 0.5f)
            {
                pitch = 0.5f;
            }
            if (pitch > 2.0f)
            {
                pitch = 2.0f;
            }

            if ( pitch_coeff != 1.0f)
            {
                pitch = pitch_coeff;
            }

            _source.pitch = pitch;

            float volume = _group_item.volume + UnityEngine.Random.Range(-_group_item.volume_randomization, _group_item.volume_randomization);
            if (volume < 0)
            {
                volume = 0;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            _source.volume = half_volume ? volume * 0.2f : volume;
            _source.Play();
        }
    }

    /// <summary>
    /// Unlike LoadSound, this uses _name as given, with no extension stripping and no caching, and
    /// it ignores _key.
    /// </summary>
    private void PlaySound(string _key, string _name, AudioSource _source, GroupItem _group_item)
    {
        AudioClip clip = (AudioClip)Resources.Load("_sounds/" + _name);

        if (_source != null)
        {
            _source.clip = clip;
            _source.loop = _group_item.loop;

            float pitch = _group_item.pitch + UnityEngine.Random.Range(-_group_item.pitch_randomization, _group_item.pitch_randomization);
            if (pitch < 0.5f)
            {
                pitch = 0.5f;
            }
            if (pitch > 2.0f)
            {
                pitch = 2.0f;
            }

            if (pitch_coeff != 1.0f)
            {
                pitch = pitch_coeff;
            }

            _source.pitch = pitch;

            float volume = _group_item.volume + UnityEngine.Random.Range(-_group_item.volume_randomization, _group_item.volume_randomization);
            if (volume < 0)
            {
                volume = 0;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            _source.volume = half_volume ? volume * 0.2f : volume;
            _source.Play();
        }
    }


    public void PlaySound(string _key, Vector3 _pos = default(Vector3), Transform _parent = null)
    {
        PlaySound(_key, _pos, _parent, false);
    }
    
    /// <summary>
    /// Runs one fade step in the frame after a hero PlaySound call. Each hero sound whose clip name
    /// differs from current_hero_sound loses Time.deltaTime * 3 volume, about 0.05 at 60 frames per
    /// second, so repeated hero calls fade the older sounds out.
    /// </summary>
    void Update()
    {
        if (stop_all_hero_sounds)
        {
            stop_all_hero_sounds = false;

            bool b = false;
            foreach (GameObject sound in hero_sounds)
            {
                if (sound != null)
                {
                    b = true;
                    AudioSource source = sound.GetComponent<AudioSource>();
                    if ((source != null) && (source.clip != null))
                    {
                        if (source.clip.name != current_hero_sound)
                        {
                            source.volume -= Time.deltaTime * 3;
                        }
                    } 
                }
            }

            // Destroyed objects compare equal to null in Unity, so once every tracked hero sound
            // is gone, the list is emptied.
            if (!b)
            {
                hero_sounds.Clear();
            }

        }
    }


    public void PlaySound(string _key, Vector3 _pos, Transform _parent, bool _is_stereo)
    {
        // With the listener muted, nothing is spawned and no group's sequence advances.
        if (AudioListener.volume == 0) return;

        if (!is_load)
        {
            LoadSoundNames();
        }

        bool is_hero = false;
        // Any key containing "hero" counts as a hero sound and triggers the fade in Update.
        if (_key.Contains("hero"))
        {
            is_hero = true;
            stop_all_hero_sounds = true;
        }

        if ( (is_hero) && (Level.hero_script != null) )
        {
            if (Level.hero_script.BigGirl)
            {
                pitch_coeff = Level.hero_script.big_girl_pitch;
            }
            else if (Level.hero_script.SmallGirl)
            {
                pitch_coeff = Level.hero_script.small_girl_pitch;
            }
            else
            {
                pitch_coeff = 1.0f;
            }
        }
        else
        {
            pitch_coeff = 1.0f;
        }
        
        // Looked up with the key as passed, before _key is replaced below by the chosen member's
        // name.
        AudioClip clip = (AudioClip)clips[_key];
        

        // Only keys that name a group play anything. A key with no group entry, or a group with no
        // member list, returns with no effect.
        GroupItem group = (GroupItem)group_data[_key];
        if (group != null)
        {
            string modified_key = _key;
            
            ArrayList group_arr = (ArrayList)group_arrays[_key];
            if (group_arr == null) return;
            
            int last_played_num = (int)group_last_played_num[modified_key];

            SoundItem sound_itemm;
            if (group.shuffle)
            {
                
                // A single-member group skips the random pick and keeps its stored index.
                if (group_arr.Count > 1)
                {
                    int old_num = last_played_num;
                    int num = old_num;

                    if (group.repeat_same_for_shuffle)
                    {
                        num = UnityEngine.Random.Range(0, group_arr.Count);
                    }
                    else
                    {
                        
                        // Rerolls until the index differs from the last one, giving up after 101
                        // tries so an unlucky run cannot loop forever.
                        int accuracy = 0;
                        while (num == old_num)
                        {
                            num = UnityEngine.Random.Range(0, group_arr.Count);
                            
                            ++accuracy;
                            if (accuracy > 100) break;
                        }
                    }
                    
                    last_played_num = num;
                }

                _key = (string)group_arr[last_played_num];
                sound_itemm = (SoundItem)sound_file_data[_key];
            }
            else
            {
                // Advances the index before playing and wraps to 0. Example: with three members
                // and a stored 0, successive calls play indices 1, 2, 0, 1.
                last_played_num++;
                if (last_played_num > group_arr.Count - 1)
                {
                    last_played_num = 0;
                }
                _key = (string)group_arr[last_played_num];
                sound_itemm = (SoundItem)sound_file_data[_key];
            }

            group_last_played_num[modified_key] = last_played_num;
            if (sound_itemm == null) return;
            
            // Walks backwards so that removing an entry does not skip the next one. Entries are
            // dropped when they are destroyed, lack a DestroySoundObject component, or are flagged
            // remove_game_object.
            ArrayList objs = (ArrayList)group_objects[modified_key];
            if (objs != null )
            {
                for (int i = objs.Count - 1; i >= 0; --i)
                {
                    if (objs[i] == null)
                    {
                        objs.Remove(objs[i]);
                        continue;
                    }
                    GameObject obj = (GameObject)objs[i];
                    if (obj == null)
                    {
                        objs.Remove(objs[i]);
                        continue;
                    }
                    var destroy_script = (DestroySoundObject)obj.GetComponent(typeof(DestroySoundObject));
                    if (destroy_script == null)
                    {
                        objs.Remove(objs[i]);
                        continue;
                    }
                    if (destroy_script.remove_game_object)
                    {
                        objs.Remove(objs[i]);
                        continue;
                    }
                }
            }

			// At the channel limit, if delete_last_and_start_new is set, the oldest object is
			// destroyed; it sits at index 0 because new objects are appended. Otherwise the call
			// ends. Example: max_channels 2 with two live sounds either replaces the first or
			// plays nothing.
			if ((objs != null) && (objs.Count >= group.max_channels) )
            {
				if (group.delete_last_and_start_new)
				{
					Destroy((GameObject)objs[0]);
					objs.Remove(objs[0]);
				}
				else
				{
					return;
				}
            }

            // Stereo sounds spawn at the main camera's position instead of at _pos.
            if (_is_stereo)
            {
                _pos = Camera.mainCamera.transform.position;
            }

            GameObject go = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.SOUND, 0), _pos, Quaternion.identity);
            if (_parent != null)
            {
                go.transform.parent = _parent;
            }
            if (objs != null)
            {
                objs.Add(go);
            }
            else
            {
                objs = new ArrayList();
                objs.Add(go);
                group_objects.Add(modified_key, objs);
            }

            if (is_hero)
            {
                hero_sounds.Add(go);
                current_hero_sound = sound_itemm.name;
            }

            AudioSource source = (AudioSource)go.GetComponent(typeof(AudioSource));

            // Without a cached clip, LoadSound loads one and applies the group's loop, pitch and
            // volume to the new source.
            if (clip == null)
            {
                LoadSound(_key, sound_itemm.name, source, group);
            }
            else
            {
                source.clip = clip;
                source.loop = false;
                source.pitch = 0.5f;
                source.volume = half_volume ? 0.2f : 1f;
                source.Play();
            }
            
        }
       
    }
}
