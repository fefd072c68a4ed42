// The scenes of the game, built in code as the engine would load them from its scene files: the
// objects, names, components, field values and button wiring that the scripts look up. Templates
// (the scripts' prefabs) are built the same way and belong to no scene.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rhombus.Example
{
    public static class Scenes
    {
        /// <summary>
        /// Registers the scenes by build index: 0 intro, 1 sign-in, 2 inbox, 3 loading, 4 shield
        /// creator, 6 game board. No script names scene 5, so it is not built.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene(0, "Intro", BuildIntro);
            Engine.RegisterScene(1, "SignIn", BuildSignIn);
            Engine.RegisterScene(2, "Inbox", BuildInbox);
            // The loading scene gets only a canvas with the SceneController and its loading bar,
            // so it is built inline from the shared helpers.
            Engine.RegisterScene(3, "Loading", () => AddSceneController(Canvas()));
            Engine.RegisterScene(4, "ShieldCreator", BuildShieldCreator);
            Engine.RegisterScene(6, "Game", BuildGame);
        }

        private static void BuildIntro()
        {
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource));
            // The MainCamera tag is what Unity's Camera.main looks up, so this camera is the one
            // found that way.
            camera.tag = "MainCamera";
            // Placeholder for the intro sound: half a second of silence.
            camera.GetComponent<AudioSource>().clip = AudioClip.Create("Intro", 22050, 1, 44100, false);
            // The Intro object sits at the root, outside any canvas; the intro scene has no canvas
            // at all.
            new GameObject("Intro", typeof(Intro));
        }

        private static void BuildSignIn()
        {
            Transform canvas = Canvas();
            Transform sceneController = AddSceneController(canvas).transform;
            GameObject retry = Make("LoginFailRetry", sceneController);
            Label("Message", retry.transform, "Signing in failed.");
            MakeButton("Retry", retry.transform, null);
            // The panel is hidden only after its children are made, so the message and Retry
            // button are hidden with it through the hierarchy and show again when the panel is
            // activated.
            retry.SetActive(false);

            var manager = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            // Only the exact value "1" turns debug on; an unset or any other value leaves it
            // false.
            manager.debug = Environment.GetEnvironmentVariable("RHOMBUS_DEBUG") == "1";
            manager.textDebug = Label("DebugText", canvas, "");
            // The invite panel is a template and is not placed under this scene's canvas.
            manager.invitePanel = InvitePanel();
        }

        private static void BuildInbox()
        {
            Transform canvas = Canvas();
            AddSceneController(canvas);
            var inbox = Make("Inbox", canvas, typeof(InboxController)).GetComponent<InboxController>();
            // The inbox gets the template row to copy; InboxPanel starts as an empty container
            // under the canvas.
            inbox.InBoxMatchButton = MatchButton();
            inbox.InboxPanel = Make("InboxPanel", canvas).transform;

            GameObject gameInfo = Make("GameInfoPanel", canvas);
            Make("Picture", gameInfo.transform, typeof(RawImage));
            Label("Details", gameInfo.transform, "");
            // The lambda captures the local gameInfo, so Close hides this same panel whenever it
            // is clicked.
            MakeButton("Close", gameInfo.transform, () => gameInfo.SetActive(false));
            gameInfo.SetActive(false);
            inbox.gameInfoPanel = gameInfo.transform;

            GameObject remove = Make("RemoveGamePanel", canvas);
            Label("Question", remove.transform, "");
            MakeButton("Yes", remove.transform, null);
            MakeButton("No", remove.transform, null);
            // Question starts empty and Yes and No get no listener here.
            remove.SetActive(false);
            inbox.removeGamePanel = remove.transform;

            GameObject noGames = Make("NoGamesPanel", canvas);
            Label("Message", noGames.transform, "No games yet: start a new match from the menu.");
            noGames.SetActive(false);
            inbox.noGamesPanel = noGames.transform;

            Menu(canvas);
        }

        private static void BuildShieldCreator()
        {
            Transform canvas = Canvas();
            var creator = Make("ShieldCreator", canvas, typeof(ShieldCreator)).GetComponent<ShieldCreator>();

            creator.mainShield = Make("MainShield", canvas, typeof(Image)).transform;
            // The four layers are children of MainShield, so transform.Find("Imprint") and
            // Find("Emblem") on it reach them by name, as Program.Print does.
            foreach (string layer in new[] { "Mask", "Outline", "Imprint", "Emblem" })
                Make(layer, creator.mainShield, typeof(Image));

            // The out parameters write each scroll view's content straight into the creator's
            // fields.
            GameObject shapePanel = ScrollView("Shape", canvas, out creator.scrollViewShape);
            GameObject imprintPanel = ScrollView("Imprint", canvas, out creator.scrollViewImprint);
            GameObject emblemPanel = ScrollView("Emblem", canvas, out creator.scrollViewEmblem);
            creator.buttonShape = ItemTemplate("ShapeItem");
            creator.buttonImprint = ItemTemplate("ImprintItem");
            creator.buttonEmblem = ItemTemplate("EmblemItem");

            var panels = new[] { shapePanel, imprintPanel, emblemPanel };
            var tabs = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                // The loop variable is copied so each tab's lambda keeps its own index; capturing
                // i itself would leave every lambda seeing 3 after the loop, and each tab would
                // then hide all three panels.
                int shown = i;
                // For example "ImprintPanel" becomes "Imprint", used as both the tab's name and
                // its caption.
                string name = panels[i].name.Replace("Panel", "");
                // The lambda reads tabs only when clicked, after the loop has filled all three
                // entries. Clicking tab 1 activates panels[1], hides panels[0] and panels[2], and
                // colours tab 1 active and the others inactive.
                tabs[i] = MakeButton(name, canvas, () =>
                {
                    for (int j = 0; j < 3; j++)
                    {
                        panels[j].SetActive(j == shown);
                        if (j == shown)
                            creator.SetActiveColor(tabs[j]);
                        else
                            creator.SetInActiveColor(tabs[j]);
                    }
                });
                Label("Caption", tabs[i].transform, name);
            }

            MakeButton("Random", canvas, creator.RandomShield);
            MakeButton("NoEmblem", canvas, creator.SetNonEmblem);
            creator.buttonDone = MakeButton("Done", canvas, null);
            // Done starts hidden and gets no click listener here.
            creator.buttonDone.gameObject.SetActive(false);
            Menu(canvas);
        }

        private static void BuildGame()
        {
            Transform canvas = Canvas();
            var game = Make("GameController", canvas, typeof(GameController)).GetComponent<GameController>();
            game.debugText = Label("DebugText", canvas, "");
            game.debugText.gameObject.SetActive(false);

            game.sceneBoard = Make("Board", canvas).transform;
            game.scenePawns = Make("Pawns", canvas).transform;
            var tiles = new Tile[8, 8];
            for (int row = 0; row < 8; row++)
            {
                for (int column = 0; column < 8; column++)
                {
                    // Tile names run from "A1" at row 0, column 0 to "H8" at row 7, column 7; rows
                    // are letters and columns numbers, as PrintBoard reads them.
                    GameObject tile = Make((char)('A' + row) + (column + 1).ToString(), game.sceneBoard,
                        typeof(Tile), typeof(EventTrigger), typeof(Mask), typeof(Image));
                    // Tiles sit 100 units apart, columns to the right and rows downward.
                    tile.transform.localPosition = new Vector3(column * 100, -row * 100, 0);
                    tiles[row, column] = tile.GetComponent<Tile>();
                    // Both finish zones are corner triangles of 10 tiles: sums 11 to 14 give 4 + 3
                    // + 2 + 1 tiles for white, and sums 0 to 3 give 1 + 2 + 3 + 4 for black.
                    tiles[row, column].isWhiteFinish = row + column >= 11;
                    tiles[row, column].isBlackFinish = row + column <= 3;
                }
            }
            // White starts in the A1 corner and finishes in the H8 corner; black the reverse.
            foreach (string colour in new[] { "white", "black" })
            {
                foreach (Tile tile in tiles)
                {
                    // Each colour starts on the other colour's finish tiles, so white gets the 10
                    // tiles with row + column at most 3 and black the 10 with at least 11.
                    if (colour == "white" ? !tile.isBlackFinish : !tile.isWhiteFinish)
                        continue;
                    GameObject pawn = Make(colour, game.scenePawns, typeof(Pawn), typeof(EventTrigger), typeof(Image));
                    // Both colours share this tag; only the object name, "white" or "black", tells
                    // them apart.
                    pawn.tag = "Pawns";
                    pawn.GetComponent<Pawn>().tile = tile;
                    // The pawn is shifted half of the 100-unit tile step right and down from its
                    // tile's position.
                    pawn.transform.localPosition = tile.transform.localPosition + new Vector3(50, -50, 0);
                    foreach (string layer in new[] { "Mask", "Outline", "Imprint", "Emblem" })
                        Make(layer, pawn.transform, typeof(Image));
                }
            }

            GameObject winLose = Make("WinLosePanel", canvas);
            Label("Result", winLose.transform, "");
            winLose.SetActive(false);
            game.winLosePanel = winLose.transform;
            // PlayerInfoPanel receives the Opponent Text label inside the panel, not the panel
            // object itself.
            game.PlayerInfoPanel = Label("Opponent", Make("PlayerInfoPanel", canvas, typeof(Image)).transform, "");
            game.InfoGamePanel = Label("InfoGamePanel", canvas, "");
            game.image = Make("OpponentPicture", canvas, typeof(Image)).GetComponent<Image>();

            GameObject info = Make("InfoPanel", canvas);
            Label("Details", info.transform, "");
            MakeButton("Close", info.transform, () => info.SetActive(false));
            info.SetActive(false);
            // ShowInfoPanel is handed the hidden info panel made just above; its Close button
            // hides it again.
            MakeButton("Info", canvas, () => game.ShowInfoPanel(info));
            Menu(canvas);
        }

        /// <summary>
        /// The sliding menu: a swipe left on it opens it, a swipe right closes it.
        /// </summary>
        private static void Menu(Transform canvas)
        {
            // One EventTrigger on the panel carries all four pointer events, so a swipe reaching
            // this trigger drives the menu.
            GameObject panel = Make("MenuPanel", canvas, typeof(Animator), typeof(SlidingMenuScript), typeof(EventTrigger));
            var menu = panel.GetComponent<SlidingMenuScript>();
            var trigger = panel.GetComponent<EventTrigger>();
            Wire(trigger, EventTriggerType.PointerDown, menu.OnDown);
            Wire(trigger, EventTriggerType.PointerUp, menu.OnUp);
            Wire(trigger, EventTriggerType.PointerEnter, menu.OnEnter);
            Wire(trigger, EventTriggerType.PointerExit, menu.OnLeave);

            // The variable is declared first so the lambda can pass the button it is attached to;
            // the assignment has finished before any click can run it.
            Button newMatch = null;
            newMatch = MakeButton("NewMatch", panel.transform, () => menu.StartNewMatch(newMatch));
            MakeButton("Shield", panel.transform, () => menu.LoadScene(4));
            MakeButton("Inbox", panel.transform, () => menu.LoadScene(2));
        }

        private static void Wire(EventTrigger trigger, EventTriggerType type, UnityAction action)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = type;
            // The event data is dropped, so the menu handlers get no pointer position and are
            // called with no arguments.
            entry.callback.AddListener(eventData => action());
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// An inbox row: child 0 holds the Info and Remove buttons, child 1 the picture and text.
        /// </summary>
        private static Button MatchButton()
        {
            GameObject row = Make("MatchButton", null, typeof(Button), typeof(Image), typeof(ButtonDrag), typeof(EventTrigger));
            // Buttons must be child 0 and Content child 1, as ButtonDrag reads them by index; with
            // this 200-wide holder an open row moves Content to x = -200.
            GameObject buttons = Make("Buttons", row.transform, typeof(RectTransform));
            // This width is the distance ButtonDrag slides the row's content when it opens.
            buttons.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 100);
            MakeButton("Info", buttons.transform, null);
            MakeButton("Remove", buttons.transform, null);
            GameObject content = Make("Content", row.transform);
            Make("Picture", content.transform, typeof(RawImage));
            Label("Summary", content.transform, "");
            Engine.Template(row);
            return row.GetComponent<Button>();
        }

        /// <summary>
        /// The invitation panel: child 0 holds the picture and, as its child 2, the message with
        /// {name}; then the Accept and Decline buttons.
        /// </summary>
        private static GameObject InvitePanel()
        {
            GameObject panel = Make("InvitePanel", null);
            GameObject content = Make("Content", panel.transform);
            // Title is made first, so Picture becomes child 1 and Message child 2.
            Label("Title", content.transform, "Invitation");
            Make("Picture", content.transform, typeof(RawImage));
            Label("Message", content.transform, "{name} invites you to a match.");
            MakeButton("Accept", panel.transform, null);
            MakeButton("Decline", panel.transform, null);
            Engine.Template(panel);
            return panel;
        }

        /// <summary>
        /// A panel holding a scroll view (ScrollRect, ScrollSnapRect) whose content is returned.
        /// </summary>
        private static GameObject ScrollView(string name, Transform canvas, out Transform content)
        {
            GameObject panel = Make(name + "Panel", canvas);
            GameObject view = Make(name + "Scroll", panel.transform, typeof(ScrollRect), typeof(ScrollSnapRect), typeof(EventTrigger));
            // The snap component starts disabled, leaving the ScrollRect alone active on the view.
            view.GetComponent<ScrollSnapRect>().enabled = false;
            // The content object is created with a RectTransform, so its transform is a
            // RectTransform and the cast below holds.
            content = Make(name + "Content", view.transform, typeof(RectTransform)).transform;
            view.GetComponent<ScrollRect>().content = (RectTransform)content;
            return panel;
        }

        private static Button ItemTemplate(string name)
        {
            // Item templates get no parent, so they sit outside every scene's canvas.
            GameObject item = Make(name, null, typeof(Button), typeof(Image));
            Engine.Template(item);
            return item.GetComponent<Button>();
        }

        private static Transform Canvas()
        {
            // Each scene builds its own canvas; nothing is shared between scenes.
            return new GameObject("Canvas", typeof(Canvas)).transform;
        }

        private static SceneController AddSceneController(Transform canvas)
        {
            var controller = Make("SceneController", canvas, typeof(SceneController)).GetComponent<SceneController>();
            // The loading bar is a RectTransform child of the controller, named Loadingbar.
            controller.loadingBar = Make("Loadingbar", controller.transform, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            return controller;
        }

        private static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var gameObject = new GameObject(name, components);
            if (parent != null)
                gameObject.transform.SetParent(parent);
            return gameObject;
        }

        private static Text Label(string name, Transform parent, string text)
        {
            // Label returns the Text component rather than the object, so callers can assign it
            // straight into Text fields.
            Text label = Make(name, parent, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        private static Button MakeButton(string name, Transform parent, UnityAction onClick)
        {
            Button button = Make(name, parent, typeof(Button), typeof(Image)).GetComponent<Button>();
            // A null action leaves the button with no listener.
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }
    }
}
