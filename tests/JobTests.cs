/*
 * Drives whole user journeys through the Harness, one fresh client, server and port per test. Each
 * test types and clicks through host commands, then waits on screen text, printed client lines,
 * the server's recv and send log, or messages reaching extra LiteNetLib peers. The private helpers
 * build on each other: Create logs in and opens a game, and Match adds a second player through
 * Join and brings both into the game scene. Board, Beads and Press read and act on the backgammon
 * board. Screen checks are substring matches against Show, so a partial text such as a label
 * without its closing quote matches any value that starts with it.
 */
using System.Linq;
using TelviTo.Models.Games;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using Xunit;

namespace AceGame.Tests
{
    /// <summary>
    /// One test a job, played as a player plays it: the host's commands against the server
    /// stand-in, asserting on what the screen shows and what the server receives.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_and_connect_keeps_retrying_until_a_server_answers()
        {
            // With no server, the client stays on its connect screen. The countdown text is seen
            // with 1 and later with 5, so after the first attempt the client is counting toward
            // another one.
            using var h = new Harness(withServer: false);
            h.See("scene Connect", "Network/VersionTitle: \"V1.0\"", "اتصال تا 1 ثانیه دیگر");
            h.See("اتصال تا 5 ثانیه دیگر");
            h.StartServer();
            h.See("scene Login");
            // Before login the server prints the sender with a leading #, so this matches the
            // LoadLogin sent once the Login scene is reached.
            h.Until(() => h.ServerLines.Any(l => l.StartsWith("recv #") && l.EndsWith(" LoadLogin")), "LoadLogin with the device id");
        }

        [Fact]
        public void Log_in_restores_the_last_user_and_a_refusal_keeps_it()
        {
            using (var h = new Harness())
            {
                h.Login("dana", "secret");
                h.See("Canvas/Balance: \"موجودی: 1M \"", "Canvas/OnlineCount: \"آنلاین: 1\"", "Canvas/Avatar: image avatar_sp_0", "Canvas/MyUsername: \"dana\"");
                Assert.Contains(h.ServerLines, l => l == "send dana Login");

                // Restart keeps the shared prefs file, so the new client fills in the last
                // username but not the password.
                h.Restart();
                h.See("scene Login", "LoadLogin/Username: input \"dana\"", "LoadLogin/Password: input \"\"");
                h.Do("type Password ", "click LoginButton");
                // The refusal goes to the sender printed with #, not to a user name. After it the
                // username stays filled and read-only.
                h.Until(() => h.ServerLines.Any(l => l.StartsWith("send #") && l.EndsWith(" Login")), "the refusal");
                h.See("scene Login", "LoadLogin/Username: input \"dana\" read-only", "LoadLogin/LoginButton/LoginButtonText: \"ورود\"");
            }
        }

        [Fact]
        public void Pin_pad_sends_four_digits_by_itself()
        {
            using var h = new Harness();
            var other = h.Join("erin");
            // The PIN is set from a second connection to the same account. Waiting for the
            // SendMessage answer keeps the client from logging in before the PIN exists.
            other.Send(MessageTag.ChangePin, w => w.Put("1234"));
            h.Await(other, MessageTag.SendMessage);

            h.See("scene Login");
            h.Do("type Username erin", "type Password pw", "click LoginButton");
            h.See("LoadLogin/PinPadPanel/PinPadInput");
            // Pin9 then Pinclr leaves the field empty. Two digits with Pinok are refused, while
            // four digits log in with no Pinok pressed.
            h.Do("click Pin9", "click Pinclr");
            h.See("LoadLogin/PinPadPanel/PinPadInput: input \"\"");
            h.Do("click Pin1", "click Pin2", "click Pinok");
            h.See("DialogMessage: \"The PIN is wrong.\"");
            h.Do("click DialogCenterButton", "click Pin1", "click Pin2", "click Pin3", "click Pin4");
            h.See("scene MainMenu", "Canvas/Username: \"erin\"");
        }

        [Fact]
        public void Forgot_password_shows_the_servers_answer()
        {
            using var h = new Harness();
            h.See("scene Login");
            // The address is unknown to the server, and its answer becomes the dialog message.
            // Closing the dialog removes the clone.
            h.Do("type Email nobody@example.com", "click ForgotButton");
            h.See("Dialog(Clone)/DialogTitle: \"پیام\"", "DialogMessage: \"No account has the email nobody@example.com.\"");
            h.Do("click DialogCenterButton");
            h.Gone("Dialog(Clone)");
        }

        [Fact]
        public void Main_menu_shows_the_servers_state_and_its_admin_message()
        {
            using var h = new Harness();
            h.Login("fred");
            // The open: line comes from the stub's OpenURL, so a link was opened after login.
            h.Heard("open: https://t.me/acegame");
            h.See("Canvas/CreateGameButton");

            h.Join("gina");
            // The online count follows joins without any click. Names appear only after
            // OnlineListButton is clicked.
            h.See("Canvas/OnlineCount: \"آنلاین: 2\"");
            h.Do("click OnlineListButton");
            h.See("Canvas/OnlineList/OnlineSample(Clone): \"fred\"", "Canvas/OnlineList/OnlineSample(Clone): \"gina\"");
            h.Join("hal");
            // Clicking again fills the list anew, now including the third player.
            h.Do("click OnlineListButton");
            h.See("Canvas/OnlineList/OnlineSample(Clone): \"hal\"");
            // A line starting with the clone name would be a clone outside Canvas/OnlineList, and
            // none may exist.
            Assert.DoesNotContain("\nOnlineSample(Clone)", h.Show());

            // The admin command names the user, then the text. Closing the message makes the
            // client send BackLink.
            h.Server("admin fred Server maintenance tonight");
            h.See("AdminMSG(Clone)/AdminMsgText: \"Server maintenance tonight\"");
            h.Do("click AdminMsgClose");
            h.Gone("AdminMSG(Clone)");
            h.Until(() => h.ServerGot("fred", MessageTag.BackLink), "the back-link");
        }

        [Fact]
        public void Server_driven_screens_open_pages_dialogs_and_the_update_link()
        {
            using var h = new Harness();
            h.Login("hana");
            // Each room command moves the client to another page, and opening a page closes the
            // previous one. Going back to MainMenu also makes the client send LeaveGame.
            h.Server("room hana Profile");
            h.See("Canvas/ProfilePage/ProfileUsername: input \"hana\" read-only");
            h.Server("room hana SearchGame");
            h.See("Canvas/SearchPage/SearchGameButton");
            Assert.DoesNotContain("Canvas/ProfilePage", h.Show());
            h.Server("room hana MainMenu");
            h.Gone("Canvas/SearchPage");
            h.Until(() => h.ServerGot("hana", MessageTag.LeaveGame), "LeaveGame sent");

            h.Server("say hana Hello there");
            h.See("DialogMessage: \"Hello there\"");
            h.Do("click DialogCenterButton");
            // update takes a link, then the message. The left button opens that link.
            h.Server("update hana https://example.com/app A new version is out");
            h.See("DialogTitle: \"آپدیت\"", "DialogMessage: \"A new version is out\"");
            h.Do("click DialogLeftButton");
            h.Heard("open: https://example.com/app");
            h.Server("room hana Login");
            h.See("scene Login");
        }

        [Fact]
        public void Profile_saves_fields_pin_and_avatar_and_checks_the_new_password_twice()
        {
            using var h = new Harness();
            h.Login("ivan");
            h.Do("click ProfileButton");
            h.See("Canvas/ProfilePage/ProfileUsername: input \"ivan\" read-only", "Canvas/ProfilePage/ProfileEmail: input \"\"");
            h.Do("type ProfileEmail ivan@example.com", "type ProfileBankName Melli", "click SaveProfileButton");
            h.See("DialogMessage: \"The profile was saved.\"");
            h.Do("click DialogCenterButton", "click CloseProfilePage", "click ProfileButton");
            // Closing and reopening the page fetches the profile again. Waiting for the second
            // GetProfile means the fields now shown come from the server, not from what was typed.
            h.Until(() => h.ServerLines.Count(l => l == "send ivan GetProfile") == 2, "the profile again");
            h.See("ProfileEmail: input \"ivan@example.com\"", "ProfileBankName: input \"Melli\"");

            h.Do("type PinNum 4321", "click ChangePinButton");
            // A successful PIN change clears the PIN field.
            h.See("DialogMessage: \"The PIN was changed.\"", "Canvas/ProfilePage/PinNum: input \"\"");
            h.Do("click DialogCenterButton", "type OldPassword pw", "type NewPassword1 abc", "type NewPassword2 abd", "click ChangePasswordButton");
            // Mismatched new passwords are stopped in the client: the dialog appears and no
            // ChangePassword reaches the server.
            h.See("DialogMessage: \"رمز عبور یکسان نیست\"");
            Assert.False(h.ServerGot("ivan", MessageTag.ChangePassword));
            h.Do("click DialogCenterButton", "type NewPassword2 abc", "click ChangePasswordButton");
            h.See("DialogMessage: \"The password was changed.\"");

            // The slider position becomes the sprite number, so 5 gives avatar_sp_5. The main
            // canvas avatar follows only after SaveAvatarButton is clicked.
            h.Do("click DialogCenterButton", "slide AvatarSlider 5");
            h.See("Canvas/ProfilePage/ProfileAvatar: image avatar_sp_5");
            h.Do("click SaveAvatarButton", "click ShabaHelpButton");
            h.See("Canvas/Avatar: image avatar_sp_5");
            h.Heard("open: http://banker.ir/news/19007");
            h.Until(() => h.ServerGot("ivan", MessageTag.SaveAvatar), "the avatar saved");
        }

        [Fact]
        public void Support_ticket_shows_the_last_ticket_and_the_reference_lists()
        {
            using var h = new Harness();
            h.Login("jack");
            h.Do("click TicketButton");
            // The ticket type starts at the first of four options, with no reference row shown.
            h.See("Canvas/TicketPage/TicketType: dropdown [عمومی | بازی | تراکنش | برداشت] = 0");
            Assert.DoesNotContain("ReferenceRow", h.Show());
            h.Do("pick TicketType 1");
            // Picking the second type shows the reference row with a single option.
            h.See("Canvas/TicketPage/ReferenceRow/ReferenceItem: dropdown [هیچ موردی برای انتخاب وجود ندارد] = 0");
            h.Do("type TicketSubject Lost game", "type TicketBody The game froze", "click SendButt");
            h.See("DialogMessage: \"The ticket was sent.\"");

            // The answer is set while the dialog is still open. Reopening the page then shows the
            // read status, the answer and the subject of the last ticket sent.
            h.Server("answer jack We are looking into it");
            h.Do("click DialogCenterButton", "click CloseTicketPage", "click TicketButton");
            h.See("Canvas/TicketPage/Status: \"وضعیت پیام: خوانده شده\"", "TicketAnswer: input \"We are looking into it\"", "TicketSubject: input \"Lost game\"");
        }

        [Fact]
        public void Create_a_game_from_the_servers_form_then_cancel_it()
        {
            using var h = new Harness();
            h.Login("kate");
            h.Do("click CreateGameButton", "click NewBackgammon");
            // The form's defaults are one game, the first type and the first time. The price sits
            // at the bottom of 10000..2000000 and shows as 10K.
            h.See("Canvas/CreateGamePage/PageTitle: \"ساخت بازی تخته نرد\"", "GameCountLabel: \"Number of games\"",
                "GameCount: dropdown [1 | 3 | 5 | 7] = 0", "GameType: dropdown [Nard | BackGammon] = 0",
                "GameTime: dropdown [آرام | نرمال | سریع] = 0", "GamePriceSlider: slider 10000 of 10000..2000000", "GameMoney: input \"10K\"");
            // Choosing 3 games raises the minimum from 10000 to 30000. The typed 5k is below that,
            // so the slider and the field settle at 30000 and 30K.
            h.Do("pick GameCount 1", "type GameMoney 5k");
            h.See("GamePriceSlider: slider 30000 of 30000..2000000", "GameMoney: input \"30K\"");
            // After typing 75k and picking the third time option, the test expects the slider at
            // 70000 and the field at 70K.
            h.Do("type GameMoney 75k", "pick GameTime 2");
            h.See("GamePriceSlider: slider 70000 of 30000..2000000", "GameMoney: input \"70K\"");
            h.Do("click CreateButton");
            // Creating closes the form and shows the cancel button. Cancelling brings back the
            // create button and sends CanselGame.
            h.See("Canvas/CancelGameButton");
            Assert.DoesNotContain("Canvas/CreateGamePage", h.Show());
            h.Do("click CancelGameButton");
            h.See("Canvas/CreateGameButton");
            h.Until(() => h.ServerGot("kate", MessageTag.CanselGame), "the cancel");
        }

        [Fact]
        public void Find_a_match_and_get_ready()
        {
            using var h = new Harness();
            h.Login("liam");
            var other = h.Join("mia");
            // The second player reads the Hokm config and creates a game at its minimum price.
            // MainMenu is the server's reply to that.
            other.Send(MessageTag.GetNewGameConfigs, w => w.Put((short)GameName.Hokm));
            var config = h.Await(other, MessageTag.GetNewGameConfigs).Get(() => new NewGameConfig());
            other.Send(MessageTag.NewGame, w => w.Put(new GameInfoModel { GameName = GameName.Hokm, GameCount = 1, GamePrice = config.GamePriceMin }));
            h.Await(other, MessageTag.MainMenu);

            // The refresh label changes after a refresh and returns to its first text when the
            // page is reopened.
            h.Do("click SearchButton", "click RefreshButton");
            h.See("Canvas/SearchPage/RefreshButton/RefreshButtonText: \"بروزرسانی انجام شد\"");
            h.Do("click SearchGameExitButton", "click SearchButton");
            h.See("Canvas/SearchPage/RefreshButton/RefreshButtonText: \"بروزرسانی\"");
            // Joining another player's game shows only the single cancel button and plays
            // ReadySound. The owner receives IsReady, and cancelling sends the owner ChangeRoom.
            h.Do("click SearchGameButton");
            h.See("Canvas/ReadyPanel/ReadySingleCancelButt");
            Assert.DoesNotContain("ReadyOkButt", h.Show());
            h.Heard("sound: ReadySound");
            h.Await(other, MessageTag.IsReady);
            h.Do("click ReadySingleCancelButt");
            h.Await(other, MessageTag.ChangeRoom);
            h.Gone("Canvas/ReadyPanel");

            // Now the client owns the game. When the other player searches, the client gets the OK
            // and cancel pair, and OK sends GameInfo to the other player and opens the Hokm scene.
            h.Do("click CreateGameButton", "click NewHokm");
            h.See("Canvas/CreateGamePage/CreateButton");
            h.Do("click CreateButton");
            h.See("Canvas/CancelGameButton");
            other.Send(MessageTag.SearchGame);
            h.See("Canvas/ReadyPanel/ReadyOkButt", "Canvas/ReadyPanel/ReadyCancelButt");
            Assert.DoesNotContain("ReadySingleCancelButt", h.Show());
            h.Do("click ReadyOkButt");
            h.Await(other, MessageTag.GameInfo);
            h.See("scene Hokm");
        }

        /// <summary>
        /// The client logs in and creates a game of that kind, which then waits for a player.
        /// </summary>
        private static void Create(Harness h, string me, string game, int type)
        {
            h.Login(me);
            h.Do("click CreateGameButton", "click New" + game);
            h.See("Canvas/CreateGamePage/CreateButton");
            // GameType is picked by position in its dropdown, so callers pass an index; the Hokm
            // test passes a HokmType cast to int.
            h.Do($"pick GameType {type}", "click CreateButton");
            h.See("Canvas/CancelGameButton");
        }

        /// <summary>
        /// The client creates a game of that kind, a second player joins it, and both get ready.
        /// </summary>
        private static Peer Match(Harness h, string me, string game, int type = 0)
        {
            Create(h, me, game, type);
            // The second player's name is the client's name with 2 appended.
            var other = h.Join(me + "2");
            other.Send(MessageTag.SearchGame);
            h.See("Canvas/ReadyPanel/ReadyOkButt");
            h.Do("click ReadyOkButt");
            h.Await(other, MessageTag.GameInfo);
            other.Send(MessageTag.ReadyToPlay);
            // The in-game ready text is matched on its start only, because a number follows it.
            h.See("scene " + game, "Canvas/InGameReadyPanel/InGameReadyText: \"شروع بازی در");
            h.Until(() => h.ServerGot(me, MessageTag.ReadyToPlay), "the game started");
            return other;
        }

        /// <summary>
        /// The board as the server holds it, fetched as a client's sync button fetches it.
        /// </summary>
        private static BackgammonLogic Board(Harness h, Peer player)
        {
            // Sends GetGame from the peer and reads the reply into a BackgammonLogic. The result
            // is the server's board, not the client's drawing.
            player.Send(MessageTag.GetGame);
            return h.Await(player, MessageTag.GetGame).Get(() => new BackgammonLogic());
        }

        /// <summary>
        /// Counts the screen lines for one row and colour. "B16W: sprite WhiteBeadSp; bead row 16
        /// #2 White" counts for row 16 White, and the " #" after the number keeps row 1 from
        /// matching row 16.
        /// </summary>
        private static int Beads(Harness h, int row, BeadColor color) => h.Show().Split('\n').Count(l => l.Contains($"; bead row {row} #") && l.EndsWith(color.ToString()));

        /// <summary>
        /// Presses the top bead on that row with the host's mouse command.
        /// </summary>
        private static void Press(Harness h, int row)
        {
            var beads = h.Show().Split('\n').Where(l => l.Contains("; bead row ")).ToList();
            // The last bead line of a row is taken as its top bead.
            var bead = beads.Last(l => l.Contains($"; bead row {row} #"));
            var name = bead[..bead.IndexOf(':')];
            // The mouse command takes an object name and which object of that name is meant,
            // counted in Show order. If two earlier bead lines also start with that name, the
            // index is 2.
            h.Do($"mouse {name} {beads.TakeWhile(l => l != bead).Count(l => l.StartsWith(name + ":"))}");
        }

        private static void ConfirmIfAsked(Harness h)
        {
            // Twenty frames give a confirmation dialog time to appear. If none appears, nothing is
            // clicked, so callers work whether or not the client asks.
            for (var i = 0; i < 20; i++)
                h.Frame();
            if (h.Show().Contains("DialogLeftButton"))
                h.Do("click DialogLeftButton");
        }

        [Fact]
        public void Backgammon_rolls_moves_undoes_passes_the_turn_and_resigns()
        {
            using var h = new Harness();
            var other = Match(h, "nina", "Backgammon");
            // The creator plays white, the backgammon scene switches the screen to 3413x1920, and
            // row 16 starts with white beads.
            h.See("Canvas/DiceRollButt", "scene Backgammon 3413x1920", "Canvas/MyBeadColor: image WhiteBeadSp", "Canvas/OppBeadColor: image BlackBeadSp",
                "Canvas/MyTotal: \"0\"", "Canvas/OppUsernameLabel: \"nina2\"", "B16W: sprite WhiteBeadSp; bead row 16 #2 White");
            h.Await(other, MessageTag.GetGame);

            h.Do("click DiceRollButt");
            h.See("MyDice0: sprite dice", "MyDice1: sprite dice", "Canvas/MyTimer/Num");
            h.Heard("sound: DiceSound");
            // Pressing a bead shows where it can go, and clicking the first highlight moves it.
            // The opponent receives Move, and row 16 drops from 3 white beads to 2.
            Press(h, 16);
            h.See("HighLight(Clone): highlight row");
            h.Do("mouse HighLight(Clone) 0");
            h.Await(other, MessageTag.Move);
            Assert.Equal(2, Beads(h, 16, BeadColor.White));
            // Undo reaches the opponent and puts the bead back on row 16.
            h.Do("click UndoButton");
            h.Await(other, MessageTag.Undo);
            h.Until(() => Beads(h, 16, BeadColor.White) == 3, "the bead back on row 16");

            // Each pass moves from the first row the server still allows, read from a fresh board,
            // until the turn marker turns black. When no row is left the loop checks again, and
            // the Await inside Board keeps frames running meanwhile.
            while (!h.Show().Contains("Canvas/TurnBeadColor: image BlackBeadSp"))
            {
                var rows = Board(h, other).AvailableRows();
                if (rows.Count == 0)
                    continue;
                Press(h, rows[0]);
                h.See("HighLight(Clone)");
                h.Do("mouse HighLight(Clone) 0");
                h.Await(other, MessageTag.Move);
            }
            Assert.DoesNotContain("Canvas/DiceRollButt", h.Show());

            other.Send(MessageTag.RollDice);
            h.Await(other, MessageTag.RollDice);
            h.See("OppDice0: sprite dice", "Canvas/OppTimer/Num");
            // The opponent plays its first legal move from the server's board. The Move body is
            // the int 1 followed by the move.
            var move = Board(h, other).AvailableMoves().First();
            var before = Beads(h, move.End, BeadColor.Black);
            other.Send(MessageTag.Move, w =>
            {
                w.Put(1);
                w.Put(move);
            });
            h.Until(() => Beads(h, move.End, BeadColor.Black) == before + 1, "the opponent's bead moved");

            // Resigning asks first, and the left button confirms. The end screen names the
            // opponent as winner, and its menu button returns to the main menu in portrait
            // 1080x1920.
            h.Do("click MenuButton", "click ResignButton");
            h.See("DialogTitle: \"اعلام باخت\"");
            h.Do("click DialogLeftButton");
            h.See("EndGameResultText: \"nina2 won.\"", "EndGameResultReason: \"nina resigned.\"");
            h.Await(other, MessageTag.ShowEndGameResult);
            h.Do("click EndGameMenuButton");
            h.See("scene MainMenu 1080x1920");
        }

        [Fact]
        public void Blackjack_deals_bets_doubles_goes_all_in_and_ends()
        {
            using var h = new Harness();
            var other = Match(h, "omar", "Blackjack");
            h.See("Canvas/MyStartPack/", "Canvas/OppStartPack/");
            // Pins the opening state: the creator deals, the minimum and current bets are 1K, and
            // both balances are 10000. The deck background colour is pinned with alpha 0.
            h.See("Canvas/DealerLabel: \"بانکدار: omar\"", "Canvas/MinBetLabel: \"کمترین بت: 1K\"", "Canvas/BetLabel: \"بت: 1K\"",
                "Canvas/MyGameBalance: \"10000\"", "Canvas/OppGameBalance: \"10000\"", "Canvas/GameCountInfo: \"1Kبت \"", "Canvas/DeckBackground: image RGBA(1, 0.208, 0.153, 0)");
            Assert.Equal(2, h.Show().Split('\n').Count(l => l.StartsWith("Canvas/MyHand/")));
            Assert.DoesNotContain("SelectBlackjackMovePanel", h.Show());

            // The move panel appears only after the opponent stands.
            other.Send(MessageTag.Stand);
            h.See("Canvas/SelectBlackjackMovePanel/HitButton", "Canvas/SelectBlackjackMovePanel/StandButton");
            h.Do("click BetButton", "slide BetSlider 3500");
            // A 3500 bet is shown as 3K.
            h.See("Canvas/BetPanel/BetSliderLabel: \"مقدار: 3K\"");
            // Doubling the 1K bet gives 2K, shown as +1000 with InfoSound. All in raises the bet
            // to the whole 10K with WarningSound. Either step may ask for confirmation first.
            h.Do("click DoubleButton");
            ConfirmIfAsked(h);
            h.See("Canvas/BetLabel: \"بت: 2K\"", "Canvas/BetIncreasePanel/BetIncreaseLabel: \"+1000\"");
            h.Heard("sound: InfoSound");
            h.Do("click BetButton", "click AllInButton");
            ConfirmIfAsked(h);
            h.See("Canvas/BetLabel: \"بت: 10K\"");
            h.Heard("sound: WarningSound");

            h.Do("click HitButton");
            ConfirmIfAsked(h);
            // A hit may end the round at once. The test therefore waits for a third card or the
            // result panel, and stands only if the round is still going.
            h.Until(() => h.Show().Split('\n').Count(l => l.StartsWith("Canvas/MyHand/")) == 3 || h.Show().Contains("RoundResultPanel"), "a third card or the round's end");
            if (!h.Show().Contains("RoundResultPanel"))
            {
                h.Do("click StandButton");
                ConfirmIfAsked(h);
            }
            h.See("Canvas/RoundResultPanel/RoundResultWinnerLabel: \"شما", "RoundResultMyHandValue", "RoundResultOppHandCards/");
            // The test expects the match to end after this round, which was played with the whole
            // 10000 balance at stake.
            h.See("EndGameResultReason: \"A balance is below the minimum bet.\"");
            h.Await(other, MessageTag.ShowEndGameResult);
        }

        [Fact]
        public void Hokm_shows_the_hakem_its_hokm_choice_and_the_rounds_won()
        {
            using var h = new Harness();
            // A second client on the first harness's port shares that server. The usings dispose
            // in reverse order, so this harness goes first.
            using var second = new Harness(withServer: false, port: h.Port);
            second.Login("pia2");
            Create(h, "pia", "Hokm", (int)HokmType.WithNaras);
            second.Do("click SearchButton", "click SearchGameButton");
            h.See("Canvas/ReadyPanel/ReadyOkButt");
            h.Do("click ReadyOkButt");
            second.See("scene Hokm");
            // The second harness has no server, so the first harness's ServerLines are checked for
            // the second player.
            second.Until(() => h.ServerGot("pia2", MessageTag.ReadyToPlay), "the second player ready");
            // The creator is the hakem: it gets the suit choice, including the Naras panel for
            // this game type. The other client sees the hakem mark on its opponent and gets no
            // choice.
            h.See("Canvas/SelHokmPanel/HokmSelectPanel/Hearts", "HokmSelectPanel/NarasPanel/AsSaras", "Canvas/MyHakem: image", "Canvas/MyWins: hand \"\"");
            Assert.DoesNotContain("Canvas/OppHakem: image", h.Show());
            second.See("Canvas/OppHakem: image");
            Assert.DoesNotContain("HokmSelectPanel", second.Show());
            // Choosing Hearts closes the choice, and the server then sends RoundInfo to the other
            // player.
            h.Do("click Hearts");
            h.Gone("HokmSelectPanel");
            h.Until(() => h.ServerLines.Contains("send pia2 RoundInfo"), "the hokm sent to the second player");

            // Sets the rounds won to 2 for the user and 1 for the opponent. Two rounds show as the
            // hand BB-BB and one as BB, mirrored on the other client.
            h.Server("round pia 2 1");
            h.See("Canvas/MyWins: hand \"BB-BB\"", "Canvas/MyWinsLabel: \"2\"", "Canvas/OppWins: hand \"BB\"", "Canvas/OppWinsLabel: \"1\"");
            second.See("Canvas/MyWins: hand \"BB\"", "Canvas/MyWinsLabel: \"1\"", "Canvas/OppWins: hand \"BB-BB\"", "Canvas/OppWinsLabel: \"2\"");
        }

        [Fact]
        public void Watching_a_running_game_follows_the_players_moves()
        {
            using var h = new Harness();
            h.Login("quinn");
            var white = h.Join("rosa");
            var black = h.Join("sam");
            // Two peers start a normal backgammon game without the client. One creates the game,
            // the other searches, IsReady is answered with the game's UniqueId, and both send
            // ReadyToPlay.
            white.Send(MessageTag.NewGame, w => w.Put(new GameInfoModel { GameName = GameName.Backgammon, GameCount = 1, GamePrice = 10000, GameTime = GameTime.Normal }));
            h.Await(white, MessageTag.MainMenu);
            black.Send(MessageTag.SearchGame);
            var game = h.Await(white, MessageTag.IsReady).Get(() => new GameInfoModel());
            white.Send(MessageTag.IsReady, w => w.Put(game.UniqueId));
            h.Await(black, MessageTag.GameInfo);
            white.Send(MessageTag.ReadyToPlay);
            black.Send(MessageTag.ReadyToPlay);
            h.Await(white, MessageTag.GetGame);

            // As a watcher, the client sees the players' names and the board but no roll or sync
            // button.
            h.Do("click SearchButton", "click WatchGameButton");
            h.See("scene Backgammon", "Canvas/MyUsernameLabel: \"rosa\"", "Canvas/OppUsernameLabel: \"sam\"", "B0W: sprite WhiteBeadSp; bead row 0 #1 White", "Canvas/GameTimeInfo: \"نرمال\"");
            Assert.DoesNotContain("DiceRollButt", h.Show());
            Assert.DoesNotContain("SyncGameButton", h.Show());

            white.Send(MessageTag.RollDice);
            h.Await(white, MessageTag.RollDice);
            var move = Board(h, white).AvailableMoves().First();
            var before = Beads(h, move.End, BeadColor.White);
            white.Send(MessageTag.Move, w =>
            {
                w.Put(1);
                w.Put(move);
            });
            // The white player's move appears on the watcher's board. Pressing a bead there shows
            // no highlight.
            h.Until(() => Beads(h, move.End, BeadColor.White) == before + 1, "the player's bead moved");
            Press(h, move.End);
            Assert.DoesNotContain("HighLight", h.Show());
        }

        [Fact]
        public void Reconnect_takes_the_game_back_or_shows_the_servers_refusal()
        {
            using var h = new Harness();
            Match(h, "tara", "Backgammon");
            h.See("Canvas/DiceRollButt");
            // drop cuts the client's connection. The reconnect dialog counts down and closes, and
            // the client fetches the game again and redraws it as before.
            h.Server("drop tara");
            h.See("Canvas/ReconnectDialog/ReconnectDialogCounter: \"اتصال مجدد در");
            h.Gone("Canvas/ReconnectDialog");
            h.Until(() => h.ServerGot("tara", MessageTag.GetGame), "the game reloaded");
            h.See("Canvas/DiceRollButt", "B16W: sprite WhiteBeadSp; bead row 16 #2 White");

            // A new server has no record of the session, so the reconnect is refused with the
            // server's message.
            h.StopServer();
            h.StartServer();
            h.See("Canvas/ReconnectDialog/ReconnectDialogMessage: \"The session has ended; please log in again.\"");
        }

        [Fact]
        public void Dialogs_ask_before_quitting_and_updating()
        {
            using var h = new Harness();
            h.Login("uma");
            h.Do("click QuitButton");
            h.See("DialogTitle: \"خروج\"", "DialogMessage: \"آیا میخواهید از بازی خارج شوید؟\"");
            // No line under Canvas/MainMenu/ may show while the quit dialog is open.
            Assert.DoesNotContain("Canvas/MainMenu/", h.Show());
            h.Do("click DialogRightButton");
            h.Gone("Dialog(Clone)");
            h.Do("click MenuButton", "click UpdateButton");
            h.See("DialogTitle: \"آپدیت\"", "DialogMessage: \"آیا میخواهید آپدیت کنید؟\"");
            // The right button closes each dialog with no effect. The left button on the quit
            // dialog quits, which the stub prints as quit.
            h.Do("click DialogRightButton", "click QuitButton", "click DialogLeftButton");
            h.Heard("quit");
        }

        [Fact]
        public void Display_fits_a_portrait_screen_and_colours_the_buttons()
        {
            using var h = new Harness();
            h.Login("vera");
            // In the main menu the screen is portrait 1080x1920 and the camera size is 9.93.
            // Latency is matched only on its ms ending, because the number varies.
            h.See("scene MainMenu 1080x1920", "Main Camera: camera size 9.93", "Canvas/Latency: \"", " ms\"",
                "Canvas/ProfileButton: button RGBA(0.925, 0.725, 0.204, 1)", "Canvas/CreateGameButton: button RGBA(0.925, 0.725, 0.204, 1)");
            // The MenuButton line ends right after button, so no colour is printed for it, unlike
            // the two tinted buttons.
            Assert.Contains("Canvas/MenuButton: button\n", h.Show());
        }
    }
}
