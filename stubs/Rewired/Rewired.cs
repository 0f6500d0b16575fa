// Stand-in for Rewired (input): players hold the button and axis state that the host sets, actions
// belong to map categories that can be switched per player, and every scene load puts the maps back
// to their defaults, as Rewired's Input Manager does. Keyboard and joystick maps name the element of
// each action.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Joystick }
    public enum AxisRange { Full, Positive, Negative }
    public enum Pole { Positive, Negative }
    public enum InputActionType { Axis, Button }

    public class InputAction
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string descriptiveName { get; internal set; }
        public InputActionType type { get; internal set; }
        public string categoryName { get; internal set; }
    }

    public class ActionElementMap
    {
        public int actionId { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        internal Controller controller;
    }

    public class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }
        internal readonly List<ActionElementMap> maps = new List<ActionElementMap>();
    }

    public class Keyboard : Controller { }

    public class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; internal set; }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; internal set; }
        public int controllerId { get; internal set; }
        public ControllerType controllerType { get; internal set; }
    }

    public class Player
    {
        readonly Dictionary<string, float> raw = new Dictionary<string, float>(), current = new Dictionary<string, float>(), previous = new Dictionary<string, float>();
        public int id { get; internal set; }
        public ControllerHelper controllers { get; }

        internal Player(int id) { this.id = id; controllers = new ControllerHelper(this); }

        // Stand-in: the host presses (value 1, or an axis value), or releases (0) an action.
        public void SetInput(string action, float value)
        {
            raw[action] = value;
            // The last active controller is the first joystick whenever one is plugged in,
            // otherwise the keyboard, whichever device the host meant; Rewired reports the
            // controller that actually gave the input.
            controllers.lastActive = controllers.joystickCount > 0 ? (Controller)controllers.Joysticks[0] : controllers.Keyboard;
        }

        internal void Clear()
        {
            raw.Clear();
            current.Clear();
            previous.Clear();
            controllers.maps.Reset();
            while (controllers.joystickCount > 0) controllers.Remove(controllers.Joysticks[0]);
            controllers.lastActive = null;
        }

        internal void NextFrame()
        {
            previous.Clear();
            foreach (var pair in current) previous[pair.Key] = pair.Value;
            current.Clear();
            foreach (var pair in raw) current[pair.Key] = pair.Value;
        }

        float Read(Dictionary<string, float> values, string action)
        {
            InputAction a = ReInput.mapping.GetAction(action);
            if (a == null || !controllers.maps.IsCategoryEnabled(a.categoryName)) return 0f;
            return values.TryGetValue(action, out float v) ? v : 0f;
        }

        public bool GetButton(string action) { return Read(current, action) != 0; }
        public bool GetButtonDown(string action) { return Read(current, action) != 0 && Read(previous, action) == 0; }
        public bool GetButtonUp(string action) { return Read(current, action) == 0 && Read(previous, action) != 0; }
        /// <summary>
        /// The value is the one the host set, the same as GetAxisRaw, whereas Rewired's GetAxis
        /// applies the Input Behavior's processing, such as sensitivity and gravity on digital
        /// axes.
        /// </summary>
        public float GetAxis(string action) { return Read(current, action); }
        public float GetAxisRaw(string action) { return Read(current, action); }
        public bool GetAnyButtonDown() { return ReInput.mapping.actions.Any(a => GetButtonDown(a.name)); }

        public class ControllerHelper
        {
            readonly Player player;
            internal Controller lastActive;
            readonly List<Joystick> joysticks = new List<Joystick>();
            public MapHelper maps { get; }
            public Keyboard Keyboard { get; } = new Keyboard { name = "Keyboard", type = ControllerType.Keyboard };

            internal ControllerHelper(Player player) { this.player = player; maps = new MapHelper(player); }

            public int joystickCount => joysticks.Count;
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();
            public Controller GetLastActiveController() { return lastActive; }

            internal void Add(Joystick j) { joysticks.Add(j); lastActive = j; }
            internal void Remove(Joystick j) { joysticks.Remove(j); if (lastActive == j) lastActive = null; }
        }

        public class MapHelper
        {
            readonly Player player;
            readonly Dictionary<string, bool> enabled = new Dictionary<string, bool>();

            internal MapHelper(Player player) { this.player = player; }

            internal bool IsCategoryEnabled(string category)
            {
                return enabled.TryGetValue(category, out bool on) ? on : ReInput.mapping.CategoryDefault(category);
            }

            internal void Reset() { enabled.Clear(); }

            public void SetMapsEnabled(bool state, string categoryName) { enabled[categoryName] = state; }

            public void SetAllMapsEnabled(bool state)
            {
                foreach (string category in ReInput.mapping.actions.Select(a => a.categoryName).Distinct()) enabled[category] = state;
            }

            IEnumerable<ActionElementMap> All(Controller controller, bool skipDisabledMaps)
            {
                return controller.maps.Where(m => !skipDisabledMaps || IsCategoryEnabled(ReInput.mapping.actions[m.actionId].categoryName));
            }

            public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
            {
                return All(controller, skipDisabledMaps).FirstOrDefault(m => m.actionId == actionId);
            }

            public IEnumerable<ActionElementMap> ButtonMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
            {
                InputAction action = ReInput.mapping.GetAction(actionName);
                var controllers = controllerType == ControllerType.Keyboard ? new Controller[] { player.controllers.Keyboard } : player.controllers.Joysticks.ToArray<Controller>();
                return controllers.SelectMany(c => All(c, skipDisabledMaps)).Where(m => action != null && m.actionId == action.id).ToList();
            }

            // Stand-in: a keyboard map entry of this player (the key of an action, or of one pole of an axis).
            public void MapKey(string actionName, KeyCode key, Pole pole = Pole.Positive)
            {
                InputAction action = ReInput.mapping.GetAction(actionName);
                player.controllers.Keyboard.maps.Add(new ActionElementMap
                {
                    actionId = action.id, keyCode = key, axisContribution = pole, controller = player.controllers.Keyboard,
                    axisRange = action.type == InputActionType.Axis ? AxisRange.Full : AxisRange.Positive
                });
            }
        }
    }

    public class PlayerHelper
    {
        /// <summary>
        /// There are always exactly two players, ids 0 and 1; Rewired builds its players from the
        /// Input Manager setup.
        /// </summary>
        readonly List<Player> players = new List<Player> { new Player(0), new Player(1) };
        public IList<Player> Players => players.AsReadOnly();
        public int PlayerCount => players.Count;
        public Player GetPlayer(int playerId) { return players[playerId]; }
    }

    public class MappingHelper
    {
        internal readonly List<InputAction> actions = new List<InputAction>();
        readonly Dictionary<string, bool> categoryDefaults = new Dictionary<string, bool>();

        public InputAction GetAction(string actionName) { return actions.FirstOrDefault(a => a.name == actionName); }

        internal bool CategoryDefault(string category) { return categoryDefaults.TryGetValue(category, out bool on) && on; }

        // Stand-in: the host defines the project's map categories and actions.
        public void AddCategory(string name, bool enabledByDefault) { categoryDefaults[name] = enabledByDefault; }

        // Stand-in: see AddCategory.
        public InputAction AddAction(string name, string descriptiveName, string category, InputActionType type)
        {
            var action = new InputAction { id = actions.Count, name = name, descriptiveName = descriptiveName, categoryName = category, type = type };
            actions.Add(action);
            return action;
        }
    }

    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        static int nextControllerId;

        static ReInput()
        {
            PlayerLoop.earlyUpdate += () => { foreach (Player p in players.Players) p.NextFrame(); };
            UnityEngine.SceneManagement.SceneManager.beforeSceneWake += () => { foreach (Player p in players.Players) p.controllers.maps.Reset(); };
            PlayerLoop.reset += () => { foreach (Player p in players.Players) p.Clear(); };
        }

        // Stand-in: the host plugs a pad into a player; elementIds names the element of each action.
        public static Joystick ConnectJoystick(int playerId, string name, Guid hardwareTypeGuid, IDictionary<string, int> elementIds)
        {
            Player player = players.GetPlayer(playerId);
            var joystick = new Joystick { id = nextControllerId++, name = name, type = ControllerType.Joystick, hardwareTypeGuid = hardwareTypeGuid };
            foreach (var pair in elementIds)
            {
                InputAction action = mapping.GetAction(pair.Key);
                joystick.maps.Add(new ActionElementMap
                {
                    actionId = action.id, elementIdentifierId = pair.Value, controller = joystick,
                    axisRange = action.type == InputActionType.Axis ? AxisRange.Full : AxisRange.Positive
                });
            }
            player.controllers.Add(joystick);
            ControllerConnectedEvent?.Invoke(Args(joystick));
            return joystick;
        }

        // Stand-in: the host unplugs a player's pad.
        public static void DisconnectJoystick(int playerId)
        {
            Player player = players.GetPlayer(playerId);
            if (player.controllers.joystickCount == 0) return;
            Joystick joystick = player.controllers.Joysticks[0];
            ControllerPreDisconnectEvent?.Invoke(Args(joystick));
            player.controllers.Remove(joystick);
            ControllerDisconnectedEvent?.Invoke(Args(joystick));
        }

        static ControllerStatusChangedEventArgs Args(Controller c)
        {
            return new ControllerStatusChangedEventArgs { name = c.name, controllerId = c.id, controllerType = c.type };
        }
    }
}

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        [NonSerialized] public bool isOpen;
        public event Action ScreenClosedEvent;
        /// <summary>
        /// Opening only sets the flag; no mapping screen is shown.
        /// </summary>
        public void Open() { isOpen = true; }
        /// <summary>
        /// The save argument is ignored and nothing is stored, unlike Rewired, which saves the
        /// edited mappings when it is true.
        /// </summary>
        public void Close(bool save) { isOpen = false; ScreenClosedEvent?.Invoke(); }
    }
}

namespace Rewired.Data.Mapping
{
    public class HardwareJoystickMap : ScriptableObject
    {
        public Guid Guid { get; set; }
    }
}
