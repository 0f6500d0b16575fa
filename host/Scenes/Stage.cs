using System;
using System.Collections.Generic;
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

namespace FinalSpike.Host.Scenes
{
    /// <summary>
    /// A stage: the court (ground top at y -9, net at x 0 up to y -1, ball walls at x -25.5 and
    /// 25.5), the cameras, the HUD, the crowd, the referee, the stage's own life, its level manager
    /// and the game manager.
    /// </summary>
    public static class Stage
    {
        public static Action Builder<T>(bool evening) where T : LevelManager
        {
            return () => Build<T>(evening);
        }

        static void Build<T>(bool evening) where T : LevelManager
        {
            AudioManager audio = Project.Common("BattleTheme");
            audio.playMusicOnAwake = false;

            GameObject camera = Host.Build.Obj("Main Camera", null, 0, 0, -10);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographicSize = 15f;
            GameObject effects = Host.Build.Obj("EffectsCamera", null, 0, 0, -10);
            effects.tag = "EffectsCamera";
            effects.AddComponent<Camera>().With(c => { c.orthographicSize = 15f; c.enabled = false; });
            effects.AddComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile();
            effects.AddComponent<CameraShake>().With(s => { s.hitstopDuration = 0.15f; s.shakeDuration = 0.3f; });

            Box("Ground", 12, 0, -10, 60, 2);
            Box("Net", 11, 0, -5, 0.5f, 8).tag = "Net";
            Box("LeftSide_Ball", 11, -25.5f, 20, 1, 80);
            Box("RightSide_Ball", 11, 25.5f, 20, 1, 80);
            Host.Build.Obj("P1Spawn", null, -12, -7.5f);
            Host.Build.Obj("P2Spawn", null, 12, -7.5f);
            ServeLine("P1ServeLine", -12);
            ServeLine("P2ServeLine", 12);
            Scoreboard("P1Scoreboard", -18);
            Scoreboard("P2Scoreboard", 18);

            GameObject spectators = Host.Build.Obj("Spectators", null, 0, -4);
            for (int i = 0; i < 6; i++)
                Host.Build.Obj("Spectator" + i, spectators.transform, -20 + 8 * i, 0).AddComponent<SpectatorScript>();
            GameObject referee = Host.Build.Obj("Referee", null, 0, 2);
            referee.AddComponent<RefScript>().hand = Host.Build.Obj("Hand", referee.transform, 0, 1).transform;

            Life(evening);
            Hud();

            GameObject level = Host.Build.Obj("LevelManager");
            var sand = new Gradient();
            sand.SetKeys(new[] { new GradientColorKey(new Color(0.93f, 0.84f, 0.6f), 0), new GradientColorKey(new Color(0.8f, 0.68f, 0.45f), 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
            level.AddComponent<T>().With(l =>
            {
                l.sandColorGradient = sand;
                l.ballColor = evening ? new Color(1f, 0.85f, 0.4f) : Color.white;
                l.footstepSounds = new List<AudioClip>();
                Host.Build.Set(l, "cheerDelay", 1f);
            });

            Host.Build.Obj("GameManager").AddComponent<GameManager>();
        }

        static GameObject Box(string name, int layer, float x, float y, float width, float height)
        {
            GameObject go = Host.Build.Obj(name, null, x, y);
            go.layer = layer;
            go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
            return go;
        }

        static void ServeLine(string name, float x)
        {
            GameObject line = Host.Build.Obj(name, null, x, -9);
            GameObject arrow = Host.Build.Obj("Arrow", line.transform, 0, 1);
            arrow.AddComponent<SpriteRenderer>();
            GameObject canvas = Host.Build.UI("Canvas", arrow.transform);
            GameObject box = Host.Build.Group("TextBox", canvas.transform, 0).gameObject;
            Host.Build.Label("Text", box.transform, "SERVE HERE");
            line.AddComponent<ServeLineScript>();
        }

        static void Scoreboard(string name, float x)
        {
            GameObject board = Host.Build.Obj(name, null, x, 10);
            GameObject canvas = Host.Build.UI("Canvas", board.transform);
            canvas.AddComponent<Canvas>();
            Host.Build.Label("Score", canvas.transform, "0");
            board.AddComponent<ScoreboardScript>();
        }

        // Clouds, boats, waves, water reflections, the sun and the stars.
        static void Life(bool evening)
        {
            Host.Build.Obj("CloudSpawner", null, -30, 10).AddComponent<CloudSpawnerScript>().With(c =>
            {
                c.spawnDelay = 4f;
                c.verticalOffsetRange = new Vector2(-2, 2);
                c.cloudSpeed = 6f;
            });
            GameObject water = Host.Build.Obj("Water", null, 0, 0);
            water.AddComponent<SpriteRenderer>();
            for (int i = 0; i < 2; i++)
            {
                GameObject boat = Host.Build.Obj("Boat" + i, water.transform, -10 + 20 * i, 1);
                foreach (string part in new[] { "Sail", "Mast", "Body" }) Host.Build.Obj(part, boat.transform).AddComponent<SpriteRenderer>();
                boat.AddComponent<BoatScript>().With(b =>
                {
                    b.mastColors = new Gradient();
                    b.sailColors = new Gradient();
                    b.bodyColors = new Gradient();
                });
            }
            GameObject waves = Host.Build.Obj("WaveSpawner", water.transform, 0, -1);
            waves.AddComponent<SpriteRenderer>().color = new Color(0.7f, 0.9f, 1f);
            waves.AddComponent<WaveSpawnerScript>().With(w =>
            {
                w.waterTransform = water.transform;
                w.wavePrefab = Resources.Load<GameObject>("Prefabs/Game Objects/WaveRipple");
                w.waveYOffset = 0.05f;
            });
            GameObject reflections = Host.Build.Obj("WaterReflections", water.transform, -20, 0.5f);
            WaterReflectionSpawnerScript spawner = reflections.AddComponent<WaterReflectionSpawnerScript>();
            Host.Build.Set(spawner, "numReflections", 5);
            Host.Build.Set(spawner, "xOffset", 10f);
            Host.Build.Set(spawner, "yOffset", 0.5f);
            Host.Build.Obj("Sun", null, 15, 12).AddComponent<SunScript>();
            if (!evening) return;
            for (int i = 0; i < 3; i++)
            {
                GameObject star = Host.Build.Obj("Star" + i, null, -15 + 15 * i, 13);
                star.AddComponent<Animator>();
                star.AddComponent<StarScript>();
            }
        }

        static void Hud()
        {
            Transform canvas = Host.Build.UI("Canvas", null).AddComponent<Canvas>().transform;
            Transform hud = Host.Build.Group("GameHUD", canvas, 0).transform;
            Host.Build.Label("Timer", hud, "", 0, 480);
            Host.Build.Label("TgtScore", hud, "", 0, 430);
            Image marker = Host.Build.Picture("ContactMarker", hud);
            marker.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            Host.Build.Picture("ScoringCharacter", marker.transform);
            Image tracker = Host.Build.Picture("BallTracker", hud, null, 0, 500);
            Host.Build.Picture("BallImg", tracker.transform);

            GameObject endMenu = Host.Build.Group("GameEndMenu", hud, 0).gameObject;
            Host.Build.Picture("WinnerImage", endMenu.transform);
            for (int id = 0; id < 2; id++)
            {
                GameObject menu = Host.Build.Group("P" + (id + 1) + "Rematch", endMenu.transform, 0, id == 0 ? -600 : 600, -200).gameObject;
                Transform options = Host.Build.UI("Options", menu.transform).transform;
                Text[] texts =
                {
                    Host.Build.Label("Rematch", options, "REMATCH", 0, 0),
                    Host.Build.Label("CharaSelect", options, "CHARACTER SELECT", 0, -60),
                    Host.Build.Label("Title", options, "TITLE", 0, -120),
                };
                menu.AddComponent<RematchManager>().With(r => { r.playerID = id; r.optionTexts = texts; });
            }
            GameObject banner = Host.Build.Picture("EndBanner", hud, null, 0, 300).gameObject;
            banner.AddComponent<CanvasGroup>().alpha = 0f;
            Host.Build.Label("BannerText", banner.transform, "");
            banner.AddComponent<BannerScript>();

            GameObject alert = Host.Build.Group("BallServeAlert", canvas, 0).gameObject;
            Host.Build.Label("Countdown", alert.transform, "");
            alert.AddComponent<BallServeAlertScript>();

            Host.Build.Group("Instructions", canvas, 1, 0, 100).gameObject.AddComponent<Text>().text = "PRESS START WHEN READY";
            Transform confirmations = Host.Build.Group("Confirmations", canvas, 1, 0, 0).transform;
            Host.Build.Label("P1Conf", confirmations, "P1 READY!", -400, 0);
            Host.Build.Label("P2Conf", confirmations, "P2 READY!", 400, 0);

            GameObject pauseMenu = Host.Build.UI("PauseMenu", canvas);
            Host.Build.Button("ResumeBtn", pauseMenu.transform, "RESUME", 0, 100, () => PauseManager.instance.StopPause());
            Host.Build.Button("RestartBtn", pauseMenu.transform, "RESTART", 0, 0, () => GameManager.Instance.RestartGame());
            Host.Build.Button("CharaSelectBtn", pauseMenu.transform, "CHARACTER SELECT", 0, -100, () => GameManager.Instance.ReturnToCharaSelect());
            Host.Build.Button("TitleBtn", pauseMenu.transform, "TITLE", 0, -200, () => GameManager.Instance.ReturnToTitle());
            Host.Build.Button("QuitBtn", pauseMenu.transform, "QUIT", 0, -300, () => GameManager.Instance.QuitGame());
            Host.Build.Obj("PauseManager").AddComponent<PauseManager>().pauseMenu = pauseMenu;

            Host.Build.Group("Fader", canvas, 0);
        }
    }
}
