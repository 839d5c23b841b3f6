/*
 * Covers launch, the start and rate panels, links, sound, shadows, ads and screenshots. Each test
 * starts a Game, clicks buttons by name and checks the shown panels, PlayerPrefs, and the console
 * lines captured in game.Out. Prefs are passed as space-separated key=value pairs, which Game
 * writes one per line into playerprefs.txt before the start. Tests that launch again call
 * Host.Quit before the next Game on the same folder.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartCountsTheLaunchAndOpensTheGameOnTheStartPanel()
    {
        var game = new Game();
        // A fresh folder makes this the first launch. The relaunch on the same folder reads the
        // stored count back and raises it to 2.
        Assert.Equal(1, GlobalVars.launches);
        Assert.True(Game.Shown("btn_play"));
        Host.Quit();
        new Game(dir: game.dir);
        Assert.Equal(2, PlayerPrefs.GetInt("launches"));
        Assert.Equal(2, GlobalVars.launches);
    }

    /// <summary>
    /// The prefs hold the count from before this launch, so launches=1 makes this the second launch
    /// and launches=3 the fourth. rated=1 turns the prompt off, and whenever the prompt shows, the
    /// start panel is hidden.
    /// </summary>
    [Theory]
    [InlineData("launches=1", true)]
    [InlineData("launches=2", false)]
    [InlineData("launches=3", true)]
    [InlineData("launches=3 rated=1", false)]
    public void RatePromptComesOnLaunchTwoAndFourUnlessRated(string prefs, bool prompt)
    {
        new Game(prefs);
        Assert.Equal(prompt, Game.Shown("pnl_rate"));
        Assert.NotEqual(prompt, Game.Shown("pnl_start"));
    }

    [Fact]
    public void RateDialogClosesOrRatesAndOpensItsLinks()
    {
        var game = new Game("launches=1");
        // All four link buttons are clicked while the dialog stays open, and each writes its own
        // open URL line.
        game.Do("click btn_rate_now", "click btn_privacy", "click btn_more_games", "click btn_site");
        Assert.Contains("open URL: market://details?id=com.example.sandbox", game.Out);
        Assert.Contains("open URL: https://policy-site.example/privacy", game.Out);
        Assert.Contains("open URL: https://play.google.com/store/apps/developer?id=Sample+Games", game.Out);
        Assert.Contains("open URL: https://example.com/", game.Out);
        game.Do("click btn_close");
        Assert.True(Game.Shown("pnl_running"));
        // rated is read only after the close, so the test does not pin which of the clicks stores
        // it.
        Assert.Equal(1, PlayerPrefs.GetInt("rated"));
        // btn_rate on the running panel reopens the dialog, and the running panel hides while it
        // is up.
        game.Do("click btn_rate");
        Assert.True(Game.Shown("pnl_rate"));
        Assert.False(Game.Shown("pnl_running"));
    }

    [Fact]
    public void TheWorldStreamsOnlyWhileTheGameRuns()
    {
        var game = new Game();
        // Before play, no chunk appears even after a second of waiting.
        game.Do("wait 1");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Chunk"));
        // Clicking a button that is not interactable or not shown returns a message instead of
        // acting.
        Assert.Equal("btn_load is not interactable: nothing happens", game.Do("click btn_load"));
        game.Play();
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Chunk"));
        Assert.Equal("btn_play is not shown: nothing happens", game.Do("click btn_play"));
    }

    [Fact]
    public void ShowMessageShowsItsText()
    {
        new Game();
        GameCore.instance.ShowMessage("hello");
        Assert.Contains("message: hello", Program.Screen());
    }

    [Theory]
    [InlineData(null, LightShadows.None, "shadows: off")]
    [InlineData("shadows=0", LightShadows.None, "shadows: off")]
    [InlineData("shadows=1", LightShadows.Hard, "shadows: on")]
    public void ShadowsStartFromTheSettingAndToggle(string prefs, LightShadows shadows, string label)
    {
        // With no shadows setting the light starts off. Each row checks that the toggle flips the
        // light, the label, the label shown on screen and the stored setting together.
        var game = new Game(prefs).Play();
        Light light = Game.Find<Light>();
        Text text = Game.Find<SteeringButtonToggleText>().label;
        Assert.Equal(shadows, light.shadows);
        Assert.Equal(label, text.text);
        game.Do("click btn_lights");
        Assert.NotEqual(shadows, light.shadows);
        Assert.NotEqual(label, text.text);
        Assert.Contains("btn_lights \"" + text.text + "\"", Program.Screen());
        Assert.Equal(light.shadows == LightShadows.Hard ? 1 : 0, PlayerPrefs.GetInt("shadows"));
    }

    [Fact]
    public void SoundAndMusicTogglesSwapSpritesKeepTheSettingAndSilence()
    {
        var game = new Game().Play();
        Assert.Contains("sound: music", game.Out);
        Assert.Contains("sound: click", game.Out);
        SoundManager sound = Game.Find<SoundManager>();
        AudioSource music = GameObject.Find("music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        game.Do("click btn_sound", "click btn_music");
        Assert.False(music.isPlaying);
        Assert.Same(sound.sound_off, sound.sound_button.GetComponent<Image>().sprite);
        Assert.Same(sound.music_off, sound.music_button.GetComponent<Image>().sprite);
        Assert.Contains("btn_sound [sound_off], btn_music [music_off]", Program.Screen());
        Assert.True(PlayerPrefs.HasKey("soundoff") && PlayerPrefs.HasKey("musicoff"));
        // With both sound and music off, direct Play and StartMusic calls must write nothing,
        // which the unchanged Out length shows.
        int before = game.Out.Length;
        SoundManager.Play("click");
        SoundManager.Play("click", 2f);
        SoundManager.StartMusic("music");
        Assert.Equal(before, game.Out.Length);
        game.Do("click btn_sound");
        Assert.Same(sound.sound_on, sound.sound_button.GetComponent<Image>().sprite);
        Assert.False(PlayerPrefs.HasKey("soundoff"));
        SoundManager.Play("click", 2f);
        // Once sound is back on, a pitched sound writes its pitch after the name.
        Assert.EndsWith("sound: click pitch 2\n", game.Out);
        game.Do("click btn_music");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void MusicStaysOffWhenSetOff()
    {
        // The musicoff key keeps music off even with value 0, since the toggle test goes by
        // whether the key is present.
        var game = new Game("musicoff=0");
        Assert.DoesNotContain("sound: music", game.Out);
        Assert.False(GlobalVars.music);
    }

    [Fact]
    public void AdsShowTheBannerAndReloadInterstitialAndVideoAfterClosing()
    {
        var game = new Game().Play();
        Assert.Contains("ad: banner banner-unit shown", game.Out);
        game.Do("click btn_ad", "click btn_ad", "click btn_video", "click btn_video");
        // Splitting and subtracting one counts the occurrences. Each ad is shown twice, so each
        // must have loaded again after its first close.
        Assert.Equal(2, game.Out.Split("ad: interstitial interstitial-unit shown").Length - 1);
        Assert.Equal(2, game.Out.Split("ad: video video-unit shown").Length - 1);
        Assert.True(Admob.instance.rewardBasedVideo.IsLoaded());
    }

    [Fact]
    public void KeyOWritesNumberedScreenshots()
    {
        var game = new Game();
        // Two presses write two files numbered 0 and 1, and the console names the latest one.
        game.Do("key O", "key O");
        Assert.True(File.Exists(Path.Combine(game.dir, "Sandbox_1280x720_0_.png")));
        Assert.True(File.Exists(Path.Combine(game.dir, "Sandbox_1280x720_1_.png")));
        Assert.Contains("screen saved: Sandbox_1280x720_1_.png", game.Out);
    }
}
