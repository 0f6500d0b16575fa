/*
 * Drives the title screen's option menus (match settings, sound, credits, controls, game type)
 * through simulated pad input and checks what they show, save and reset. A few engine behaviours
 * are also checked: Introloop logging and three example scenes. OpenMenu reaches a menu the same
 * way for every test: it waits for the title, taps past it, then switches straight to the chosen
 * menu. Each test owns one GameRun, disposed by its using declaration. Saved files are read back
 * from the run's data directory and checked against what the menus showed.
 */
using System.IO;
using FinalSpike.Host;
using LorreNex.FinalSpike;
using Rewired.UI.ControlMapper;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace FinalSpike.Tests
{
    /// <summary>
    /// The menus behind the demo gate, reached as the full version's buttons reach them.
    /// </summary>
    public class OptionsTests
    {
        /// <summary>
        /// The prepare callback is handed to GameRun, which gives it the run's data directory. The
        /// tests use it to delete or seed save files, and afterwards expect the game to have read
        /// or rewritten them.
        /// </summary>
        static GameRun OpenMenu(System.Func<TitleScreenManager, GameObject> menu, System.Action<string> prepare = null)
        {
            var run = new GameRun("Title", prepare);
            run.Do("wait 2");
            // Tapping Jump first gets past the title screen into the main menu. Only then is
            // MenuSwitch called directly, instead of navigating with buttons.
            run.Tap(0, "Jump", 3);
            TitleScreenManager.Instance.MenuSwitch(menu(TitleScreenManager.Instance));
            // Gives the menu switch time to finish before the test starts asserting on the
            // selection and state.
            run.Do("wait 1.5");
            return run;
        }

        static TitleScreenManager Title => TitleScreenManager.Instance;
        static JSONNode Read(GameRun run, string file) => FileIOUtil.ReadJsonFromFile(Path.Combine(run.DataDir, file));
        static void Down(GameRun run, int times)
        {
            // Each iteration is a full press, wait, release and wait, so it counts as one step
            // down. Down(run, 4) moves the selection four rows.
            for (int i = 0; i < times; i++) run.Do("press 0 UIVertical -1", "wait 0.06", "release 0 UIVertical", "wait 0.06");
        }

        [Fact]
        public void MatchSettingsShowSaveAndResetAndTheNextMatchUsesThem()
        {
            using var run = OpenMenu(m => m.matchSetMenu);
            Assert.Equal(TitleScreenStates.OPT_MATCHSETTINGS, Title.CurrentState);
            Assert.Equal("MatchPointDropdown", EventSystem.current.currentSelectedGameObject.name);
            Assert.Equal("21", Title.matchPointDropdownMenu.captionText.text);
            Assert.Equal("300", Title.matchTimerDropdownMenu.captionText.text);
            // The timer dropdown's ∞ entry is saved as TimeLimit -1, as the later read of the file
            // shows.
            run.Do("set MatchPointDropdown 15", "set MatchTimerDropdown ∞", "set TwoPointsToggle true");
            // Four steps down from MatchPointDropdown reach SaveBtn. One more step, below, reaches
            // DefaultBtn.
            Down(run, 4);
            Assert.Equal("SaveBtn", EventSystem.current.currentSelectedGameObject.name);
            run.Tap(0, "UISubmit");
            JSONNode saved = Read(run, "MatchSettings.json");
            Assert.Equal(15, saved["ScoreLimit"].AsInt);
            Assert.Equal(-1, saved["TimeLimit"].AsInt);
            Assert.True(saved["TwoPointsRule"].AsBool);
            Down(run, 1);
            Assert.Equal("DefaultBtn", EventSystem.current.currentSelectedGameObject.name);
            run.Tap(0, "UISubmit");
            // Default restores the displayed values: 21 points, 300 seconds, camera shake on,
            // two-points rule off.
            Assert.Equal("21", Title.matchPointDropdownMenu.captionText.text);
            Assert.Equal("300", Title.matchTimerDropdownMenu.captionText.text);
            Assert.True(Title.camShakeToggle.isOn);
            Assert.False(Title.twoPointsToggle.isOn);
            // The saved file still holds 15, so Default only changes the menu and does not write
            // to disk.
            Assert.Equal(15, Read(run, "MatchSettings.json")["ScoreLimit"].AsInt);
            GameManager.CurrentGameType = GameType.VS_SINGLES;
            // Loads a stage in singles mode to check that the match uses the saved settings, not
            // the defaults shown in the menu.
            run.Host.Load("MiamiBeach");
            run.Do("wait 0.1");
            Assert.Equal(15, GameManager.ScoreLimit);
            // The stage's Timer text shows ∞ because TimeLimit -1 was saved.
            Assert.Equal("∞", GameObject.Find("Timer").GetComponent<Text>().text);
        }

        [Fact]
        public void MissingMatchSettingsAreWrittenWithDefaults()
        {
            // Deleting the file before start makes the game write a fresh one. The values read
            // back are the defaults: 21 points, 300 seconds, camera shake on.
            using var run = new GameRun("Title", dir => File.Delete(Path.Combine(dir, "MatchSettings.json")));
            JSONNode written = Read(run, "MatchSettings.json");
            Assert.Equal(21, written["ScoreLimit"].AsInt);
            Assert.Equal(300, written["TimeLimit"].AsInt);
            Assert.True(written["CamShakeEnabled"].AsBool);
            Assert.Equal("21", Title.matchPointDropdownMenu.captionText.text);
        }

        [Fact]
        public void SoundSettingsShowTuneSaveDefaultAndTestTheSfx()
        {
            // Seeds Preferences.json with -10 music and -5 SFX so the test can tell loaded values
            // apart from defaults.
            using var run = OpenMenu(m => m.soundMenu, dir => File.WriteAllText(Path.Combine(dir, "Preferences.json"), "{\"MusicVolume\": -10, \"SFXVolume\": -5}"));
            Assert.Equal("MusicSlider", EventSystem.current.currentSelectedGameObject.name);
            Assert.Equal(-10f, AudioManager.instance.MusicVolumeSlider.value);
            Assert.Equal(-5f, AudioManager.instance.SfxVolumeSlider.value);
            // One press left lowers the music slider by one, from -10 to -11. The mixer's
            // MusicVolume follows at once, before anything is saved.
            run.Do("press 0 UIHorizontal -1", "wait 0.06", "release 0 UIHorizontal", "wait 0.06");
            Assert.True(Project.Mixer.GetFloat("MusicVolume", out float music) && music == -11f);
            Down(run, 1);
            Assert.Equal("SFXSlider", EventSystem.current.currentSelectedGameObject.name);
            Assert.Contains("text SubmitPrompt/Label: Play Sound", run.Show());
            // Output is append-only, so marking its length and reading Since(mark) isolates the
            // sounds caused by the next action.
            int mark = run.Output.Length;
            run.Tap(0, "UISubmit");
            // Submitting on the SFX slider plays a sample effect (Jump), as the prompt's "Play
            // Sound" label promises.
            Assert.Contains("[sound] Jump", run.Since(mark));
            mark = run.Output.Length;
            AudioManager.instance.FXVolumeTest();
            // Called directly, FXVolumeTest plays exactly one sound, Select, and nothing else.
            Assert.Equal("[sound] Select", run.Since(mark).Trim());
            Down(run, 1);
            // The row below the SFX slider saves, so the file now holds -11 music.
            run.Tap(0, "UISubmit");
            Assert.Equal(-11f, Read(run, "Preferences.json")["MusicVolume"].AsFloat);
            Down(run, 1);
            Assert.Equal("DefaultBtn", EventSystem.current.currentSelectedGameObject.name);
            run.Tap(0, "UISubmit");
            // Default sets music to -15 and SFX to -9. These values differ from the 1 that
            // TitleTests expects when the file is missing.
            Assert.Equal(-15f, AudioManager.instance.MusicVolumeSlider.value);
            Assert.True(Project.Mixer.GetFloat("SFXVolume", out float sfx) && sfx == -9f);
        }

        [Fact]
        public void CreditsScrollBackByThemselvesAndCancelRestartsThemFromTheTop()
        {
            using var run = OpenMenu(m => m.creditsMenu);
            Transform page = Title.creditsMenu.GetComponentInChildren<CreditsPageScroll>().transform;
            Assert.Equal(TitleScreenStates.CREDITS, Title.CurrentState);
            run.Do("wait 5");
            // After five seconds the page has scrolled up by more than 300 units on its own.
            Assert.True(page.localPosition.y > 300f);
            run.Tap(0, "UICancel", 1.5f);
            Assert.Equal(TitleScreenStates.MAIN, Title.CurrentState);
            // Leaving the credits puts the page back at y 0, so the next visit starts from the
            // top.
            Assert.Equal(0f, page.localPosition.y);
            Title.MenuSwitch(Title.creditsMenu);
            // Left alone for 33 seconds, the credits finish and return to MAIN by themselves, with
            // StartBtn selected.
            run.Do("wait 33");
            Assert.Equal(TitleScreenStates.MAIN, Title.CurrentState);
            Assert.Equal("StartBtn", EventSystem.current.currentSelectedGameObject.name);
        }

        [Fact]
        public void ControlsOpenTheControlMapperAndCancelClosesIt()
        {
            using var run = OpenMenu(m => m.controlsMenu);
            ControlMapper mapper = Title.controlsMenu.GetComponent<ControlMapper>();
            Assert.True(mapper.isOpen);
            run.Tap(0, "UICancel");
            Assert.False(mapper.isOpen);
            // Closing the control mapper with Cancel plays the Cancel sound.
            Assert.Contains("[sound] Cancel", run.Output);
            run.Do("wait 1");
            Assert.Equal(TitleScreenStates.OPTIONS, Title.CurrentState);
            // Closing the mapper lands on the options menu with its first button,
            // MatchSettingsBtn, selected.
            Assert.Equal("MatchSettingsBtn", EventSystem.current.currentSelectedGameObject.name);
        }

        [Fact]
        public void APadShowsItsGlyphsAndUnpluggingIsLogged()
        {
            using var run = OpenMenu(m => m.gameTypeMenu);
            // With no pad connected, the prompts show keyboard glyphs (F for submit).
            Assert.Contains("image SubmitPrompt/Button_UISubmit: F", run.Show());
            run.Do("connect 0");
            Assert.Contains("A controller was connected! Name = Pad 0", run.Output);
            string screen = run.Show();
            Assert.Contains("image SubmitPrompt/Button_UISubmit: A", screen);
            Assert.Contains("image CancelPrompt/Button_UICancel: B", screen);
            // The pad's sprites are looked up by its GUID. The sprite for "A" is named "A".
            Assert.Equal("A", ControllerButtons.GetSpriteWithName(Project.PadGuid, "A").name);
            run.Do("disconnect 0");
            Assert.Contains("A controller is being disconnected! Name = Pad 0", run.Output);
            // Disconnecting logs two messages, one during the disconnect and one after it, and the
            // prompts return to keyboard glyphs.
            Assert.Contains("A controller was disconnected! Name = Pad 0", run.Output);
            Assert.Contains("image SubmitPrompt/Button_UISubmit: F", run.Show());
        }

        [Fact]
        public void IntroloopLogsOnlyWhenItsSettingsAskForIt()
        {
            using var run = new GameRun("Title");
            // Logged before logInformation is set, so it must not reach the output. The second
            // message is logged after the setting is on and must appear with the [Introloop]
            // prefix.
            IntroloopLogger.Log("quiet");
            IntroloopPlayer.Instance.introloopSettings.logInformation = true;
            IntroloopLogger.Log("heard");
            Assert.DoesNotContain("quiet", run.Output);
            Assert.Contains("[Introloop] heard", run.Output);
        }
    }

    public class ExampleTests
    {
        /// <summary>
        /// Vector3 equality with a 0.05 tolerance on the distance, because tweened positions are
        /// sampled at frame times.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.05f, $"expected {expected}, got {actual}");

        [Fact]
        public void BasicsMovesBothCubesByTheOffsetAndBackForever()
        {
            using var run = new GameRun("Basics");
            Vector3 startA = GameObject.Find("cubeA").transform.position;
            // Sampled just past one second: cubeA has moved by (-2, 2, 0) and cubeB has reached
            // (1, 2, 0).
            run.Do("wait 1.02");
            Near(startA + new Vector3(-2, 2, 0), GameObject.Find("cubeA").transform.position);
            Near(new Vector3(1, 2, 0), GameObject.Find("cubeB").transform.position);
            // Five seconds later cubeA is back at its start, so the tween loops back and forth.
            run.Do("wait 5");
            Near(startA, GameObject.Find("cubeA").transform.position);
        }

        [Fact]
        public void SequencesRunsFourYoyoLoopsInEightSeconds()
        {
            using var run = new GameRun("Sequences");
            Transform cube = GameObject.Find("Cube").transform;
            // Sampled just after two seconds, at the far end of the first loop: moved to (4, 2,
            // 0), squashed to 0.2 in y, turned to 135°.
            run.Do("wait 2.02");
            Near(new Vector3(4, 2, 0), cube.position);
            Assert.Equal(0.2f, cube.localScale.y, 3);
            Assert.Equal(135f, cube.eulerAngles.y, 1);
            // Eight seconds in total cover four two-second yoyo loops, ending back at the origin
            // with unit scale.
            run.Do("wait 6");
            Near(Vector3.zero, cube.position);
            Assert.Equal(1f, cube.localScale.y, 3);
        }

        [Fact]
        public void CameraFollowEasesTowardThePlayer()
        {
            using var run = new GameRun("Basics");
            GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<CameraFollow>();
            run.Do("wait 0.1");
            // With no Player in the scene yet, the follow script must run without throwing.
            Assert.DoesNotContain("Exception", run.Output);
            new GameObject("Player").transform.position = new Vector3(10, 5, 0);
            run.Do("wait 0.2");
            float halfway = camera.transform.position.x;
            // After 0.2 s the camera is partway toward x 10, not there yet, so it eases rather
            // than snapping.
            Assert.InRange(halfway, 1f, 9f);
            run.Do("wait 3");
            // The camera ends on the player's x and y but keeps its own z of -10.
            Near(new Vector3(10, 5, -10), camera.transform.position);
        }
    }
}
