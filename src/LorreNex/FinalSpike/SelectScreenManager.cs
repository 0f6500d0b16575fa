/*
 * Runs the character-and-stage select screen as a small state machine. Awake reads the grid layout
 * from a JSON file, loads the portrait sprites and builds a grid of select boxes. It then plays an
 * intro tween that ends by entering CHARASELECT. SetSelectState swaps the stateUpdate delegate
 * that Update calls each frame, moving through character selection, stage selection, optional
 * stage randomizing and END, which publishes the chosen characters and hands the stage to a
 * loading scene. Picks arrive through AddPlayerToSelected, and UI input maps are switched on or
 * off per player so the right player drives each phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using SimpleJSON;


namespace LorreNex.FinalSpike {
public class SelectScreenManager : MonoBehaviour {

    /// <summary>
    /// Starts at SETUP so the first transition into CHARASELECT can tell, through previousState,
    /// that the arrows and portraits still need to be created.
    /// </summary>
    private SelectScreenStates currentState = SelectScreenStates.SETUP;
    private int numRows;
    private int numCols;
    private SelectScreenStates previousState;
    protected delegate void StateUpdate();
    /// <summary>
    /// Per-frame handler for the current state. It is null during SETUP and after END, so Update
    /// does nothing then.
    /// </summary>
    protected StateUpdate stateUpdate;
    public static SelectScreenManager instance;
    /// <summary>
    /// Stays -1 until someone locks in, then holds 0 or 1. It indexes Rewired's player list in the
    /// stage loop and picks which UI map stays enabled in STAGESELECT.
    /// </summary>
    public int stageChooser = -1;
    /// <summary>
    /// Index 0 is P1 and 1 is P2. A null entry means that player has not locked in yet.
    /// </summary>
    public string[] currentSelectedCharacters;
    public static string[] ChosenCharas;
    public static string[] CharaColors;
    /// <summary>
    /// An absolute Time.timeSinceLevelLoad value, set to entry time plus 2 seconds when randomizing
    /// starts.
    /// </summary>
    public float stopRandomizeTime;
    /// <summary>
    /// Stays null while a stage may still be picked; the stage loop only reads input while it is
    /// null.
    /// </summary>
    public string chosenStage;
    /// <summary>
    /// Indexed [column, row]. Cells whose JSON key is missing stay null.
    /// </summary>
    public static GameObject[,] grid2DArray;
    public static JSONNode selectScreenJSONNode;
    /// <summary>
    /// Keyed by sprite asset name; Dictionary.Add throws if two sprites in the folder share a name.
    /// </summary>
    public static Dictionary<string, Sprite> smallPortSprites;
    public static Dictionary<string, Sprite> bigPortSprites;
    private Sequence selectLoadSequence;
    private GameObject returnPrompt;
    private GameObject p1Icon;
    private GameObject p2Icon;
    private GameObject p1Portrait;
    private GameObject p2Portrait;
    private GameObject charaSelectBanner;
    private GameObject selectBoxPrefab;
    private GameObject p1CharaArrowPrefab;
    private GameObject p2CharaArrowPrefab;
    [Header("Selection Box Config")]
    public float scaleFactor = 1f;
    public int xOffset;
    public int yOffset;
    private SelectPortraitScript p1PortScript;
    public SelectPortraitScript P1PortScriptRef { get { return p1PortScript; } }
    private SelectPortraitScript p2PortScript;
    public SelectPortraitScript P2PortScriptRef { get { return p2PortScript; } }
    /// <summary>
    /// Captured before the elements are pushed offscreen, so the intro can slide them back to where
    /// the scene placed them.
    /// </summary>
    private Vector3 p1PortStartPos;
    private Vector3 p2PortStartPos;
    private Vector3 charaSelectBannerStartPos;
    private Image fader;
    public int NumRows { get { return numRows; } }
    public int NumCols { get { return numCols; } }
    public static SelectScreenStates CurrentState { get { return instance.currentState; } }

    void Awake() {
        DOTween.Init();
        instance = this;
        // Cleared so the stage loop accepts a new pick.
        instance.chosenStage = null;
        currentSelectedCharacters = new string[2];
        CharaColors = new string[2];
        returnPrompt = GameObject.Find("Return Prompt");
        returnPrompt.SetActive(false);
        selectBoxPrefab = Resources.Load("Prefabs/UIElements/SelectBox") as GameObject;
        p1CharaArrowPrefab = Resources.Load("Prefabs/UIElements/P1CharaSelectArrow") as GameObject;
        p2CharaArrowPrefab = Resources.Load("Prefabs/UIElements/P2CharaSelectArrow") as GameObject;
        // MakeGrid looks up keys "0", "1", ... in this node and passes each value to its select
        // box.
        selectScreenJSONNode = FileIOUtil.ReadJsonFromFile(PlayerPrefs_FSpike.PATH + "/CharaSelect.json");

        smallPortSprites = new Dictionary<string, Sprite>();
        foreach (Sprite portraitSprite in Resources.LoadAll<Sprite>("Images/Select Screen/Portraits_Small")) {
            smallPortSprites.Add(portraitSprite.name, portraitSprite);
        }
        bigPortSprites = new Dictionary<string, Sprite>();
        foreach (Sprite portraitSprite in Resources.LoadAll<Sprite>("Images/Select Screen/Portraits_Big")) {
            bigPortSprites.Add(portraitSprite.name, portraitSprite);
        }
        charaSelectBanner = GameObject.Find("CharaSelectBanner");
        if (GameManager.CurrentGameType == GameType.PRACTICE)
            charaSelectBanner.GetComponent<BannerScript>().inputStrings[0] = "PRACTICE MODE";
        fader = GameObject.Find("Fader").GetComponent<Image>();

        // The grid is at most 4 columns wide. For example, 6 entries give ceil(6 / 4) = 2 rows and
        // 4 columns, while 3 entries give 1 row of 3.
        if (selectScreenJSONNode.Count < 4) {
            numRows = 1;
        } else {
            numRows = Mathf.CeilToInt(selectScreenJSONNode.Count / 4f);
        }
        if (selectScreenJSONNode.Count < 4) {
            numCols = selectScreenJSONNode.Count;
        } else {
            numCols = 4;
        }
        // PlaceScreenElements appends to this sequence, so it must exist first; MakeGrid then
        // assigns a new sequence to the field.
        selectLoadSequence = DOTween.Sequence();
        // Order matters: start positions are saved and elements pushed off before the grid is
        // built, then the intro slides them back with 0.1 s moves.
        PlaceScreenElements();
        MakeGrid();
        MoveScreenElements(0.1f);
        if (GameManager.CurrentGameType == GameType.NULL)
            GameManager.CurrentGameType = GameType.VS_SINGLES;

    }

    /// <summary>
    /// Runs whichever loop SetSelectState last installed.
    /// </summary>
    void Update() {
        if (stateUpdate != null)
            stateUpdate();
    }

    private void SelectingCharasUpdateLoop() {
        // The first player to lock in a character hands the stage choice to the other player. P1
        // is checked first, so if both picks land in the same frame, P2 chooses the stage. In
        // practice P1 picks both characters and keeps the stage choice. The value stays fixed
        // until it is reset on returning from stage select.
        if (stageChooser == -1) {
            if (currentSelectedCharacters[0] != null) {
                stageChooser = GameManager.CurrentGameType == GameType.PRACTICE ? 0 : 1;
            } else if (currentSelectedCharacters[1] != null) {
                stageChooser = 0;
            }
        }

        // Once both slots are filled, the screen moves to stage select. By then stageChooser is
        // already 0 or 1, because the block above runs first.
        if ((currentSelectedCharacters[0] != null) && (currentSelectedCharacters[1] != null)) {
            SetSelectState(SelectScreenStates.STAGESELECT);
        }
        // Cancel only opens the return prompt for a player who has not locked in. If both press it
        // in the same frame, P1's press wins.
        if ((currentSelectedCharacters[0] == null) && (ControllerManager.player1.GetButtonDown("UICancel"))) {
            ToggleReturnToMainPrompt(0);
        } else if ((currentSelectedCharacters[1] == null) && (ControllerManager.player2.GetButtonDown("UICancel"))) {
            ToggleReturnToMainPrompt(1);
        }
        switch (GameManager.CurrentGameType) {
            case GameType.VS_SINGLES:
                break;
            case GameType.PRACTICE:
                // In practice mode the P2 arrow is hidden until P1 has locked in the first
                // character.
                if (currentSelectedCharacters[0] == null) {
                    p2Icon.SetActive(false);
                } else {
                    p2Icon.SetActive(true);
                }
                break;
        }
    }
    private void SelectingStageUpdateLoop() {

        // stageChooser is 0 or 1 here, so it can be used directly as a Rewired player index.
        var horAxis = Rewired.ReInput.players.Players[instance.stageChooser].GetAxisRaw("UIHorizontal");
        var vertAxis = Rewired.ReInput.players.Players[instance.stageChooser].GetAxisRaw("UIVertical");
        if (instance.chosenStage == null) {
            // A new image switch starts only after the previous one has finished, with the raw
            // axis value passed on for direction.
            if ((!StageSelectManager.Instance.IsSwitchingStageImage) && (horAxis != 0)) {
                StageSelectManager.Instance.SwitchStageImage(horAxis);
            }
            // Submit from P2 is accepted as well as the chooser's. The stage name comes from the
            // stage list JSON, keyed by the current index as a string.
            if ((Rewired.ReInput.players.Players[instance.stageChooser].GetButtonDown("UISubmit")) || (ControllerManager.player2.GetButtonDown("UISubmit"))) {
                instance.chosenStage = StageSelectManager.Instance.StageListJSONNode[StageSelectManager.Instance.CurrentStageIndex.ToString()]["StageName"].Value;
                GameObject.Find("ImageFlash").GetComponent<Image>().DOFade(1f, 0.2f).SetLoops(2, LoopType.Yoyo);
                AudioManager.instance.PlaySFX("CharaSelect");
                // Entering END publishes the characters and starts loading the chosen stage.
                instance.SetSelectState(SelectScreenStates.END);
            }
            // Cancel hides the stage panel but leaves the state unchanged.
            if ((ControllerManager.player1.GetButtonDown("UICancel")) || (ControllerManager.player2.GetButtonDown("UICancel"))) {
                StageSelectManager.Instance.HideStageSelect();
            }
        }
        // A positive vertical axis switches to randomizing.
        if (vertAxis > 0) {
            SetSelectState(SelectScreenStates.STAGESELECT_RANDOMIZING);
        }
    }

    private void RandomizingStageUpdateLoop() {
        // Re-rolls the stage every frame until the 2-second window set on entry runs out.
        // Returning to STAGESELECT then skips re-showing the panel, because the previous state is
        // STAGESELECT_RANDOMIZING.
        StageSelectManager.Instance.RandomizeStage();
        if (Time.timeSinceLevelLoad >= stopRandomizeTime) {
            SetSelectState(SelectScreenStates.STAGESELECT);
        }
    }

    /// <summary>
    /// Boxes are numbered row by row, so idx = row * numCols + col. With 4 columns, row 1, column 2
    /// is box "6". A box whose key is missing from the JSON is destroyed and its cell stays null,
    /// but it still gets a sound and a 0.1 s gap in the sequence.
    /// </summary>
    private void MakeGrid() {
        selectLoadSequence = DOTween.Sequence();
        // Dimensions are [numCols, numRows], matching the [column, row] indexing used everywhere
        // else.
        grid2DArray = new GameObject[numCols, numRows];
        var idx = 0;
        for (int currentRow = 0; currentRow < numRows; currentRow++) {
            for (int currentCol = 0; currentCol < numCols; currentCol++) {
                GameObject selectBox = Instantiate(selectBoxPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                selectBox.name = idx.ToString();
                if (selectScreenJSONNode[selectBox.name] != null) {
                    for (int childIdx = 0; childIdx < selectBox.GetComponentsInChildren<SpriteRenderer>().Length; childIdx++) {
                        // Every child sprite renderer except those whose names contain "Mid" fades
                        // in over 0.05 s, one after another.
                        if (!(selectBox.GetComponentsInChildren<SpriteRenderer>()[childIdx].name.Contains("Mid"))) {
                            selectLoadSequence.Append(selectBox.GetComponentsInChildren<SpriteRenderer>()[childIdx].DOFade(1f, 0.05f));
                        }
                    }
                    selectBox.transform.SetParent(this.transform, true);
                    selectBox.transform.localScale *= scaleFactor;
                    // Columns go right and rows go downward from the manager's origin.
                    selectBox.transform.localPosition = new Vector3(currentCol * xOffset, -(currentRow * yOffset), 0);
                    selectBox.GetComponent<SelectBoxScript>().Initialize(idx, currentCol, currentRow, selectScreenJSONNode[selectBox.name].Value);
                    grid2DArray[currentCol, currentRow] = selectBox;
                    selectBox.transform.DOShakePosition(1f, 1f, 30, 90, false, true);
                } else {
                    Destroy(selectBox);
                }
                selectLoadSequence.AppendCallback(() => AudioManager.instance.PlaySFX("BallPlayerHit"));
                selectLoadSequence.AppendInterval(0.1f);
                idx++;
            }
        }
        // A second pass, appended after every cell's child fades, fades in each remaining box's
        // own root renderer.
        for (int currentRow = 0; currentRow < numRows; currentRow++) {
            for (int currentCol = 0; currentCol < numCols; currentCol++) {
                GameObject currentBox = null;
                if (grid2DArray[currentCol, currentRow] != null) {
                    currentBox = grid2DArray[currentCol, currentRow];
                }
                if ((currentBox != null) && (selectScreenJSONNode[currentBox.name] != null)) {
                    selectLoadSequence.Append(currentBox.GetComponent<SpriteRenderer>().DOFade(1f, 0.05f));
                }
            }
        }
    }

    /// <summary>
    /// Saves each element's start position, then appends zero-duration moves: P1 goes 500 units
    /// left, P2 500 units right and the banner by its startPosOffset. It needs charaSelectBanner,
    /// which Awake finds before calling this.
    /// </summary>
    private void PlaceScreenElements() {

        p1Portrait = GameObject.Find("P1Portrait");
        p1PortScript = p1Portrait.GetComponent<SelectPortraitScript>();
        p1PortStartPos = p1Portrait.transform.position;
        selectLoadSequence.Append(p1Portrait.transform.DOMove(p1PortStartPos + (Vector3.left * 500), 0f));


        p2Portrait = GameObject.Find("P2Portrait");
        p2PortScript = p2Portrait.GetComponent<SelectPortraitScript>();
        p2PortStartPos = p2Portrait.transform.position;
        selectLoadSequence.Append(p2Portrait.transform.DOMove(p2PortStartPos + (Vector3.right * 500), 0f));

        charaSelectBannerStartPos = charaSelectBanner.transform.position;
        selectLoadSequence.Append(charaSelectBanner.transform.DOMove(charaSelectBanner.transform.position + charaSelectBanner.GetComponent<BannerScript>().startPosOffset, 0f));

    }

    /// <summary>
    /// Sets out a fixed timeline. P1 slides in at 1 s, P2 at 1.2 s and the banner at 1.4 s, each
    /// over moveCompletionTime, followed by a 0.5 s shake and a slam sound. With 0.1 the slams land
    /// at 1.1, 1.3 and 1.5 s. The appended callbacks run after the last shake ends, at 2.0 s,
    /// starting the music and entering CHARASELECT.
    /// </summary>
    private void MoveScreenElements(float moveCompletionTime) {
        Sequence moveSeq = DOTween.Sequence();
        moveSeq.Insert(1f, p1Portrait.transform.DOMove(p1PortStartPos, moveCompletionTime));
        moveSeq.Insert(1f + moveCompletionTime, p1Portrait.transform.DOShakePosition(0.5f, 30, 30, 90, false, true));
        moveSeq.Insert(1f + moveCompletionTime, this.transform.DOShakePosition(0.5f, 2f, 60, 90, false, true));
        moveSeq.InsertCallback(1f + moveCompletionTime, () => AudioManager.instance.PlaySFX("SelectSlam"));
        moveSeq.Insert(1.2f, p2Portrait.transform.DOMove(p2PortStartPos, moveCompletionTime));
        moveSeq.Insert(1.2f + moveCompletionTime, p2Portrait.transform.DOShakePosition(0.5f, 30, 30, 90, false, true));
        moveSeq.InsertCallback(1.2f + moveCompletionTime, () => AudioManager.instance.PlaySFX("SelectSlam"));
        moveSeq.Insert(1.4f, charaSelectBanner.transform.DOMove(charaSelectBannerStartPos, moveCompletionTime));
        moveSeq.Insert(1.4f + moveCompletionTime, GameObject.Find("CharaSelectBanner").transform.DOShakePosition(0.5f, 30, 30, 90, false, true));
        moveSeq.InsertCallback(1.4f + moveCompletionTime, () => AudioManager.instance.PlaySFX("SelectSlam"));
        moveSeq.AppendCallback(() => AudioManager.PlayMusic(true, false, 0f));
        moveSeq.AppendCallback(() => SetSelectState(SelectScreenStates.CHARASELECT));
        moveSeq.Play();
    }

    /// <summary>
    /// A non-null name marks that player as locked in; SelectingCharasUpdateLoop notices it on the
    /// next frame.
    /// </summary>
    public void AddPlayerToSelected(string playerName, int index) {
        currentSelectedCharacters[index] = playerName;
    }

    /// <summary>
    /// Stores the target in LoadScreenManager.sceneToLoad and loads the LoadingScreen scene rather
    /// than the stage itself. UI maps are disabled first so no input lands during the fade. Music
    /// fades over 2 s, the fader goes opaque over 1 s, and after a further 1 s the scene loads.
    /// </summary>
    public void LoadLevel(string level) {
        var allPlayers = Rewired.ReInput.players.Players;
        foreach (var player in allPlayers) {
            player.controllers.maps.SetMapsEnabled(false, "UI");
        }
        if (returnPrompt.activeInHierarchy) {
            returnPrompt.SetActive(false);
        }
        LoadScreenManager.sceneToLoad = level;
        Sequence fadeOutSeq = DOTween.Sequence();
        fadeOutSeq.InsertCallback(0, () => AudioManager.FadeMusicOut(2f));
        fadeOutSeq.Append(fader.GetComponent<CanvasGroup>().DOFade(1, 1f));
        fadeOutSeq.AppendInterval(1f).AppendCallback(() => SceneManager.LoadScene("LoadingScreen"));

    }

    public void ToggleReturnToMainPrompt(int cancelingPlayer) {
        // Flips the prompt, then configures the screen for whichever state it ended in.
        returnPrompt.SetActive(!returnPrompt.activeSelf);
        var isActive = returnPrompt.activeInHierarchy;
        // Closing clears the UI selection, shows both arrows, removes the dim and re-enables both
        // players' UI maps.
        if (!isActive) {
            GameObject.Find("Rewired Event System").GetComponent<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(null);
            p1Icon.SetActive(true);
            p2Icon.SetActive(true);
            fader.GetComponent<CanvasGroup>().alpha = 0f;
            ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
            ControllerManager.player2.controllers.maps.SetMapsEnabled(true, "UI");
            // Assigned directly, so SetSelectState's entry steps do not run and stateUpdate keeps
            // its current loop.
            currentState = SelectScreenStates.CHARASELECT;

        } else if (isActive == true) {
            GameObject.Find("Rewired Event System").GetComponent<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(returnPrompt.transform.Find("YesBtn").gameObject);
            // The label is 1-based, so cancelingPlayer 1 shows "P2:".
            GameObject.Find("CancelerPlayer").GetComponent<Text>().text = "P" + (cancelingPlayer + 1).ToString() + ":";
            p1Icon.SetActive(false);
            p2Icon.SetActive(false);
            fader.GetComponent<CanvasGroup>().alpha = 0.5f;
            // Only the canceling player keeps UI input, so only they can answer the prompt. The
            // backing takes that player's outline color.
            switch (cancelingPlayer) {
                case 0:
                    ControllerManager.player2.controllers.maps.SetMapsEnabled(false, "UI");
                    GameObject.Find("CancelerBack").GetComponent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor0;
                    break;
                case 1:
                    ControllerManager.player1.controllers.maps.SetMapsEnabled(false, "UI");
                    GameObject.Find("CancelerBack").GetComponent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor1;
                    break;
            }
            currentState = SelectScreenStates.CHARASELECTCANCEL;
        }
    }

    public void SetSelectState(SelectScreenStates newState) {
        // Does nothing when the state is unchanged, so repeated calls from per-frame loops have no
        // effect.
        if (currentState != newState) {
            previousState = currentState;
            currentState = newState;
            switch (currentState) {
                case SelectScreenStates.CHARASELECT:
                    charaSelectBanner.GetComponent<BannerScript>().StartBanner();
                    stateUpdate = SelectingCharasUpdateLoop;
                    // The first entry from SETUP creates the arrows at the top-left cell [0, 0]
                    // and the top-right cell [numCols - 1, 0]; both cells must be non-null. P2's
                    // stat bars are given id 1.
                    if (previousState == SelectScreenStates.SETUP) {
                        switch (GameManager.CurrentGameType) {
                            case GameType.VS_SINGLES:
                                p1Icon = Instantiate(p1CharaArrowPrefab, grid2DArray[0, 0].transform.position + Vector3.back, Quaternion.identity);
                                p1Icon.name = "P1Icon";
                                p1PortScript.Initialize(0);
                                p1Icon.GetComponent<SelectArrowScript>().Init(0);
                                p2Icon = Instantiate(p2CharaArrowPrefab, grid2DArray[numCols - 1, 0].transform.position + Vector3.back, Quaternion.identity);
                                p2Icon.name = "P2Icon";
                                p2PortScript.Initialize(1);
                                p2Icon.GetComponent<SelectArrowScript>().Init(1);
                                foreach (var statBarScript in p2PortScript.GetComponentsInChildren<StatBarScript>()) {
                                    statBarScript.id = 1;
                                }
                                // VS mode fades in both players' control hints; practice mode
                                // fades in only P1's.
                                GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(1, 0.5f);
                                GameObject.Find("P2Controls").GetComponent<CanvasGroup>().DOFade(1, 0.5f);
                                break;
                            case GameType.PRACTICE:
                                p1Icon = Instantiate(p1CharaArrowPrefab, grid2DArray[0, 0].transform.position + Vector3.back, Quaternion.identity);
                                p1Icon.name = "P1Icon";
                                p1PortScript.Initialize(0);
                                p1Icon.GetComponent<SelectArrowScript>().Init(0);
                                p2Icon = Instantiate(p2CharaArrowPrefab, grid2DArray[numCols - 1, 0].transform.position + Vector3.back, Quaternion.identity);
                                p2Icon.name = "P2Icon";
                                GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(1, 0.5f);
                                p2PortScript.Initialize(1);
                                p2Icon.GetComponent<SelectArrowScript>().Init(1);
                                foreach (var statBarScript in p2PortScript.GetComponentsInChildren<StatBarScript>()) {
                                    statBarScript.id = 1;
                                }
                                break;
                        }
                    } else if (previousState == SelectScreenStates.STAGESELECT) {
                        currentSelectedCharacters = new string[2];
                        ChosenCharas = currentSelectedCharacters;
                        stageChooser = -1;
                        ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                        ControllerManager.player2.controllers.maps.SetMapsEnabled(true, "UI");
                        p1Icon.GetComponent<SelectArrowScript>().DeselectBox();
                        p2Icon.GetComponent<SelectArrowScript>().DeselectBox();
                    }
                    break;
                case SelectScreenStates.STAGESELECT:
                    // The banner stops and the stage panel opens only on the first entry, not when
                    // coming back from randomizing.
                    if (previousState != SelectScreenStates.STAGESELECT_RANDOMIZING) {
                        charaSelectBanner.GetComponent<BannerScript>().StopBanner();
                        StageSelectManager.Instance.ShowStageSelect();
                    }
                    stateUpdate = SelectingStageUpdateLoop;
                    // Only the chooser's UI map stays enabled. For any other value, such as -1,
                    // neither map is changed.
                    switch (stageChooser) {
                        case 0:
                            ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                            ControllerManager.player2.controllers.maps.SetMapsEnabled(false, "UI");
                            break;
                        case 1:
                            ControllerManager.player1.controllers.maps.SetMapsEnabled(false, "UI");
                            ControllerManager.player2.controllers.maps.SetMapsEnabled(true, "UI");
                            break;
                    }
                    break;
                case SelectScreenStates.STAGESELECT_RANDOMIZING:
                    stateUpdate = RandomizingStageUpdateLoop;
                    // Randomizing runs for 2 seconds from now.
                    stopRandomizeTime = Time.timeSinceLevelLoad + 2.0f;
                    break;
                case SelectScreenStates.END:
                    // Clearing the handler stops all per-frame input before the scene load.
                    stateUpdate = null;
                    if (currentSelectedCharacters != null)
                        ChosenCharas = currentSelectedCharacters;
                    else {
                        ChosenCharas[0] = "Rosa";
                        ChosenCharas[1] = "Marc";
                    }
                    // Hides button prompts and disables every player's UI map, then starts the
                    // fade-out and load of the chosen stage.
                    foreach (var buttonPrompt in FindObjectsOfType<ButtonPromptScript>()) {
                        buttonPrompt.DisablePrompt();
                    }
                    foreach (var player in Rewired.ReInput.players.Players) {
                        player.controllers.maps.SetMapsEnabled(false, "UI");
                    }
                    LoadLevel(chosenStage);
                    break;
            }
        }
    }
}
}
