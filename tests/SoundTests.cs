/*
 * Tests SoundControl and MusicControl on scene objects built in code. The constructor resets the
 * global listener and registers the pf_sound prefab that PlaySound clones for each voice.
 * BuildMusic assembles the Music object, and StartWithRuleTable swaps in a small group table
 * written to disk. Saved volumes go through InsertHighScore and PlayerPrefs: the music volume ends
 * up on the music source and the sound volume on AudioListener.volume.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The sound table and PlaySound, the music with the saved volumes, the music button.</summary>
public class SoundTests : GameTest, IDisposable
{
    public SoundTests()
    {
        // AudioListener's volume and pause are global and some tests here drop the volume to 0, so
        // every test starts at 1 and unpaused.
        AudioListener.volume = 1f;
        AudioListener.pause = false;
        GameObject sound = new GameObject("pf_sound");
        sound.AddComponent(typeof(AudioSource));
        sound.AddComponent(typeof(DestroySoundObject));
        // PlaySound clones this prefab. The tests expect each clone to be gone by 1.2 s after its
        // sound starts.
        PlayerLoop.AddResource("_common_pf/pf_sound", sound);
    }

    void IDisposable.Dispose()
    {
        // Points Resources back at the shipped files, which StartWithRuleTable redirected, before
        // the shared Dispose runs.
        Resources.folder = null;
        Dispose();
    }

    /// <summary>The scene's "Music" object: SoundControl, and MusicControl with its music prefab of four sources.</summary>
    internal static GameObject BuildMusic()
    {
        GameObject prefab = new GameObject("pf_music_menu");
        foreach (string clip in new[] { "music_menu", "voice_menu", "ambience_menu", "night_menu" })
        {
            GameObject child = new GameObject(clip);
            AudioSource source = child.AddComponent(typeof(AudioSource)) as AudioSource;
            source.clip = (AudioClip)Resources.Load("_sounds/" + clip);
            // playOnAwake is off, so MusicControl alone decides which sources start. The start
            // test expects music and ambience on and voice off.
            source.playOnAwake = false;
            child.transform.parent = prefab.transform;
        }
        GameObject go = new GameObject("Music");
        // The object stays inactive while MusicControl's music_object is set, so its start-up sees
        // the prefab.
        go.active = false;
        go.AddComponent(typeof(SoundControl));
        MusicControl music = go.AddComponent(typeof(MusicControl)) as MusicControl;
        // The field is private, so it is reached by reflection with NonPublic | Instance.
        typeof(MusicControl).GetField("music_object", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(music, PlayerLoop.Prefab(prefab));
        go.active = true;
        return go;
    }

    static AudioSource Source(string name)
    {
        // A source inside MusicControl's clone of pf_music_menu under the Music object.
        return GameObject.Find("Music/pf_music_menu(Clone)/" + name).audio;
    }

    [Fact]
    public void StartLoadsTableAndPlaysMusicAndGroupSoundAtPosition()
    {
        InsertHighScore.SetSoundAndMusicVolume(80f, 60f);
        BuildMusic();
        PlayerLoop.Frame();

        Assert.True(Source("music_menu").isPlaying);
        // A music volume of 80 becomes a source volume of 0.8; a sound volume of 60 becomes a
        // listener volume of 0.6.
        Assert.Equal(0.8f, Source("music_menu").volume, 3);
        Assert.True(Source("ambience_menu").isPlaying);
        Assert.False(Source("voice_menu").isPlaying);
        Assert.Equal(0.6f, AudioListener.volume, 3);

        SoundControl.I.PlaySound("take_coin", new Vector3(1f, 2f, 3f));
        GameObject sound = GameObject.Find("pf_sound(Clone)");
        Assert.Equal(new Vector3(1f, 2f, 3f), sound.transform.position);
        Assert.Equal("take_coin", sound.audio.clip.name);
        Assert.True(sound.audio.isPlaying);
        Assert.Equal(1f, sound.audio.volume);
        PlayerLoop.Run(1.2f);
        Assert.True(sound == null);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Five groups. turn plays its three sounds in order, and shuffle picks without repeating the
    /// last one. drop and replace each allow two voices. wide sets pitch 1.8 ± 0.5, volume 0.8 ±
    /// 0.5 and looping.
    /// </summary>
    const string rule_table = @"<Sounds>
  <Group name='turn' max_channels='9' />
  <Group name='shuffle' shuffle='true' max_channels='9' />
  <Group name='drop' max_channels='2' />
  <Group name='replace' max_channels='2' delete_last_and_start_new='true' />
  <Group name='wide' pitch='1.8' pitch_randomization='0.5' max_volume='0.8' volume_randomization='0.5' loop='true' max_channels='99' />
  <Sound name='a.wav' group_name='turn' /><Sound name='b.wav' group_name='turn' /><Sound name='c.wav' group_name='turn' />
  <Sound name='x.wav' group_name='shuffle' /><Sound name='y.wav' group_name='shuffle' />
  <Sound name='d.wav' group_name='drop' /><Sound name='r.wav' group_name='replace' /><Sound name='w.wav' group_name='wide' />
</Sounds>";

    /// <summary>
    /// The parent of every voice in the rule-table tests, so Play can spot the new one by child
    /// count.
    /// </summary>
    Transform holder;

    /// <summary>Loads the rule table in place of the shipped one and starts SoundControl on it.</summary>
    void StartWithRuleTable()
    {
        // The file is written under the test folder as Resources/_sounds/sounds.xml, so the table
        // is found at _sounds/sounds once Resources.folder points there.
        Directory.CreateDirectory(Path.Combine(folder, "Resources", "_sounds"));
        File.WriteAllText(Path.Combine(folder, "Resources", "_sounds", "sounds.xml"), rule_table);
        Resources.folder = Path.Combine(folder, "Resources");
        new GameObject("Music").AddComponent(typeof(SoundControl));
        holder = new GameObject("holder").transform;
        // One frame lets SoundControl start and read the table.
        PlayerLoop.Frame();
    }

    /// <summary>Plays the group under the holder and returns the new voice, or null when none was made.</summary>
    AudioSource Play(string key)
    {
        int count = holder.childCount;
        SoundControl.I.PlaySound(key, Vector3.zero, holder);
        // Unity's Destroy waits until the frame ends, so a replaced voice still counts here and a
        // new voice always raises the count.
        return holder.childCount > count ? holder.GetChild(holder.childCount - 1).audio : null;
    }

    [Fact]
    public void GroupPlaysItsSoundsInTurnOrShuffledWithoutRepeat()
    {
        StartWithRuleTable();
        string[] turn = new string[6];
        string[] shuffle = new string[6];
        for (int i = 0; i < 6; i++)
        {
            turn[i] = Play("turn").clip.name;
            shuffle[i] = Play("shuffle").clip.name;
        }
        Assert.Equal(3, new System.Collections.Generic.HashSet<string>(turn).Count);
        // The order repeats every three plays: plays 0 and 3 match, and so do 2 and 5.
        Assert.Equal(turn[0], turn[3]);
        Assert.Equal(turn[2], turn[5]);
        for (int i = 1; i < 6; i++)
        {
            Assert.NotEqual(shuffle[i - 1], shuffle[i]);
        }
    }

    [Fact]
    public void FullChannelsDropTheNewSoundOrReplaceTheOldest()
    {
        StartWithRuleTable();
        AudioSource first = Play("drop");
        Assert.NotNull(Play("drop"));
        // The third drop finds both channels busy and makes no voice.
        Assert.Null(Play("drop"));
        // After 1.2 s the first two voices have ended and gone, which frees the channels.
        PlayerLoop.Run(1.2f);
        Assert.True(first == null);
        Assert.NotNull(Play("drop"));

        AudioSource oldest = Play("replace");
        Play("replace");
        Assert.NotNull(Play("replace"));
        PlayerLoop.Frame();
        Assert.True(oldest == null);
        // One drop voice remains from before, plus the two newest replace voices.
        Assert.Equal(3, holder.childCount);
    }

    [Fact]
    public void PitchAndVolumeAreRandomisedWithinBoundsAndLoopsStay()
    {
        StartWithRuleTable();
        float min_pitch = 2f, max_volume = 0f, min_volume = 1f;
        for (int i = 0; i < 40; i++)
        {
            AudioSource s = Play("wide");
            // The bounds are pitch 1.8 − 0.5 = 1.3 up to 2, and volume 0.8 − 0.5 = 0.3 up to 1.
            Assert.InRange(s.pitch, 1.3f, 2f);
            Assert.InRange(s.volume, 0.3f, 1f);
            Assert.True(s.loop);
            min_pitch = Mathf.Min(min_pitch, s.pitch);
            max_volume = Mathf.Max(max_volume, s.volume);
            min_volume = Mathf.Min(min_volume, s.volume);
        }
        Assert.True(min_pitch < 1.6f);
        // Over 40 draws the loudest voice is expected to reach exactly 1, the upper bound.
        Assert.Equal(1f, max_volume);
        Assert.True(min_volume < 0.6f);
        PlayerLoop.Run(2f);
        // Looping voices never end, so all 40 are still there after 2 s.
        Assert.Equal(40, holder.childCount);

        AudioListener.volume = 0f;
        // With the listener at 0, PlaySound makes no voice at all.
        Assert.Null(Play("turn"));
    }

    [Fact]
    public void ApplicationPauseMutesAndResumeRestoresSavedVolumes()
    {
        InsertHighScore.SetSoundAndMusicVolume(80f, 60f);
        GameObject music = BuildMusic();
        PlayerLoop.Frame();

        // Pausing zeroes and stops the music and mutes the listener. Resuming brings back the
        // saved 80 and 60.
        music.SendMessage("OnApplicationPause", true);
        Assert.Equal(0f, Source("music_menu").volume);
        Assert.False(Source("music_menu").isPlaying);
        Assert.Equal(0f, AudioListener.volume);

        music.SendMessage("OnApplicationPause", false);
        Assert.Equal(0.8f, Source("music_menu").volume, 3);
        Assert.True(Source("music_menu").isPlaying);
        Assert.Equal(0.6f, AudioListener.volume, 3);
    }

    [Fact]
    public void MusicButtonStepsHalfMuteAndFullAndSavesTheVolumes()
    {
        InsertHighScore.SetSoundAndMusicVolume(80f, 60f);
        Level.music_control = BuildMusic().GetComponent(typeof(MusicControl)) as MusicControl;
        new GameObject("Camera").AddComponent(typeof(Camera)).tag = "MainCamera";
        GameObject button = new GameObject("btn_music");
        // The button is placed at z 10, in front of a camera left at the origin, which faces +z by
        // default.
        button.transform.position = new Vector3(0f, 0f, 10f);
        foreach (string quad in new[] { "N", "H", "P" })
        {
            GameObject child = new GameObject(quad);
            child.AddComponent(typeof(MeshRenderer));
            // Only N starts visible; H and P start at alpha 0.
            child.renderer.material.color = new Color(1f, 1f, 1f, quad == "N" ? 1f : 0f);
            child.transform.parent = button.transform;
        }
        GameObject hit = new GameObject("collider");
        hit.transform.parent = button.transform;
        hit.transform.localPosition = Vector3.zero;
        hit.AddComponent(typeof(BoxCollider));
        MusicButton music_button = hit.AddComponent(typeof(MusicButton)) as MusicButton;
        PlayerLoop.Frame();
        // The mode is set after the first frame, as the state the clicks start from.
        music_button.StateMusicMode = 2;

        // From 80/60, one click halves the volumes to 40/30, the next mutes them to 0/0 and the
        // third restores 80/60.
        float[][] steps = { new[] { 40f, 30f }, new[] { 0f, 0f }, new[] { 80f, 60f } };
        foreach (float[] step in steps)
        {
            DownloadTests.Click(hit.transform);
            // The saved music volume is polled for up to 1 s, since it need not change on the
            // click's own frame.
            Assert.True(RunUntil(() => Mathf.Abs(PlayerPrefs.GetFloat("MusicVolume") - step[0]) < 0.01f, 1f));
            Assert.Equal(step[1], PlayerPrefs.GetFloat("SoundVolume"), 3);
            Assert.Equal(step[0] / 100f, Source("music_menu").volume, 3);
            Assert.Equal(step[1] / 100f, AudioListener.volume, 3);
            // The music plays only while its volume is above 0.
            Assert.Equal(step[0] > 0f, Source("music_menu").isPlaying);
        }
    }
}
