using System;
using UnityEngine;
using UnityEngine.UI;

namespace FinalSpike.Host.Scenes
{
    /// <summary>
    /// Pieces that several scenes hold: button prompts and the controller glyph table.
    /// </summary>
    public static class Shared
    {
        public static ButtonPromptScript Prompt(string name, Transform parent, float x, float y, params string[] actions)
        {
            GameObject go = Host.Build.UI(name, parent, x, y);
            foreach (string action in actions) Host.Build.Picture("Button_" + action, go.transform);
            Host.Build.Label("Label", go.transform, "");
            return go.AddComponent<ButtonPromptScript>().With(p => { p.prompts = actions; p.textColor = Color.white; });
        }

        public static void ControllerButtons(Transform canvas)
        {
            // A keyboard entry, with no joystick map, comes first; the glyph lookups skip it.
            Type entryType = typeof(ControllerButtons).GetNestedType("ControllerEntry", System.Reflection.BindingFlags.NonPublic);
            object keyboard = Activator.CreateInstance(entryType, true);
            Host.Build.Set(keyboard, "name", "Keyboard");
            object entry = Activator.CreateInstance(entryType, true);
            Host.Build.Set(entry, "name", "Pad");
            Host.Build.Set(entry, "joystick", new Rewired.Data.Mapping.HardwareJoystickMap { Guid = Project.PadGuid });
            Array entries = Array.CreateInstance(entryType, 2);
            entries.SetValue(keyboard, 0);
            entries.SetValue(entry, 1);
            ControllerButtons buttons = canvas.gameObject.AddComponent<ControllerButtons>();
            Host.Build.Set(buttons, "controllers", entries);
        }
    }
}
