// Stand-in for the game server (not the real server): a LiteNetLib server on 127.0.0.1 that keeps
// everything in memory and answers each request the client sends with the message the client
// reads, field for field. It uses the client's own models and BackgammonLogic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;

namespace GameServer
{
    public class Account
    {
        public long UserId;
        public string Name, Password, Pin = "", Token;
        public long Balance = 1000000;
        public int Avatar;
        public ProfileModel Profile = new ProfileModel();
        public readonly List<Ticket> Tickets = new List<Ticket>();
        public readonly List<(long id, string text)> LastGames = new List<(long, string)>();

        public PlayerModel Player => new PlayerModel { UserId = UserId, Username = Name, Avatar = Avatar };
    }

    public class Ticket
    {
        public string Subject, Body, Type, Answer = "";
        public long ReferenceId;
        public TicketStatus Status = TicketStatus.New;
    }

    public class Session
    {
        public NetPeer Peer;
        public string Device = "";
        public Account Account, PinPending;
        public string Name => Account?.Name ?? "#" + Peer.Id;
    }

    public partial class Server
    {
        public const string ConnectionKey = "<connection-key>";

        public Action<string> Print = Console.WriteLine;
        private readonly NetManager manager;
        private readonly Dictionary<NetPeer, Session> sessions = new Dictionary<NetPeer, Session>();
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> lastUserOfDevice = new Dictionary<string, string>();
        private readonly List<Game> games = new List<Game>();
        private readonly System.Random random = new System.Random();
        private long nextId = 1000;
        private volatile bool running = true;
        private Thread poller;

        public Server()
        {
            var listener = new EventBasedNetListener();
            manager = new NetManager(listener) { IPv6Enabled = false };
            listener.ConnectionRequestEvent += request => request.AcceptIfKey(ConnectionKey);
            listener.PeerConnectedEvent += peer => sessions[peer] = new Session { Peer = peer };
            listener.PeerDisconnectedEvent += (peer, info) => sessions.Remove(peer);
            listener.NetworkReceiveEvent += (peer, reader, channel, method) =>
            {
                if (!sessions.TryGetValue(peer, out var session))
                    return;
                var tag = (MessageTag)reader.GetUShort();
                Print($"recv {session.Name} {tag}");
                try
                {
                    Handle(session, tag, reader);
                }
                catch (Exception e)
                {
                    Print($"error {session.Name} {tag}: {e.Message}");
                }
                reader.Recycle();
            };
        }

        /// <summary>
        /// Listens on 127.0.0.1 only and polls on a thread of its own until Stop.
        /// </summary>
        public void Start(int port)
        {
            manager.Start(IPAddress.Loopback, IPAddress.IPv6None, port);
            Print($"listening on 127.0.0.1:{port}");
            poller = new Thread(() =>
            {
                while (running)
                {
                    lock (this)
                        manager.PollEvents();
                    Thread.Sleep(5);
                }
                manager.Stop();
            }) { IsBackground = true };
            poller.Start();
        }

        /// <summary>
        /// Returns once the port is closed.
        /// </summary>
        public void Stop()
        {
            running = false;
            poller.Join();
        }

        private IEnumerable<Session> Online => sessions.Values.Where(s => s.Account != null);

        private Session SessionOf(Account account) => Online.FirstOrDefault(s => s.Account == account);

        private void Send(Session session, MessageTag tag, Action<NetDataWriter> body = null)
        {
            if (session == null)
                return;
            var writer = new NetDataWriter();
            writer.Put((ushort)tag);
            body?.Invoke(writer);
            session.Peer.Send(writer, DeliveryMethod.ReliableOrdered);
            Print($"send {session.Name} {tag}");
        }

        private void Send(Account account, MessageTag tag, Action<NetDataWriter> body = null) => Send(SessionOf(account), tag, body);

        private void Say(Session session, string text) => Send(session, MessageTag.SendMessage, w => w.Put(text));

        private void Handle(Session session, MessageTag tag, NetPacketReader reader)
        {
            var account = session.Account;
            switch (tag)
            {
                case MessageTag.LoadLogin:
                    session.Device = reader.GetString();
                    Send(session, MessageTag.LoadLogin, w =>
                    {
                        w.Put(lastUserOfDevice.GetValueOrDefault(session.Device, ""));
                        w.Put(false);
                    });
                    break;
                case MessageTag.Login:
                    Login(session, reader.GetString(), reader.GetString());
                    break;
                case MessageTag.PinPad:
                    var pending = session.PinPending;
                    if (pending != null && reader.GetString() == pending.Pin)
                        LoginSucceeded(session, pending);
                    else
                    {
                        Say(session, "The PIN is wrong.");
                        Send(session, MessageTag.PinPad);
                    }
                    break;
                case MessageTag.ForgotPassword:
                    var email = reader.GetString();
                    var known = email != "" && accounts.Values.Any(a => a.Profile.Email == email);
                    Say(session, known ? $"A new password was sent to {email}." : $"No account has the email {email}.");
                    break;
                case MessageTag.Reconnect:
                    Reconnect(session, reader.GetString());
                    break;
                default:
                    if (account != null)
                        HandleUser(session, account, tag, reader);
                    break;
            }
        }

        private void Login(Session session, string username, string password)
        {
            if (username == "" || password == "")
            {
                Send(session, MessageTag.Login, w =>
                {
                    w.Put(false);
                    w.Put(lastUserOfDevice.GetValueOrDefault(session.Device, ""));
                });
                return;
            }
            if (accounts.TryGetValue(username, out var account) && account.Password != password)
            {
                Send(session, MessageTag.Login, w =>
                {
                    w.Put(false);
                    w.Put(username);
                });
                return;
            }
            if (account == null)
                accounts[username] = account = new Account { UserId = ++nextId, Name = username, Password = password };
            lastUserOfDevice[session.Device] = username;
            if (account.Pin != "")
            {
                session.PinPending = account;
                Send(session, MessageTag.PinPad);
            }
            else
                LoginSucceeded(session, account);
        }

        private void LoginSucceeded(Session session, Account account)
        {
            session.PinPending = null;
            session.Account = account;
            account.Token = Guid.NewGuid().ToString("N");
            var online = Online.Count();
            Send(session, MessageTag.Login, w =>
            {
                w.Put(true);
                w.Put(account.Player);
                w.Put(account.Balance);
                w.Put(online);
                w.Put(account.Token);
            });
            foreach (var other in Online.Where(s => s != session))
                Send(other, MessageTag.OnlineListUpdate, w => w.Put(online));
        }

        /// <summary>
        /// A known token hands its user to this connection.
        /// </summary>
        private void Reconnect(Session session, string token)
        {
            var account = accounts.Values.FirstOrDefault(a => a.Token == token);
            if (account == null)
            {
                Send(session, MessageTag.Reconnect, w =>
                {
                    w.Put(false);
                    w.Put("The session has ended; please log in again.");
                });
                return;
            }
            foreach (var old in Online.Where(s => s.Account == account && s != session))
                old.Account = null;
            session.Account = account;
            var game = games.FirstOrDefault(g => g.Started && g.RoleOf(account) != Role.None);
            Send(session, MessageTag.Reconnect, w =>
            {
                w.Put(true);
                w.Put(game != null);
                if (game == null)
                    return;
                w.Put((short)game.Info.GameName);
                w.Put(game.Info.UniqueId);
            });
        }

        private void SendMainMenu(Account account, string adminMessage = "")
        {
            Send(account, MessageTag.MainMenu, w =>
            {
                w.Put(Online.Count());
                w.Put(account.Balance);
                w.Put(games.Any(g => !g.Started && g.P1 == account));
                w.Put(adminMessage);
                w.Put(account.Avatar);
            });
        }

        private void HandleUser(Session session, Account account, MessageTag tag, NetPacketReader reader)
        {
            switch (tag)
            {
                case MessageTag.Telegram:
                    Send(session, MessageTag.Telegram, w => w.Put("https://t.me/acegame"));
                    break;
                case MessageTag.OnlineList:
                    Send(session, MessageTag.OnlineList, w => w.PutArray(Online.Select(s => s.Account.Name).ToArray()));
                    break;
                case MessageTag.MainMenu:
                    SendMainMenu(account);
                    break;
                case MessageTag.GetProfile:
                    var profile = account.Profile;
                    profile.Username = account.Name;
                    profile.UsernameReadonly = true;
                    Send(session, MessageTag.GetProfile, w => w.Put(profile));
                    break;
                case MessageTag.SaveProfile:
                    var saved = reader.Get(() => new ProfileModel());
                    saved.Username = account.Name;
                    account.Profile = saved;
                    Say(session, "The profile was saved.");
                    break;
                case MessageTag.ChangePin:
                    account.Pin = reader.GetString();
                    Say(session, "The PIN was changed.");
                    break;
                case MessageTag.ChangePassword:
                    var right = reader.GetString() == account.Password;
                    var newPassword = reader.GetString();
                    if (right)
                        account.Password = newPassword;
                    Say(session, right ? "The password was changed." : "The old password is wrong.");
                    break;
                case MessageTag.SaveAvatar:
                    account.Avatar = reader.GetInt();
                    break;
                case MessageTag.Ticket:
                    var last = account.Tickets.LastOrDefault();
                    Send(session, MessageTag.Ticket, w =>
                    {
                        w.Put((short)(last?.Status ?? TicketStatus.Empty));
                        if (last != null)
                        {
                            w.Put(last.Subject);
                            w.Put(last.Body);
                            w.Put(last.Answer);
                        }
                        w.PutArray(account.LastGames.Select(g => g.text).ToArray());
                        w.PutArray(new string[0]);
                        w.PutArray(new string[0]);
                        w.PutArray(account.LastGames.Select(g => g.id).ToArray());
                    });
                    break;
                case MessageTag.TicketSave:
                    account.Tickets.Add(new Ticket { Subject = reader.GetString(), Body = reader.GetString(), Type = reader.GetString(), ReferenceId = reader.GetLong() });
                    Say(session, "The ticket was sent.");
                    break;
                case MessageTag.BackLink:
                    Print($"{account.Name} read the admin message ({reader.GetString()})");
                    break;
                default:
                    HandleGame(session, account, tag, reader);
                    break;
            }
        }

        /// <summary>
        /// Server-side input: say, admin, room, update, answer, drop and round, each naming a user.
        /// </summary>
        public void Command(string line)
        {
            var words = line.Trim().Split(' ', 3);
            if (words.Length < 2)
            {
                Print("commands: say USER TEXT, admin USER TEXT, room USER ROOM, update USER LINK TEXT, answer USER TEXT, drop USER, round USER P1WINS P2WINS");
                return;
            }
            var text = words.Length > 2 ? words[2] : "";
            lock (this)
            {
                var account = accounts.GetValueOrDefault(words[1]);
                var session = account == null ? null : SessionOf(account);
                if (session == null)
                {
                    Print($"{words[1]} is not online");
                    return;
                }
                switch (words[0])
                {
                    case "say":
                        Say(session, text);
                        break;
                    case "admin":
                        SendMainMenu(account, text);
                        break;
                    case "room":
                        Send(session, MessageTag.ChangeRoom, w => w.Put((short)Enum.Parse<RoomName>(text)));
                        break;
                    case "update":
                        var parts = text.Split(' ', 2);
                        Send(session, MessageTag.Update, w =>
                        {
                            w.Put(parts.Length > 1 ? parts[1] : "");
                            w.Put(parts[0]);
                        });
                        break;
                    case "answer":
                        var ticket = account.Tickets.LastOrDefault();
                        if (ticket != null)
                            (ticket.Answer, ticket.Status) = (text, TicketStatus.Readed);
                        break;
                    case "drop":
                        session.Peer.Disconnect();
                        break;
                    case "round":
                        var game = GameOf(account);
                        if (game == null || game.Info.GameName != GameName.Hokm)
                        {
                            Print($"{words[1]} is in no hokm game");
                            break;
                        }
                        var wins = text.Split(' ').Select(short.Parse).ToArray();
                        foreach (var receiver in game.Everyone.ToList())
                            SendRounds(receiver, wins[0], wins[1]);
                        break;
                    default:
                        Print($"unknown command: {words[0]}");
                        break;
                }
            }
        }

        public static void Main(string[] args)
        {
            var server = new Server();
            server.Start(int.Parse(args.Length > 0 ? args[0] : "9050"));
            string line;
            while ((line = Console.ReadLine()) != null)
                server.Command(line);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
