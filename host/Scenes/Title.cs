/*
 * Builds the whole title scene from code. One Canvas holds the controller buttons, the title art,
 * the prompts, the version label, every menu panel and a transparent fader. A TitleScreenManager,
 * created last, is given references to all of them. The menu buttons call back into that manager,
 * and the sound sliders call into the AudioManager fetched first.
 */
using System.Collections.Generic;
using LorreNex.FinalSpike;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.UI;

namespace FinalSpike.Host.Scenes
{
    /// <summary>
    /// The title scene: the title, the prompts and every menu that TitleScreenManager holds (the demo
    /// main menu offers Start and Quit).
    /// </summary>
    public static class Title
    {
        public static void Build()
        {
            AudioManager audio = Project.Common("TitleTheme");
            // This stays null until the manager is created at the end of Build. The button lambdas
            // capture this variable, not its current value, so they reach the manager when
            // clicked, as long as no click is handled before Build returns.
            TitleScreenManager manager = null;

            // The canvas is created with no parent and is the root that every other UI object here
            // hangs under.
            Transform canvas = Host.Build.UI("Canvas", null).AddComponent<Canvas>().transform;
            Shared.ControllerButtons(canvas);
            Transform titleContainer = Host.Build.UI("TitleContainer", canvas, 0, 200).transform;
            Image titleImage = Host.Build.Picture("TitleImage", titleContainer, "Images/Title/Title");
            Host.Build.UI("TitlePos", canvas, 0, 400);
            Host.Build.Group("Instruction Text", canvas, 1, 0, -300).gameObject.AddComponent<Text>().text = "PRESS ANY BUTTON";
            GameObject versionInfo = Host.Build.Label("VersionInfo", canvas, "", 800, -500).gameObject;
            versionInfo.AddComponent<CanvasGroup>();

            Transform titlePrompts = Host.Build.Group("TitlePrompts", canvas, 0, 0, -450).transform;
            Transform promptContainer = Host.Build.UI("Button Prompt Container_Horizontal", titlePrompts).transform;
            Shared.Prompt("SubmitPrompt", promptContainer, 0, -200, "UISubmit");
            Shared.Prompt("CancelPrompt", promptContainer, 0, 200, "UICancel");

            GameObject mainMenu = Menu("Main Menu", canvas);
            // Start does not begin a game; it switches to the game type panel built next, where
            // the mode is chosen.
            Host.Build.Button("StartBtn", mainMenu.transform, "START", 0, -100, () => manager.MenuSwitch(manager.gameTypeMenu));
            Host.Build.Button("QuitBtn", mainMenu.transform, "QUIT", 0, -200, () => manager.QuitGame());

            GameObject gameTypeMenu = Menu("Game Type Menu", canvas);
            // The mode is set before LoadSelectScreen is called, and the strings match the
            // GameType member names VS_SINGLES and PRACTICE.
            Host.Build.Button("LocalVsBtn", gameTypeMenu.transform, "LOCAL VS", 0, -100, () => { manager.SetGameType("VS_SINGLES"); manager.LoadSelectScreen(); });
            Host.Build.Button("PracticeBtn", gameTypeMenu.transform, "PRACTICE", 0, -200, () => { manager.SetGameType("PRACTICE"); manager.LoadSelectScreen(); });

            GameObject optionsMenu = Menu("Options Menu", canvas);
            Host.Build.Button("MatchSettingsBtn", optionsMenu.transform, "MATCH SETTINGS", 0, -100, () => manager.MenuSwitch(manager.matchSetMenu));
            Host.Build.Button("SoundSettingsBtn", optionsMenu.transform, "SOUND SETTINGS", 0, -200, () => manager.MenuSwitch(manager.soundMenu));
            Host.Build.Button("ControlsBtn", optionsMenu.transform, "CONTROLS", 0, -300, () => manager.MenuSwitch(manager.controlsMenu));

            GameObject matchMenu = Menu("Match Settings Menu", canvas);
            Dropdown points = Choice("MatchPointDropdown", matchMenu.transform, -100, "11", "15", "21", "25");
            Dropdown timer = Choice("MatchTimerDropdown", matchMenu.transform, -200, "120", "180", "300", "∞");
            Toggle shake = Host.Build.UI("CamShakeToggle", matchMenu.transform, 0, -300).AddComponent<Toggle>();
            Toggle twoPoints = Host.Build.UI("TwoPointsToggle", matchMenu.transform, 0, -400).AddComponent<Toggle>();
            Host.Build.Button("SaveBtn", matchMenu.transform, "SAVE", 0, -500, () => manager.SaveMatchSettings());
            Host.Build.Button("DefaultBtn", matchMenu.transform, "DEFAULT", 0, -600, () => manager.ResetOptionsToDefault());

            GameObject controlsMenu = Menu("Controls Menu", canvas);
            // Closing the control mapper returns to the options menu, not to the main menu.
            controlsMenu.AddComponent<ControlMapper>().ScreenClosedEvent += () => manager.MenuSwitch(manager.optionsMenu);

            GameObject soundMenu = Menu("Sound Settings Menu", canvas);
            // Each slider forwards every change straight to an AudioManager tuning method, and it
            // is also handed to the AudioManager through Host.Build.Set under the named fields.
            Slider music = Volume("MusicSlider", soundMenu.transform, -100, audio.TuneMusic);
            Slider sfx = Volume("SFXSlider", soundMenu.transform, -200, audio.TuneSFX);
            Host.Build.Set(audio, "musicVolumeSlider", music);
            Host.Build.Set(audio, "sfxVolumeSlider", sfx);
            Host.Build.Button("SaveBtn", soundMenu.transform, "SAVE", 0, -300, () => PlayerPrefs_FSpike.instance.SaveAudioPrefs());
            Host.Build.Button("DefaultBtn", soundMenu.transform, "DEFAULT", 0, -400, () => PlayerPrefs_FSpike.instance.DefaultAudioPrefs());

            GameObject creditsMenu = Menu("Credits Menu", canvas);
            Host.Build.Label("CreditsPage", creditsMenu.transform, "CREDITS").gameObject.AddComponent<CreditsPageScroll>();

            // Built after every menu, the fader is the canvas's last child, so Unity UI draws it
            // over them all; alpha 0 keeps it invisible until its color changes.
            Image fader = Host.Build.Picture("Fader", canvas);
            fader.color = new Color(0, 0, 0, 0);

            // Created last so that every panel, control and image it is given already exists; from
            // here on, the button lambdas above resolve to this instance.
            manager = Host.Build.Obj("TitleScreenManager").AddComponent<TitleScreenManager>().With(m =>
            {
                m.mainMenu = mainMenu;
                m.gameTypeMenu = gameTypeMenu;
                m.optionsMenu = optionsMenu;
                m.matchSetMenu = matchMenu;
                m.controlsMenu = controlsMenu;
                m.soundMenu = soundMenu;
                m.creditsMenu = creditsMenu;
                m.versionInfo = versionInfo;
                m.titleImage = titleImage;
                m.fader = fader;
                m.matchPointDropdownMenu = points;
                m.matchTimerDropdownMenu = timer;
                m.camShakeToggle = shake;
                m.twoPointsToggle = twoPoints;
            });
        }

        /// <summary>
        /// A menu is a plain UI object under the canvas with a CanvasGroup, which lets the alpha
        /// and interactivity of all its children be set together.
        /// </summary>
        static GameObject Menu(string name, Transform canvas)
        {
            GameObject menu = Host.Build.UI(name, canvas);
            menu.AddComponent<CanvasGroup>();
            return menu;
        }

        /// <summary>
        /// The caption starts on the first option, and every option, including the first, is added
        /// in order, so at least one option must be passed. For example, MatchPointDropdown lists
        /// 11, 15, 21 and 25 and shows 11.
        /// </summary>
        static Dropdown Choice(string name, Transform parent, float y, params string[] options)
        {
            GameObject go = Host.Build.UI(name, parent, 0, y);
            Dropdown dropdown = go.AddComponent<Dropdown>();
            dropdown.captionText = Host.Build.Label("Label", go.transform, options[0]);
            foreach (string option in options) dropdown.options.Add(new Dropdown.OptionData(option));
            go.AddComponent<UIButtonSoundEvent>();
            return dropdown;
        }

        /// <summary>
        /// The range is whole numbers from -80 to 20, and the listener passes each new value to
        /// tune, so dragging to -10 calls tune(-10).
        /// </summary>
        static Slider Volume(string name, Transform parent, float y, System.Action<float> tune)
        {
            GameObject go = Host.Build.UI(name, parent, 0, y);
            go.AddComponent<UIButtonSoundEvent>();
            Slider slider = go.AddComponent<Slider>().With(s => { s.minValue = -80f; s.maxValue = 20f; s.wholeNumbers = true; });
            slider.onValueChanged.AddListener(v => tune(v));
            return slider;
        }
    }
}
