/*
 * Enumerations used by the network models: game settings, finance sources, roles, board and game
 * states, ticket kinds, room names and game types. Most take implicit values counting from 0 in
 * the order declared, so inserting or reordering a member changes the number each name stands for.
 */
namespace TelviTo.Models.NetworkModels.Enums
{
    public enum GameTime
    {
        Relax,
        Normal,
        Fast
    }

    public enum FinanceSource
    {
        Init,
        Payback,
        CancelPayback,
        Payment,
        Rake,
        Reward,
        Win,
        Loose,
        Admin
    }

    public enum GameState
    {
        Wait,
        Running,
        Finished,
        Recovered
    }

    public enum Role
    {
        None,
        Player1,
        Player2
    }

    public enum BeadColor
    {
        /// <summary>
        /// NotSet is 0, the default value of a BeadColor. RowPosition returns the zero vector for
        /// it.
        /// </summary>
        NotSet,
        White,
        Black
    }

    public enum Hokm
    {
        /// <summary>
        /// Because NotSet is -1, a default Hokm is 0, which is Clubs rather than NotSet.
        /// </summary>
        NotSet = -1,
        Clubs = 0,
        Diamonds = 1,
        Hearts = 2,
        Spades = 3,
        Naras = 4,
        Saras = 5,
        AsNaras = 6,
        AsSaras = 7
    }

    public enum RoomName
    {
        Connect,
        MainMenu,
        Payment,
        Profile,
        Ticket,
        Login,
        Register,
        Backgammon,
        Hokm,
        CreateBackgammon,
        CreateHokm,
        Ready,
        SearchGame,
        HokmPreview,
        NewGame,
        Blackjack,
        OnlineList,
        PasswordChange
    }

    public enum PlatformTypes
    {
        Windows,
        Android,
        Ios
    }

    public enum GameName
    {
        Hokm,
        Backgammon,
        Blackjack
    }

    public enum GameWaitState
    {
        Created,
        WaitForConfirm
    }

    public enum BoardState
    {
        StartGame,
        WaitForDice,
        WhiteAllowMove,
        BlackAllowMove,
        WhiteWaiting,
        BlackWaiting,
        WhiteAllowToMoveOut,
        BlackAllowToMoveOut,
        finish
    }

    //Ticket status
    public enum TicketStatus
    {
        /// <summary>
        /// Six statuses valued 0 through 5; New is the default.
        /// </summary>
        New, Readed, InProgress, Done, NotPossible, Empty
    }

    public enum TicketType
    {
        General, Game, Transaction, Payback
    }

    public enum HokmType
    {
        Normal,
        WithNaras
    }

    public enum BackgammonType
    {
        Nard,
        BackGammon
    }

    public enum BlackjackActions
    {
        Hit,
        Stand,
        /// <summary>
        /// A trailing comma after the last member is allowed and adds no value.
        /// </summary>
        Bet,
    }
}
