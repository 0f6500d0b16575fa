/*
 * Runs the title screen. An opening tween slams the title in, and then a button press from either
 * player brings in the main menu. After that, button handlers and cancel input move between
 * submenus through sliding DOTween sequences. Menu and state are tracked in separate pairs:
 * currentMenu and previousMenu change as soon as MenuSwitch starts, while currentState and
 * previousState change only when a switch sequence ends, by mapping the menu's GameObject name to
 * a TitleScreenStates value. Rewired "UI" maps are turned off while a switch animates and back on
 * afterwards. Match settings live in a JSON file in the streaming assets folder; they are pushed
 * into dropdowns and toggles at Awake and written back by SaveMatchSettings.
 */
using DG.Tweening;
using Rewired;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired.UI.ControlMapper;
using UnityEngine.EventSystems;

namespace LorreNex.FinalSpike
{
    public class TitleScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it points at the most recently awakened instance.
        /// </summary>
        public static TitleScreenManager Instance;
        /// <summary>
        /// Picks the main-menu intro that Update plays. True animates StartBtn and QuitBtn; false
        /// animates StartBtn, OptionsBtn and CreditsBtn. Being static, it keeps its value across
        /// scene loads.
        /// </summary>
        public static bool DemoMode = true;

        public TitleScreenStates CurrentState
        {
            get
            {
                return currentState;
            }
        }

        public TitleScreenStates PreviousState
        {
            get
            {
                return previousState;
            }
        }

        /// <summary>
        /// Changed only through SetCurrentState, which records the old value in previousState
        /// first.
        /// </summary>
        [SerializeField]
        private TitleScreenStates currentState;
        [SerializeField]
        private TitleScreenStates previousState;

        /// <summary>
        /// SwitchSequenceComplete and RefreshPrompt compare these objects by GameObject name ("Main
        /// Menu", "Options Menu" and so on), so renaming one in the scene stops its state from
        /// being set.
        /// </summary>
        public GameObject mainMenu;
        public GameObject gameTypeMenu;
        public GameObject optionsMenu;
        public GameObject matchSetMenu;
        public GameObject controlsMenu;
        public GameObject soundMenu;
        public GameObject creditsMenu;
        public GameObject versionInfo;

        public Image titleImage;
        public Image fader;

        public Dropdown matchPointDropdownMenu;
        public Dropdown matchTimerDropdownMenu;
        public Toggle camShakeToggle;
        public Toggle twoPointsToggle;

        /// <summary>
        /// Stays null until the first button press starts the menu intro, which sets it to
        /// mainMenu.
        /// </summary>
        private GameObject currentMenu;
        private GameObject previousMenu;

        /// <summary>
        /// Filled in Awake from the children of "Button Prompt Container_Horizontal", in hierarchy
        /// order. The last entry is hidden on the main menu and shown in submenus, and the
        /// second-to-last has its label swapped by Update, so the container needs at least two
        /// children.
        /// </summary>
        private List<GameObject> prompts;

        /// <summary>
        /// allowStartInput is set by StartInput at the end of the opening sequence. menuActive is
        /// set when the menu intro begins and nothing here clears it, so the intro can run only
        /// once.
        /// </summary>
        private bool allowStartInput;
        private bool menuActive;

        /// <summary>
        /// Submenus slide in from local x -2500 to this home x of 0.
        /// </summary>
        private Vector3 menuHomePos = Vector3.zero;

        private Sequence openingSequence;
        private Sequence menuSequence;

        private JSONNode gamePrefs;





        /// <summary>
        /// DOTween is initialised before any tween is made. The main menu's CanvasGroup is set to
        /// alpha 0 at once so that its fade-in at 1.25s in Update starts from transparent.
        /// </summary>
        private void Awake()
        {
            DOTween.Init();
            Instance = this;
            GameManager.CurrentGameType = GameType.NONE;
            mainMenu.GetComponent<CanvasGroup>().DOFade(0, 0);
            mainMenu.SetActive(false);
            gameTypeMenu.SetActive(false);
            optionsMenu.SetActive(false);
            matchSetMenu.SetActive(false);
            soundMenu.SetActive(false);
            creditsMenu.SetActive(false);

            versionInfo.GetComponent<Text>().text = "DEMO VERSION 1.01";

            // Runs after the dropdowns exist, because LoadOptionChanges selects entries by
            // matching their option text.
            MatchSettingsCheck();

            // The title jumps to scale 5 with no delay. The sequence then hides the instruction
            // text, shrinks the title to 1 over 0.25s, shakes it for 0.5s (TitleSlam plays as the
            // shake starts) and waits 1s. Input therefore opens about 1.75s after Awake.
            titleImage.transform.DOScale(5, 0);
            openingSequence = DOTween.Sequence();
            openingSequence
                .Insert(0, GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOFade(0, 0))
                .Append(titleImage.transform.DOScale(1, 0.25f))
                .Append(titleImage.transform.DOShakePosition(0.5f, 30, 30, 90).OnStart(() =>
                {
                    AudioManager.instance.PlaySFX("TitleSlam");
                }))
                .AppendInterval(1)
                .AppendCallback(() =>
                {
                    StartInput();
                });

            prompts = new List<GameObject>();

            foreach (Transform prompt in GameObject.Find("Button Prompt Container_Horizontal").transform)
            {
                prompts.Add(prompt.gameObject);
            }
        }

        /// <summary>
        /// When no settings file is found, defaults are written and then shown.
        /// </summary>
        private void MatchSettingsCheck()
        {
            // When the file exists, its values are read and pushed into the UI controls.
            if (File.Exists(PlayerPrefs_FSpike.PATH + "MatchSettings.json"))
            {
                gamePrefs = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/MatchSettings.json");
                LoadOptionChanges();

            }
            else
            {
                JSONClass newPrefs = new JSONClass();
                newPrefs["ScoreLimit"].AsInt = 21;
                newPrefs["TimeLimit"].AsInt = 300;
                newPrefs["CamShakeEnabled"].AsBool = true;
                newPrefs["TwoPointsRule"].AsBool = false;

                FileIOUtil.WriteJsonToFile(Application.streamingAssetsPath + "/MatchSettings.json", newPrefs);
                gamePrefs = newPrefs;
                LoadOptionChanges();
            }
        }

        /// <summary>
        /// Before menuActive is set, only the "press any button" start is handled. After that, each
        /// frame updates the prompt label and reacts to cancel.
        /// </summary>
        private void Update()
        {
            if (!menuActive)
            {
                if (allowStartInput)
                {
                    // A button from either player starts the intro. menuActive is set in the same
                    // frame, so this branch never runs a second time.
                    if (ControllerManager.player1.GetAnyButtonDown() || ControllerManager.player2.GetAnyButtonDown())
                    {
                        if (!DemoMode)
                        {
                            // The real button positions are recorded before the buttons are pushed
                            // off-screen to x -2500, -5000 and -7500, so each tween can slide its
                            // button back.
                            Vector3 startBtnPos = mainMenu.transform.Find("StartBtn").position;
                            Vector3 optionsBtnPos = mainMenu.transform.Find("OptionsBtn").position;
                            Vector3 creditsBtnPos = mainMenu.transform.Find("CreditsBtn").position;
                            mainMenu.transform.Find("StartBtn").DOMoveX(-2500, 0);
                            mainMenu.transform.Find("OptionsBtn").DOMoveX(-5000, 0);
                            mainMenu.transform.Find("CreditsBtn").DOMoveX(-7500, 0);

                            // The last prompt is hidden while the main menu is up; RefreshPrompt
                            // shows it again in submenus.
                            prompts[prompts.Count - 1].SetActive(false);

                            // Pauses the endless yoyo fade started by StartInput so that the fade
                            // to 0 below is not overridden.
                            GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOPause();
                            menuSequence = DOTween.Sequence();
                            // Timeline: the instruction text fades out at 0s. At 0.75s the title
                            // moves to TitlePos and shrinks to 0.4. At 1.25s the menu activates
                            // and fades in. The buttons slide in at 1.25s, 1.5s and 1.75s, each
                            // over 0.25s. SelectSlam plays at 1.5s, 1.75s and 2.0s. At 2.25s
                            // StartBtn is selected and player1's UI map is turned on.
                            menuSequence
                                .Insert(0, GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOFade(0, 0.25f))
                                .Insert(0.75f, titleImage.transform.DOMove(GameObject.Find("TitlePos").transform.position, 0.25f))
                                .Insert(0.75f, titleImage.transform.DOScale(Vector3.one * 0.4f, 0.25f))
                                .InsertCallback(1.25f, () =>
                                {
                                    mainMenu.SetActive(true);
                                })
                                .InsertCallback(1.25f, () => { mainMenu.GetComponent<CanvasGroup>().DOFade(1, 0.5f); })
                                .Insert(1.25f, GameObject.Find("TitlePrompts").GetComponent<CanvasGroup>().DOFade(1, 0.5f))
                                .Insert(1.25f, mainMenu.transform.Find("StartBtn")
                                            .DOMoveX(startBtnPos.x, 0.25f)
                                            .OnComplete(() => { mainMenu.transform.DOShakePosition(0.25f, 60, 60, 90); }))
                                .Insert(1.5f, mainMenu.transform.Find("OptionsBtn")
                                            .DOMoveX(optionsBtnPos.x, 0.25f)
                                            .OnComplete(() => { mainMenu.transform.DOShakePosition(0.25f, 60, 60, 90); }))
                                .Insert(1.75f, mainMenu.transform.Find("CreditsBtn")
                                            .DOMoveX(creditsBtnPos.x, 0.25f)
                                            .OnComplete(() => { mainMenu.transform.DOShakePosition(0.25f, 60, 60, 90); }))
                                .Insert(1.5f, titleImage.transform.DOShakePosition(0.25f, 60, 60, 90))
                                .Insert(1.75f, titleImage.transform.DOShakePosition(0.25f, 60, 60, 90))
                                .Insert(2, titleImage.transform.DOShakePosition(0.25f, 60, 60, 90))
                                .InsertCallback(1.5f, () =>
                                {
                                    AudioManager.instance.PlaySFX("SelectSlam");
                                })
                                .InsertCallback(1.75f, () =>
                                {
                                    AudioManager.instance.PlaySFX("SelectSlam");
                                })
                                .InsertCallback(2.0f, () =>
                                {
                                    AudioManager.instance.PlaySFX("SelectSlam");
                                })
                                .InsertCallback(2.25f, () =>
                                {
                                    EventSystem.current.SetSelectedGameObject(mainMenu.transform.Find("StartBtn").gameObject);
                                })
                                .InsertCallback(2.25f, () =>
                                {
                                    ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                                });

                            // menuActive becomes true at once, but currentState stays NONE until
                            // the sequence finishes. Cancel pressed during the intro therefore
                            // falls into the NONE case and does nothing.
                            menuActive = true;
                            currentMenu = mainMenu;
                            // When the sequence finishes, SetCurrentState(MAIN) moves the state
                            // and selects StartBtn again.
                            menuSequence.OnComplete(() =>
                            {
                                SetCurrentState(TitleScreenStates.MAIN);
                            });
                        }
                        else
                        {
                            // Demo variant of the same intro with two buttons. QuitBtn takes the
                            // second slot and the timeline ends with the second shake at 1.75s.
                            Vector3 startBtnPos = mainMenu.transform.Find("StartBtn").position;
                            Vector3 quitBtnPos = mainMenu.transform.Find("QuitBtn").position;
                            mainMenu.transform.Find("StartBtn").DOMoveX(-2500, 0);
                            mainMenu.transform.Find("QuitBtn").DOMoveX(-5000, 0);

                            prompts[prompts.Count - 1].SetActive(false);

                            GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOPause();
                            menuSequence = DOTween.Sequence();
                            menuSequence
                                .Insert(0, GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOFade(0, 0.25f))
                                .Insert(0.75f, titleImage.transform.DOMove(GameObject.Find("TitlePos").transform.position, 0.25f))
                                .Insert(0.75f, titleImage.transform.DOScale(Vector3.one * 0.4f, 0.25f))
                                .InsertCallback(1.25f, () =>
                                {
                                    mainMenu.SetActive(true);
                                })
                                .InsertCallback(1.25f, () => { mainMenu.GetComponent<CanvasGroup>().DOFade(1, 0.5f); })
                                .Insert(1.25f, GameObject.Find("TitlePrompts").GetComponent<CanvasGroup>().DOFade(1, 0.5f))
                                .Insert(1.25f, mainMenu.transform.Find("StartBtn")
                                            .DOMoveX(startBtnPos.x, 0.25f)
                                            .OnComplete(() => { mainMenu.transform.DOShakePosition(0.25f, 60, 60, 90); }))
                                .Insert(1.5f, mainMenu.transform.Find("QuitBtn")
                                            .DOMoveX(quitBtnPos.x, 0.25f)
                                            .OnComplete(() => { mainMenu.transform.DOShakePosition(0.25f, 60, 60, 90); }))
                                .Insert(1.5f, titleImage.transform.DOShakePosition(0.25f, 60, 60, 90))
                                .Insert(1.75f, titleImage.transform.DOShakePosition(0.25f, 60, 60, 90))
                                .InsertCallback(1.5f, () =>
                                {
                                    AudioManager.instance.PlaySFX("SelectSlam");
                                })
                                .InsertCallback(1.75f, () =>
                                {
                                    AudioManager.instance.PlaySFX("SelectSlam");
                                })
                                .InsertCallback(2.25f, () =>
                                {
                                    EventSystem.current.SetSelectedGameObject(mainMenu.transform.Find("StartBtn").gameObject);
                                })
                                .InsertCallback(2.25f, () =>
                                {
                                    ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                                });

                            menuActive = true;
                            currentMenu = mainMenu;
                            menuSequence.OnComplete(() =>
                            {
                                SetCurrentState(TitleScreenStates.MAIN);
                            });
                        }

                    }
                }
            }

            else
            {
                if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
                {
                    // With the SFX slider selected, a submit press plays "Jump" as a sample; this
                    // matches the "Play Sound" label set below.
                    if (EventSystem.current.currentSelectedGameObject == GameObject.Find("SFXSlider"))
                    {
                        if (ControllerManager.player1.GetButtonDown("UISubmit") || ControllerManager.player2.GetButtonDown("UISubmit"))
                        {
                            AudioManager.instance.PlaySFX("Jump");
                        }
                    }

                    // Each frame, the second-to-last prompt is relabelled to match the selected
                    // control.
                    switch (EventSystem.current.currentSelectedGameObject.name)
                    {
                        default:
                            prompts[prompts.Count - 2].GetComponent<ButtonPromptScript>().ChangeLabelText("Select");
                            break;
                        case "SFXSlider":
                            prompts[prompts.Count - 2].GetComponent<ButtonPromptScript>().ChangeLabelText("Play Sound");
                            break;
                    }
                }

                // NONE and MAIN ignore cancel. OPTIONS and CREDITS always return to mainMenu.
                // CONTROLS closes the Control Mapper. Every other state goes back to previousMenu.
                // For example, going Options, then Match Settings, then cancel returns to Options.
                // previousMenu is now Match Settings, which is why OPTIONS is sent to mainMenu
                // directly.
                if (ControllerManager.player1.GetButtonDown("UICancel") || ControllerManager.player2.GetButtonDown("UICancel"))
                {
                    switch (currentState)
                    {
                        case TitleScreenStates.NONE:
                            break;
                        case TitleScreenStates.MAIN:
                            break;
                        default:
                            MenuSwitch(previousMenu);
                            AudioManager.instance.PlaySFX("Cancel");
                            break;
                        case TitleScreenStates.OPTIONS:
                        case TitleScreenStates.CREDITS:
                            MenuSwitch(mainMenu);
                            AudioManager.instance.PlaySFX("Cancel");
                            break;
                        case TitleScreenStates.CONTROLS:
                            // Closes the Rewired Control Mapper here instead of calling
                            // MenuSwitch.
                            controlsMenu.GetComponent<ControlMapper>().Close(true);
                            AudioManager.instance.PlaySFX("Cancel");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Loops forever (-1) with a 1s fade, going 0 to 1 and back, and opens Update's start
        /// branch.
        /// </summary>
        private void StartInput()
        {
            GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);

            allowStartInput = true;
        }

        /// <summary>
        /// Animates from currentMenu to newMenu. SwitchSequenceComplete is registered first, and it
        /// sets the state and turns the UI maps back on when the sequence ends. There are three
        /// paths: a normal slide, a return from the controls menu and an entry into it.
        /// </summary>
        public void MenuSwitch(GameObject newMenu)
        {
            Sequence menuSequence = DOTween.Sequence();
            menuSequence
                .OnComplete(() =>
                {
                    SwitchSequenceComplete();
                });

            // UI maps are off for every player during the transition so navigation can't act on a
            // menu that is moving.
            foreach (Player player in ReInput.players.Players)
            {
                player.controllers.maps.SetMapsEnabled(false, "UI");
            }

            if (newMenu != null)
            {
                // The fields are swapped before animating. The callbacks below read previousMenu
                // and currentMenu when they fire, so a second MenuSwitch during the animation
                // changes which objects they act on.
                previousMenu = currentMenu;
                currentMenu = newMenu;

                // Entering credits fades out the title and version info and hides all prompts.
                // SetCurrentState(MAIN) and RefreshPrompt bring them back.
                if (newMenu.name == "Credits Menu")
                {
                    titleImage.DOFade(0, 0.25f);

                    if (versionInfo != null)
                    {
                        versionInfo.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
                    }

                    foreach (GameObject prompt in prompts)
                    {
                        prompt.SetActive(false);
                    }
                }

                if (previousMenu != null)
                {
                    if (previousMenu != controlsMenu && currentMenu != controlsMenu)
                    {
                        // Timeline: from 0 to 0.25s the old menu slides 2500 left of its current
                        // x. The new menu then jumps to home-2500 and waits until 0.5s. The old
                        // menu is deactivated and the new one activated. From 0.5s to 0.75s the
                        // new menu slides home. At 0.75s the menu, TitleContainer and TitlePrompts
                        // shake and SelectSlam plays.
                        menuSequence
                            .Append(previousMenu.transform.DOLocalMoveX(previousMenu.transform.localPosition.x - 2500, 0.25f))
                            .Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x - 2500, 0))
                            .AppendInterval(0.25f)
                            .AppendCallback(() => previousMenu.SetActive(false))
                            .AppendCallback(() => currentMenu.SetActive(true))
                            .Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x, 0.25f))
                            .Insert(0.75f, currentMenu.transform.DOShakePosition(0.25f, 60, 60, 90))
                            .Insert(0.75f, GameObject.Find("TitleContainer").transform.DOShakePosition(0.25f, 60, 60, 90))
                            .Insert(0.75f, GameObject.Find("TitlePrompts").transform.DOShakePosition(0.25f, 60, 60, 90))
                            .InsertCallback(0.75f, () =>
                            {
                                AudioManager.instance.PlaySFX("SelectSlam");
                            });
                    }

                    else if (previousMenu == controlsMenu)
                    {
                        // Coming back from controls there is no outgoing menu to slide. The new
                        // menu waits 0.25s, slides home by 0.5s, then shakes and brings the
                        // version info back.
                        menuSequence
                            .Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x - 2500, 0))
                            .AppendInterval(0.25f)
                            .AppendCallback(() => currentMenu.SetActive(true))
                            .Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x, 0.25f))
                            .Insert(0.5f, currentMenu.transform.DOShakePosition(0.25f, 60, 60, 90))
                            .Insert(0.5f, GameObject.Find("TitleContainer").transform.DOShakePosition(0.25f, 60, 60, 90))
                            .Insert(0.5f, GameObject.Find("TitlePrompts").transform.DOShakePosition(0.25f, 60, 60, 90))
                            .Insert(0.5f, versionInfo.GetComponent<CanvasGroup>().DOFade(1, 0.25f))
                            .InsertCallback(0.5f, () =>
                            {
                                AudioManager.instance.PlaySFX("SelectSlam");
                            });
                    }

                    else if (currentMenu == controlsMenu)
                    {
                        // Going to controls, the old menu slides out, the version info fades and
                        // the old menu is deactivated. Nothing slides in, because
                        // SetCurrentState(CONTROLS) opens the Control Mapper when the sequence
                        // ends.
                        menuSequence
                            .Append(previousMenu.transform.DOLocalMoveX(menuHomePos.x - 2500, 0.25f))
                            .Append(versionInfo.GetComponent<CanvasGroup>().DOFade(0, 0.25f))
                            .AppendInterval(0.25f)
                            .AppendCallback(() => previousMenu.SetActive(false));
                    }
                }
            }
        }

        /// <summary>
        /// Prompts are refreshed first, and then the menu name is mapped to a state. A name not
        /// listed leaves the state as it was. UI maps for every player are turned back on last.
        /// </summary>
        private void SwitchSequenceComplete()
        {
            RefreshPrompt();

            switch (currentMenu.name)
            {
                case "Main Menu":
                    SetCurrentState(TitleScreenStates.MAIN);
                    break;
                case "Game Type Menu":
                    SetCurrentState(TitleScreenStates.GAMETYPE);
                    break;
                case "Options Menu":
                    SetCurrentState(TitleScreenStates.OPTIONS);
                    break;
                case "Match Settings Menu":
                    SetCurrentState(TitleScreenStates.OPT_MATCHSETTINGS);
                    break;
                case "Controls Menu":
                    SetCurrentState(TitleScreenStates.CONTROLS);
                    break;
                case "Sound Settings Menu":
                    SetCurrentState(TitleScreenStates.OPT_SOUNDSETTINGS);
                    break;
                case "Credits Menu":
                    SetCurrentState(TitleScreenStates.CREDITS);
                    break;
            }

            foreach (Player player in ReInput.players.Players)
            {
                player.controllers.maps.SetMapsEnabled(true, "UI");
            }
        }

        /// <summary>
        /// previousState is overwritten only on a real change, so calling again with the same state
        /// re-applies the selection without losing the previous state.
        /// </summary>
        public void SetCurrentState(TitleScreenStates newState)
        {
            if (currentState != newState)
            {
                previousState = currentState;
                currentState = newState;
            }

            switch (currentState)
            {
                case TitleScreenStates.MAIN:
                    EventSystem.current.SetSelectedGameObject(mainMenu.transform.Find("StartBtn").gameObject);

                    // Returning from credits undoes what MenuSwitch hid on entry and rewinds the
                    // credits scroll.
                    if (previousState == TitleScreenStates.CREDITS)
                    {
                        titleImage.DOFade(1, 0.25f);
                        versionInfo.GetComponent<CanvasGroup>().DOFade(1, 0.25f);

                        CreditsPageScroll.ResetCredits();
                    }
                    break;
                case TitleScreenStates.GAMETYPE:
                    EventSystem.current.SetSelectedGameObject(gameTypeMenu.transform.Find("LocalVsBtn").gameObject);
                    break;
                case TitleScreenStates.OPTIONS:
                    EventSystem.current.SetSelectedGameObject(optionsMenu.transform.Find("MatchSettingsBtn").gameObject);
                    break;
                case TitleScreenStates.CREDITS:
                    // Nothing is selected while the credits scroll, so no button takes submit
                    // input.
                    EventSystem.current.SetSelectedGameObject(null);
                    CreditsPageScroll.StartCredits();
                    break;
                case TitleScreenStates.OPT_MATCHSETTINGS:
                    EventSystem.current.SetSelectedGameObject(matchPointDropdownMenu.gameObject);
                    break;
                case TitleScreenStates.CONTROLS:
                    controlsMenu.GetComponent<ControlMapper>().Open();
                    break;
                case TitleScreenStates.OPT_SOUNDSETTINGS:
                    EventSystem.current.SetSelectedGameObject(AudioManager.instance.MusicVolumeSlider.gameObject);
                    // The sliders are refilled from saved audio prefs on every entry to this menu.
                    PlayerPrefs_FSpike.instance.LoadAudioPrefsToSliders();
                    break;
                default:
                    break;
            }
        }

        public void SetGameType(string newType)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that GameType
            // doesn't define.
            GameManager.CurrentGameType = (GameType)Enum.Parse(typeof(GameType), newType);
        }

        /// <summary>
        /// Turns off UI maps and the EventSystem so no further menu input fires, and fades the
        /// music over 0.25s. The menu slides 2500 right over 0.25s, then waits 0.25s, then the
        /// fader goes opaque over 1s. LoadingScreen loads at about 1.5s and is handed
        /// "SelectScreen" through LoadScreenManager.sceneToLoad.
        /// </summary>
        public void LoadSelectScreen()
        {
            foreach (Player player in ReInput.players.Players)
            {
                player.controllers.maps.SetMapsEnabled(false, "UI");
            }

            LoadScreenManager.sceneToLoad = "SelectScreen";

            if (EventSystem.current != null)
            {
                EventSystem.current.enabled = false;
            }

            IntroloopPlayer.Instance.StopFade(0.25f);

            Sequence menuSequence = DOTween.Sequence();
            menuSequence
                .Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x + 2500, 0.25f))
                .AppendInterval(0.25f)
                .Append(fader.DOFade(1, 1).OnComplete(() =>
                {
                    SceneManager.LoadScene("LoadingScreen");
                }));
        }

        /// <summary>
        /// Input is blocked in the same way as LoadSelectScreen. The main menu fades over 1s and
        /// the fader over 1s, so Application.Quit is called at about 2s; Unity ignores that call in
        /// the editor.
        /// </summary>
        public void QuitGame()
        {
            foreach (Player player in ReInput.players.Players)
            {
                player.controllers.maps.SetMapsEnabled(false, "UI");
            }

            if (EventSystem.current != null)
            {
                EventSystem.current.enabled = false;
            }

            IntroloopPlayer.Instance.StopFade(0.25f);

            Sequence menuSequence = DOTween.Sequence();
            menuSequence
                .Append(mainMenu.GetComponent<CanvasGroup>().DOFade(0, 1))
                .Append(fader.DOFade(1, 1).OnComplete(() =>
                {
                    Application.Quit();
                }));
        }

        /// <summary>
        /// Selects the dropdown entry whose text equals the stored value, so a ScoreLimit of 21
        /// selects the option reading "21". With no match the current value is kept, and with
        /// several matches the last one wins. A TimeLimit of -1 selects the last timer option.
        /// </summary>
        private void LoadOptionChanges()
        {
            for (int i = 0; i < matchPointDropdownMenu.options.Count; i++)
            {
                if (matchPointDropdownMenu.options[i].text == gamePrefs["ScoreLimit"].Value)
                {
                    matchPointDropdownMenu.value = i;
                }
            }

            for (int i = 0; i < matchTimerDropdownMenu.options.Count; i++)
            {
                if (matchTimerDropdownMenu.options[i].text == gamePrefs["TimeLimit"].Value
                    || (i == matchTimerDropdownMenu.options.Count - 1 && gamePrefs["TimeLimit"].AsInt == -1))
                {
                    matchTimerDropdownMenu.value = i;
                }
            }

            camShakeToggle.isOn = gamePrefs["CamShakeEnabled"].AsBool;
            twoPointsToggle.isOn = gamePrefs["TwoPointsRule"].AsBool;
        }

        /// <summary>
        /// The values come from the visible caption text, and int.Parse throws FormatException if a
        /// caption isn't a number. Timer index 3 is saved as -1, which LoadOptionChanges reads back
        /// as the last option. gamePrefs is not updated here.
        /// </summary>
        public void SaveMatchSettings()
        {
            JSONClass newPrefs = new JSONClass();
            newPrefs["ScoreLimit"].AsInt = int.Parse(matchPointDropdownMenu.captionText.text);
            switch (matchTimerDropdownMenu.value)
            {
                default:
                    newPrefs["TimeLimit"].AsInt = int.Parse(matchTimerDropdownMenu.captionText.text);
                    break;
                case 3:
                    newPrefs["TimeLimit"].AsInt = -1;
                    break;
            }
            newPrefs["TwoPointsRule"].AsBool = twoPointsToggle.isOn;
            newPrefs["CamShakeEnabled"].AsBool = camShakeToggle.isOn;
            FileIOUtil.WriteJsonToFile(Application.streamingAssetsPath + "/MatchSettings.json", newPrefs);
        }


        /// <summary>
        /// Changes only the in-memory values and the UI; the file is rewritten only when
        /// SaveMatchSettings runs.
        /// </summary>
        public void ResetOptionsToDefault()
        {
            gamePrefs["ScoreLimit"].AsInt = 21;
            gamePrefs["TimeLimit"].AsInt = 300;
            gamePrefs["CamShakeEnabled"].AsBool = true;
            gamePrefs["TwoPointsRule"].AsBool = false;

            LoadOptionChanges();
        }

        /// <summary>
        /// Back on the main menu after credits, all prompts hidden on entry are shown again before
        /// the last one is hidden. In the listed submenus the last prompt is shown. previousMenu is
        /// non-null here because the main menu can only be reached again through MenuSwitch.
        /// </summary>
        private void RefreshPrompt()
        {
            switch (currentMenu.name)
            {
                case "Main Menu":
                    if (previousMenu.name == "Credits Menu")
                    {
                        foreach (GameObject prompt in prompts)
                        {
                            prompt.SetActive(true);
                        }
                    }
                    prompts[prompts.Count - 1].SetActive(false);
                    break;

                case "Game Type Menu":
                case "Options Menu":
                case "Match Settings Menu":
                case "Sound Settings Menu":
                    prompts[prompts.Count - 1].SetActive(true);
                    break;
            }
        }
    }
}
