// The start: plays the engine's part on the engine stand-in of stubs/. It builds the scenes (Scenes),
// loads scene 0 and runs the frames in real time, taking the player's input from standard input,
// one command a line:
//   tap NAME [N]            taps the Nth (default first) active button or trigger named NAME
//   swipe NAME left|right   presses on NAME, drags across the screen and releases
//   back                    the back key
//   pause / resume          the game loses / regains focus
//   offline / online        the device loses / regains its network
//   signin fail|ok          from then on the Play Games sign-in fails / succeeds
//   show                    prints the screen again
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Rhombus.Example
{
    public static class Program
    {
        private const float FrameTime = 1f / 60f;

        public static void Main()
        {
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            Scenes.Register();
            if (Environment.GetEnvironmentVariable("RHOMBUS_OFFLINE") == "1")
                Run(new[] { "offline" });
            SceneManager.LoadScene(0);
            int shownScene = -1;
            float nextCommand = 1f;
            while (!commands.IsCompleted || Time.time < nextCommand)
            {
                Engine.Frame(FrameTime);
                Thread.Sleep((int)(FrameTime * 1000));
                if (SceneManager.GetActiveScene().buildIndex != shownScene)
                {
                    shownScene = SceneManager.GetActiveScene().buildIndex;
                    Print();
                }
                if (Time.time >= nextCommand && commands.TryTake(out string command))
                {
                    Run(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    Print();
                    nextCommand = Time.time + 1f;
                }
            }
        }

        /// <summary>
        /// Carries out one command: the player's input for the next frame.
        /// </summary>
        public static void Run(string[] command)
        {
            GameObject target = command.Length > 1 ? Find(command[1], command.Length > 2 && command[0] == "tap" ? int.Parse(command[2]) : 1) : null;
            switch (command.FirstOrDefault())
            {
                case "tap" when target != null:
                    Tap(target);
                    break;
                case "swipe" when target != null:
                    Swipe(target, command[2] == "left" ? -300 : 300);
                    break;
                case "tap":
                case "swipe":
                    Console.WriteLine("nothing named " + command[1] + " to " + command[0]);
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    Engine.Frame(FrameTime);
                    break;
                case "pause":
                case "resume":
                    Engine.Focus(command[0] == "resume");
                    break;
                case "offline":
                case "online":
                    Application.internetReachability = command[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                    break;
                case "signin" when command.Length > 1:
                    GooglePlayGames.PlayGamesSettings.SignInFails = command[1] == "fail";
                    break;
            }
        }

        /// <summary>
        /// The Nth active object named so that a player can tap (a Button or an EventTrigger).
        /// </summary>
        public static GameObject Find(string name, int number)
        {
            return Engine.ActiveObjects()
                .Where(go => go.name == name && (go.GetComponent<Button>() != null || go.GetComponent<EventTrigger>() != null))
                .ElementAtOrDefault(number - 1);
        }

        public static void Tap(GameObject target)
        {
            var eventData = new PointerEventData();
            Button button = target.GetComponent<Button>();
            if (button != null)
            {
                button.OnPointerClick(eventData);
                return;
            }
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            trigger.OnPointerDown(eventData);
            trigger.OnPointerClick(eventData);
        }

        /// <summary>
        /// Presses in the middle of the screen, drags by distance across it and releases.
        /// </summary>
        public static void Swipe(GameObject target, float distance)
        {
            var start = new Vector2(540, Screen.height / 2);
            var end = new Vector2(start.x + distance, start.y);
            var eventData = new PointerEventData { pressPosition = start, position = start };
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            trigger.OnPointerEnter(eventData);
            trigger.OnPointerDown(eventData);
            trigger.OnBeginDrag(eventData);
            Input.SetMouse(start, true, false);
            Engine.Frame(FrameTime);

            eventData.position = end;
            trigger.OnDrag(eventData);
            Input.SetMouse(end, false, true);
            Engine.Frame(FrameTime);
            trigger.OnEndDrag(eventData);
            trigger.OnPointerUp(eventData);
            trigger.OnPointerExit(eventData);
        }

        /// <summary>
        /// The scene number, then each active Text and Button in hierarchy order, with the colour
        /// that carries its state, the sliding menu's state, the big shield and, in scene 6, the board.
        /// </summary>
        public static void Print()
        {
            Console.WriteLine("== scene " + SceneManager.GetActiveScene().buildIndex);
            foreach (GameObject go in Engine.ActiveObjects())
            {
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled)
                    Console.WriteLine("  " + go.name + ": " + text.text.Replace("\r\n", " / ").Replace("\n", " / ") + ColourName(go.transform.parent));
                if (go.GetComponent<Button>() != null)
                    Console.WriteLine("  [" + go.name + "]" + ColourName(go.transform) + (go == ButtonDrag.openObject ? " (slid open)" : ""));
                if (go.GetComponent<SlidingMenuScript>() != null)
                    Console.WriteLine("  MenuPanel: " + (go.GetComponent<SlidingMenuScript>().isOpen ? "open" : "closed"));
                if (go.name == "MainShield")
                    Console.WriteLine("  MainShield: Shape/" + SpriteName(go.transform) + ", Imprint/" + SpriteName(go.transform.Find("Imprint")) + ", Emblem/" + SpriteName(go.transform.Find("Emblem")));
            }
            if (SceneManager.GetActiveScene().buildIndex == 6)
                PrintBoard();
        }

        /// <summary>
        /// Rows A to H, columns 1 to 8: a pawn as its colour's letter and its number for tap (lower
        /// case when selected), a tile the selected pawn may move to as ++, an empty tile as ..
        /// </summary>
        private static void PrintBoard()
        {
            var cells = new Dictionary<string, string>();
            var counts = new Dictionary<string, int>();
            foreach (Pawn pawn in Engine.ActiveObjects().Select(go => go.GetComponent<Pawn>()).Where(pawn => pawn != null))
            {
                counts[pawn.name] = counts.GetValueOrDefault(pawn.name) + 1;
                string letter = pawn.name.Substring(0, 1);
                cells[pawn.tile.name] = (pawn.isSelected ? letter : letter.ToUpper()) + counts[pawn.name];
            }
            foreach (Tile tile in Engine.ActiveObjects().Select(go => go.GetComponent<Tile>()).Where(tile => tile != null && tile.clickable))
                cells.TryAdd(tile.name, "++");
            for (char row = 'A'; row <= 'H'; row++)
                Console.WriteLine("  " + row + "  " + string.Join(" ", Enumerable.Range(1, 8).Select(column => cells.GetValueOrDefault(row.ToString() + column, "..").PadRight(3))).TrimEnd());
        }

        private static string ColourName(Transform transform)
        {
            Image image = transform == null ? null : transform.GetComponent<Image>();
            if (image == null)
                return "";
            return image.color.Equals(Color.green) ? " (green)" : image.color.Equals(Color.yellow) ? " (yellow)" : image.color.Equals(Color.red) ? " (red)" : "";
        }

        private static string SpriteName(Transform layer)
        {
            Image image = layer.GetComponent<Image>();
            return image.enabled && image.sprite != null ? image.sprite.name : "none";
        }
    }
}
