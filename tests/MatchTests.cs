/*
 * Checks the start of a match: the Start confirmations, the serve countdown and the hanging ball,
 * player movement states, and a spiked serve that scores. Each test drives a fresh GameRun stage
 * through host commands. Confirm and ServeAndSpike script the timing, with the spike landing 4.9 s
 * after both Start presses (0.1 + 1.2 + 3.6).
 */
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace FinalSpike.Tests
{
    public class MatchTests
    {
        // Both players confirm; the first serve hangs over P1's side about 4.6 s later.
        static void Confirm(GameRun run, bool both = true)
        {
            run.Do("press 0 Start");
            if (both) run.Do("press 1 Start");
            // Releasing both Start buttons is harmless when only P1 pressed one. The extra 1.2 s
            // brings the countdown to its first value.
            run.Do("wait 0.1", "release 0 Start", "release 1 Start", "wait 1.2");
        }

        static void ServeAndSpike(GameRun run, int player = 0)
        {
            run.Do("wait 3.6");
            // The player jumps and presses Spike 0.06 s later, while airborne, holding it 0.1 s.
            run.Do($"press {player} Jump", "wait 0.06", $"press {player} Spike", "wait 0.1", $"release {player} Spike", $"release {player} Jump");
        }

        static PlayerInput_State P(int id) => (id == 0 ? GameManager.Instance.P1 : GameManager.Instance.P2).GetComponent<PlayerInput_State>();
        static PhysicsObject_Raycast Body(int id) => P(id).GetComponent<PhysicsObject_Raycast>();
        static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

        [Fact]
        public void StartTogglesConfirmationsAndBothStartPlay()
        {
            using var run = GameRun.Stage(timeLimit: 120);
            run.Do("wait 0.1");
            Assert.Equal("120", Text("Timer"));
            // The first tap confirms P1, the second withdraws the confirmation so P1Conf
            // disappears, and the third confirms again.
            run.Tap(0, "Start");
            run.Tap(0, "Start");
            Assert.Null(GameObject.Find("P1Conf"));
            run.Tap(0, "Start");
            Assert.NotNull(GameObject.Find("P1Conf"));
            Assert.Equal(GameStates.PREGAME, GameManager.Instance.CurrentGameState);
            // The 1.2 s after P2's confirmation is long enough for the state to reach PLAY and the
            // battle music to start.
            run.Tap(1, "Start", 1.2f);
            Assert.Equal(GameStates.PLAY, GameManager.Instance.CurrentGameState);
            Assert.Contains("[music] Playing BattleTheme", run.Output);
        }

        [Fact]
        public void TheServeCountsDownThenTheBallHangsOverTheServerWithTheServeLine()
        {
            using var run = GameRun.Stage();
            Confirm(run);
            Assert.Equal("3", Text("Countdown"));
            // Only x is compared, so the y and z in the vector play no part.
            Assert.Equal(new Vector3(-12, -8.5f, 0).x, GameObject.Find("BallServeAlert").transform.position.x);
            run.Do("wait 3.5");
            // One CursorMove sound for each countdown step, 3, 2 and 1. Split gives one more piece
            // than it has matches.
            Assert.Equal(3, run.Output.Split("[sound] CursorMove").Length - 1);
            Assert.Equal(new Vector3(-12, 0, 0), GameManager.Instance.Ball.transform.position);
            run.Do("wait 1");
            // The ball is still at the same spot 1 s later, so the serve hangs rather than falls.
            Assert.Equal(new Vector3(-12, 0, 0), GameManager.Instance.Ball.transform.position);
            Assert.Equal(1f, GameObject.Find("P1ServeLine").transform.Find("Arrow/Canvas/TextBox").GetComponent<CanvasGroup>().alpha, 3);
        }

        [Fact]
        public void PlayersRunJumpShortHopCrouchSlideAndFastFall()
        {
            using var run = GameRun.Stage();
            run.Do("press 0 MoveXAxis -1", "wait 0.2");
            Assert.Equal(PlayerStates.RUNNING, P(0).CurrentState);
            Assert.True(GameManager.Instance.P1.transform.position.x < -13.5f);
            Assert.Equal(-1, P(0).GetComponent<RaycastController>().collisionsInfo.facingDir);
            run.Do("release 0 MoveXAxis", "press 0 Jump");
            // PeakOf samples the height 60 times, 0.02 s apart, covering 1.2 s of the full jump.
            float fullJumpTop = PeakOf(run, 0);
            // A short hop holds Jump only 0.06 s, and its peak must be more than 2 units lower.
            run.Do("release 0 Jump", "wait 0.5", "press 0 Jump", "wait 0.06", "release 0 Jump");
            Assert.True(PeakOf(run, 0) < fullJumpTop - 2f);
            run.Do("press 0 Crouch", "wait 0.1");
            Assert.Equal(PlayerStates.CROUCHING, P(0).CurrentState);
            // Pressing Jump while crouched turns the crouch into a slide. Jumping out of the slide
            // plays the SuperJump sound.
            run.Do("press 0 Jump", "wait 0.06");
            Assert.Equal(PlayerStates.SLIDING, P(0).CurrentState);
            run.Do("release 0 Jump", "release 0 Crouch", "wait 0.1", "press 0 Jump", "wait 0.1");
            Assert.Equal(PlayerStates.JUMPING, P(0).CurrentState);
            Assert.Contains("[sound] SuperJump", run.Output);
            run.Do("release 0 Jump", "press 0 Crouch", "wait 0.04");
            Assert.Equal(PlayerStates.FASTFALLING, P(0).CurrentState);
            // A fast fall drops at 50 units per second or more, with no sideways speed.
            Assert.True(Body(0).CurrentVelocity.y <= -50f && Body(0).CurrentVelocity.x == 0f);
            run.Do("release 0 Crouch", "wait 0.5");
            Assert.Equal(PlayerStates.IDLE, P(0).CurrentState);
            Assert.Contains("[sound] GroundSlide", run.Output);
        }

        static float PeakOf(GameRun run, int id)
        {
            // Starting at float.MinValue lets the first sample always replace it.
            float peak = float.MinValue;
            for (int i = 0; i < 60; i++)
            {
                run.Do("wait 0.02");
                peak = Mathf.Max(peak, (id == 0 ? GameManager.Instance.P1 : GameManager.Instance.P2).transform.position.y);
            }
            return peak;
        }

        [Fact]
        public void ASpikedServeCrossesTheNetScoresAndTheScorerServesNext()
        {
            using var run = GameRun.Stage();
            Confirm(run);
            ServeAndSpike(run);
            Assert.Equal(BallStates.SPIKED, GameManager.Instance.BallScript.CurrentState);
            Assert.Contains("[sound] BallSpike", run.Output);
            run.Do("wait 0.8");
            Transform crowd = GameObject.Find("Spectators").transform;
            float highest = 0f;
            // After 0.8 s, the spectators' local heights are sampled 35 times, 0.02 s apart,
            // covering 0.7 s. Any height above 0.2 shows the crowd jumping after the point.
            for (int i = 0; i < 35; i++)
            {
                run.Do("wait 0.02");
                foreach (Transform spectator in crowd) highest = Mathf.Max(highest, spectator.localPosition.y);
            }
            Assert.True(highest > 0.2f);
            Assert.Equal(1, GameManager.P1TeamScore);
            Assert.Equal(0, GameManager.P2TeamScore);
            Assert.Contains("[sound] Cheer", run.Output);
            Assert.Contains("[sound] BallGroundHit_Hard", run.Output);
            // A P1 point turns the referee's hand above 30°, while a P2 point turns it above 270°.
            Assert.True(GameObject.Find("Referee").transform.Find("Hand").localRotation.eulerAngles.z > 30f);
            // The scorer serves next, so the serve marker moves to P1's spawn x.
            Assert.Equal(GameObject.Find("P1Spawn").transform.position.x, GameObject.Find("BallServeAlert").transform.position.x);
        }
    }
}
