/*
 * Plays the game's sound effects, looping sounds and background music by integer id, with the ids
 * declared as static fields. Init must run first: it builds a pool of MAX_SOUNDS channel sources,
 * then loads clips into per-id AudioSources and aliases further ids onto them. One-shot Play calls
 * only queue an id, and OnLateUpdate later plays each queued id once on the next pool channel.
 * Looped plays use the id's own source directly. Update must be called every frame to step the
 * music fade and the wheel-click throttle.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Sound
{
    public static int SND_OPEN_SHOP = 1;
    public static int SND_CLOSE_DIALOG_DOWN = 2;
    public static int SND_CLOSE_DIALOG = SND_CLOSE_DIALOG;
    public static int SND_SHOP_ITEM_CLICKED = 3;

    public static int SND_PLACE_BUILDING = 4;
    public static int SND_CANCEL_BUILDING = 5;

    public static int SND_OPEN_QUEST_DIALOG = 6;
    public static int SND_QUEST_DONATE = 7;

    public static int SND_OPEN_QUEST_COMPLETE = 8;

    public static int SND_SHOP_INFO_CLICKED = 9;
    public static int SND_SHOP_INFO_CLOSE = 10;
    public static int SND_ROTATE_BUILDING = 11;

    public static int SND_OPEN_ORDERS = 12;
    public static int SND_START_ORDER = 13;

    public static int SND_UNCHARM = 14;
    public static int SND_COLLECT_FROM_HOUSE = 15;

    public static int SND_COLLECT_ORDER = 16;
    public static int SND_OPEN_INVENTORY = 17;
    public static int SND_OPEN_DIALOG = SND_OPEN_INVENTORY;
    public static int SND_CLICK = 18;
    public static int SND_AMBIENT = 19;

    public static int SND_OPEN_CASTLE_BOOK = 20;
    public static int SND_COLLECT_TAXES = 21;
    public static int SND_FASTEN_BUILD = 22;

    public static int SND_LEVEL_UP = 24;
    public static int SND_NEW_QUEST = 25;

    public static int SND_OPEN_PAPER_DIALOG = 26;
    public static int SND_CLOSE_PAPER_DIALOG = 27;

    public static int SND_WHEEL_SOUND = 28;
    public static int SND_WHEEL_CLICK = 29;

    public static int SND_MUSIC = 30;

    public static int SND_PLAYER_SOLD = 31;
    public static int SND_PLAYER_FAILED = 32;
	
	public static int SND_COLLECT_DROP_COINS = 50;
	public static int SND_COLLECT_DROP_XP = 51;
    public static int SND_COLLECT_DROP_POPULAT = SND_COLLECT_DROP_XP;
	public static int SND_COLLECT_DROP_FOOD = 52;
	public static int SND_COLLECT_DROP_WOOD = 53;
	public static int SND_COLLECT_DROP_ORE = 54;
	public static int SND_COLLECT_DROP_ITEM = 55;
	public static int SND_COLLECT_DROP_AMBER = 56;

	public static int SND_DROP_COINS = 60;
	public static int SND_DROP_XP = 61;
	public static int SND_DROP_FOOD = 62;
	public static int SND_DROP_WOOD = 63;
	public static int SND_DROP_ORE = 64;
	public static int SND_DROP_ITEM = 65;
	public static int SND_DROP_AMBER = 66;
	
	public static int SND_JUNK_WOOD = 70;
	public static int SND_JUNK_GRASS = 71;
	public static int SND_JUNK_ROCK = 72;
	
	public static int SND_CRAFT_BLACKSMITH = 80;
	public static int SND_CRAFT_CHEMISTRY = 81;
	public static int SND_CRAFT_CLOTH = 82;
	public static int SND_CRAFT_KEYS = 83;
	public static int SND_CRAFT_KITCHEN = 84;
	public static int SND_CRAFT_WINE = 85;
	public static int SND_CRAFT_SCIENCE = 86;

    /// <summary>
    /// Per-id AudioSource used for looped playback and Stop; ids aliased by CloneSound share the
    /// same source object.
    /// </summary>
    static Dictionary<int, AudioSource> sounds = new Dictionary<int, AudioSource>();
    /// <summary>
    /// Per-id clip used by the one-shot channel pool, filled in step with sounds.
    /// </summary>
    static Dictionary<int, AudioClip> sound_clips = new Dictionary<int, AudioClip>();
    static List<GameObject> sound_go = new List<GameObject>();
    /// <summary>
    /// Round-robin pool of one-shot channels; sounds_list_pos is the next channel to overwrite.
    /// </summary>
    static List<AudioSource> sounds_list = new List<AudioSource>();
    /// <summary>
    /// Read when Init sizes the pool and when PlaySoundInChannel wraps; it must be set before Init
    /// and left unchanged, or the wrap index and pool size disagree.
    /// </summary>
    public static int MAX_SOUNDS = 15;
    static int sounds_list_pos;
    public static bool sound_on = true;
    public static bool music_on = true;

    /// <summary>
    /// Ids requested this frame, without duplicates, so a sound asked for several times in one
    /// frame plays once.
    /// </summary>
    static List<int> sounds_to_be_played_this_frame = new List<int>();

    static bool wheel_playing = false;
    static AudioSource wheel_as;

    static void LoadSound(string nm, int id)
    {
        // The GameObject is created even when the clip fails to load; only a successful load
        // registers the id.
        var go = new GameObject("Sound " + nm);
        AudioClip snd_clip = GJCommons.LoadResource<AudioClip>("Sounds/" + nm);
        if (snd_clip == null)
            Debug.LogError("Error loading sound \"" + nm + "\"");
        else
        {
            var sound_as = (AudioSource)go.AddComponent(typeof(AudioSource));
            sound_as.clip = snd_clip;
            sounds.Add(id, sound_as);
            sound_clips.Add(id, snd_clip);
            sound_go.Add(go);
        }
    }

    static float FADE_MUSIC_STEP = 0.011f;

    public static void PlayWheelSound()
    {
        // Guards against stacking a second wheel loop; wheel_as stays null if SND_WHEEL_SOUND was
        // not loaded.
        if (!sound_on || wheel_playing) return;
        Debug.Log("PlayWheelSound");
        wheel_playing = true;
        wheel_as = PlayLoop(SND_WHEEL_SOUND);
    }

    static int last_wheel_click_time = 0;

    public static void PlayWheelClick()
    {
        // Counts Update calls since the last click, so clicks are at least 10 Updates apart. The
        // counter starts at 0, so clicks before the 10th Update are dropped.
        if (last_wheel_click_time < 10) return;
        last_wheel_click_time = 0;
        Play(SND_WHEEL_CLICK);
    }

    public static void StopWheelSound()
    {
        if (!wheel_playing) return;
        Debug.Log("StopWheelSound");
        wheel_playing = false;
        if (wheel_as != null)
            wheel_as.Stop();
    }

    static void PlaySoundInChannel(int id)
    {
        // Stopping the channel's current clip means that when more than MAX_SOUNDS one-shots
        // overlap, the oldest is cut; with 15 channels and position 14, the increment makes 15,
        // which wraps to 0.
        var as_ = sounds_list[sounds_list_pos];
        as_.Stop();
        as_.clip = sound_clips[id];
        as_.Play();
        // Channels are shared, so loop is cleared on each reuse.
        as_.loop = false;
        if (++sounds_list_pos >= MAX_SOUNDS) sounds_list_pos = 0;
    }

    public static void Stop(int snd)
    {
        // The snd id must have been loaded or cloned in Init, since the dictionary indexer throws
        // for unknown keys. Stopping a cloned id stops the shared source of every id aliased to
        // it.
        var as_ = sounds[snd];
        if (as_ != null)
            as_.Stop();
    }

	static void CloneSound(int from_id, int to_id)
    {
        // Aliases to_id onto from_id's source and clip. from_id must already be registered, and
        // to_id must not be, or Add throws.
        sounds.Add(to_id, sounds[from_id]);
        sound_clips.Add(to_id, sound_clips[from_id]);
    }

    public static void Init()
    {
        // Only the pool is cleared, so a second Init call would hit duplicate keys in sounds and
        // sound_clips.
        sounds_list.Clear();
        for (int i = 0; i < MAX_SOUNDS; ++i)
        {
            var go = new GameObject("Sound #" + i);
            var src = (AudioSource)go.AddComponent(typeof(AudioSource));
            sounds_list.Add(src);
        }
        sounds_list_pos = 0;

        // Ambient and music ids stay unregistered on unsupported devices, and ambient also on
        // is_ipad_1; playing them then returns null.
        if (GJCommonJS.IsDeviceSupported())
        {
            if (!MainGame.prefs.is_ipad_1)
                LoadSound("ambiance", SND_AMBIENT);
            LoadSound("FKmusic2", SND_MUSIC);
        }
        LoadSound("building", SND_PLACE_BUILDING);
        LoadSound("click", SND_CLICK);
        // Each CloneSound below depends on the LoadSound just before it succeeding. A missing clip
        // leaves the source id absent, and the clone throws.
        LoadSound("drop", SND_DROP_AMBER);
		CloneSound(SND_DROP_AMBER, SND_DROP_COINS);
		CloneSound(SND_DROP_AMBER, SND_DROP_FOOD);
		CloneSound(SND_DROP_AMBER, SND_DROP_ITEM);
		CloneSound(SND_DROP_AMBER, SND_DROP_ORE);
		CloneSound(SND_DROP_AMBER, SND_DROP_WOOD);
		CloneSound(SND_DROP_AMBER, SND_DROP_XP);
        LoadSound("drop_collect", SND_COLLECT_DROP_AMBER);
        LoadSound("drop_collect_coin", SND_COLLECT_DROP_COINS);
		CloneSound(SND_COLLECT_DROP_AMBER, SND_COLLECT_DROP_FOOD);
		CloneSound(SND_COLLECT_DROP_AMBER, SND_COLLECT_DROP_ITEM);
		CloneSound(SND_COLLECT_DROP_AMBER, SND_COLLECT_DROP_ORE);
		CloneSound(SND_COLLECT_DROP_AMBER, SND_COLLECT_DROP_WOOD);
		CloneSound(SND_COLLECT_DROP_AMBER, SND_COLLECT_DROP_XP);
        LoadSound("get_money", SND_COLLECT_TAXES);
        LoadSound("garbage", SND_JUNK_GRASS);
        LoadSound("rocks", SND_JUNK_ROCK);
        LoadSound("woods", SND_JUNK_WOOD);
        LoadSound 	("new_level",			SND_LEVEL_UP);
        LoadSound("new_quest", SND_NEW_QUEST);
        LoadSound("paper", SND_OPEN_CASTLE_BOOK);
        LoadSound("small_paper", SND_OPEN_PAPER_DIALOG);
        LoadSound("open_interface", SND_OPEN_INVENTORY);
		CloneSound(SND_OPEN_INVENTORY, SND_OPEN_ORDERS);
		CloneSound(SND_OPEN_INVENTORY, SND_OPEN_QUEST_COMPLETE);
		CloneSound(SND_OPEN_INVENTORY, SND_OPEN_QUEST_DIALOG);
        CloneSound(SND_OPEN_INVENTORY, SND_OPEN_SHOP);
        LoadSound("kraft_blacksmith", SND_CRAFT_BLACKSMITH);
        LoadSound("Kraft_chemistry", SND_CRAFT_CHEMISTRY);
        LoadSound("kraft_cloth", SND_CRAFT_CLOTH);
        LoadSound("kraft_keys", SND_CRAFT_KEYS);
        LoadSound("kraft_kitchen", SND_CRAFT_KITCHEN);
        LoadSound("kraft_wine", SND_CRAFT_WINE);
        LoadSound("kraft_science", SND_CRAFT_SCIENCE);
        LoadSound("spell_break", SND_UNCHARM);
        LoadSound("wheel_main", SND_WHEEL_SOUND);
        LoadSound("wheel_swoosh", SND_WHEEL_CLICK);
        // Sold and failed reuse existing clips rather than loading their own.
        CloneSound(SND_COLLECT_DROP_COINS, SND_PLAYER_SOLD);
        CloneSound(SND_CLICK, SND_PLAYER_FAILED);
    }

    static AudioSource ambient_as;

    public static void PlayAmbient()
    {
        if (MainGame.prefs.is_ipad_1)
            return;
        // PlayLoop returns null when sound is off or the ambient clip was not loaded, so
        // ambient_as may be null.
        ambient_as = PlayLoop(SND_AMBIENT);
    }

    public static void SwitchSound()
    {
        sound_on = !sound_on;
        MainGame.me.game_options.SaveSoundSettings(sound_on, music_on);
        GameGUI.UpdateSoundOnTriggers();
        // Only the ambient loop is stopped or restarted here; music follows music_on and its fade.
        if (sound_on)
            PlayAmbient();
        else
        {
            if (ambient_as != null) ambient_as.Stop();
            ambient_as = null;
        }
    }

    public static void PlayMusic()
    {
        if (!music_on) return;
        StartMusic();
    }

    static AudioSource music_as;

    static void StartMusic()
    {
        // Music reuses one source: after a fade-out paused it, Play resumes it rather than
        // creating another.
        if (music_as == null)
            music_as = PlayLoop(SND_MUSIC);
        else
            music_as.Play();
        is_fading_music = true;
        is_fading_music_down = false;
        // Runs the first fade step at once. It also advances the wheel-click counter as a side
        // effect.
        Update();
    }

    static void FadeOffMusic()
    {
        // Nothing to fade when music never started or is already paused.
        if (music_as == null || !music_as.isPlaying) return;
        is_fading_music = true;
        is_fading_music_down = true;
    }

    static float cur_mus_vol;
    static bool is_fading_music = false, is_fading_music_down = false;

    /// <summary>
    /// Fade steps run once per call, so fade speed depends on frame rate. From 0, 0.011 per step
    /// reaches the 1 clamp after about 91 calls (0.011 × 91 = 1.001).
    /// </summary>
    public static void Update()
    {
        ++last_wheel_click_time;
        if (is_fading_music)
        {
            // If no music source exists yet (for instance, sound was off), each Update retries
            // PlayLoop while the fade-in flag stays set.
            if (music_as == null)
                music_as = PlayLoop(SND_MUSIC);
            else
            {
                if (is_fading_music_down)
                    cur_mus_vol -= FADE_MUSIC_STEP;
                else
                    cur_mus_vol += FADE_MUSIC_STEP;
                bool fade_complete = false;
                if (cur_mus_vol <= 0)
                {
                    cur_mus_vol = 0;
                    fade_complete = true;
                }
                if (cur_mus_vol >= 1)
                {
                    cur_mus_vol = 1;
                    fade_complete = true;
                }
                if (fade_complete)
                {
                    is_fading_music = false;
                    // Only a fade that ends at zero pauses the source; reaching 1 just stops
                    // stepping.
                    if (cur_mus_vol == 0)
                        music_as.Pause();
                }
                music_as.volume = cur_mus_vol;
            }
        }
    }


    public static void SwitchMusic()
    {
        music_on = !music_on;
        MainGame.me.game_options.SaveSoundSettings(sound_on, music_on);
        // The save and the GUI update happen on either branch; the music itself fades rather than
        // stopping abruptly.
        if (music_on)
            StartMusic();
        else
            FadeOffMusic();
        GameGUI.UpdateSoundOnTriggers();
    }

    public static AudioSource Play(int snd)
    {
        return DoPlay(snd, false);
    }

    public static AudioSource Play(int snd, bool looped)
    {
        return DoPlay(snd, looped);
    }

    static AudioSource DoPlay(int snd, bool looped)
    {
        if (sound_on)
        {
            if (sounds.ContainsKey(snd))
            {
                // Looped playback bypasses the frame queue and channel pool. It returns the id's
                // own source so the caller can Stop it later.
                if (looped)
                {
                    var as_ = sounds[snd];
                    if (as_ == null) return null;
                    as_.Play();
                    // The loop flag is set on the shared per-id source, so any id cloned from it
                    // sees the same flag.
                    if(looped) as_.loop = true;
                    return as_;
                }
                else
                {
                    // One-shots return null because the real playback happens later, in
                    // OnLateUpdate.
                    if(!sounds_to_be_played_this_frame.Contains(snd))
                        sounds_to_be_played_this_frame.Add(snd);
                    return null;
                }
            }
        }
        return null;
    }

    public static AudioSource PlayLoop(int snd)
    {
        return Play(snd, true);
    }

    public static void OnLateUpdate()
    {
        // Early exit skips the per-frame array conversion when nothing was requested.
        if (sounds_to_be_played_this_frame.Count == 0) return;
        // Each distinct id queued this frame takes the next pool channel in order. With 16 ids and
        // 15 channels, the 16th overwrites the channel the first just started.
        foreach (int snd in CollectionViews.GetArray<int>(sounds_to_be_played_this_frame))
            PlaySoundInChannel(snd);
        // Clearing after playback empties the queue for the next frame's requests.
        sounds_to_be_played_this_frame.Clear();
    }
}
