using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// One cursor per player on the character grid. It reads that player's UI axes, raycasts
    /// forward to find the box it is over, mirrors that box into the player's portrait panel, and
    /// tweens between grid cells. A submit locks the choice and a cancel releases it.
    /// </summary>
    public class SelectArrowScript : MonoBehaviour
    {
        private Rewired.Player thisPlayer;      //  The player object that represents this selector arrows particular player
        private int playerID;                   //  The ID given by Rewired (corresponds to the player#)
        private bool selectLocked;              //  Is the box locked? Prevents movement if a selection is made
        private bool isMovingToNewBox;          //  Is the selector moving to a new box? Prevents button from being held to move selector

        private float rawXAxis;                 //  Raw horizontal axis based on input device (no deceleration/acceleration applied)
        private float rawYAxis;                 //  Raw vertical axis based on input device (no deceleration/acceleration applied)

        /// <summary>
        /// Refreshed by the raycast in Update every frame while unlocked. Only the frame's latest
        /// hit is kept.
        /// </summary>
        private RaycastHit selectBoxHit;        //  Contains info about the current SelectBox thats being hovered 

        [SerializeField]
        public float moveSpeed = 0.25f;         //  How long it takes (in seconds) to move from one box to the next

        /// <summary>
        /// Stays set after the cursor leaves a box. Move reads its grid position to find the next
        /// cell, so Move never runs before the first raycast hit.
        /// </summary>
        private SelectBoxScript currentBox;     //  Current SelectBox that is being hovered
        public GameObject arrowLabel;           //  The bouncing locator text that displays above the arrow
        public LayerMask uiLayer;               //  The layer which the UI cube boxes (SelectBoxes) are on -- set in the inspector

        private SelectPortraitScript selfPortScript;    //  A reference to the selectPortraitScript's parent object that contains it and initializes it (P1Canvas or P2Canvas gameObject)
        private JSONNode charaDataJSONNode;

        private Sequence inOutSequence;

        private void Awake()
        {
            DOTween.Init();
            // Every arrow loads its own copy of the character data at Awake. The file must have an
            // entry for each box's character name, because the info text indexes it directly.
            charaDataJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");
        }

        #region Initializer Stuffs
        public void Init(int newID)
        {
            //  Check if this is standard version game or practice 
            if (GameManager.CurrentGameType != GameType.PRACTICE)
            {
                // Outside practice the passed ID decides everything: 0 binds player 1, 1 binds
                // player 2. Any other value leaves thisPlayer unset, and Update would then throw.
                playerID = newID;

                //  The arrow is controlled by the selector, not by switch, so you pick which player this arrow is
                switch (playerID)
                {
                    case 0: //  We're Player #1 for P1
                    {
                        thisPlayer = ControllerManager.player1;
                        // The P1 label bobs down and the P2 label bobs up, one unit over half a
                        // second, looping forever. DeselectBox restarts the same tweens, so keep
                        // the two in step.
                        arrowLabel.transform.DOLocalMove(arrowLabel.transform.localPosition + Vector3.down, 0.5f)
                                            .SetLoops(-1, LoopType.Yoyo);
                        break;
                    }
                    case 1: //  We're player #2 for P2
                    {
                        thisPlayer = ControllerManager.player2;
                        arrowLabel.transform.DOLocalMove(arrowLabel.transform.localPosition + Vector3.up, 0.5f)
                                            .SetLoops(-1, LoopType.Yoyo);
                        break;
                    }
                }

                //  Rewired override to make the menu's UI responsive to THIS controller
                thisPlayer.controllers.maps.SetMapsEnabled(true, "UI");
            }
            else  //  We're playing practice mode (only 1 arrow needed for first player)
            {
                //  Decipher which player this arrow is for. Should be #1 though during practice
                if (this.name.Contains("P1"))
                {
                    // In practice both arrows read player 1's controller. Only the ID differs,
                    // chosen by the object name, and the P2 arrow is disabled further down.
                    thisPlayer = ControllerManager.player1;
                    playerID = 0;
                }
            	else
                {
                    thisPlayer = ControllerManager.player1;
                    playerID = 1;
                }
                thisPlayer.controllers.maps.SetMapsEnabled(true, "UI");
            }

            //  Set the arrows color and cursor name
            switch (playerID)
            {
                case 0: //  P1's portrait script
                    selfPortScript = SelectScreenManager.instance.P1PortScriptRef;
                    // The cursor tint is the outline colour for that player index. This matches
                    // Update, where the box outline gets the Rewired player id as its colour
                    // index.
                    GetComponentInChildren<SpriteRenderer>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor0;
                    transform.Find("Canvas").GetComponentInChildren<Text>().text = "P1";
                    break;
                case 1: //  P2's portrait script
                    selfPortScript = SelectScreenManager.instance.P2PortScriptRef;
                    GetComponentInChildren<SpriteRenderer>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor1;
                    transform.Find("Canvas").GetComponentInChildren<Text>().text = "P2";

                    if (GameManager.CurrentGameType == GameType.PRACTICE) //  If we're playing practice mode. Disable this part.
                    {
                        // This runs after selfPortScript and the label are set, so the disabled P2
                        // arrow is still fully set up. Its OnDisable clears any outline, though
                        // currentBox is still null here.
                        this.gameObject.SetActive(false);

                    }
                    break;
            }
        }
        #endregion

        private void Update()
        {
            // All input is ignored outside character select, including cancel.
            if (SelectScreenManager.CurrentState == SelectScreenStates.CHARASELECT)
            {
                //  Get the current direction of the arrow
                rawXAxis = thisPlayer.GetAxisRaw("UIHorizontal");
                rawYAxis = thisPlayer.GetAxisRaw("UIVertical");

                if (!selectLocked) //  If your selection is not locked in
                {
                    #region Ray - Selection
                    //  Raycast in front of arrow to see if it's hitting a selectBox
                    if (Physics.Raycast(transform.position, Vector3.forward, out selectBoxHit, 5f, uiLayer)) //  If the box is on the right layer and in range
                    {
                        //  Check if the raycast hit an object with a SelectBoxScript
                        if (selectBoxHit.transform.GetComponent<SelectBoxScript>()) //  If the box can be selected, assign it as the current
                        {
                            currentBox = selectBoxHit.collider.GetComponent<SelectBoxScript>();

                            // During a move tween the ray can already hit the destination box.
                            // Highlighting, portrait updates and submit wait until the tween's
                            // OnComplete clears the flag.
                            if (!isMovingToNewBox)  //  Prevents edge case where the arrow hovers over the next box
                            {
                                //  Highlights the object that this arrow is current hovering on (turns on the outline for now)
                                currentBox.transform.GetComponentInChildren<cakeslice.Outline>().enabled = true;
                                // The outline colour is an index, and the player id is used as
                                // that index.
                                currentBox.transform.GetComponentInChildren<cakeslice.Outline>().color = thisPlayer.id;

                                //  Portrait effects:
                                //  To make the portraits show up based on color of arrow
                                /*  1: Change the currentCharaName that the P1PortraitScript uses  
                                 *  2: Change the color the border is set to
                                 *  3: Change the info text over to the char's info
                                 *  4: Change the big image to the char's image (do this in P1PortraitScript Update())
                                 *  
                                 ***  They read along in the P1PortraitScript which is a child on the same level as Canvas ***
                                */

                                    //  1: Set the currentcharaname string of this arrows specific portrait Canvas (each player has their own)
                                selfPortScript.currentCharaName = currentBox.thisBoxCharaName;

                                    //  2:  Based on either P1 or P2 (the color layout of player select screen) set the color of this boxes currently selected color
                                selfPortScript.currentPortColor = currentBox.currentSelectionColor;



                                //  3)  Big info text over the portraits
                                string fullText = charaDataJSONNode[currentBox.thisBoxCharaName]["FullName"].Value
                                                + "\nAge: " + charaDataJSONNode[currentBox.thisBoxCharaName]["Age"].Value
                                                + "\nHeight: " + charaDataJSONNode[currentBox.thisBoxCharaName]["Ht"].Value
                                                + "\nWeight: " + charaDataJSONNode[currentBox.thisBoxCharaName]["Wt"].Value + "\n";
                                selfPortScript.currentInfoText = fullText;

                                        //  4)      //  Enlarged image of the character name is handled in P1PortraitScript's Update()

                                if (SelectScreenManager.bigPortSprites.ContainsKey(currentBox.thisBoxCharaName + "_Big")) //  If a big port exists, show it
                                {
                                    // If a character has no big portrait, the portrait keeps
                                    // whatever image the last box set.
                                    selfPortScript.currentCharImage = SelectScreenManager.bigPortSprites[currentBox.thisBoxCharaName + "_Big"];
                                }

                                //  For Confirming Your Selection
                                if (thisPlayer.GetButtonDown("UISubmit")) //  If you pressed the cross or A button on controller
                                {
                                    StopAnimation();                                //  Stop bouncy text
                                    // Lock order matters: the label tween is killed before the box
                                    // records the pick, then further movement and highlighting are
                                    // blocked.
                                    currentBox.Select(playerID);                    //  Lock the selection of the character into the selector -- pass in this guys ID so the selectbox knows whose cursor it was
                                    selectLocked = true;                            //  Prevent movement
                                    // Appends to the label, and DeselectBox rebuilds the label
                                    // from the ID to undo it.
                                    GetComponentInChildren<Text>().text += " OK!";  //  "P#" -> "P# OK".
                                    GetComponentInChildren<SpriteRenderer>().enabled = false;   //  Turn of the cursor visually

                                    AudioManager.instance.PlaySFX("CharaSelect");
                                }
                            }
                        }
                        
                        //  If we're not already hovering, and the direction was pressed
                        //  A pick locked this frame keeps the cursor on its box
                        if (!selectLocked && (rawXAxis != 0 || rawYAxis != 0))
                        {
                            // Only one move at a time. Holding a direction starts the next step
                            // only once the current tween finishes, so the cursor steps one box
                            // per moveSpeed.
                            if (!DOTween.IsTweening(transform)) //  Readability
                                Move(rawXAxis, rawYAxis);   //  Move to the next box
                        }
                    }
                    #endregion
                }
                #region Cancel Selection
                else if (thisPlayer.GetButtonDown("UICancel"))  //  Play wants to deselect their choice
                {
                    // Only reachable while locked, because the unlocked branch owns the frame.
                    // Cancel therefore always has a currentBox to release.
                    DeselectBox();
                }
                #endregion
            }
        }

        #region Movement
        //  x asis (1, -1)		y axis ( 1, -1)  -- its the axis in space, lol
        //  if y = 0, x = 1 then we move, We are moving Right
        //  if y = 0, x = -1 then we move, We are moving Left
        //  if x = 0, y = 1 then we move, We are moving (up)
        //  if x = 0, y = -1 then we move, We are moving (down)
        private void Move(float lastRawX, float lastRawY) //  Raw axis being sent by the player which way to move
        {
            // Horizontal input wins over vertical; a diagonal moves only along X. Both ends wrap.
            // For example, with 4 columns, going right from column 3 lands on column 0, and going
            // left from 0 lands on 3.
            int newPosX = 0;
            int newPosY = 0;

            /***************X-axis**************/
            if (lastRawX != 0)  //  Player intends to move horizontally
            {
                newPosY = currentBox.gridLocY;  //  Line up the arrow evenly with the next selection box

                if (lastRawX > 0)//  If the player is wanting to go + in the x (move right)
                {
                    if (currentBox.gridLocX + 1 < SelectScreenManager.instance.NumCols) //  Go to the next index but only if you can (prevents error spam)
                    {
                        newPosX = currentBox.gridLocX + 1;
                    }
                    else//  Otherwise, loop to the other side.
                    {
                        newPosX = 0;
                    }
                }
                else //  If the player is wanting to go - in the x (move left)
                {
                    if (currentBox.gridLocX - 1 > -1)     //  Go to the next index but prevent going negative (prevents error spam)
                    {
                        newPosX = currentBox.gridLocX - 1;
                    }
                    else//  Otherwise, loop back to the other side
                    {
                        newPosX = SelectScreenManager.instance.NumCols - 1;
                    }
                }
                // Empty cells are holes in the grid. Moving into one is ignored and the cursor
                // stays put, with no skipping past the hole.
                if (SelectScreenManager.grid2DArray[newPosX, newPosY] != null)
                {
                    isMovingToNewBox = true;
                    currentBox.transform.GetComponentInChildren<cakeslice.Outline>().enabled = false;               //  Turn off the current box's outline feature first
                    // The cursor stops one unit in front of the box so the forward raycast still
                    // hits it.
                    transform.DOMove(SelectScreenManager.grid2DArray[newPosX, newPosY].transform.position + Vector3.back, moveSpeed)    //  Move the cursor in front of the box to prevent raycast snapback
                             .OnStart(() =>  {
                                AudioManager.instance.PlaySFX("CursorMove");
                            } )
                             .OnComplete(() => { isMovingToNewBox = false; } );                                                            //  Move the cursor to the next box
                }
            }
            /***************Y-axis**************/
            else if (lastRawY != 0)  //  Player intends to move vertically
            {
                newPosX = currentBox.gridLocX;  //  Line it up evenly with the next selection box

                // With a single row, vertical input does nothing. The repeated row check on the
                // down branch is always true once this check passes.
                if (SelectScreenManager.instance.NumRows > 1)   //  Only get here if there are more than 1 rows in the menu
                {
                    // Positive vertical input lowers the row index, so row 0 is the top row. Both
                    // ends wrap: up from row 0 goes to the last row.
                    if (lastRawY > 0) //  If the player is wanting to go + in the y (move up) -> USER_Y is negative in rewired, ignore it. 
                    {
                        if (currentBox.gridLocY - 1 > -1)  //  Go to the next index but prevent going negative (prevents error spam)
                        {
                            newPosY = currentBox.gridLocY - 1;
                        }
                        else
                        {
                            newPosY = SelectScreenManager.instance.NumRows - 1;
                        }
                    }
                    else if(SelectScreenManager.instance.NumRows > 1) //  If the player is wanting to go - in the y (move down) -- USER_Y is positive in rewired...again, ignore it.   u(-v_-) 
                    {
                        if (currentBox.gridLocY + 1 < SelectScreenManager.instance.NumRows)     //  Go to the next index but prevent going past the last row (prevents error spam)
                        {
                            newPosY = currentBox.gridLocY + 1;
                        }
                        else //  Otherwise lope back to the other side
                        {
                            newPosY = 0;
                        }
                    }

                    Debug.Log("Next position is (" + newPosX + ", " + newPosY + ")");

                    if (SelectScreenManager.grid2DArray[newPosX, newPosY] != null)
                    {
                        isMovingToNewBox = true;
                        currentBox.transform.GetComponentInChildren<cakeslice.Outline>().enabled = false;                   //  Turn off the current box's outline feature first
                        transform.DOMove(SelectScreenManager.grid2DArray[newPosX, newPosY].transform.position + Vector3.back, moveSpeed)    //  Move the cursor in front of the box to prevent raycast snapback
                                 .OnStart(() => {
                                        AudioManager.instance.PlaySFX("CursorMove");
                                    } )
                                 .OnComplete(() => {  isMovingToNewBox = false;   } );                                                          //  Move the cursor to the next box
                    }
                }
            }
        }
        #endregion

        private void OnDisable()
        {
            // Null until the first raycast hit, for example when the P2 arrow is disabled in
            // practice during Init.
            if (currentBox != null)
            {
                currentBox.transform.GetComponentInChildren<cakeslice.Outline>().enabled = false;
            }
        }

        #region Idle / Locking Funcs
        //  Just for halting hte animation of this arrow's child Canvas that moves up and down above the arrow when selecting a char
        public void StopAnimation()
        {
            arrowLabel.transform.DOKill();  // Stops the bouncing
            // Snaps the label back to its local origin with a zero-length tween once the bobbing
            // is killed.
            arrowLabel.transform.DOLocalMove(Vector3.zero, 0f);
        }

        public void DeselectBox()
        {
            AudioManager.instance.PlaySFX("Cancel");

            currentBox.Deselect(playerID); //  Unlock the character from the selector
            selectLocked = false;
            GetComponentInChildren<SpriteRenderer>().enabled = true;

            switch (playerID)
            {
                case 0: //  We're Player #1 for P1
                    {
                        // Starts from wherever StopAnimation left the label, which is the local
                        // origin, so the bob range matches the one set in Init.
                        arrowLabel.transform.DOLocalMove(arrowLabel.transform.localPosition + Vector3.down, 0.5f)
                                            .SetLoops(-1, LoopType.Yoyo);
                        break;
                    }
                case 1: //  We're player #2 for P2
                    {
                        arrowLabel.transform.DOLocalMove(arrowLabel.transform.localPosition + Vector3.up, 0.5f)
                                            .SetLoops(-1, LoopType.Yoyo);
                        break;
                    }
            }

            GetComponentInChildren<Text>().text = "P" + (playerID + 1); //  "P# OK" -> "P#"
        }
        #endregion
    }
}
