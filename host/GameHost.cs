using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FinalSpike.Host
{
    /// <summary>
    /// Plays Unity's part: loads a scene, runs frames, and takes the devices' and the screen's
    /// commands, one a line.
    /// </summary>
    public class GameHost
    {
        public GameHost(string streamingAssetsPath = null)
        {
            Project.Configure();
            PlayerLoop.Reset();
            if (streamingAssetsPath != null) Application.streamingAssetsPath = streamingAssetsPath;
        }

        public bool Running => !Application.hasQuit;

        public void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            PlayerLoop.RunFrame();
        }

        public void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / 0.02f);
            for (int i = 0; i < frames && Running; i++) PlayerLoop.RunFrame();
        }

        /// <summary>
        /// Runs one command; false once the game has quit.
        /// </summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return Running;
            string rest = string.Join(" ", words.Skip(2));
            switch (words[0])
            {
                case "press":
                    Player(words[1]).SetInput(words[2], words.Length > 3 ? float.Parse(words[3], CultureInfo.InvariantCulture) : 1f);
                    break;
                case "release":
                    Player(words[1]).SetInput(words[2], 0f);
                    break;
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "set":
                    SetValue(words[1], rest);
                    break;
                case "key":
                    Input.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    break;
                case "connect":
                    ReInput.ConnectJoystick(int.Parse(words[1]), "Pad " + words[1], Project.PadGuid, Project.PadElements);
                    break;
                case "disconnect":
                    ReInput.DisconnectJoystick(int.Parse(words[1]));
                    break;
                case "show":
                    Show();
                    break;
                case "where":
                    GameObject target = GameObject.Find(words[1]);
                    Console.WriteLine("where " + words[1] + ": " + (target != null ? target.transform.position.ToString() : "not found"));
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return Running;
        }

        static Rewired.Player Player(string id) { return ReInput.players.GetPlayer(int.Parse(id)); }

        static void SetValue(string name, string value)
        {
            GameObject go = GameObject.Find(name);
            if (go == null) { Console.WriteLine("set: no object " + name); return; }
            if (go.GetComponent<Dropdown>() is Dropdown dropdown)
            {
                int index = dropdown.options.FindIndex(o => o.text == value);
                dropdown.value = index >= 0 ? index : int.Parse(value);
            }
            else if (go.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
        }

        static void Show()
        {
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            Console.WriteLine("selected: " + (selected != null ? selected.name : "(none)"));
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                Console.WriteLine("text " + Path(text) + ": " + (text.text ?? "").Replace("\n", " | "));
            foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>())
                Console.WriteLine("image " + Path(image) + ": " + (image.sprite != null ? image.sprite.name : "(none)"));
        }

        static string Path(Component c)
        {
            return c.transform.parent != null && c.transform.parent.parent != null ? c.transform.parent.name + "/" + c.name : c.name;
        }

        /// <summary>
        /// Reads commands until the input ends or the game quits.
        /// </summary>
        public void Run(TextReader input)
        {
            string line;
            while (Running && (line = input.ReadLine()) != null)
                Execute(line);
        }
    }
}
