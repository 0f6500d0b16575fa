/*
 * Plays whole matches through text commands to the host. Each test builds a stage where both
 * players have pressed Start, then replays timed input scripts (Spike, Bump, Charge) counted from
 * that confirmation. It then checks ball and player states, scores, Time.timeScale, scene changes
 * and text from the "show" output. The helpers P, Text and Scene read the live scene, so they only
 * mean something while the run that loaded it is still open.
 */
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace FinalSpike.Tests
{
    public class MatchPlayTests
    {
        // A stage whose players have both pressed Start.
        static GameRun Stage(GameType type = GameType.VS_SINGLES, int scoreLimit = 21, int timeLimit = 300, bool twoPoints = false, string p1 = null)
        {
            GameRun run = GameRun.Stage(type, scoreLimit, timeLimit, twoPoints, p1);
            // Both players press Start together and release 0.1 s later. The timings in the input
            // scripts below count from this release.
            run.Do("press 0 Start", "press 1 Start", "wait 0.1", "release 0 Start", "release 1 Start");
            return run;
        }

        // From the confirmation: the serve hangs over P1's spawn; P1 jumps and spikes it over the net.
        static void Spike(GameRun run)
        {
            run.Do("wait 5.3");
            SpikeTheHangingServe(run);
        }

        // P1, at its spawn under a serve that hangs there, jumps and spikes it over the net.
        static void SpikeTheHangingServe(GameRun run)
        {
            // Spike is pressed 0.06 s into the jump, while P1 is still airborne, and held 0.1 s
            // before both buttons are let go.
            run.Do("press 0 Jump", "wait 0.06", "press 0 Spike", "wait 0.1", "release 0 Spike", "release 0 Jump");
        }

        // From the confirmation: P1 jumps into the hanging serve and bumps it up.
        static void Bump(GameRun run)
        {
            run.Do("wait 5.3", "press 0 Jump", "wait 0.3", "release 0 Jump");
        }

        // From the confirmation: P1 slides under the hanging serve and jumps out of the slide into it.
        static void Charge(GameRun run)
        {
            // After 5.3 s, P1 walks left 0.3 s and taps right 0.04 s. It then crouches and jumps
            // while crouched, which starts a slide, and jumps again out of the slide. The script
            // lasts 0.82 s in all (0.3 + 0.04 + 0.04 + 0.04 + 0.1 + 0.06 + 0.24).
            run.Do("wait 5.3", "press 0 MoveXAxis -1", "wait 0.3", "release 0 MoveXAxis", "press 0 MoveXAxis 1", "wait 0.04", "release 0 MoveXAxis",
                "press 0 Crouch", "wait 0.04", "press 0 Jump", "wait 0.04", "release 0 Jump", "wait 0.1",
                "press 0 Jump", "wait 0.06", "release 0 Crouch", "wait 0.24", "release 0 Jump");
        }

        /// <summary>
        /// GameManager.Instance belongs to the loaded scene, so this is valid only while a run's
        /// stage is live.
        /// </summary>
        static PlayerInput_State P(int id) => (id == 0 ? GameManager.Instance.P1 : GameManager.Instance.P2).GetComponent<PlayerInput_State>();
        /// <summary>
        /// Throws a NullReferenceException if no object of that name is found.
        /// </summary>
        static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
        static string Scene => SceneManager.GetActiveScene().name;

        [Fact]
        public void ABumpLiftsTheBallAndASetSendsItWithTheSetVelocity()
        {
            using var run = Stage();
            Bump(run);
            Assert.Contains("[sound] BallPlayerHit", run.Output);
            Assert.Equal(BallStates.HITUP, GameManager.Instance.BallScript.CurrentState);
            Assert.True(GameManager.Instance.Ball.transform.position.y > 3f);
            // The 1.5 s lets the bumped ball come back down within reach before the set.
            run.Do("wait 1.5");
            run.Tap(0, "Set", 0.5f);
            Assert.Contains("New vel: (8.00, 45.00)", run.Output);
            Assert.Contains("[sound] BallSetHit", run.Output);
            run.Tap(0, "Set", 0.5f);
            // The second Set tap comes after the ball has already been set away, so it leaves the
            // spike hand inactive.
            Assert.False(P(0).GetComponentInChildren<PlayerSpike>().HandActive);
        }

        [Fact]
        public void ASlideChargesTheBallAChargedSpikeBurnsAndStunsThePlayerItHits()
        {
            using var run = Stage();
            Charge(run);
            Assert.True(GameManager.Instance.BallScript.BallCharged);
            Assert.Contains("[sound] FSpikeReady", run.Output);
            // About 0.9 s after the slide jump, P1 jumps again and spikes the charged ball.
            run.Do("wait 0.9", "press 0 Jump", "wait 0.1", "press 0 Spike", "wait 0.1", "release 0 Spike", "release 0 Jump", "wait 0.1");
            Assert.Equal(BallStates.FSPIKED, GameManager.Instance.BallScript.CurrentState);
            Assert.NotNull(GameObject.Find("Flames"));
            // Allows 1.3 s for the burning ball to reach P2.
            run.Do("wait 1.3");
            Assert.Equal(PlayerStates.STUNNED, P(1).CurrentState);
            Assert.True(P(1).CurrentFatigue > 0f);
            Assert.False(P(1).GetComponent<PlayerMovement>().enabled);
            Assert.True(P(1).GetComponentInChildren<PlayerStaminaBar>().staminaBarVisible);
            // The stun lasts less than 4 s, after which movement is re-enabled.
            run.Do("wait 4");
            Assert.NotEqual(PlayerStates.STUNNED, P(1).CurrentState);
            Assert.True(P(1).GetComponent<PlayerMovement>().enabled);
        }

        [Fact]
        public void ASpikeStopsTimeShakesTheCameraAndASetSendsItBackIntoTheNet()
        {
            using var run = Stage();
            // P2 walks toward the net for 0.45 s, so the spike that follows at 5.2 s lands where
            // P2 can set it.
            run.Do("wait 3", "press 1 MoveXAxis -1", "wait 0.45", "release 1 MoveXAxis", "wait 1.75");
            Vector3 cameraHome = GameObject.Find("EffectsCamera").transform.position;
            run.Do("press 0 Jump", "wait 0.06", "press 0 Spike", "wait 0.06");
            // Only 0.06 s after the spike press, time is frozen and the effects camera has moved
            // away from its resting spot.
            Assert.Equal(0f, Time.timeScale);
            Assert.NotEqual(cameraHome, GameObject.Find("EffectsCamera").transform.position);
            run.Do("wait 0.04", "release 0 Spike", "release 0 Jump", "wait 0.7");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(cameraHome, GameObject.Find("EffectsCamera").transform.position);
            int mark = run.Output.Length;
            run.Tap(1, "Set", 0.5f);
            // Removing "\r" lets the adjacent-lines check pass whether the host ends lines with
            // "\r\n" or "\n".
            Assert.Contains("X direction of spiker: -1\n[sound] BallSetHit", run.Since(mark).Replace("\r", ""));
            // No "New vel" line means the set did not send the ball with the set velocity. The net
            // hit that follows shows it went into the net instead.
            Assert.DoesNotContain("New vel", run.Since(mark));
            Assert.Contains("[sound] BallNetWallHit", run.Since(mark));
        }

        [Fact]
        public void AChargedBallSlowsTimeWhenSpikedAtNearby()
        {
            using var run = Stage();
            Charge(run);
            // This spike has no fresh jump: it comes 1.18 s after the charge script ends.
            run.Do("wait 1.18", "press 0 Spike", "wait 0.1");
            Assert.Contains("Starting slowdown", run.Output);
            // Compared to three decimal places, so a float such as 0.3000001 still matches.
            Assert.Equal(0.3f, Time.timeScale, 3);
            run.Do("release 0 Spike", "wait 2");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AnUntouchedServeOnTheGroundIsAFaultAndThePointsSideServes()
        {
            using var run = Stage();
            Charge(run);
            // P1 walks left away from the hanging serve for 0.5 s and then waits, so the serve
            // lands untouched on P1's side.
            run.Do("press 0 MoveXAxis -1", "wait 0.5", "release 0 MoveXAxis", "wait 1.5");
            Assert.Equal(1, GameManager.P2TeamScore);
            Assert.Contains("text DynamicText(Clone)/BGText: P1 FAULT!!!", run.Show());
            // eulerAngles.z lies in [0, 360), so a hand turned to -30° reads 330. Above 270 means
            // it turned toward the opposite side from the P1 point in MatchTests, where it is
            // above 30.
            Assert.True(GameObject.Find("Referee").transform.Find("Hand").localRotation.eulerAngles.z > 270f);
            // The serve marker moves to x = 12, mirroring P1's serve at -12.
            Assert.Equal(12f, GameObject.Find("BallServeAlert").transform.position.x);
            float lowest = 1f;
            // Samples P2's scoreboard text alpha every 0.05 s for 0.5 s. lowest starts at 1, so
            // the assertion below holds only if some sample caught the text fully faded.
            for (int i = 0; i < 10; i++) { run.Do("wait 0.05"); lowest = Mathf.Min(lowest, GameObject.Find("P2Scoreboard").GetComponentInChildren<Text>().color.a); }
            Assert.Equal(0f, lowest);
        }

        [Fact]
        public void ABallAboveTheViewIsOutOfBoundsAndTheOtherSideServes()
        {
            using var run = Stage(p1: "Kai");
            Bump(run);
            run.Do("wait 1.5");
            // Waits 2.5 s after the set, long enough for the ball to rise above the view.
            run.Tap(0, "Set", 2.5f);
            Assert.True(GameManager.Instance.BallScript.BallOut);
            Assert.Contains("text DynamicText(Clone)/BGText: P1 Out of Bounds!", run.Show());
            Assert.Equal(12f, GameObject.Find("BallServeAlert").transform.position.x);
            // An out-of-bounds call gives no point: the score stays 0–0.
            Assert.Equal(0, GameManager.P1TeamScore + GameManager.P2TeamScore);
            Assert.DoesNotContain("Exception", run.Output);
        }

        [Fact]
        public void TheClockCountsDownAlertsAndThePointAfterTimeEndsTheMatch()
        {
            // Bump alone spends 5.6 s (5.3 + 0.3), and the further 12.5 s wait runs the 12 s clock
            // to zero.
            using var run = Stage(timeLimit: 12);
            Bump(run);
            run.Do("wait 12.5");
            Assert.Equal("0", Text("Timer"));
            Assert.Contains("[sound] HalfTimeAlert", run.Output);
            Assert.Contains("[sound] QuarterTimeAlert", run.Output);
            // Splitting on the marker yields one more piece than it has matches. For example, 10
            // blips give 11 pieces. The range tolerates one blip more or less at the edges of the
            // window.
            int blips = run.Output.Split("[sound] TenSecBlip").Length - 1;
            Assert.InRange(blips, 9, 11);
            // The clock at zero does not end the match by itself: play continues until the point
            // in progress ends.
            Assert.Equal(GameStates.PLAY, GameManager.Instance.CurrentGameState);
            // P2 jumps, then holds right without releasing for 3 s, which ends the point and with
            // it the match.
            run.Do("press 1 Jump", "wait 0.3", "release 1 Jump", "press 1 MoveXAxis 1", "wait 3");
            Assert.Equal(GameStates.GAMEEND, GameManager.Instance.CurrentGameState);
        }

        [Fact]
        public void TheScoreLimitEndsTheMatchWithTheWinnersPortraitBannerAndRematchMenus()
        {
            using var run = Stage(scoreLimit: 1);
            Spike(run);
            run.Do("wait 1.5");
            Assert.Equal(GameStates.GAMEEND, GameManager.Instance.CurrentGameState);
            // Taken while the end banner still shows the winner heading and "GAME SET!".
            string ended = run.Show();
            Assert.Contains("text EndBanner/BannerText: THIS GAME'S WINNER", ended);
            Assert.Contains("text DynamicText(Clone)/BGText: GAME SET!", ended);
            // After 2 s more, the "GAME SET!" text is gone and the winner's portrait, name and
            // rematch menu are shown.
            run.Do("wait 2");
            string screen = run.Show();
            Assert.DoesNotContain("GAME SET!", screen);
            Assert.Contains("image GameEndMenu/WinnerImage: Rosa_Victory", screen);
            Assert.Contains("text EndBanner/BannerText: Rosa Almeida", screen);
            Assert.Contains("text Options/Rematch: > REMATCH", screen);
            // The portrait is tinted with P1's default colour.
            Assert.Equal(P(0).DefaultColor, GameObject.Find("WinnerImage").GetComponent<Image>().color);
            Assert.Equal(PlayerStates.WIN, P(0).CurrentState);
            Assert.Contains("[sound] MatchEndWhistle", run.Output);
        }

        [Fact]
        public void ABallOutAfterTimeAtEvenScoresIsADraw()
        {
            // The 2 s clock has run out before the ball goes out, and the score is still level.
            // Both players get the LOSE state and the banner reads "TOO BAD!".
            using var run = Stage(timeLimit: 2, p1: "Kai");
            Bump(run);
            run.Do("wait 1.5");
            run.Tap(0, "Set", 3);
            Assert.Equal(GameStates.GAMEEND, GameManager.Instance.CurrentGameState);
            Assert.Contains("text EndBanner/BannerText: TOO BAD!", run.Show());
            Assert.Equal(PlayerStates.LOSE, P(0).CurrentState);
            Assert.Equal(PlayerStates.LOSE, P(1).CurrentState);
        }

        [Fact]
        public void WithTheTwoPointRuleAPointAfterTimeNeedsATwoPointLead()
        {
            using (var run = Stage(scoreLimit: 1, timeLimit: 1, twoPoints: true))
            {
                Bump(run);
                // MoveXAxis is never released, so P1 keeps walking left while the bumped ball
                // falls on P1's side. P2's 1–0 lead meets the score limit and time is up, but the
                // lead is under two, so play goes on.
                run.Do("press 0 MoveXAxis -1", "wait 3");
                Assert.Equal(1, GameManager.P2TeamScore);
                Assert.Equal(GameStates.PLAY, GameManager.Instance.CurrentGameState);
            }
            // With the two-point rule, the first spike makes it 1–0 and the 5 s wait runs the 4 s
            // clock out. The second spike makes it 2–0, a two-point lead, which ends the match.
            using var twoUp = Stage(scoreLimit: 2, timeLimit: 4, twoPoints: true);
            Spike(twoUp);
            twoUp.Do("wait 5");
            Assert.Equal("0", Text("Timer"));
            // No wait is needed here: by now the next serve already hangs over P1's spawn.
            SpikeTheHangingServe(twoUp);
            twoUp.Do("wait 1.5");
            Assert.Equal(2, GameManager.P1TeamScore);
            Assert.Equal(GameStates.GAMEEND, GameManager.Instance.CurrentGameState);
        }

        [Fact]
        public void BothOnRematchReplaysAndEitherOnCharacterSelectGoesThere()
        {
            using var run = Stage(scoreLimit: 1);
            Spike(run);
            // The 3.5 s wait brings up the rematch menus. P1 submits, then cancels, which clears
            // P1's selection, and submits again.
            run.Do("wait 3.5");
            run.Tap(0, "UISubmit");
            run.Tap(0, "UICancel");
            Assert.False(GameObject.Find("P1Rematch").GetComponent<RematchManager>().isSelected);
            run.Tap(0, "UISubmit");
            // One downward press moves P2 to option 1, the character-select entry. Submitting
            // there sends both players through the loading screen to SelectScreen.
            run.Do("press 1 UIVertical -1", "wait 0.1", "release 1 UIVertical");
            Assert.Equal(1, GameObject.Find("P2Rematch").GetComponent<RematchManager>().CurrentOption);
            run.Tap(1, "UISubmit", 1.5f);
            Assert.Equal("LoadingScreen", Scene);
            Assert.Equal("SelectScreen", LoadScreenManager.sceneToLoad);
            run.Do("wait 3");
            Assert.Equal("SelectScreen", Scene);
        }

        [Fact]
        public void RematchReplaysTheStage()
        {
            using var run = Stage(scoreLimit: 1);
            Spike(run);
            run.Do("wait 3.5");
            run.Tap(0, "UISubmit");
            // Both players now have Rematch chosen. The 5 s wait covers the loading screen, and
            // the stage reloads in PREGAME.
            run.Tap(1, "UISubmit", 5);
            Assert.Contains("[scene] LoadingScreen", run.Output);
            Assert.Equal("MiamiBeach", Scene);
            Assert.Equal(GameStates.PREGAME, GameManager.Instance.CurrentGameState);
        }

        [Fact]
        public void PauseStopsTimeAndMusicAndStartResumes()
        {
            using var run = Stage();
            run.Do("wait 2");
            run.Tap(1, "Start");
            Assert.True(PauseManager.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("[music] Paused", run.Output);
            Assert.Equal("ResumeBtn", EventSystem.current.currentSelectedGameObject.name);
            // Time.timeScale is 0 while paused, so the serve countdown text must read the same
            // after the 1 s wait.
            float countdown = float.Parse(Text("Countdown"));
            run.Do("wait 1");
            Assert.Equal(countdown, float.Parse(Text("Countdown")));
            run.Tap(1, "Start");
            Assert.False(PauseManager.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            // A pause can also be left with UICancel, not only with Start.
            run.Tap(0, "Start");
            run.Tap(0, "UICancel");
            Assert.False(PauseManager.IsPaused);
        }

        [Theory]
        [InlineData(0, "MiamiBeach")]
        [InlineData(1, "SelectScreen")]
        [InlineData(2, "Title")]
        [InlineData(3, null)]
        public void EachPauseMenuExitWorks(int downs, string scene)
        {
            using var run = Stage();
            run.Do("wait 2");
            run.Tap(0, "Start");
            // The loop runs downs + 1 times, so case 0 still moves down once. Each press is
            // released and followed by 0.1 s, letting the axis return to zero before the next
            // press is read as a new move.
            for (int i = 0; i <= downs; i++) run.Do("press 0 UIVertical -1", "wait 0.1", "release 0 UIVertical", "wait 0.1");
            // The 4 s wait covers any scene load. The last case expects the host itself to stop
            // running.
            run.Tap(0, "UISubmit", 4);
            if (scene == null) Assert.False(run.Host.Running);
            else Assert.Equal(scene, Scene);
        }

        [Fact]
        public void TheStaminaBarShowsItsBandsAndFatigueWearsOff()
        {
            using var run = Stage();
            // After the Alpha2 key, P1's stamina bar shows "!!" in red.
            run.Do("key Alpha2", "wait 0.6");
            PlayerStaminaBar bar = P(0).GetComponentInChildren<PlayerStaminaBar>();
            Assert.Equal("!!", bar.GetComponentInChildren<Text>().text);
            Assert.Equal(Color.red, bar.transform.Find("Stamina").GetComponent<Image>().color);
            run.Do("wait 1.5");
            // An exact float comparison: 2.1 s after the key, fatigue must be exactly 3.5.
            Assert.Equal(4f - 0.5f, P(0).CurrentFatigue);
            run.Do("key Alpha1", "wait 0.6");
            Assert.Equal("!", bar.GetComponentInChildren<Text>().text);
            Assert.Equal(Color.yellow, bar.transform.Find("Stamina").GetComponent<Image>().color);
            // After 6 s more, fatigue is back to zero and the bar is hidden.
            run.Do("wait 6");
            Assert.Equal(0f, P(0).CurrentFatigue);
            Assert.False(bar.staminaBarVisible);
        }

        [Fact]
        public void PracticeHasNoClockAndNoEnd()
        {
            using var run = Stage(GameType.PRACTICE, scoreLimit: 1);
            Assert.Equal("∞", Text("Timer"));
            Spike(run);
            run.Do("wait 4");
            Assert.Equal("Practice Mode!", Text("TgtScore"));
            // Practice still counts points, but reaching the score limit of 1 does not end play.
            Assert.Equal(1, GameManager.P1TeamScore);
            Assert.Equal(GameStates.PLAY, GameManager.Instance.CurrentGameState);
        }
    }
}
