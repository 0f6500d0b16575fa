using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace FinalSpike.Host
{
    /// <summary>
    /// The project settings: input actions and key layout, the pad, layers and collision matrix, the
    /// audio mixer, the prefabs and the scenes.
    /// </summary>
    public static class Project
    {
        public static readonly Guid PadGuid = new Guid("19002b3d-4e6f-4c5a-9a1b-7c3e2d1f0a55");

        // Element ids of the pad in ControllerLookupTable.json.
        public static readonly Dictionary<string, int> PadElements = new Dictionary<string, int>
        {
            { "MoveXAxis", 8 }, { "Jump", 0 }, { "Crouch", 4 }, { "Spike", 2 }, { "Set", 3 }, { "Start", 7 },
            { "UIHorizontal", 8 }, { "UIVertical", 9 }, { "UISubmit", 0 }, { "UICancel", 1 },
        };

        static readonly (string action, KeyCode p1, KeyCode p2, KeyCode p1Neg, KeyCode p2Neg)[] keys =
        {
            ("MoveXAxis", KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow),
            ("Jump", KeyCode.W, KeyCode.UpArrow, KeyCode.None, KeyCode.None),
            ("Crouch", KeyCode.S, KeyCode.DownArrow, KeyCode.None, KeyCode.None),
            ("Spike", KeyCode.F, KeyCode.K, KeyCode.None, KeyCode.None),
            ("Set", KeyCode.G, KeyCode.L, KeyCode.None, KeyCode.None),
            ("Start", KeyCode.Return, KeyCode.Backspace, KeyCode.None, KeyCode.None),
            ("UIHorizontal", KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow),
            ("UIVertical", KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow),
            ("UISubmit", KeyCode.F, KeyCode.K, KeyCode.None, KeyCode.None),
            ("UICancel", KeyCode.G, KeyCode.L, KeyCode.None, KeyCode.None),
        };

        public static AudioMixer Mixer { get; private set; }
        public static AudioMixerSnapshot NormalSnapshot { get; private set; }
        public static AudioMixerSnapshot PausedSnapshot { get; private set; }

        static bool configured;

        public static void Configure()
        {
            if (configured) return;
            configured = true;

            ReInput.mapping.AddCategory("Player", true);
            ReInput.mapping.AddCategory("UI", false);
            ReInput.mapping.AddAction("MoveXAxis", "Move", "Player", InputActionType.Axis);
            ReInput.mapping.AddAction("Jump", "Jump", "Player", InputActionType.Button);
            ReInput.mapping.AddAction("Crouch", "Crouch", "Player", InputActionType.Button);
            ReInput.mapping.AddAction("Spike", "Spike", "Player", InputActionType.Button);
            ReInput.mapping.AddAction("Set", "Set", "Player", InputActionType.Button);
            ReInput.mapping.AddAction("Start", "Start", "Player", InputActionType.Button);
            ReInput.mapping.AddAction("UIHorizontal", "Horizontal", "UI", InputActionType.Axis);
            ReInput.mapping.AddAction("UIVertical", "Vertical", "UI", InputActionType.Axis);
            ReInput.mapping.AddAction("UISubmit", "Submit", "UI", InputActionType.Button);
            ReInput.mapping.AddAction("UICancel", "Cancel", "UI", InputActionType.Button);
            foreach (var k in keys)
            {
                ReInput.players.GetPlayer(0).controllers.maps.MapKey(k.action, k.p1);
                ReInput.players.GetPlayer(1).controllers.maps.MapKey(k.action, k.p2);
                if (k.p1Neg == KeyCode.None) continue;
                ReInput.players.GetPlayer(0).controllers.maps.MapKey(k.action, k.p1Neg, Pole.Negative);
                ReInput.players.GetPlayer(1).controllers.maps.MapKey(k.action, k.p2Neg, Pole.Negative);
            }

            // Layers: 10 ball, 11 net and ball walls, 12 ground, 13 P1, 14 P2, 15 ball after P2's
            // spike, 16 ball after P1's spike, 5 select boxes.
            for (int a = 0; a < 32; a++)
                for (int b = 0; b < 32; b++)
                    Physics2D.IgnoreLayerCollision(a, b, true);
            foreach (var (a, b) in new[] { (10, 11), (10, 12), (10, 13), (10, 14), (15, 11), (15, 12), (15, 13), (16, 11), (16, 12), (16, 14), (13, 11), (13, 12), (14, 11), (14, 12) })
                Physics2D.IgnoreLayerCollision(a, b, false);

            Mixer = new AudioMixer(new[] { "MusicVolume", "SFXVolume" }, new[] { "Master", "Music", "SFX" }) { name = "MainMixer" };
            NormalSnapshot = Mixer.AddSnapshot("Normal");
            PausedSnapshot = Mixer.AddSnapshot("Paused");

            Prefabs.Register();
            SceneManager.RegisterScene("Title", Scenes.Title.Build);
            SceneManager.RegisterScene("LoadingScreen", Scenes.LoadingScreen.Build);
            SceneManager.RegisterScene("SelectScreen", Scenes.SelectScreen.Build);
            SceneManager.RegisterScene("FteliaBeach", Scenes.Stage.Builder<LorreNex.FinalSpike.LevelManager_FteliaBeach>(false));
            SceneManager.RegisterScene("MiamiBeach", Scenes.Stage.Builder<LorreNex.FinalSpike.LevelManager_MiamiBeach>(false));
            SceneManager.RegisterScene("MiamiBeachEvening", Scenes.Stage.Builder<LorreNex.FinalSpike.LevelManager_MiamiBeachEvening>(true));
            SceneManager.RegisterScene("Basics", Scenes.Examples.Basics);
            SceneManager.RegisterScene("Sequences", Scenes.Examples.Sequences);
            SceneManager.RegisterScene("OdaibaBeach", Scenes.Stage.Builder<LorreNex.FinalSpike.LevelManager_OdaibaBeach>(false));
        }

        /// <summary>
        /// The objects every game scene starts with, in the scripts' execution order.
        /// </summary>
        public static AudioManager Common(string music, string eventSystemName = "EventSystem")
        {
            Build.Obj("ControllerManager").AddComponent<ControllerManager>();
            Build.Obj("PlayerPrefs").AddComponent<PlayerPrefs_FSpike>();
            GameObject audio = Build.Obj("AudioManager");
            Build.Obj("SFX", audio.transform);
            Build.Obj("Music", audio.transform);
            AudioManager manager = audio.AddComponent<AudioManager>().With(m =>
            {
                m.mixer = Mixer;
                m.normalSnapshot = NormalSnapshot;
                m.pausedSnapshot = PausedSnapshot;
                m.playMusicOnAwake = true;
                m.fadeMusicOnPlay = true;
                m.loopingAudio = new IntroloopAudio { name = music };
            });
            Build.Obj(eventSystemName).AddComponent<EventSystem>();
            return manager;
        }
    }
}
