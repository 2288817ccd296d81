/*
 * Runs the game as a console program. Main can point Application.persistentDataPath at a folder
 * given after --data, then builds the scene with SceneBuilder and activates it so the game's Awake
 * and OnEnable calls run. After that it passes each line of standard input to Commands.Run.
 * Commands turns slash paths into objects with Find, whose name suffixes match the ones Show
 * prints. It drives the game by running frames, invoking methods, sending UI messages, setting
 * input text or pressing GUI buttons.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part. Builds the scene, activates it, then reads one command a line
    /// from standard input until its end or Application.Quit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int data = Array.IndexOf(args, "--data");
            // A --data flag with no argument after it is ignored. Otherwise the folder is created
            // if it is missing, and its full path is set before the scene is built, so game code
            // only ever sees the new path.
            if (data >= 0 && data + 1 < args.Length)
            {
                Application.persistentDataPath = Directory.CreateDirectory(args[data + 1]).FullName;
            }
            bool quit = false;
            Application.quitting += () => quit = true;
            GameObject root = SceneBuilder.Build();
            root.SetActive(true);
            string line;
            // The flag is tested before each read, so a command that quits ends the loop without
            // waiting for more input. A null from ReadLine means input has ended.
            while (!quit && (line = Console.ReadLine()) != null)
            {
                try
                {
                    Commands.Run(root, line, Console.Out);
                }
                catch (Exception e)
                {
                    // The call command runs methods through reflection, so their exceptions arrive
                    // wrapped in TargetInvocationException and the inner message is the one
                    // printed. Any failure, such as a bad frame count or a missing word, is
                    // reported on one line and the loop carries on.
                    Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// The typed commands. Paths are object names joined by '/', as show prints them; a second object of
    /// the same name under one parent is told apart as name#2, a third as name#3.
    /// </summary>
    public static class Commands
    {
        public const float FrameTime = 1f / 60;

        public static void Run(GameObject root, string line, TextWriter output)
        {
            // At most three words are taken, and the third keeps the rest of the line, so type can
            // set text that contains spaces.
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            // For "gui Start Game", rest is "Start Game".
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "frames":
                    // A count of zero or less runs no frame.
                    for (int i = int.Parse(words[1]); i > 0; i--)
                    {
                        MonoBehaviour.RunFrame(FrameTime);
                    }
                    break;
                case "call":
                    Call(Find(root, words[1]), words[2]);
                    break;
                case "click":
                    Find(root, rest).SendMessage("OnClick");
                    break;
                case "drag":
                    // The target is looked up first and stays hovered through both messages. It is
                    // then cleared, so later commands see nothing hovered.
                    UICamera.hoveredObject = Find(root, words[2]);
                    GameObject item = Find(root, words[1]);
                    item.SendMessage("OnDragStart");
                    item.SendMessage("OnDragEnd");
                    UICamera.hoveredObject = null;
                    break;
                case "type":
                    Find(root, words[1]).GetComponent<UIInput>().value = words.Length > 2 ? words[2] : "";
                    break;
                case "gui":
                    GUILayout.Press(rest);
                    break;
                case "show":
                    Show(root, root.name, output);
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }

        static void Call(GameObject go, string method)
        {
            foreach (Component component in go.GetComponents<Component>())
            {
                // GetMethod with no binding flags finds only public methods, static or instance,
                // that take no parameters. Components are tried in the order they were added, and
                // only the first match runs.
                MethodInfo info = component.GetType().GetMethod(method, Type.EmptyTypes);
                if (info != null)
                {
                    info.Invoke(component, null);
                    return;
                }
            }
            throw new ArgumentException("no method " + method + " on " + go.name);
        }

        public static GameObject Find(GameObject root, string path)
        {
            string[] names = path.Split('/');
            // The first name must be the root's own. Each later name is compared with each child's
            // Name in order, so "Scene/Prefabs/MainPanel" walks down two levels. Inactive children
            // are found too, unlike in Show.
            GameObject go = names[0] == root.name ? root : null;
            for (int i = 1; i < names.Length && go != null; i++)
            {
                Transform parent = go.transform;
                go = null;
                for (int c = 0; c < parent.childCount; c++)
                {
                    if (Name(parent.GetChild(c)) == names[i])
                    {
                        go = parent.GetChild(c).gameObject;
                        break;
                    }
                }
            }
            if (go == null)
            {
                throw new ArgumentException("no object " + path);
            }
            return go;
        }

        static string Name(Transform transform)
        {
            int same = 0;
            // Counts the earlier siblings that share this name, so children A, B, A give the third
            // one the name "A#2". The transform must have a parent, which is why this is only used
            // on children.
            for (int c = 0; c < transform.parent.childCount && transform.parent.GetChild(c) != transform; c++)
            {
                same += transform.parent.GetChild(c).name == transform.name ? 1 : 0;
            }
            return same == 0 ? transform.name : transform.name + "#" + (same + 1);
        }

        /// <summary>
        /// Prints each active object's path with what a player sees on it: a label's text, a sprite's
        /// name or a slider's value.
        /// </summary>
        static void Show(GameObject go, string path, TextWriter output)
        {
            UILabel label = go.GetComponent<UILabel>();
            UISprite sprite = go.GetComponent<UISprite>();
            UISlider slider = go.GetComponent<UISlider>();
            // Only one value is shown, taken from the label first, then the sprite, then the
            // slider; a slider at 0.5 prints 0.50. Newlines become " | " so each object stays on
            // one line, and an empty value prints the path alone.
            string value = label != null ? label.text?.Replace("\n", " | ") : sprite != null ? sprite.spriteName : slider != null ? slider.value.ToString("0.00") : null;
            output.WriteLine(string.IsNullOrEmpty(value) ? path : path + ": " + value);
            for (int c = 0; c < go.transform.childCount; c++)
            {
                Transform child = go.transform.GetChild(c);
                // The game parks unused cards at (10000, 10000, 10000), off the screen.
                if (child.gameObject.activeSelf && child.localPosition.x != 10000)
                {
                    Show(child.gameObject, path + "/" + Name(child), output);
                }
            }
        }
    }
}
