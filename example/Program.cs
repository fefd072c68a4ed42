// The start: plays the engine's part on the engine stand-in of stubs/. It builds the scenes (Scenes),
// loads scene 0 and runs the frames in real time, taking the player's input from standard input,
// one command a line:
//   tap NAME [N]            taps the Nth (default first) active button or trigger named NAME
//   swipe NAME left|right   presses on NAME, drags across the screen and releases
//   back                    the back key
//   pause / resume          the game loses / regains focus
//   show                    prints the screen again
using System;
using System.Collections.Concurrent;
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
        /// The scene number, then each active Text and Button in hierarchy order.
        /// </summary>
        public static void Print()
        {
            Console.WriteLine("== scene " + SceneManager.GetActiveScene().buildIndex);
            foreach (GameObject go in Engine.ActiveObjects())
            {
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled)
                    Console.WriteLine("  " + go.name + ": " + text.text.Replace("\r\n", " / ").Replace("\n", " / "));
                if (go.GetComponent<Button>() != null)
                    Console.WriteLine("  [" + go.name + "]");
            }
        }
    }
}
