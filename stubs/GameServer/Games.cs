// Stand-in for the game server (not the real server): waiting games, matching, readiness, and the
// three games as far as the client plays them. Backgammon runs on the client's BackgammonLogic.
using System;
using System.Collections.Generic;
using System.Linq;
using LiteNetLib.Utils;
using TelviTo.Models.Games;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;

namespace GameServer
{
    public class Game
    {
        public GameInfoModel Info;
        public long Id;
        public Account P1, P2;
        public readonly List<Account> Watchers = new List<Account>();
        public readonly HashSet<Role> Ready = new HashSet<Role>();
        public readonly Dictionary<Role, short> Totals = new Dictionary<Role, short> { { Role.Player1, 0 }, { Role.Player2, 0 } };
        public bool Started;
        public Role Turn = Role.Player1;

        public BackgammonLogic Board;

        public Role Dealer = Role.Player1;
        public int MinBet, Bet;
        public readonly Dictionary<Role, long> Balances = new Dictionary<Role, long>();
        public readonly Dictionary<Role, List<string>> Hands = new Dictionary<Role, List<string>>();
        public Stack<string> Deck;

        public Role Hakem = Role.Player1;
        public Hokm Hokm = Hokm.NotSet;

        public Role RoleOf(Account account) => account == P1 ? Role.Player1 : account == P2 ? Role.Player2 : Role.None;
        public Account PlayerOf(Role role) => role == Role.Player1 ? P1 : P2;
        public IEnumerable<Account> Everyone => new[] { P1, P2 }.Concat(Watchers).Where(a => a != null);
    }

    public partial class Server
    {
        private Game GameOf(Account account) => games.FirstOrDefault(g => g.RoleOf(account) != Role.None || g.Watchers.Contains(account));

        private void HandleGame(Session session, Account account, MessageTag tag, NetDataReader reader)
        {
            var game = GameOf(account);
            var role = game?.RoleOf(account) ?? Role.None;
            var onTurn = game != null && game.Started && role != Role.None && role == game.Turn;
            switch (tag)
            {
                case MessageTag.GetNewGameConfigs:
                    Send(session, MessageTag.GetNewGameConfigs, w => w.Put(NewGameConfig((GameName)reader.GetShort())));
                    break;
                case MessageTag.NewGame:
                    games.RemoveAll(g => !g.Started && g.P1 == account);
                    var info = reader.Get(() => new GameInfoModel());
                    var id = ++nextId;
                    (info.UniqueId, info.GameState, info.GameWaitState) = (id.ToString(), GameState.Wait, GameWaitState.Created);
                    games.Add(new Game { Info = info, Id = id, P1 = account });
                    SendMainMenu(account);
                    break;
                case MessageTag.CanselGame:
                    games.RemoveAll(g => !g.Started && g.P1 == account);
                    SendMainMenu(account);
                    break;
                case MessageTag.SearchGame:
                    var waiting = games.FirstOrDefault(g => !g.Started && g.P2 == null && g.P1 != account);
                    if (waiting == null)
                    {
                        Say(session, "No game is waiting for a player.");
                        break;
                    }
                    waiting.P2 = account;
                    waiting.Info.GameWaitState = GameWaitState.WaitForConfirm;
                    Send(waiting.P1, MessageTag.IsReady, w => PutGameInfo(w, waiting, Role.Player1));
                    Send(account, MessageTag.WaitReady, w => PutGameInfo(w, waiting, Role.Player2));
                    break;
                case MessageTag.IsReady:
                    if (game == null || role != Role.Player1 || game.P2 == null)
                        break;
                    foreach (var player in new[] { Role.Player1, Role.Player2 })
                        Send(game.PlayerOf(player), MessageTag.GameInfo, w =>
                        {
                            PutGameInfo(w, game, player);
                            w.Put(false);
                        });
                    break;
                case MessageTag.NotReady:
                case MessageTag.ObsoleteNotReady:
                    if (game == null || game.Started)
                        break;
                    games.Remove(game);
                    foreach (var player in new[] { game.P1, game.P2 })
                        Send(player, MessageTag.ChangeRoom, w => w.Put((short)RoomName.MainMenu));
                    break;
                case MessageTag.ReadyToPlay:
                    if (game == null)
                        break;
                    if (game.Started || role == Role.None)
                        SendState(game, account);
                    else if (game.Ready.Add(role) && game.Ready.Count == 2)
                        StartGame(game);
                    break;
                case MessageTag.WatchGame:
                    var watched = games.FirstOrDefault(g => g.Started);
                    if (watched == null)
                    {
                        Say(session, "No game is running.");
                        break;
                    }
                    watched.Watchers.Add(account);
                    Send(account, MessageTag.GameInfo, w =>
                    {
                        PutGameInfo(w, watched, Role.None);
                        w.Put(true);
                    });
                    break;
                case MessageTag.GetGame:
                    if (game != null && game.Started)
                        SendState(game, account);
                    break;
                case MessageTag.ResignGame:
                    if (game != null && game.Started && role != Role.None)
                        EndGame(game, role.Opposite(), $"{account.Name} resigned.");
                    break;
                case MessageTag.LeaveGame:
                    if (game != null && game.Watchers.Remove(account))
                        game = null;
                    if (game != null && !game.Started)
                        games.Remove(game);
                    else if (game != null)
                        EndGame(game, role.Opposite(), $"{account.Name} left the game.");
                    SendMainMenu(account);
                    break;
                case MessageTag.RollDice:
                    if (!onTurn || game.Board == null)
                        break;
                    game.Board.Dice.ThrowDice();
                    SendAll(game, MessageTag.RollDice, w =>
                    {
                        w.Put(game.Board.Dice);
                        PutTime(w, game);
                    });
                    if (!game.Board.AvailableMoves().Any())
                        SwitchTurn(game);
                    break;
                case MessageTag.Move:
                    if (!onTurn || game.Board == null)
                        break;
                    Move(game, reader);
                    break;
                case MessageTag.Undo:
                    if (!onTurn || game.Board == null || !game.Board.UndoMove())
                        break;
                    SendAll(game, MessageTag.Undo);
                    break;
                case MessageTag.Hit:
                    if (onTurn && game.Hands.Any())
                        Hit(game, role);
                    break;
                case MessageTag.Stand:
                    if (!onTurn || !game.Hands.Any())
                        break;
                    if (role == game.Dealer)
                        EndRound(game, Winner(game));
                    else
                    {
                        game.Turn = game.Dealer;
                        SendBlackjack(game);
                    }
                    break;
                case MessageTag.Bet:
                    if (!onTurn || !game.Hands.Any())
                        break;
                    game.Bet = (int)Math.Clamp(reader.GetInt(), game.Bet, Math.Min(game.Balances[Role.Player1], game.Balances[Role.Player2]));
                    SendBlackjack(game);
                    break;
                case MessageTag.SelectHokm:
                    if (game == null || !game.Started || role != game.Hakem)
                        break;
                    game.Hokm = (Hokm)reader.GetShort();
                    SendHokm(game, null);
                    break;
                default:
                    Print($"{account.Name} {tag}: logged only");
                    break;
            }
        }

        private NewGameConfig NewGameConfig(GameName gameName)
        {
            var config = new NewGameConfig
            {
                SelectedGame = gameName.ToString(),
                GameCountTitle = "Number of games",
                GameTypeTitle = "Type",
                GameTimeTitle = "Time",
                GamePrice = 10000
            };
            config.GameCountOptions.AddRange(NetworkConstants.GameCount.Select(c => new DropdownOption { Text = c.ToString(), Value = c, MinPrice = c * 10000 }));
            var types = gameName switch
            {
                GameName.Backgammon => Enum.GetNames<BackgammonType>(),
                GameName.Hokm => Enum.GetNames<HokmType>(),
                _ => new[] { "Normal" }
            };
            config.GameTypeOptions.AddRange(types.Select((t, i) => new DropdownOption { Text = t, Value = (short)i }));
            config.GameTimeOptions.AddRange(Enum.GetValues<GameTime>().Select(t => new DropdownOption { Text = t.ToFarsi(), Value = (short)t }));
            return config;
        }

        /// <summary>
        /// As Network.FillGameInfo reads it: the game, both players, both totals, the receiver's role.
        /// </summary>
        private static void PutGameInfo(NetDataWriter w, Game game, Role role)
        {
            w.Put(game.Info);
            w.Put(game.P1.Player);
            w.Put(game.P2.Player);
            w.Put(game.Totals[Role.Player1]);
            w.Put(game.Totals[Role.Player2]);
            w.Put((short)role);
        }

        private static void PutTime(NetDataWriter w, Game game)
        {
            w.Put(NetworkConstants.TimeListValue[game.Info.GameTime]);
            w.Put(0);
            w.Put(0);
        }

        private static void PutTotals(NetDataWriter w, Game game)
        {
            w.Put(game.Totals[Role.Player1]);
            w.Put(game.Totals[Role.Player2]);
        }

        private void SendAll(Game game, MessageTag tag, Action<NetDataWriter> body = null)
        {
            foreach (var account in game.Everyone.ToList())
                Send(account, tag, body);
        }

        private void StartGame(Game game)
        {
            game.Started = true;
            game.Info.GameState = GameState.Running;
            switch (game.Info.GameName)
            {
                case GameName.Backgammon:
                    game.Board = new BackgammonLogic();
                    game.Board.ResetGame();
                    (game.Board.P1Color, game.Board.P2Color, game.Board.TurnColor) = (BeadColor.White, BeadColor.Black, BeadColor.White);
                    break;
                case GameName.Blackjack:
                    game.MinBet = game.Info.GameCount * 1000;
                    game.Balances[Role.Player1] = game.Balances[Role.Player2] = game.Info.GamePrice;
                    StartRound(game);
                    return;
            }
            foreach (var account in game.Everyone.ToList())
                SendState(game, account);
        }

        /// <summary>
        /// The game's state again, in the form the receiver reads it.
        /// </summary>
        private void SendState(Game game, Account account)
        {
            switch (game.Info.GameName)
            {
                case GameName.Backgammon:
                    Send(account, MessageTag.GetGame, w =>
                    {
                        w.Put(game.Board);
                        PutTotals(w, game);
                        w.Put((short)game.Turn);
                        w.Put((short)game.Board.TurnColor);
                        PutTime(w, game);
                    });
                    break;
                case GameName.Blackjack:
                    SendBlackjack(game, account);
                    break;
                case GameName.Hokm:
                    SendHokm(game, account);
                    break;
            }
        }

        private void EndGame(Game game, Role winner, string reason)
        {
            game.Totals[winner]++;
            var text = $"{game.PlayerOf(winner).Name} won.";
            SendAll(game, MessageTag.ShowEndGameResult, w =>
            {
                w.Put(text);
                w.Put(reason);
            });
            games.Remove(game);
            foreach (var player in new[] { game.P1, game.P2 })
                player.LastGames.Add((game.Id, $"{game.Info.GameName} #{game.Id}: {text}"));
        }

        #region Backgammon

        private void SwitchTurn(Game game)
        {
            PassTurn(game);
            SendAll(game, MessageTag.SwitchTurn, w =>
            {
                PutTotals(w, game);
                PutTime(w, game);
            });
        }

        private static void PassTurn(Game game)
        {
            game.Board.SwitchTurn();
            game.Board.Dice.ReadyToThrowDice();
            game.Turn = game.Turn.Opposite();
        }

        /// <summary>
        /// Applies the moves and relays them; the turn passes as the clients pass it once every die
        /// is used.
        /// </summary>
        private void Move(Game game, NetDataReader reader)
        {
            var count = reader.GetInt();
            var movePackets = Enumerable.Range(0, count).Select(_ => reader.Get(() => new MovePacket())).ToList();
            foreach (var movePacket in movePackets)
                game.Board.MoveBead(movePacket.Start, movePacket.Dices);
            SendAll(game, MessageTag.Move, w =>
            {
                w.Put(count);
                foreach (var movePacket in movePackets)
                    w.Put(movePacket);
                PutTotals(w, game);
                PutTime(w, game);
            });
            if (game.Board.Beads.OutRow[game.Board.TurnColor].Count == 15)
                EndGame(game, game.Turn, "All fifteen beads are out.");
            else if (game.Board.Dice.AllDone)
                PassTurn(game);
            else if (!game.Board.AvailableMoves().Any())
                SwitchTurn(game);
        }

        #endregion

        #region Blackjack

        private static int HandValue(List<string> hand)
        {
            var value = hand.Sum(card => card[1..] switch { "A" => 11, "J" or "Q" or "K" => 10, var rank => int.Parse(rank) });
            for (var aces = hand.Count(card => card.EndsWith('A')); value > 21 && aces > 0; aces--)
                value -= 10;
            return value;
        }

        private void StartRound(Game game)
        {
            if (game.Balances.Values.Any(b => b < game.MinBet))
            {
                var winner = game.Balances[Role.Player1] >= game.Balances[Role.Player2] ? Role.Player1 : Role.Player2;
                EndGame(game, winner, "A balance is below the minimum bet.");
                return;
            }
            var cards = "HDCS".SelectMany(s => "2 3 4 5 6 7 8 9 10 J Q K A".Split(' ').Select(r => s + r));
            game.Deck = new Stack<string>(cards.OrderBy(_ => random.Next()));
            var startCards = (game.Deck.Pop(), game.Deck.Pop());
            SendAll(game, MessageTag.ShowNextDealer, w =>
            {
                w.Put(startCards.Item1);
                w.Put(startCards.Item2);
                w.Put((short)game.Dealer);
            });
            foreach (var role in new[] { Role.Player1, Role.Player2 })
                game.Hands[role] = new List<string> { game.Deck.Pop(), game.Deck.Pop() };
            game.Bet = game.MinBet;
            game.Turn = game.Dealer.Opposite();
            SendBlackjack(game);
        }

        /// <summary>
        /// GetGame to a player, with the actions of whoever is on turn; GamePreview to a watcher.
        /// Without a receiver it goes to everyone in the game.
        /// </summary>
        private void SendBlackjack(Game game, Account receiver = null)
        {
            foreach (var account in receiver == null ? game.Everyone.ToList() : new List<Account> { receiver })
            {
                var role = game.RoleOf(account);
                var hand = role == Role.None ? Role.Player1 : role;
                Send(account, role == Role.None ? MessageTag.GamePreview : MessageTag.GetGame, w =>
                {
                    w.Put(string.Join("-", game.Hands[hand]));
                    w.Put(string.Join("-", game.Hands[hand.Opposite()]));
                    w.Put(game.MinBet);
                    w.Put(game.Bet);
                    w.Put(game.Balances[Role.Player1]);
                    w.Put(game.Balances[Role.Player2]);
                    w.Put((short)game.Dealer);
                    w.Put((short)game.Dealer.Opposite());
                    if (role != Role.None)
                        w.PutArray(role == game.Turn ? new[] { (ushort)BlackjackActions.Hit, (ushort)BlackjackActions.Stand, (ushort)BlackjackActions.Bet } : new ushort[0]);
                    w.Put((short)game.Turn);
                    PutTime(w, game);
                    PutTotals(w, game);
                    if (role != Role.None)
                        w.Put(HandValue(game.Hands[role]));
                });
            }
        }

        private void Hit(Game game, Role role)
        {
            game.Hands[role].Add(game.Deck.Pop());
            if (HandValue(game.Hands[role]) > 21)
                EndRound(game, role.Opposite());
            else
                SendBlackjack(game);
        }

        /// <summary>
        /// The higher hand wins; a tie goes to the dealer.
        /// </summary>
        private static Role Winner(Game game)
        {
            var player = game.Dealer.Opposite();
            return HandValue(game.Hands[player]) > HandValue(game.Hands[game.Dealer]) ? player : game.Dealer;
        }

        private void EndRound(Game game, Role winner)
        {
            var dealer = game.Hands[game.Dealer];
            var player = game.Hands[game.Dealer.Opposite()];
            SendAll(game, MessageTag.ShowRoundResult, w =>
            {
                w.Put(string.Join("-", dealer));
                w.Put(string.Join("-", player));
                w.Put(HandValue(dealer));
                w.Put(HandValue(player));
                w.Put((short)winner);
                w.Put($"{game.PlayerOf(winner).Name} wins the bet of {game.Bet}.");
            });
            game.Balances[winner] += game.Bet;
            game.Balances[winner.Opposite()] -= game.Bet;
            game.Totals[winner]++;
            game.Dealer = game.Dealer.Opposite();
            StartRound(game);
        }

        #endregion

        #region Hokm

        /// <summary>
        /// To one receiver the hakem and the game's type, then, as to everyone once it is chosen,
        /// the hokm and the rounds won.
        /// </summary>
        private void SendHokm(Game game, Account receiver)
        {
            foreach (var account in receiver == null ? game.Everyone.ToList() : new List<Account> { receiver })
            {
                if (receiver != null)
                    Send(account, MessageTag.SelectHakem, w =>
                    {
                        w.Put((short)game.Hakem);
                        w.Put(game.Info.GameType);
                    });
                if (game.Hokm == Hokm.NotSet)
                    continue;
                Send(account, MessageTag.SelectHokm, w => w.Put((short)game.Hokm));
                SendRounds(account, 0, 0);
            }
        }

        /// <summary>
        /// The rounds each player has won, as the client reads them.
        /// </summary>
        private void SendRounds(Account account, short p1Wins, short p2Wins) => Send(account, MessageTag.RoundInfo, w =>
        {
            w.Put(p1Wins);
            w.Put(p2Wins);
        });

        #endregion
    }
}
