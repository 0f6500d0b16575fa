/*
 * Shows the button or key graphic, and optionally a label, for each Rewired action named in
 * prompts, matching the controller the player last used. Start collects the child Images, the
 * child Label text and the keyboard sprites from Resources, then calls ShowButtons; ReloadButtons
 * repeats that call. ShowButtons picks a controller and hands each non-empty action to
 * ValidateAction. ValidateAction writes a sprite into buttonImg at the same index as the prompt.
 * Joystick sprites come from ControllerButtons by the joystick's hardware GUID, and keyboard
 * sprites come from kbImages by key code name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


// This script handles displaying the proper Xbox/Mouse&Keyboard button graphic


public class ButtonPromptScript : MonoBehaviour {

    /// <summary>
    /// Filled by GetComponentsInChildren, which also returns an Image on this object itself. Index
    /// i is paired with prompts[i], so the hierarchy order must line up with the prompts order.
    /// </summary>
    private Image[] buttonImg;
    private Text buttonLabel;
    public string[] prompts;
    public int playerID;
    public string spriteName;
    public string customText;
    /// <summary>
    /// Keyed by sprite name, and looked up with KeyCode.ToString(). Each key sprite must therefore
    /// be named exactly like its KeyCode member.
    /// </summary>
    private Dictionary<string, Sprite> kbImages;
    /// <summary>
    /// When true, the first element map found for the action supplies the graphic. When false, a
    /// graphic is only found through the axis-contribution search, which needs useAxisCont.
    /// </summary>
    public bool autoLoadFromDatabase = true;
    public bool useAxisCont;
    public bool hideText;

    /// <summary>
    /// Parallel to prompts and read only when autoLoadFromDatabase is false and useAxisCont is
    /// true. It must then be at least as long as prompts.
    /// </summary>
    public Rewired.Pole[] axisContributionsToCheck;

    public Color textColor;

    void Awake() {
    }

    public void Start() {
        buttonImg = GetComponentsInChildren<Image>();
        // A direct child named "Label" with a Text component is required; otherwise this line
        // throws.
        buttonLabel = transform.Find("Label").GetComponent<Text>();
        buttonLabel.color = textColor;
        kbImages = new Dictionary<string, Sprite>();

        Sprite[] kbKeyList = Resources.LoadAll<Sprite>("Images/UI/Buttons/KB/");

        foreach (Sprite key in kbKeyList) {
            // Duplicate sprite names in the folder make Add throw.
            kbImages.Add(key.name, key);
        }

        ShowButtons();

    }


    /// <summary>
    /// This function is designed to refresh the buttons for any case where
    /// buttons are toggled on/off (eg Dialogue Cutscene)
    /// </summary>
    public void ReloadButtons() {
        ShowButtons();
    }

    private void ShowButtons()
    {
        // playerID is a list index into Rewired's players, not a player id lookup.
        Rewired.Player player = Rewired.ReInput.players.Players[playerID];

        // The fallback order when no controller has been used yet is the first joystick, then the
        // keyboard.
        Rewired.Controller controllerType = player.controllers.GetLastActiveController(); // this would catch left stick, etc

        if(controllerType == null) {
            if (player.controllers.joystickCount > 0) {
                controllerType = player.controllers.Joysticks[0];
            } else {
                controllerType = player.controllers.Keyboard;
            }
        }

        // Still null only if the player has neither a joystick nor a keyboard; nothing is drawn
        // then.
        if (controllerType == null) {
            return;
        }

        for (int i = 0; i < prompts.Length; i++) {

            if (string.IsNullOrEmpty(prompts[i])) {
                continue;
            }

            // GetAction returns null for names that are not defined actions, and those prompts are
            // skipped.
            Rewired.InputAction action = Rewired.ReInput.mapping.GetAction(prompts[i]);

            if (action != null) {
                ValidateAction(player, controllerType, action, i);
            }
        }
    }

    private void ValidateAction(Rewired.Player p, Rewired.Controller controller, Rewired.InputAction action, int index) {
        switch (controller.type) {
            case Rewired.ControllerType.Joystick:
                if(autoLoadFromDatabase) {
                    if (p == null || controller == null || action == null) {
                        Debug.Log("Action " + action.descriptiveName + "is invalid");
                        return; // guard for if we want to support whatever this is
                    }

                    Debug.Log("Action " + action.descriptiveName + " is valid, now looking for element");

                    Rewired.ActionElementMap aem = p.controllers.maps.GetFirstElementMapWithAction(controller, action.id, true);

                    if (aem == null) {
                        return;
                    }


                    // The hardware GUID, element id and axis range together pick the sprite from
                    // ControllerButtons' table.
                    Sprite buttonSprite = ControllerButtons.GetButton((controller as Rewired.Joystick).hardwareTypeGuid, aem.elementIdentifierId, aem.axisRange);

                    // Returning here leaves the previous sprite in place and also skips the label
                    // update below.
                    if (buttonSprite == null) {
                        return;
                    }

                    buttonImg[index].sprite = buttonSprite;
                } else {
                    
                    Sprite buttonSprite = null;

                    // With useAxisCont false, buttonSprite stays null.
                    switch (useAxisCont) {
                        case false:
                            break;
                        case true:
                            var actionMaps = p.controllers.maps.ButtonMapsWithAction(Rewired.ControllerType.Joystick, prompts[index], false);

                            foreach (var map in actionMaps) {
                                // Filter out to only get the matching axis
                                if (map.axisContribution == axisContributionsToCheck[index]) {
                                    buttonSprite = ControllerButtons.GetButton((controller as Rewired.Joystick).hardwareTypeGuid, map.elementIdentifierId, map.axisRange);
                                    break;
                                }
                            }
                            break;
                    }

                    // When no map matches the requested pole, this assigns null and blanks the
                    // image. The same happens when useAxisCont is false.
                    buttonImg[index].sprite = buttonSprite;
                }

                // customText, when set, overrides the action's descriptive name for the label.
                if (buttonLabel != null && hideText == false) {
                    if (string.IsNullOrEmpty(customText) == true) {
                        buttonLabel.text = Rewired.ReInput.mapping.GetAction(prompts[index]).descriptiveName;
                    } else {
                        buttonLabel.text = customText;
                    }
                }
                break;
            case Rewired.ControllerType.Keyboard:
                if (autoLoadFromDatabase) {

                    if (p == null || controller == null || action == null) {
                        return; // guard for if we want to support whatever this is
                    }

                    Rewired.ActionElementMap aem = p.controllers.maps.GetFirstElementMapWithAction(controller, action.id, false);

                    if (aem != null) {
                        // Throws KeyNotFoundException when kbImages has no sprite named after this
                        // key code.
                        buttonImg[index].sprite = kbImages[aem.keyCode.ToString()];

                        // In this branch the label is only written when useAxisCont is false,
                        // unlike the joystick branch.
                        if (useAxisCont == false && buttonLabel != null && hideText == false) {
                            if (string.IsNullOrEmpty(customText) == true) {
                                buttonLabel.text = Rewired.ReInput.mapping.GetAction(prompts[index]).descriptiveName;
                            } else {
                                buttonLabel.text = customText;
                            }
                        }

                    } else {
                        Debug.Log("AEM is null, uh, you're kind of fucked");
                    }
                } else {
                    var keyCode = string.Empty;

                    switch (useAxisCont) {
                        case false:
                            break;
                        case true:

                            var keyCodes = p.controllers.maps.ButtonMapsWithAction(Rewired.ControllerType.Keyboard, prompts[index], false);

                            foreach (var key in keyCodes) {
                                if (key.axisContribution == axisContributionsToCheck[index]) {
                                    keyCode = key.keyCode.ToString();
                                    break;
                                }
                            }

                            break;
                    }

                    // Unlike the joystick branch, a miss here keeps the previous sprite rather
                    // than clearing it.
                    if (string.IsNullOrEmpty(keyCode) == false) {
                        buttonImg[index].sprite = kbImages[keyCode];
                    }

                    if (buttonLabel != null && hideText == false) {
                        if (string.IsNullOrEmpty(customText) == true) {
                            buttonLabel.text = Rewired.ReInput.mapping.GetAction(prompts[index]).descriptiveName;
                        } else {
                            buttonLabel.text = customText;
                        }
                    }
                }
                break;
        }
    }

    public void ChangeLabelText(string newValue)
    {
        // Needs Start to have run first, since buttonLabel is only assigned there.
        buttonLabel.text = newValue;
    }

    public void DisablePrompt()
    {
        // Only disables the component; the sprites and label already shown stay on screen.
        this.enabled = false;
        return;
    }
}
