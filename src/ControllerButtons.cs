using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// Attached to the 'UI' GameObject; it will store and return a sprite based
/// on the provided GUID and contains a mapping of controller / input sprites.
/// Attach a ControllerButtons component to the canvas in the scene.
/// </summary>
public class ControllerButtons : MonoBehaviour {

    #region Fields
    private JSONNode lookupTable;
    private string dirPath;

    private static ControllerButtons Instance;

    [SerializeField]
    ControllerEntry[] controllers; // information associated with particular controllers
    #endregion Fields



    #region Methods

    /// <summary>
    /// Rebuilds every joystick entry's buttons from the lookup table, replacing any set in the
    /// inspector; the table is keyed by each joystick map's GUID string.
    /// </summary>
    void Awake() {
        Instance = this;

        // read in json to a jsonNode so we can determine id of controller via JSONNode.Value

        lookupTable = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/ControllerLookupTable.json");

        for (int i = 0; i < Instance.controllers.Length; i++) {
            if (Instance.controllers[i].joystick == null)
                continue;  // Skip over keyboard, it has no joystick map to look up

            // The element id is the index, so ids 0 to TotalCount-1 get entries.
            int buttonCount = lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["buttonInfo"]["TotalCount"].AsInt;
            Instance.controllers[i].buttons = new ButtonEntry[buttonCount];
            for (int x = 0; x < buttonCount; x++) {
                ButtonEntry entry = new ButtonEntry();
                entry.elementIdentifierId = x;

                // imgFolderLoc is joined to the file name with nothing between, so it must end in
                // a separator. A missing sprite leaves the entry's sprites null, and lookups for
                // it return null.
                if(Resources.Load<Sprite>("Images/UI/" + (string)lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["imgFolderLoc"] + lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["buttonInfo"][x.ToString()].Value) != null) {
                    entry.button = Resources.Load<Sprite>("Images/UI/" + (string)lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["imgFolderLoc"] + lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["buttonInfo"][x.ToString()].Value);
                    // Both poles get the base sprite, so the axis range doesn't change the result
                    // for loaded entries.
                    entry.buttonPos = entry.button;
                    entry.buttonNeg = entry.button;
                }

                controllers[i].buttons[x] = entry;
            }
        }
    }

    /// <summary>
    /// Get the button for the particular element identifier based on the
    /// specified joystick guid. 
    /// Returns null if no matching sprite is found.
    /// </summary>
    /// <param name="joystickGuid"></param>
    /// <param name="elementIdentifierId"></param>
    /// <param name="axisRange">The positive or negative aspect of the element</param>
    /// <returns></returns>
    public static Sprite GetButton(System.Guid joystickGuid, int elementIdentifierId, Rewired.AxisRange axisRange) {
        if(Instance == null) {
            return null;
        }

        if(Instance.controllers == null) {
            return null;
        }

        Debug.Log("Current GUID:" + joystickGuid);


        // The first entry whose joystick GUID matches decides; null entries and keyboard entries
        // are skipped.
        for (int i = 0; i < Instance.controllers.Length; i++) {
            if (Instance.controllers[i] == null)
                continue;   // Skip this controller because it's null

            if (Instance.controllers[i].joystick == null)
                continue;  // Skip over keyboard, wouldn't show up in GetSpriteWithName anyway

            if (Instance.controllers[i].joystick.Guid != joystickGuid)
                continue;

            return Instance.controllers[i].GetButton(elementIdentifierId, axisRange);
        }

        // No matching joystick found
        return null;
    }

    public static Sprite GetSpriteWithName(System.Guid joystickGuid, string key) {
        Sprite sprite = null;
        if(Instance == null) {
            return null;
        }

        // The loop doesn't stop on a match, so the last matching entry decides; null when none
        // matches. Keyboard entries have no joystick and are skipped.
        for (int i = 0; i < Instance.controllers.Length; i++) {
            if (Instance.controllers[i].joystick != null && Instance.controllers[i].joystick.Guid == joystickGuid) {
                sprite = Resources.Load<Sprite>("Images/UI/" + (string)Instance.lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["imgFolderLoc"] + key);
            }
        }

        return sprite;
    }

    #endregion Methods

    #region Nested Classes
    [System.Serializable]
    class ControllerEntry {
        public string name;
        public Rewired.Data.Mapping.HardwareJoystickMap joystick;
        public ButtonEntry[] buttons;

        public Sprite GetButton(int elementIdentifierId, Rewired.AxisRange axisRange) {
            
            if (buttons == null) {
                return null;
            }

            // The first button with this id decides, even when its sprite is null.
            for (int i = 0; i < buttons.Length; i++) {
                if (buttons[i] == null)
                    continue;

                if (buttons[i].elementIdentifierId != elementIdentifierId)
                    continue; // Not the buttom we're looking for

                    return buttons[i].GetButton(axisRange);
            }

            return null;
        }
    }

    [System.Serializable]
    class ButtonEntry {
        public int elementIdentifierId;
        public Sprite button;
        public Sprite buttonPos;
        public Sprite buttonNeg;

        public Sprite GetButton(Rewired.AxisRange axisRange) {
            // Full always gives the base sprite; a missing pole sprite falls back to it. Any other
            // value gives null.
            switch (axisRange) {
                case Rewired.AxisRange.Full:        // Full axis range, eg Horizontal/Vertical
                    return button;
                case Rewired.AxisRange.Positive:    // Positive axis range only, eg Jump
                    if(buttonPos != null) {
                        return buttonPos;
                    } else {
                        return button;
                    }
                case Rewired.AxisRange.Negative:    // Negative axis range only
                    if (buttonNeg != null) {
                        return buttonNeg;
                    } else {
                        return button;
                    }
            }

            return null;
        }
    }
    #endregion Nested Classes
}
