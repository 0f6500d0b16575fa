/*
 * Runs the title scene through its opening, the main menu and its exits. The exits are the game
 * type menu, local versus through the loading screen, and quit. OpenMainMenu waits for the title
 * and taps past it, so the other tests start in MAIN. Tests check menu state, the selected object,
 * the sounds in the output log, the preferences file and the mixer. The last test checks that
 * input arriving at the wrong moment leaves the state unchanged.
 */
using System.IO;
using FinalSpike.Host;
using LorreNex.FinalSpike;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace FinalSpike.Tests
{
    public class TitleTests
    {
        static GameRun OpenMainMenu()
        {
            var run = new GameRun("Title");
            run.Do("wait 2");
            run.Tap(0, "Jump", 3);
            return run;
        }

        [Fact]
        public void StartWritesPreferencesLoadsVolumesAndPlaysTheTitle()
        {
            // With Preferences.json deleted, the game writes a new one within a second, with music
            // at 1, and sets the mixer's SFX to 1.
            using var run = new GameRun("Title", dir => File.Delete(Path.Combine(dir, "Preferences.json")));
            run.Do("wait 1");
            JSONNode prefs = FileIOUtil.ReadJsonFromFile(Path.Combine(run.DataDir, "Preferences.json"));
            Assert.Equal(1f, prefs["MusicVolume"].AsFloat);
            Assert.True(Project.Mixer.GetFloat("SFXVolume", out float sfx) && sfx == 1f);
            Assert.Contains("[music] Playing TitleTheme", run.Output);
            // These music calls are not followed by asserts. The test only needs them to run
            // without throwing.
            AudioManager.PlayMusic(false, false, 0f);
            AudioManager.FadeMusicOut(0.5f);
            AudioManager.StopMusic();
            Assert.Contains("[sound] TitleSlam", run.Output);
            Assert.Equal(Vector3.one, TitleScreenManager.Instance.titleImage.transform.localScale);
        }

        [Fact]
        public void AnyButtonOpensTheDemoMainMenuWithStartSelected()
        {
            using var run = new GameRun("Title");
            // A tap this early is ignored: the main menu is still inactive afterwards.
            run.Tap(1, "Set", 1);
            Assert.False(TitleScreenManager.Instance.mainMenu.activeSelf);
            run.Do("wait 1");
            run.Tap(1, "Set", 3);
            string screen = run.Show();
            Assert.Contains("selected: StartBtn", screen);
            Assert.Contains("text SubmitPrompt/Label: Select", screen);
            Assert.Contains("text StartBtn/Label: START", screen);
            Assert.Contains("text QuitBtn/Label: QUIT", screen);
            Assert.Equal(TitleScreenStates.MAIN, TitleScreenManager.Instance.CurrentState);
        }

        [Fact]
        public void SubmitOpensGameTypeAndCancelReturns()
        {
            using var run = OpenMainMenu();
            int mark = run.Output.Length;
            run.Tap(0, "UISubmit", 1.5f);
            Assert.Equal("LocalVsBtn", EventSystem.current.currentSelectedGameObject.name);
            Assert.Equal(TitleScreenStates.GAMETYPE, TitleScreenManager.Instance.CurrentState);
            // The two sounds must play in this order. Carriage returns are stripped so the check
            // holds for either line ending.
            Assert.Contains("[sound] CharaSelect\n[sound] SelectSlam", run.Since(mark).Replace("\r", ""));
            mark = run.Output.Length;
            // Pad 1 can cancel back to MAIN, which lands on StartBtn again.
            run.Tap(1, "UICancel", 1.5f);
            Assert.Contains("[sound] Cancel", run.Since(mark));
            Assert.Equal("StartBtn", EventSystem.current.currentSelectedGameObject.name);
            Assert.Equal(TitleScreenStates.MAIN, TitleScreenManager.Instance.CurrentState);
        }

        [Fact]
        public void LocalVsGoesThroughTheLoadingScreenToSelect()
        {
            using var run = OpenMainMenu();
            run.Tap(0, "UISubmit", 1.5f);
            run.Tap(0, "UISubmit", 2.5f);
            Assert.Equal(GameType.VS_SINGLES, GameManager.CurrentGameType);
            Assert.Equal("LoadingScreen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            run.Do("wait 1.2");
            // A second into the loading screen the bar has reached 0.9, and the scene switches to
            // SelectScreen afterwards.
            Assert.Equal(0.9f, LoadScreenManager.Instance.loadingBar.fillAmount, 3);
            run.Do("wait 2");
            Assert.Contains("[scene] LoadingScreen", run.Output);
            Assert.Equal("SelectScreen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void QuitFadesOutAndEnds()
        {
            using var run = OpenMainMenu();
            run.Do("press 0 UIVertical -1", "wait 0.1", "release 0 UIVertical", "wait 0.1");
            Assert.Equal("QuitBtn", EventSystem.current.currentSelectedGameObject.name);
            run.Tap(0, "UISubmit", 1.5f);
            // Straight after Quit the host is still running while the fader darkens. A second
            // later it has stopped with the fader fully opaque.
            Assert.True(run.Host.Running);
            run.Do("wait 1");
            Assert.False(run.Host.Running);
            Assert.Equal(1f, TitleScreenManager.Instance.fader.color.a, 3);
        }

        [Fact]
        public void InputDuringATransitionOrWithUiMapsOffDoesNothing()
        {
            using var run = OpenMainMenu();
            // This submit is expected to leave the title in MAIN.
            run.Tap(1, "UISubmit", 0.5f);
            Assert.Equal(TitleScreenStates.MAIN, TitleScreenManager.Instance.CurrentState);
            run.Tap(0, "UISubmit", 0.1f);
            // The cancel comes only 0.1 s after the submit, while the switch is still running, so
            // the menu still ends in GAMETYPE with LocalVsBtn selected.
            run.Tap(0, "UICancel", 1.5f);
            Assert.Equal(TitleScreenStates.GAMETYPE, TitleScreenManager.Instance.CurrentState);
            Assert.Equal("LocalVsBtn", EventSystem.current.currentSelectedGameObject.name);
        }
    }
}
