// Host example: does Unity's part for the client on the engine stand-in. It builds the scenes and
// prefabs the scripts look up by name (in code, with blank placeholder sprites), runs the frames
// and turns typed commands into clicks, typing and mouse presses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Assets.Code.Backgammon;
using Code;
using Code.Pages;
using Code.UI;
using Config;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UPersian.Components;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Runs the client without an editor: static state holds the command-line arguments and the
    /// frame clock, Main reads commands from a background thread, and the frame loop keeps turning
    /// while commands are taken one at a time.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Set by Boot and read only by Argument; while it is the empty array, Argument returns
        /// null for every flag and Loading falls back to its default host and port.
        /// </summary>
        private static string[] arguments = new string[0];
        /// <summary>
        /// Measures real elapsed time from type initialisation; Frame paces against it rather than
        /// against game time.
        /// </summary>
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Target end time of the current frame, in milliseconds of clock; it starts at zero, so
        /// the first Frame call never sleeps.
        /// </summary>
        private static double nextFrame;

        public static void Main(string[] args)
        {
            // Boot must come first so the scenes and prefabs exist before any command can look
            // objects up.
            Boot(args);
            // Console.ReadLine blocks, so it runs on its own thread and hands lines through this
            // thread-safe queue; the frame loop only polls the queue with TryTake and never waits
            // on input.
            var input = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                // ReadLine returns null at end of input, which ends this thread; the frame loop
                // keeps running until a quit is requested.
                while ((line = Console.ReadLine()) != null)
                    input.Add(line);
            }) { IsBackground = true }.Start();

            // Game time, in seconds, before which no command is taken. For example, "wait 2" read
            // at Time.time 5 sets this to 7, so the next line stays queued while frames keep
            // running.
            var resumeAt = 0f;
            while (!Engine.QuitRequested)
            {
                // TryTake comes second in the condition, so queued lines are not consumed during a
                // wait. Each pass takes at most one command, so even commands that return 0 are
                // spread over successive frames.
                if (Time.time >= resumeAt && input.TryTake(out var command))
                    resumeAt = Time.time + Command(command);
                // Runs on every pass, whether or not a command was taken, so the scene keeps
                // updating while input is idle or held back.
                Frame();
            }
        }

        /// <summary>
        /// Starts the client afresh from the Loading scene.
        /// </summary>
        public static void Boot(string[] args)
        {
            // Resets the engine before anything is registered, and the scene is loaded only at the
            // end, once every scene, sprite sheet and prefab is in place.
            Engine.Reset();
            arguments = args;
            // Each scene name maps to the method that builds that scene's objects in code;
            // SceneManager.LoadScene below asks for one of these by name.
            Engine.Scenes[SceneNames.Loading] = Loading;
            Engine.Scenes[SceneNames.Connect] = Connect;
            Engine.Scenes[SceneNames.Login] = Login;
            Engine.Scenes[SceneNames.MainMenu] = MainMenu;
            Engine.Scenes[SceneNames.Backgammon] = Backgammon;
            Engine.Scenes[SceneNames.Blackjack] = Blackjack;
            Engine.Scenes[SceneNames.Hokm] = Hokm;
            // Crosses the suit letters with the thirteen ranks: "H2" through "HA", then D, C and
            // S, which gives 52 codes such as "S10" or "DQ". "BB" is added for a card's back,
            // making 53.
            var codes = "HDCS".SelectMany(s => "2 3 4 5 6 7 8 9 10 J Q K A".Split(' ').Select(r => s + r)).Append("BB").ToList();
            // Each card code gets two sprite names, "Cards-" plus the code and "CardsLow-" plus
            // the code, so this sheet holds 106 sprites.
            Engine.Sheet("cards-0", codes.Select(c => "Cards-" + c).Concat(codes.Select(c => "CardsLow-" + c)));
            // Sixty-four avatars, avatar_sp_0 to avatar_sp_63, which match the 0 to 63 range of
            // the profile page's AvatarSlider.
            Engine.Sheet("profile", Enumerable.Range(0, 64).Select(i => "avatar_sp_" + i));
            // Besides l0 to l63, this sheet holds the two bead sprites that the Prefab/Bead
            // factory fetches through SpriteOf.
            Engine.Sheet("respack", Enumerable.Range(0, 64).Select(i => "l" + i).Append("BlackBeadSp").Append("WhiteBeadSp"));
            // Listed in face order; Backgammon assigns the loaded faces[0] to faces[5] to each
            // die's num1 to num6.
            Engine.Sheet("dice", Enumerable.Range(1, 6).Select(i => "dice" + i));
            Prefabs();
            SceneManager.LoadScene(SceneNames.Loading);
        }

        /// <summary>
        /// Runs one frame, at about 60 frames a second of real time.
        /// </summary>
        public static void Frame()
        {
            Engine.Frame();
            // Advances the target by one sixtieth of a second (about 16.7 ms), but never lets it
            // trail real time by more than 100 ms. For example, after a 500 ms stall with elapsed
            // time at 1000 and a target of 516.7, the new target is max(533.3, 900) = 900. Frames
            // then run unslept until the target catches up, which is at most about six frames
            // rather than thirty.
            nextFrame = Math.Max(nextFrame + 1000.0 / 60, clock.Elapsed.TotalMilliseconds - 100);
            var sleep = nextFrame - clock.Elapsed.TotalMilliseconds;
            // Sleeps only when ahead of the target; if a frame ran late, the next one starts at
            // once.
            if (sleep > 0)
                Thread.Sleep(TimeSpan.FromMilliseconds(sleep));
        }

        /// <summary>
        /// Carries out one typed command; returns the seconds to wait before the next one.
        /// </summary>
        public static float Command(string line)
        {
            // Splitting into at most three pieces keeps any spaces in the value. For example,
            // "type TicketBody two words" gives name "TicketBody" and value "two words".
            var words = line.Trim().Split(' ', 3);
            // A missing name or value becomes the empty string, so the checks below see "" rather
            // than a short array.
            var name = words.Length > 1 ? words[1] : "";
            var value = words.Length > 2 ? words[2] : "";
            // Any exception, such as a parse failure or a pick or slide on a name that is not
            // found, is printed together with the command line, and the command returns 0, so the
            // loop carries on.
            try
            {
                // Split always yields at least one element, so a blank line reaches the "" case
                // instead of failing here.
                switch (words[0])
                {
                    case "click":
                        var button = Find<Button>(name);
                        // Refuses buttons that are not interactable or not enabled, which are the
                        // same ones Show marks "(disabled)"; GameObject.Find only returns active
                        // objects, so hidden buttons also land here.
                        if (button == null || !button.interactable || !button.enabled)
                            Engine.Output($"no button to click: {name}");
                        else
                            button.onClick.Invoke();
                        break;
                    case "type":
                        var field = Find<InputField>(name);
                        if (field == null || field.readOnly)
                            Engine.Output($"no input to type in: {name}");
                        else
                        {
                            // The text is set first and onEndEdit is then invoked with the same
                            // value, as when a player finishes typing; listeners such as
                            // GameMoney's OnValueChanged2 run on this.
                            field.text = value;
                            field.onEndEdit.Invoke(value);
                        }
                        break;
                    case "pick":
                        // There is no null check: a missing dropdown or a non-numeric value
                        // throws, and the catch below reports it.
                        Find<Dropdown>(name).value = int.Parse(value);
                        break;
                    case "slide":
                        // Parsed with the invariant culture, so "0.5" reads the same under any
                        // locale.
                        Find<Slider>(name).value = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "mouse":
                        // Gathers the active objects with this exact name and takes the one at the
                        // given index, 0 by default; for example, "mouse Bead 3" presses the
                        // fourth match. ElementAtOrDefault returns null when the index is past the
                        // end.
                        var target = Object.FindObjectsOfType<GameObject>(false).Where(g => g.name == name).ElementAtOrDefault(value == "" ? 0 : int.Parse(value));
                        if (target == null)
                            Engine.Output($"nothing to press: {name} {value}");
                        else
                            target.SendMessage("OnMouseDown");
                        break;
                    case "show":
                        Engine.Output(Show());
                        break;
                    case "wait":
                        // The second word is the delay in seconds, for example "wait 1.5". Main
                        // holds the next command for that long; a missing or bad number throws and
                        // is reported, and the command then returns 0.
                        return float.Parse(name, CultureInfo.InvariantCulture);
                    case "quit":
                        Application.Quit();
                        break;
                    case "":
                        break;
                    default:
                        Engine.Output($"unknown command: {words[0]} (click, type, pick, slide, mouse, show, wait, quit)");
                        break;
                }
            }
            catch (Exception e)
            {
                Engine.Output($"{line}: {e.Message}");
            }
            // Every command except wait asks for no delay.
            return 0;
        }

        /// <summary>
        /// Uses GameObject.Find, which takes a plain name or a slash path and only sees active
        /// objects; returns null when there is no such object or it lacks a T.
        /// </summary>
        private static T Find<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();

        /// <summary>
        /// The active scene and screen, then each active object by path with what a player would
        /// read on it.
        /// </summary>
        public static string Show()
        {
            // The header line, for example "scene MainMenu 1920x1080", comes before the object
            // lines.
            var text = new StringBuilder($"scene {SceneManager.GetActiveScene().name} {Screen.width}x{Screen.height}\n");
            // Starts only from root transforms; Describe walks down from each, so every object is
            // reached through its parent.
            foreach (var root in Object.FindObjectsOfType<Transform>(false).Where(t => t.parent == null))
                Describe(root, "", text);
            return text.ToString();
        }

        private static void Describe(Transform transform, string path, StringBuilder text)
        {
            var canvas = transform.GetComponent<Canvas>();
            // An inactive object, or one with a disabled Canvas, is skipped together with its
            // whole subtree. For this reason, checking activeSelf here is enough to leave out
            // anything whose parent is hidden.
            if (!transform.gameObject.activeSelf || canvas != null && !canvas.enabled)
                return;
            // Paths build up as slash-separated names, for example "Canvas/MyTimer/Num".
            path += transform.name;
            var image = transform.GetComponent<Image>();
            var sprite = transform.GetComponent<SpriteRenderer>();
            var button = transform.GetComponent<Button>();
            var bead = transform.GetComponent<BeadCode>();
            // Each known component contributes one phrase, or null when absent. White colours, a
            // fill of 1 and empty texts are left out, so only values that differ from the defaults
            // are printed.
            var parts = new[]
            {
                transform.GetComponent<InputField>() is InputField f ? $"input \"{f.text}\"" + (f.readOnly ? " read-only" : "") : null,
                transform.GetComponent<Text>() is Text t && t.text != "" ? $"\"{t.text}\"" + (t.color != Color.white ? $" {t.color}" : "") : null,
                transform.GetComponent<Slider>() is Slider s ? $"slider {s.value} of {s.minValue}..{s.maxValue}" : null,
                transform.GetComponent<Dropdown>() is Dropdown d ? $"dropdown [{string.Join(" | ", d.options.Select(o => o.text))}] = {d.value}" : null,
                button != null ? "button" + (button.interactable && button.enabled ? "" : " (disabled)") + (button.colors.normalColor != default ? $" {button.colors.normalColor}" : "") : null,
                image != null && image.enabled ? $"image {image.sprite?.name}".Trim() + (image.fillAmount != 1 ? $" fill {image.fillAmount:0.##}" : "") + (image.color != Color.white ? $" {image.color}" : "") : null,
                sprite != null && sprite.sortingOrder >= 0 && sprite.sprite != null ? $"sprite {sprite.sprite.name}" + (sprite.color != Color.white ? $" {sprite.color}" : "") : null,
                bead != null ? $"bead row {bead.Row} #{bead.Num} {bead.Color}" : null,
                transform.GetComponent<highlight>() is highlight h ? $"highlight row {h.row} dice {string.Join(",", h.DiceNeed)}" : null,
                transform.GetComponent<CardPack>() is CardPack p ? $"hand \"{p.handstr}\"" : null,
                transform.GetComponent<Camera>() is Camera c ? $"camera size {c.orthographicSize:0.##}" : null,
            }.Where(part => part != null).ToList();
            // Objects with none of these components print nothing, but their children are still
            // visited below.
            if (parts.Count > 0)
                text.AppendLine(path + ": " + string.Join("; ", parts));
            for (var i = 0; i < transform.childCount; i++)
                Describe(transform.GetChild(i), path + "/", text);
        }

        #region Building helpers

        /// <summary>
        /// Returns the word after a flag. For example, with "-port 9051", Argument("-port") is
        /// "9051"; a missing flag, or a flag that is the last word, gives null.
        /// </summary>
        private static string Argument(string name)
        {
            var i = Array.IndexOf(arguments, name);
            return i >= 0 && i < arguments.Length - 1 ? arguments[i + 1] : null;
        }

        /// <summary>
        /// With no parent, the object is a scene root. Inactive objects stay hidden from
        /// GameObject.Find, Show and clicks until some code activates them.
        /// </summary>
        private static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent);
            gameObject.SetActive(active);
            return gameObject;
        }

        /// <summary>
        /// Makes a new object that carries just this component and returns the component, not the
        /// object.
        /// </summary>
        private static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        /// <summary>
        /// Labels are RtlText, which is assigned to fields typed Text, such as AdminMsg.Message, so
        /// it passes wherever a Text is expected.
        /// </summary>
        private static RtlText Label(string name, Transform parent, string text = "")
        {
            var label = Add<RtlText>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// A button with its label in a child named after it, as the dialog prefab names them.
        /// </summary>
        private static Button Btn(string name, Transform parent, UnityAction onClick = null, bool active = true, string tag = "Untagged")
        {
            var button = Add<Button>(name, parent, active);
            // Buttons default to "Untagged"; MainMenu passes "ColorButton" for the ones
            // ButtonColorSetter sits alongside.
            button.gameObject.tag = tag;
            // The label child is named after the button plus "Text", for example
            // "LoginButtonText".
            Label(name + "Text", button.transform);
            // onClick is optional; many buttons get their behaviour from a component added
            // afterwards instead, such as MessageTools, DialogTools or NewGameScene.
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        private static Button Tool(string name, Transform parent, MessageTag tag, UnityAction onClick = null)
        {
            // The MessageTools tag is added on top of any onClick given, so a button like
            // SearchGameExitButton both sends its tag and runs its own action.
            var button = Btn(name, parent, onClick);
            button.gameObject.AddComponent<MessageTools>().Tag = tag;
            return button;
        }

        private static Button Dialog(string name, Transform parent, Dialogs dialog)
        {
            var button = Btn(name, parent);
            // The click behaviour comes from DialogTools and the Dialogs value set on it, since no
            // listener is added here.
            button.gameObject.AddComponent<DialogTools>().Dialog = dialog;
            return button;
        }

        private static InputField Field(string name, Transform parent)
        {
            return Add<InputField>(name, parent);
        }

        private static Dropdown Drop(string name, Transform parent)
        {
            return Add<Dropdown>(name, parent);
        }

        /// <summary>
        /// Sets only maxValue, with a default of 1; the listener receives each new slider value.
        /// </summary>
        private static Slider Bar(string name, Transform parent, UnityAction<float> onChange = null, float max = 1)
        {
            var slider = Add<Slider>(name, parent);
            slider.maxValue = max;
            if (onChange != null)
                slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        private static CardPack Pack(string name, Transform parent)
        {
            return Add<CardPack>(name, parent);
        }

        private static DisplayHelper Info(string name, Transform parent, DisplayHelper.InfoType type, Role role = Role.None)
        {
            var label = Label(name, parent);
            // Avatar and BeadColor displays show a picture, so they get an Image on top of the
            // label, and only Avatar also gets an AvatarSelector.
            if (type == DisplayHelper.InfoType.Avatar || type == DisplayHelper.InfoType.BeadColor)
                label.gameObject.AddComponent<Image>();
            if (type == DisplayHelper.InfoType.Avatar)
                label.gameObject.AddComponent<AvatarSelector>();
            var info = label.gameObject.AddComponent<DisplayHelper>();
            info.Name = type;
            // Role stays None for values that belong to no player, such as Balance or Latency.
            info.Role = role;
            return info;
        }

        /// <summary>
        /// First throws when the sheet has no sprite with this name, so every name asked for must
        /// be registered in Boot.
        /// </summary>
        private static Sprite SpriteOf(string sheet, string name) => Resources.LoadAll<Sprite>(sheet).First(s => s.name == name);

        #endregion

        #region Scenes

        private static void Loading()
        {
            var network = Add<Network>("Network");
            // Defaults apply when -host or -port is absent; a -port that is not a number makes
            // int.Parse throw during scene building.
            network.GameSettings = new GameSettings { Host = Argument("-host") ?? "127.0.0.1", Port = int.Parse(Argument("-port") ?? "9050") };
            network.VersionTitle = Label("VersionTitle", network.transform);
            var loader = Add<SceneLoader>("SceneLoader");
            // The loading screen starts hidden, with the progress bar inside it.
            loader.loadingScreen = Obj("LoadingScreen", loader.transform, false);
            loader.progressBar = Bar("ProgressBar", loader.loadingScreen.transform);
        }

        private static void Connect()
        {
            var page = Add<ConnectPage>("ConnectPage");
            page.reconnectButton = Btn("ReconnectButton", page.transform, () => page.ReConnect());
        }

        private static void Login()
        {
            var login = Add<LoadLogin>("LoadLogin");
            var t = login.transform;
            // The login fields are handed over as GameObjects, not as InputFields; only the pin
            // pad input is passed as the component.
            login.debugPanel = Obj("DebugPanel", t);
            login.usernameInput = Field("Username", t).gameObject;
            login.passwordInput = Field("Password", t).gameObject;
            login.emailInput = Field("Email", t).gameObject;
            login.pinPadPanel = Obj("PinPadPanel", t, false);
            login.pinpadInput = Field("PinPadInput", login.pinPadPanel.transform);
            // Adds twelve keys, Pin0 to Pin9, Pinok and Pinclr. Each lambda captures its own key,
            // so "click Pin7" calls Pinnum("7").
            foreach (var key in Enumerable.Range(0, 10).Select(i => i.ToString()).Append("ok").Append("clr"))
                Btn("Pin" + key, login.pinPadPanel.transform, () => login.Pinnum(key));
            login.loginButton = Btn("LoginButton", t, login.Login);
            Btn("ForgotButton", t, login.Forgot);
            Btn("CloseButton", t, login.CloseApp);
        }

        private static void MainMenu()
        {
            var canvas = Obj("Canvas").transform;
            Add<Camera>("Main Camera").gameObject.AddComponent<FitCamera>();
            var menu = Add<MainMenuCode>("MainMenuCode", canvas);
            // The picker starts hidden; CreateGameButton shows it, and each New button hides it
            // again.
            var picker = Obj("GamePicker", canvas, false);
            foreach (var game in new[] { GameName.Backgammon, GameName.Blackjack, GameName.Hokm })
                Btn("New" + game, picker.transform, () => picker.SetActive(false)).gameObject.AddComponent<NewGameScene>().GameName = game;
            menu.buttCreateGame = Btn("CreateGameButton", canvas, () => picker.SetActive(true), tag: "ColorButton").gameObject;
            menu.buttCancelGame = Tool("CancelGameButton", canvas, MessageTag.CanselGame).gameObject;
            menu.onlineList = Obj("OnlineList", canvas, false);
            menu.sample = Label("OnlineSample", canvas);

            // Unlike in the game scenes, this popup starts active; MenuButton only ever shows it
            // again.
            var popup = Obj("MainMenu", canvas);
            Btn("MenuButton", canvas, () => popup.SetActive(true));
            Tool("OnlineListButton", popup.transform, MessageTag.OnlineList);
            Tool("TelegramButton", popup.transform, MessageTag.Telegram);
            Tool("MainMenuButton", popup.transform, MessageTag.MainMenu);
            Dialog("QuitButton", popup.transform, Dialogs.Quit);
            Dialog("UpdateButton", popup.transform, Dialogs.Update);

            Info("Username", canvas, DisplayHelper.InfoType.Username);
            Info("Balance", canvas, DisplayHelper.InfoType.Balance);
            Info("OnlineCount", canvas, DisplayHelper.InfoType.OnlineCount);
            Info("Avatar", canvas, DisplayHelper.InfoType.Avatar);
            Info("Latency", canvas, DisplayHelper.InfoType.Latency);
            // A Mediator on this label is pointed at the "MyUsername" variable.
            Label("MyUsername", canvas).gameObject.AddComponent<Mediator>().variableName = "MyUsername";

            // Each page starts hidden and gets an opener on the canvas and a closer inside it.
            // Names come from the page name, for example ProfilePage gives ProfileButton and
            // CloseProfilePage. PaymentPage has nothing else in it.
            foreach (var page in new[] { ProfilePage(canvas), TicketPage(canvas), Obj("PaymentPage", canvas, false), SearchPage(canvas) })
            {
                Btn(page.name.Replace("Page", "Button"), canvas, () => page.SetActive(true), tag: "ColorButton");
                Btn("Close" + page.name, page.transform, () => page.SetActive(false));
            }
            // The create-game page gets no opener here.
            CreateGamePage(canvas);
            // The ready panel starts hidden; two of its three buttons send NotReady.
            var ready = Obj("ReadyPanel", canvas, false).transform;
            Tool("ReadyOkButt", ready, MessageTag.IsReady);
            Tool("ReadyCancelButt", ready, MessageTag.NotReady);
            Tool("ReadySingleCancelButt", ready, MessageTag.NotReady);
            Add<ButtonColorSetter>("ButtonColorSetter");
            ReconnectDialog(canvas);
            Sounds();
        }

        private static GameObject ProfilePage(Transform canvas)
        {
            var page = Obj("ProfilePage", canvas, false);
            var code = page.AddComponent<ProfilePageCode>();
            var t = page.transform;
            code.username = Field("ProfileUsername", t);
            code.Name = Field("ProfileName", t);
            code.Email = Field("ProfileEmail", t);
            code.Mobile = Field("ProfileMobile", t);
            code.shabaID = Field("ProfileShaba", t);
            code.CardNumber = Field("ProfileCardNumber", t);
            code.AccountNumber = Field("ProfileAccountNumber", t);
            code.BankName = Field("ProfileBankName", t);
            code.oldpass = Field("OldPassword", t);
            code.newpass1 = Field("NewPassword1", t);
            code.newpass2 = Field("NewPassword2", t);
            code.PinNum = Field("PinNum", t);
            Btn("SaveProfileButton", t, code.SaveProfile);
            Btn("ChangePinButton", t, code.ChangePin);
            Btn("ChangePasswordButton", t, code.ChangePassword);
            Btn("ShabaHelpButton", t, code.open_shaba);
            // The slider's range 0 to 63 feeds UpdateAvatar, matching the 64 avatar_sp sprites of
            // the profile sheet.
            var avatar = Add<Image>("ProfileAvatar", t).gameObject.AddComponent<AvatarSelector>();
            Bar("AvatarSlider", t, avatar.UpdateAvatar, 63);
            Btn("SaveAvatarButton", t, avatar.SaveAvatar);
            return page;
        }

        private static GameObject TicketPage(Transform canvas)
        {
            var page = Obj("TicketPage", canvas, false);
            var ticket = page.AddComponent<TicketPage>();
            var t = page.transform;
            ticket.Subject = Field("TicketSubject", t);
            ticket.Body = Field("TicketBody", t);
            ticket.Answer = Field("TicketAnswer", t);
            ticket.Status = Label("Status", t);
            ticket.SendButt = Btn("SendButt", t, ticket.SendTicket);
            ticket.TicketTypeDropdown = Drop("TicketType", t);
            // The ReferenceItem dropdown sits under its own row object, but GameObject.Find with
            // the plain name still finds it, so "pick ReferenceItem 1" works.
            ticket.ReferenceItemDropdown = Drop("ReferenceItem", Obj("ReferenceRow", t).transform);
            return page;
        }

        private static GameObject SearchPage(Transform canvas)
        {
            var page = Obj("SearchPage", canvas, false);
            Tool("SearchGameButton", page.transform, MessageTag.SearchGame);
            // Besides sending SearchGameExit, this button closes the search page.
            Tool("SearchGameExitButton", page.transform, MessageTag.SearchGameExit, () => page.SetActive(false));
            Tool("WatchGameButton", page.transform, MessageTag.WatchGame);
            // The refresh button has no listener of its own; UpdateSearchResultsButton supplies
            // its behaviour.
            Btn("RefreshButton", page.transform).gameObject.AddComponent<UpdateSearchResultsButton>();
            return page;
        }

        private static void CreateGamePage(Transform canvas)
        {
            var page = Obj("CreateGamePage", canvas, false);
            var ui = page.AddComponent<NewGameUi>();
            var t = page.transform;
            ui.PageTitle = Label("PageTitle", t);
            ui.GameCountLabel = Label("GameCountLabel", t);
            ui.GameCountDropDown = Drop("GameCount", t);
            ui.GameTypeLabel = Label("GameTypeLabel", t);
            ui.GameType = Drop("GameType", t);
            ui.GameTimeLabel = Label("GameTimeLabel", t);
            ui.GameTimeDropDown = Drop("GameTime", t);
            ui.GameMoney = Field("GameMoney", t);
            // Because Command invokes onEndEdit, "type GameMoney 5000" runs OnValueChanged2, while
            // moving the price slider runs OnValueChanged.
            ui.GameMoney.onEndEdit.AddListener(ui.OnValueChanged2);
            ui.GamePriceSlider = Bar("GamePriceSlider", t, ui.OnValueChanged);
            Btn("CreateButton", t, ui.CreateGame);
        }

        private static void ReconnectDialog(Transform canvas)
        {
            // The reconnect dialog starts hidden, and its parts take their names from
            // GameObjectName.
            var dialog = Obj(GameObjectName.ReconnectDialog, canvas, false).transform;
            Label(GameObjectName.ReconnectDialogMessage, dialog);
            Label(GameObjectName.ReconnectDialogCounter, dialog);
            Dialog(GameObjectName.ReconnectDialogQuitButton, dialog, Dialogs.Quit);
        }

        private static void Sounds()
        {
            var sounds = Obj("Sounds").transform;
            // One AudioSource for each of the eight sound names, all under a single "Sounds" root.
            foreach (var sound in new[] { GameObjectName.ReadySound, GameObjectName.WarningSound, GameObjectName.InfoSound, GameObjectName.CardSound, GameObjectName.WinSound, GameObjectName.LoseSound, GameObjectName.DiceSound, GameObjectName.MoveBeadSound })
                Add<AudioSource>(sound, sounds);
        }

        /// <summary>
        /// What the three game scenes share: timers, labels, the ready and end panels, the menu
        /// popup, the reconnect dialog and the sounds.
        /// </summary>
        private static Transform GameScene()
        {
            // Each game scene gets its own canvas and camera; the game-specific parts are added by
            // the caller on the returned canvas.
            var canvas = Obj("Canvas").transform;
            Add<Camera>("Main Camera").gameObject.AddComponent<FitCamera>();
            foreach (var isMy in new[] { true, false })
            {
                // Each timer is its own Canvas, so Show leaves out a timer whose canvas is
                // disabled, along with its red and green images and its number.
                var timer = Add<Canvas>(isMy ? "MyTimer" : "OppTimer", canvas).gameObject.AddComponent<TimerCode>();
                timer.IsMy = isMy;
                timer.RedC = Add<Image>("RedC", timer.transform);
                timer.GreenC = Add<Image>("GreenC", timer.transform);
                timer.Num = Label("Num", timer.transform);
            }
            // "My" objects show Player1 and "Opp" objects show Player2.
            foreach (var (side, role) in new[] { ("My", Role.Player1), ("Opp", Role.Player2) })
            {
                Info(side + "UsernameLabel", canvas, DisplayHelper.InfoType.Username, role);
                Info(side + "Avatar", canvas, DisplayHelper.InfoType.Avatar, role);
                Info(side + "Total", canvas, DisplayHelper.InfoType.Total, role);
            }
            Info("GameCountInfo", canvas, DisplayHelper.InfoType.GameCount);
            Info("GamePriceInfo", canvas, DisplayHelper.InfoType.GamePrice);
            Info("GameTimeInfo", canvas, DisplayHelper.InfoType.GameTime);
            Info("Latency", canvas, DisplayHelper.InfoType.Latency);
            Tool(GameObjectName.SyncGameButton, canvas, MessageTag.GetGame);
            // The chat button has no action here.
            Btn(GameObjectName.ChatButton, canvas);

            Label(GameObjectName.InGameReadyText, Obj(GameObjectName.InGameReadyPanel, canvas, false).transform);
            var end = Obj(GameObjectName.EndGameResultPanel, canvas, false).transform;
            Label(GameObjectName.EndGameResultText, end);
            Label(GameObjectName.EndGameResultReason, end);
            Tool("EndGameMenuButton", end, MessageTag.MainMenu);
            // In the game scenes the menu popup starts hidden, and MenuButton opens it.
            var popup = Obj(GameObjectName.MainMenu, canvas, false);
            Btn("MenuButton", canvas, () => popup.SetActive(true));
            Dialog("ResignButton", popup.transform, Dialogs.Resign);
            Tool("MainMenuButton", popup.transform, MessageTag.MainMenu);
            ReconnectDialog(canvas);
            Sounds();
            return canvas;
        }

        private static void Backgammon()
        {
            // Root objects at fixed world positions, created before the canvas and named as
            // listed.
            foreach (var (anchor, x, y) in new[] { ("R1", 6f, -3.184f), ("R6", 1f, -3.184f), ("R7", -1f, -3.184f), ("R13", -6f, 3.15f), ("R19", 1f, 3.15f), ("Out1", 0f, -1f), ("Out2", 0f, 1f), ("Rend1", 7.5f, -3.184f), ("Rend1t", 7.5f, 0.7f), ("Rend2", 7.5f, 3.15f) })
                Obj(anchor).transform.position = new Vector3(x, y);
            var canvas = GameScene();
            // BackgammonScene and BackGammon share one object.
            var board = Add<BackgammonScene>("BackgammonScene");
            board.gameObject.AddComponent<BackGammon>();
            board.DiceRollButt = Tool("DiceRollButt", canvas, MessageTag.RollDice).gameObject;
            var faces = Resources.LoadAll<Sprite>("dice");
            // Makes eight dice, MyDice0 to MyDice3 and OppDice0 to OppDice3, each with its side,
            // its index and all six face sprites.
            foreach (var isMy in new[] { true, false })
                for (var num = 0; num < 4; num++)
                {
                    var die = Add<SpriteRenderer>((isMy ? "MyDice" : "OppDice") + num).gameObject.AddComponent<Dice>();
                    (die.isMy, die.num) = (isMy, num);
                    (die.num1, die.num2, die.num3, die.num4, die.num5, die.num6) = (faces[0], faces[1], faces[2], faces[3], faces[4], faces[5]);
                }
            Tool("UndoButton", canvas, MessageTag.Undo);
            // Player1's and Player2's bead colours, plus the colour of the side whose turn it is,
            // with no role.
            Info(GameObjectName.MyBeadColor, canvas, DisplayHelper.InfoType.BeadColor, Role.Player1);
            Info(GameObjectName.OppBeadColor, canvas, DisplayHelper.InfoType.BeadColor, Role.Player2);
            Info(GameObjectName.TurnBeadColor, canvas, DisplayHelper.InfoType.BeadColor);
        }

        private static void Blackjack()
        {
            var canvas = GameScene();
            Add<BlackjackUI>("BlackjackUI");
            foreach (var label in new[] { GameObjectName.MinBetLabel, GameObjectName.BetLabel, GameObjectName.DealerLabel, GameObjectName.MyGameBalance, GameObjectName.OppGameBalance })
                Label(label, canvas);
            // Four card packs are placed directly on the canvas; the round result panel has two
            // more of its own.
            foreach (var pack in new[] { GameObjectName.MyHand, GameObjectName.OppHand, GameObjectName.MyStartPack, GameObjectName.OppStartPack })
                Pack(pack, canvas);

            var result = Obj(GameObjectName.RoundResultPanel, canvas, false);
            Label(GameObjectName.RoundResultWinnerLabel, result.transform);
            Label(GameObjectName.RoundResultMessage, result.transform);
            Pack(GameObjectName.RoundResultMyHandCards, result.transform);
            Pack(GameObjectName.RoundResultOppHandCards, result.transform);
            // Each hand value label sits inside an Image box.
            Label(GameObjectName.RoundResultMyHandValue, Add<Image>("RoundResultMyHandBox", result.transform).transform);
            Label(GameObjectName.RoundResultOppHandValue, Add<Image>("RoundResultOppHandBox", result.transform).transform);
            Btn("RoundResultClose", result.transform, () => result.SetActive(false));
            Label(GameObjectName.BetIncreaseLabel, Obj(GameObjectName.BetIncreasePanel, canvas, false).transform);

            var betPanel = Add<BetPanel>("BetPanel", canvas, false);
            var t = betPanel.transform;
            Bar(GameObjectName.BetSlider, t, betPanel.OnValueChanged);
            Label(GameObjectName.BetSliderLabel, t);
            // Makes DoubleButton, AllInButton and SliderValueButton. Each sends its own action
            // word and then hides the bet panel.
            foreach (var action in new[] { "Double", "AllIn", "SliderValue" })
                Btn(action + "Button", t, () => { betPanel.SendBet(action); betPanel.gameObject.SetActive(false); });
            Btn("CloseBetPanel", t, () => betPanel.gameObject.SetActive(false));

            var moves = Obj(GameObjectName.SelectBlackjackMovePanel, canvas, false).transform;
            Tool(GameObjectName.HitButton, moves, MessageTag.Hit);
            Tool(GameObjectName.StandButton, moves, MessageTag.Stand);
            // The Bet move only opens the bet panel; the bet itself is sent from there.
            Btn(GameObjectName.BetButton, moves, () => betPanel.gameObject.SetActive(true));
            Add<Image>("DeckBackground", canvas).gameObject.AddComponent<DeckBackground>();
        }

        private static void Hokm()
        {
            var canvas = GameScene();
            Add<HokmGame>("HokmGame");
            var select = Add<SelHokmPanel>("SelHokmPanel", canvas);
            // Both panels start hidden, and NarasPanel lies inside Panel, so it shows only while
            // Panel is active.
            select.Panel = Obj("HokmSelectPanel", select.transform, false);
            select.NarasPanel = Obj("NarasPanel", select.Panel.transform, false);
            // Every Hokm value except NotSet gets a button named after it. Values numbered below 4
            // go in Panel and the rest in NarasPanel; each click runs HideHokmSelect, and its
            // SelectHokm component holds the value.
            foreach (var hokm in Enum.GetValues<TelviTo.Models.NetworkModels.Enums.Hokm>().Where(h => h != TelviTo.Models.NetworkModels.Enums.Hokm.NotSet))
                Btn(hokm.ToString(), (int)hokm < 4 ? select.Panel.transform : select.NarasPanel.transform, select.HideHokmSelect)
                    .gameObject.AddComponent<SelectHokm>().Hokm = hokm;
            // Each side gets a hakem indicator and a wins pack with its label.
            foreach (var isMe in new[] { true, false })
            {
                var side = isMe ? "My" : "Opp";
                Add<Image>(side + "Hakem", canvas).gameObject.AddComponent<HakemIndicator>().IsMe = isMe;
                var wins = Pack(side + "Wins", canvas).gameObject.AddComponent<GameWinIndicator>();
                wins.isme = isMe;
                wins.MyLabel = Label(side + "WinsLabel", canvas);
            }
            Add<Image>("DeckBackground", canvas).gameObject.AddComponent<DeckBackground>();
        }

        private static void Prefabs()
        {
            // Each factory builds a fresh object tree when its prefab name is asked for. The
            // dialog's three buttons start hidden and are only shown when something activates
            // them.
            Engine.Prefab("Prefab/Dialog", () =>
            {
                var dialog = Obj("Dialog");
                Label(DialogObjectName.Title, dialog.transform);
                Label(DialogObjectName.Message, dialog.transform);
                foreach (var button in new[] { DialogObjectName.LeftButton, DialogObjectName.RightButton, DialogObjectName.CenterButton })
                    Btn(button, dialog.transform, active: false);
                return dialog;
            });
            Engine.Prefab("Prefab/AdminMSG", () =>
            {
                // The popup's text and close button are wired to the AdminMsg component by field,
                // using the names the component expects.
                var popup = Add<AdminMsg>("AdminMSG");
                popup.Message = Label("AdminMsgText", popup.transform);
                popup.CloseButton = Btn("AdminMsgClose", popup.transform);
                return popup.gameObject;
            });
            Engine.Prefab("Prefab/Bead", () =>
            {
                // Each bead carries both colour sprites, fetched by name from the respack sheet.
                var bead = Add<SpriteRenderer>("Bead").gameObject.AddComponent<BeadCode>();
                bead.blackSprite = SpriteOf("respack", "BlackBeadSp");
                bead.whiteSprite = SpriteOf("respack", "WhiteBeadSp");
                return bead.gameObject;
            });
            Engine.Prefab("Prefab/HighLight", () => Add<SpriteRenderer>("HighLight").gameObject.AddComponent<highlight>().gameObject);
        }

        #endregion
    }
}
