/*
 * Holds the match state that game screens share as static members, so all instances and subclasses
 * see the same values: session and player identity, per-role dictionaries, and turn-timer data.
 * ReadTime stores the server's next-trigger seconds and each role's used time-bank seconds, and
 * stamps SetTime with the local clock. The progress-bar members then compute remaining
 * milliseconds from that stamp and scale them to fractions of TimeCap or TimeBank.
 * UpdateParameters only raises OnParametersUpdated for its subscribers.
 */
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using System;
using System.Collections.Generic;

namespace Code
{
    public class GameBase : UI.GameMonoBehaviour
    {
        public static event ParametersUpdatedHandler OnParametersUpdated;

        public delegate void ParametersUpdatedHandler();

        public static void UpdateParameters()
        {
            OnParametersUpdated?.Invoke();
        }

        public static NewGameConfig NewGameConfig { get; set; }

        public static string UniqueId { get; set; }
        public static short GameCount { get; set; }
        public static short GameType { get; set; }
        public static long GamePrice { get; set; }
        public static GameTime GameTime { get; set; }
        public static GameName GameName { get; set; }
        public static int Latency { get; set; }
        public static Role Turn;

        public static long MyUserId { get; set; }
        public static string MyUsername { get; set; }
        public static string ReconnectToken { get; set; }
        public static Role MyRole;

        /// <summary>
        /// Falls back to a dashed placeholder while no username is stored for the opposite role.
        /// </summary>
        public static string OppUsername
        {
            get
            {
                var key = MyRole.Opposite();
                if (PlayerUsername.ContainsKey(key))
                {
                    return PlayerUsername[key];
                }
                else
                {
                    return "-------";
                }
            }
        }

        public static long MyBalance { get; set; }
        public static int MyAvatar { get; set; }

        public static string AgentCode { get; set; }

        /// <summary>
        /// Only PlayerUsedFromTimeBank starts seeded with both roles; the others start empty, so
        /// reading one with the indexer before it is filled throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<Role, short> PlayerTotalWin { get; set; } = new();
        public static Dictionary<Role, short> PlayerWin { get; set; } = new();
        public static Dictionary<Role, long> PlayerUserId { get; set; } = new();
        public static Dictionary<Role, string> PlayerUsername { get; set; } = new();
        public static Dictionary<Role, int> PlayerAvatar { get; set; } = new();

        public static int TimeCap { get => NetworkConstants.TimeListValue[GameTime]; }
        public static int TimeBank { get => NetworkConstants.TimeBank[GameTime]; }

        public static bool IsGamePreview;
        public static bool IsWaiting;

        public static Dictionary<Role, int> PlayerUsedFromTimeBank { get; set; } = new() { { Role.Player1, 0 }, { Role.Player2, 0 } };

        public static int NextTrigger;
        public static DateTime SetTime;

        public static int OnlineCount;
        public static string GameNews = "";
        public static string UpdateLink;
        #region ProgressBars

        /// <summary>
        /// Milliseconds left until NextTrigger seconds after SetTime, clamped to zero once that
        /// moment has passed.
        /// </summary>
        public static float GreenCircleRemainTime
        {
            get
            {
                double milli = (DateTime.UtcNow - SetTime).TotalMilliseconds;
                double remain = NextTrigger * 1000 - milli;

                if (remain > 0)
                    return (float)remain;
                return 0;
            }
        }

        public static float GreenCircle
        {
            get
            {
                float remain = GreenCircleRemainTime;
                // remain is in ms and TimeCap in seconds, so this yields a 0..1 fraction; e.g.
                // 6000 / 20 / 1000 = 0.3.
                if (remain > 0) return (float)((remain / TimeCap) / 1000.0f);
                else return 0;
            }
        }

        public static float RedCircleRemainTime(Role role)
        {
            double milli = (DateTime.UtcNow - SetTime).TotalMilliseconds;
            // The role's used time-bank seconds extend the deadline. For example, used 5,
            // NextTrigger 10 and 3000 ms elapsed give 12000 ms, and with TimeBank 30 RedCircle
            // returns 0.4.
            double remain = (PlayerUsedFromTimeBank[role] + NextTrigger) * 1000 - milli;

            if (remain > 0)
                return (float)remain;
            return 0;
        }

        public static float RedCircle(Role role)
        {
            float remain = RedCircleRemainTime(role);
            if (remain > 0) return (float)((remain / TimeBank) / 1000.0f);
            else return 0;
        }

        #endregion
        /// <summary>
        /// The three ints must sit at this point in the packet. SetTime is taken on receipt, so
        /// network delay is not subtracted from the countdown.
        /// </summary>
        protected static void ReadTime(LiteNetLib.Utils.NetDataReader reader)
        {
            NextTrigger = reader.GetInt();
            PlayerUsedFromTimeBank[Role.Player1] = reader.GetInt();
            PlayerUsedFromTimeBank[Role.Player2] = reader.GetInt();
            SetTime = DateTime.UtcNow;
        }
    }
}
