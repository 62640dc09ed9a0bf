/*
 * Mirrors the sound and music mutes from DataManager and logs sounds and music starts instead of
 * playing audio. The music position is kept as a start time on the unscaled clock: StoreMusicTime
 * records how far the track got, and the next PlayMusic shifts musicStart back so the count goes
 * on from there.
 */
using UnityEngine;

// The game's sounds and music: each sound is printed as "[sound] name" unless sound is muted. Kept across scenes.
public class AudioController : Singleton<AudioController> {
    bool soundMuted, musicMuted;
    string music = "";
    /// <summary>
    /// musicTime is the stored position in seconds; musicStart is the unscaled time at which the
    /// current track would have begun.
    /// </summary>
    float musicTime, musicStart;

    public static AudioController instance {
        get {
            return Instance;
        }
    }

    /// <summary>
    /// The current flags are read first and the events subscribed to after; OnDestroy unsubscribes
    /// so the static events do not keep calling a destroyed controller.
    /// </summary>
    void Awake() {
        soundMuted = DataManager.instance.soundMute;
        musicMuted = DataManager.instance.musicMute;
        DataManager.OnSoundMuteChanged += SoundMuteChanged;
        DataManager.OnMusicMute += MusicMute;
    }

    void OnDestroy() {
        DataManager.OnSoundMuteChanged -= SoundMuteChanged;
        DataManager.OnMusicMute -= MusicMute;
    }

    void SoundMuteChanged() {
        soundMuted = DataManager.instance.soundMute;
    }

    void MusicMute(bool mute) {
        musicMuted = mute;
        // When unmuted, the log shows the position last stored, not the live one.
        Debug.Log("[music] " + (mute ? "off" : music + " at " + musicTime.ToString("0.0")));
    }

    void Play(string sound) {
        if (!soundMuted) {
            Debug.Log("[sound] " + sound);
        }
    }

    void PlayMusic(string name) {
        music = name;
        // Example: with musicTime 12.0 at unscaled time 100, musicStart becomes 88, so
        // StoreMusicTime at 110 stores 22.
        musicStart = Time.unscaledTime - musicTime;
        if (!musicMuted) {
            Debug.Log("[music] " + music + " at " + musicTime.ToString("0.0"));
        }
    }

    public void MusicToGame() { PlayMusic("game"); }

    // Keeps where the music is, so the next scene's music goes on from there.
    public void StoreMusicTime() {
        // musicTime changes only here, so PlayMusic and MusicMute log the position from the last
        // call.
        musicTime = Time.unscaledTime - musicStart;
    }

    public void PlayShoot(int gun) { Play("shoot " + gun); }

    public void PlayEmpty() { Play("empty"); }

    public void PlayContact() { Play("contact"); }

    public void PlayPickUPBullets() { Play("bullets"); }

    public void PlayPickUPCoin() { Play("coin"); }

    public void PlayPickUPStar(int star) { Play("star " + star); }

    public void PlayGameOver() { Play("gameover"); }

    public void PlayLvlWin() { Play("win"); }

    public void PlayLvlDefeat() { Play("defeat"); }

    public void PlayPopUpUp() { Play("popup up"); }

    public void PlayPopUpDown() { Play("popup down"); }

    public void PlayPlayBtn() { Play("play"); }

    public void PlayChestOpen() { Play("chest"); }

    public void PlaySlider() { Play("slider"); }
}
