/*
 * Drives the character and stage select screen with simulated input from two pads. It checks
 * cursor layout, movement with wrap-around, locking and unlocking picks, the return prompt, stage
 * browsing and randomizing, and the hand-off to the chosen stage. Open sets the game type before
 * the scene is created, because the screen is built for that type (the practice test shows a
 * different banner and hides P2). Cursor positions are compared against grid cells, and picks are
 * read from SelectScreenManager's static and instance fields.
 */
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace FinalSpike.Tests
{
    public class SelectScreenTests
    {
        /// <summary>
        /// Sets GameManager.CurrentGameType before creating the run, because the scene reads it
        /// when it starts. The 2.5 s wait lets the slam-in finish before input.
        /// </summary>
        static GameRun Open(GameType type = GameType.VS_SINGLES)
        {
            GameManager.CurrentGameType = type;
            var run = new GameRun("SelectScreen");
            run.Do("wait 2.5");
            return run;
        }

        /// <summary>
        /// A cursor icon sits one unit toward the camera from its grid cell, so this gives the
        /// exact position an icon at (col, row) should have.
        /// </summary>
        static Vector3 Cell(int col, int row) => SelectScreenManager.grid2DArray[col, row].transform.position + Vector3.back;
        static Text Label(string icon) => GameObject.Find(icon).transform.Find("Canvas").GetComponentInChildren<Text>();

        [Fact]
        public void TheScreenSlamsInAndPlacesOneCursorPerPlayer()
        {
            using var run = Open();
            Assert.Equal(SelectScreenStates.CHARASELECT, SelectScreenManager.CurrentState);
            // Splitting on the sound name gives one more piece than there are matches, so three
            // slams are heard.
            Assert.Equal(3, run.Output.Split("[sound] SelectSlam").Length - 1);
            Assert.Equal(4, SelectScreenManager.instance.NumCols);
            Assert.Equal(2, SelectScreenManager.instance.NumRows);
            // The grid is 4 by 2, but cell (1, 1) holds no box.
            Assert.Null(SelectScreenManager.grid2DArray[1, 1]);
            Assert.Equal(Cell(0, 0), GameObject.Find("P1Icon").transform.position);
            Assert.Equal(Cell(3, 0), GameObject.Find("P2Icon").transform.position);
            Assert.Contains("text CharaSelectBanner/BannerText: CHARACTER SELECT", run.Show());
        }

        [Fact]
        public void CursorsStepOneBoxAndWrapAndTheHoverFillsThePortrait()
        {
            using var run = Open();
            // P1 starts at column 0, so one step left wraps to column 3 (Lena).
            run.Do("press 0 UIHorizontal -1", "wait 0.1", "release 0 UIHorizontal", "wait 0.4");
            Assert.Equal(Cell(3, 0), GameObject.Find("P1Icon").transform.position);
            SelectPortraitScript portrait = SelectScreenManager.instance.P1PortScriptRef;
            Assert.Equal("Lena", portrait.currentCharaName);
            Assert.Equal("Lena Vogel\nAge: 25\nHeight: 5'9\"\nWeight: 141 lbs\n", portrait.transform.Find("Info").GetComponentInChildren<Text>().text);
            Assert.Equal("High", portrait.transform.Find("Info/BarsCanvas/JumpHeightRow/Bar/Level").GetComponent<Text>().text);
            run.Do("press 0 UIVertical -1", "wait 0.1", "release 0 UIVertical", "wait 0.4");
            // Pressing down from (3, 0) leaves P1 where it is.
            Assert.Equal(Cell(3, 0), GameObject.Find("P1Icon").transform.position);
            run.Do("press 1 UIHorizontal 1", "wait 0.1", "release 1 UIHorizontal", "wait 0.4");
            // P2 starts at column 3. Right wraps it to column 0, then up moves it to row 1,
            // landing on Yumi.
            run.Do("press 1 UIVertical 1", "wait 0.1", "release 1 UIVertical", "wait 0.4");
            Assert.Equal(Cell(0, 1), GameObject.Find("P2Icon").transform.position);
            Assert.Equal("Yumi", SelectScreenManager.instance.P2PortScriptRef.currentCharaName);
        }

        [Fact]
        public void SubmitLocksCancelReleasesAndASecondPickTakesColor2()
        {
            using var run = Open();
            run.Tap(0, "UISubmit");
            Assert.Equal("P1 OK!", Label("P1Icon").text);
            // P1's cursor starts on (0, 0), which locks in Rosa.
            Assert.Equal("Rosa", SelectScreenManager.instance.currentSelectedCharacters[0]);
            run.Tap(0, "UICancel");
            // Cancel after locking clears that player's pick and restores the plain label, without
            // opening the return prompt.
            Assert.Null(SelectScreenManager.instance.currentSelectedCharacters[0]);
            Assert.Equal("P1", Label("P1Icon").text);
            run.Tap(0, "UISubmit");
            // P2 steps right from column 3, wrapping to column 0, the same box as P1.
            run.Do("press 1 UIHorizontal 1", "wait 0.1", "release 1 UIHorizontal", "wait 0.4");
            run.Tap(1, "UISubmit");
            Assert.Equal("Rosa", SelectScreenManager.instance.currentSelectedCharacters[1]);
            Assert.Equal("Color1", SelectScreenManager.CharaColors[0]);
            // Both players picked Rosa, so the second pick gets Color2.
            Assert.Equal("Color2", SelectScreenManager.CharaColors[1]);
        }

        [Fact]
        public void CancelBeforeLockingOpensTheReturnPromptForThatPlayer()
        {
            using var run = Open();
            run.Tap(1, "UICancel");
            // The prompt names the player who cancelled, P2 here, and starts on YesBtn.
            Assert.Equal("P2:", GameObject.Find("CancelerPlayer").GetComponent<Text>().text);
            Assert.Equal("YesBtn", EventSystem.current.currentSelectedGameObject.name);
            // Right moves the prompt off Yes, so the submit dismisses the prompt and the screen
            // stays in character select.
            run.Do("press 1 UIHorizontal 1", "wait 0.1", "release 1 UIHorizontal", "wait 0.1");
            run.Tap(1, "UISubmit");
            Assert.Null(GameObject.Find("Return Prompt"));
            Assert.Equal(SelectScreenStates.CHARASELECT, SelectScreenManager.CurrentState);
            run.Tap(0, "UICancel");
            Assert.Equal("P1:", GameObject.Find("CancelerPlayer").GetComponent<Text>().text);
            // This time Yes is confirmed, so the game leaves through the loading screen back to
            // the title.
            run.Tap(0, "UISubmit", 2.5f);
            Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
            run.Do("wait 3");
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void StageSelectBrowsesRandomizesReturnsAndLoadsTheStage()
        {
            using var run = Open();
            run.Tap(0, "UISubmit");
            run.Tap(1, "UISubmit", 0.5f);
            Assert.Equal(SelectScreenStates.STAGESELECT, SelectScreenManager.CurrentState);
            // Once both have locked, stageChooser is 1 and pad 1 browses the stages.
            Assert.Equal(1, SelectScreenManager.instance.stageChooser);
            run.Do("press 1 UIHorizontal -1", "wait 0.1", "release 1 UIHorizontal", "wait 0.7");
            // Starting from index 0, left wraps to 3 and right wraps back to 0.
            Assert.Equal(3, StageSelectManager.Instance.CurrentStageIndex);
            run.Do("press 1 UIHorizontal 1", "wait 0.1", "release 1 UIHorizontal", "wait 0.7");
            Assert.Equal(0, StageSelectManager.Instance.CurrentStageIndex);
            // Tapping vertical starts randomizing. The state returns to STAGESELECT on its own
            // within two seconds.
            run.Tap(1, "UIVertical");
            Assert.Equal(SelectScreenStates.STAGESELECT_RANDOMIZING, SelectScreenManager.CurrentState);
            run.Do("wait 2");
            Assert.Equal(SelectScreenStates.STAGESELECT, SelectScreenManager.CurrentState);
            run.Tap(1, "UICancel", 0.5f);
            Assert.Equal(SelectScreenStates.CHARASELECT, SelectScreenManager.CurrentState);
            // Cancelling from stage select clears both picks.
            Assert.Equal(new string[2], SelectScreenManager.instance.currentSelectedCharacters);
            run.Tap(1, "UISubmit");
            // The players lock in the opposite order this round, and pad 0 then confirms the
            // stage.
            run.Tap(0, "UISubmit", 0.5f);
            string stage = StageSelectManager.Instance.StageListJSONNode[StageSelectManager.Instance.CurrentStageIndex.ToString()]["StageName"].Value;
            run.Tap(0, "UISubmit");
            Assert.Equal(stage, SelectScreenManager.instance.chosenStage);
            run.Do("wait 5");
            // Picks are stored by player slot, not lock order: P1 on (0, 0) is Rosa and P2 on (3,
            // 0) is Lena.
            Assert.Equal(new[] { "Rosa", "Lena" }, SelectScreenManager.ChosenCharas);
            // The stage load is accepted in either of the two forms it may take in the output.
            Assert.True(run.Output.Contains("[scene] " + stage) || run.Output.Contains("Scene '" + stage + "'"));
        }

        [Fact]
        public void PracticeHidesP2UntilP1LocksAndNamesTheMode()
        {
            using var run = Open(GameType.PRACTICE);
            Assert.Contains("text CharaSelectBanner/BannerText: PRACTICE MODE", run.Show());
            Assert.Null(GameObject.Find("P2Icon"));
            run.Tap(0, "UISubmit");
            Assert.NotNull(GameObject.Find("P2Icon"));
            // In practice mode P1 also locks a character for the P2 slot, then picks the stage
            // alone.
            run.Tap(0, "UISubmit", 0.5f);
            run.Do("press 0 UIHorizontal 1", "wait 0.1", "release 0 UIHorizontal", "wait 0.7");
            run.Tap(0, "UISubmit");
            run.Do("wait 5");
            Assert.Contains("[scene] MiamiBeach", run.Output);
        }

        [Fact]
        public void PromptsShowEachPlayersKeyGlyphAndTheActionLabel()
        {
            using var run = Open();
            string screen = run.Show();
            Assert.Contains("image P1ControlsSubmit/Button_UISubmit: F", screen);
            // Each player's prompt shows that player's own key: F for P1 and K for P2.
            Assert.Contains("image P2ControlsSubmit/Button_UISubmit: K", screen);
            Assert.Contains("text P2ControlsCancel/Label: Cancel", screen);
        }
    }
}
