/*
 * Shared tables of fixed test accounts, allowed game counts, per-GameTime timer values, and
 * backgammon row numbering with off-board rows per color.
 */
using System.Collections.Generic;

namespace TelviTo.Models.NetworkModels.Enums
{
    public static class NetworkConstants
    {
        public const string TEST_USER_PASSWORD = "1122";
        public const string TEST_USER1 = "AdminTestUser1";
        public const string TEST_USER2 = "AdminTestUser2";
        public const string TEST_WATCHER = "AdminTestWatcher";
        public const string TEST_WATCHER2 = "AdminTestWatcher2";

        /// <summary>
        /// Static readonly fixes only the reference: the array elements and dictionary entries can
        /// still be changed by any caller.
        /// </summary>
        public static readonly short[] GameCount = { 1, 3, 5, 7 };
        /// <summary>
        /// Indexing either dictionary with a GameTime not listed here throws KeyNotFoundException,
        /// so a new GameTime member needs entries in both.
        /// </summary>
        public static readonly Dictionary<GameTime, int> TimeListValue = new()
        {
            { GameTime.Relax, 35 },
            { GameTime.Normal, 25 },
            { GameTime.Fast, 15 },
        };
        public static readonly Dictionary<GameTime, int> TimeBank = new()
        {
            { GameTime.Relax, 150 },
            { GameTime.Normal, 120 },
            { GameTime.Fast, 90 },
        };

        /// <summary>
        /// Board rows run from 0 up to BACKGAMMON_ROWS_COUNT - 1, that is 0 through 23.
        /// </summary>
        public const int BACKGAMMON_START_ROW = 0;
        public const int BACKGAMMON_ROWS_COUNT = 24;

        /// <summary>
        /// Wait and out rows sit far outside 0..23 and differ by color, so none of the four can be
        /// taken for a board row or for each other.
        /// </summary>
        public const int BACKGAMMON_WAIT_ROW_WHITE = -30;
        public const int BACKGAMMON_WAIT_ROW_BLACK = -31;
        public const int BACKGAMMON_OUT_ROW_WHITE = 30;
        public const int BACKGAMMON_OUT_ROW_BLACK = 31;
        
        public const short EMPTY_VALUE = -1;
    }
}
