/*
 * Runs one game host in-process against a private temp copy of the StreamingAssets files, with
 * Console.Out redirected into a StringWriter so tests can search everything the host prints. The
 * optional prepareData hook edits that copy before the host is built, and Dispose restores the
 * console and deletes the copy. Console.Out and the static game state are process-wide, which is
 * why the assembly turns off xunit's parallel test runs.
 */
using System;
using System.IO;
using FinalSpike.Host;
using LorreNex.FinalSpike;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FinalSpike.Tests
{
    /// <summary>
    /// One run of the host in this process, on a fresh copy of the streaming assets, with its output
    /// captured.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        /// <summary>
        /// Captured when the field is initialised, before the constructor calls SetOut, so Dispose
        /// restores the real console and not the redirect.
        /// </summary>
        readonly TextWriter original = Console.Out;
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "finalspike-" + Guid.NewGuid().ToString("N"));
        public readonly GameHost Host;

        public GameRun(string scene, Action<string> prepareData = null)
        {
            Directory.CreateDirectory(DataDir);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "StreamingAssets")))
                File.Copy(file, Path.Combine(DataDir, Path.GetFileName(file)));
            prepareData?.Invoke(DataDir);
            // Redirected before the host is constructed, so output from its construction and the
            // first scene load is captured too.
            Console.SetOut(output);
            Host = new GameHost(DataDir);
            Host.Load(scene);
        }

        /// <summary>
        /// A stage with the given match settings, P1's character (or the default pair) and game type.
        /// </summary>
        public static GameRun Stage(GameType type = GameType.VS_SINGLES, int scoreLimit = 21, int timeLimit = 300, bool twoPoints = false, string p1 = null)
        {
            GameManager.CurrentGameType = type;
            SelectScreenManager.ChosenCharas = p1 == null ? null : new[] { p1, "Marc" };
            SelectScreenManager.CharaColors = new[] { "Color1", "Color1" };
            // Doubled braces give literal JSON braces. For example, scoreLimit 1 and timeLimit 12
            // write {"ScoreLimit": 1, "TimeLimit": 12, "CamShakeEnabled": true, "TwoPointsRule":
            // false}.
            return new GameRun("MiamiBeach", dir => File.WriteAllText(Path.Combine(dir, "MatchSettings.json"), FormattableString.Invariant(
                $"{{\"ScoreLimit\": {scoreLimit}, \"TimeLimit\": {timeLimit}, \"CamShakeEnabled\": true, \"TwoPointsRule\": {(twoPoints ? "true" : "false")}}}")));
        }

        public string Output => output.ToString();

        /// <summary>
        /// Output written since the given length of it.
        /// </summary>
        public string Since(int mark) => Output.Substring(mark);

        public void Do(params string[] commands)
        {
            foreach (string command in commands) Host.Execute(command);
        }

        public void Tap(int player, string action, float wait = 0.1f)
        {
            // Holds the action for 0.1 s, releases it, then waits. Invariant formatting keeps a
            // wait of 0.5 as "0.5" rather than "0,5" under cultures that use a comma for decimals.
            Do($"press {player} {action}", "wait 0.1", $"release {player} {action}", FormattableString.Invariant($"wait {wait}"));
        }

        public string Show()
        {
            int mark = Output.Length;
            Do("show");
            return Since(mark);
        }

        public static GameObject Find(string name) => GameObject.Find(name);

        public void Dispose()
        {
            Console.SetOut(original);
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
