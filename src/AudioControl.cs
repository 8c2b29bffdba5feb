/*
 * Central sound player reached through a lazily found scene instance, with separate sources for
 * music, effects and extra effects. Preferences switch the music and effect sources on or off, and
 * the static helpers check that switch before playing. Rebuild loads the numbered pop and correct
 * clips by path.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioControl : MonoBehaviour {

    private static AudioControl _instance;
    public static AudioControl instance => _instance = _instance ? _instance : FindObjectOfType<AudioControl>();

    public AudioSource playerMusic, playerSfx, playerExtra;
    public List<AudioClip> sfxPops, sfxCorrects;
    public AudioClip sfxFail, sfxWin, sfxHeartBeat, sfxTick, musicMiniGame, musicMenu;
    private static bool sfxEnabled => instance.playerSfx.enabled;

    public void Rebuild() {
        sfxPops = new List<AudioClip>();
        sfxCorrects = new List<AudioClip>();

        for (int i = 0; i < 3; i++) {
            sfxPops.Add(Utils.TryLoadAsset<AudioClip>(Paths.audioSfx + "Pop" + (1 + i), null));
        }

        for (int i = 0; i < 8; i++) {
            sfxCorrects.Add(Utils.TryLoadAsset<AudioClip>(Paths.audioSfx + "Correct" + (1 + i), null));
        }

        InitComponents();
    }

    void InitComponents() {
        playerMusic = Utils.GetChildComponentByName<AudioSource>(this, "PlayerMusic", true);
        playerSfx   = Utils.GetChildComponentByName<AudioSource>(this, "PlayerSfx",   true);
        playerExtra = Utils.GetChildComponentByName<AudioSource>(this, "PlayerExtra", true);
    }

    void Start() {
        InitComponents();
        OnPrefsUpdate();
        StartMusic(musicMenu);        
    }

    public static void StartMiniGameMusic() {
        instance.StartMusic(instance.musicMiniGame);
    }

    /// <summary>
    /// The clip changes and plays only when the music source exists and is enabled.
    /// </summary>
    private void StartMusic(AudioClip music) {
        instance.playerMusic.Stop();
        if (instance.playerMusic && instance.playerMusic.enabled) {
            instance.playerMusic.clip = music;
            instance.playerMusic.Play();
        }
    }

    public static void StopMiniGameMusic() {
        instance.StartMusic(instance.musicMenu);
    }

    void _OnPrefsUpdate() {
        var prefs = Preferences.instance;
        // Music restarts only when it is switched from off to on. If a MiniGame is on top of the
        // screen stack, minigame music is picked.
        if (playerMusic.enabled != prefs.music) {
            playerMusic.enabled = prefs.music;
            if (prefs.music) {
                StartMusic(ScreenStack.top is MiniGame ? instance.musicMiniGame : musicMenu);
            }
        }
        playerSfx.enabled = Preferences.instance.sfx;
    }

    public static void OnPrefsUpdate() {
        instance._OnPrefsUpdate();
    }

    /// <summary>
    /// Stops the running effect first, so a new effect cuts off the old one. A null clip only
    /// stops.
    /// </summary>
    public static void PlaySfx(AudioClip sfx, bool skipIfOccupied = false) {
        if (!sfxEnabled) {
            return;
        }

        instance.playerSfx.Stop();
        if (sfx) {
            instance.playerSfx.PlayOneShot(sfx);
        }
    }

    public static void PlayRandomPop() {
        PlaySfx(instance.sfxPops[Random.Range(0, instance.sfxPops.Count)]);
    }

    public static void PlayHitSfx(int hitStreak) {
        // A streak of 1 picks the first clip and higher streaks pick later ones, e.g. 10 picks
        // index 7. Zero or less picks the first.
        int idx = Mathf.Clamp(hitStreak - 1, 0, instance.sfxCorrects.Count - 1);
        PlaySfx(instance.sfxCorrects[idx]);
    }

    public static void PlayMissSfx() {
        PlaySfx(instance.sfxFail);
    }

    /// <summary>
    /// Plays on playerExtra, so PlaySfx neither cuts it off nor is cut off by it.
    /// </summary>
    public static void PlayHeartBeat() {
        if (sfxEnabled) {
            instance.playerExtra.PlayOneShot(instance.sfxHeartBeat);
        }
    }

    public static void PlayTick() {
        if (sfxEnabled) {
            instance.playerExtra.PlayOneShot(instance.sfxTick);
        }
    }
}
