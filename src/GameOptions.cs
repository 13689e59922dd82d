using System;
using UnityEngine;

[Serializable]
public class GameOptions
{
    public bool sound_on;
    public bool music_on;
    public bool share_fb;
    public bool share_twitter;
    public int last_post_time;
    public int last_free_cry_reminder_time;

    public GameOptions()
    {
        sound_on = true;
        music_on = true;
        share_fb = true;
    }

    /// <summary>
    /// Fields are written in a fixed order that FromGJCode reads back by position, e.g. the
    /// defaults give "1,1,1,0,0,0".
    /// </summary>
    public virtual string ToGJCode()
    {
        return (sound_on ? "1" : "0") + ","
            + (music_on ? "1" : "0") + ","
            + (share_fb ? "1" : "0") + ","
            + (share_twitter ? "1" : "0") + ","
            + last_post_time + ","
            + last_free_cry_reminder_time;
    }

    public virtual void SaveSoundSettings(bool sound, bool music)
    {
        sound_on = sound;
        music_on = music;

        // Writes under the same key that LoadOptions checks and reads.
        PlayerPrefs.SetString("game_options", ToGJCode());
    }

    public virtual void Save()
    {
        PlayerPrefs.SetString("game_options", ToGJCode());
    }

    public virtual void LoadOptions()
    {
        if (PlayerPrefs.HasKey("game_options"))
        {
            var rawData = PlayerPrefs.GetString("game_options");
            FromGJCode(rawData);
            // Runs only when a save exists; otherwise Sound keeps its current flags.
            SetOptions();
        }
    }

    public virtual void FromGJCode(string inp)
    {
        var parts = inp.Split(","[0]);
        sound_on = parts[0] == "1";
        music_on = parts[1] == "1";

        // The share flags and post time are read only with at least five fields, so "0,1,1,1" sets
        // just sound and music.
        if (parts.Length > 4)
        {
            share_fb = parts[2] == "1";
            share_twitter = parts[3] == "1";
            last_post_time = int.Parse(parts[4]);
        }

        if (parts.Length > 5)
            last_free_cry_reminder_time = int.Parse(parts[5]);
    }

    /// <summary>
    /// Only the two audio flags reach Sound; share flags and times stay on this object.
    /// </summary>
    public virtual void SetOptions()
    {
        Sound.sound_on = sound_on;
        Sound.music_on = music_on;
    }
}
