/*
 * Holds a fixed list of string constants; each value is the same text as its constant's name.
 */
namespace Code.UI
{
    public static class GameObjectName
    {

        /// <summary>
        /// nameof copies the identifier exactly, so SceneLoader holds "SceneLoader". Renaming a
        /// constant therefore changes its string too, and any comparison against the old text stops
        /// matching.
        /// </summary>
        public const string SceneLoader = nameof(SceneLoader);
        public const string MainMenu = nameof(MainMenu);

        public const string MyUsername = nameof(MyUsername);
        public const string MyBalance = nameof(MyBalance);
        public const string OnlineCount = nameof(OnlineCount);

        public const string ProfilePage = nameof(ProfilePage);
        public const string PaymentPage = nameof(PaymentPage);
        public const string TicketPage = nameof(TicketPage);
        public const string SearchPage = nameof(SearchPage);
        public const string ReadyPanel = nameof(ReadyPanel);

        public const string CreateGamePage = nameof(CreateGamePage);

        /// <summary>
        /// Constant names are unique within a class, so no two entries here can hold the same
        /// string.
        /// </summary>
        public const string ReadyCancelButt = nameof(ReadyCancelButt);
        public const string ReadyOkButt = nameof(ReadyOkButt);
        public const string ReadySingleCancelButt = nameof(ReadySingleCancelButt);

        public const string InGameReadyPanel = nameof(InGameReadyPanel);
        public const string InGameReadyText = nameof(InGameReadyText);
        public const string SyncGameButton = nameof(SyncGameButton);
        public const string ChatButton = nameof(ChatButton);

        public const string ChatEnableButton = nameof(ChatEnableButton);
        public const string ChatEnableText = nameof(ChatEnableText);

        public const string EndGameResultPanel = nameof(EndGameResultPanel);
        public const string EndGameResultReason = nameof(EndGameResultReason);
        public const string EndGameResultText = nameof(EndGameResultText);

        /// <summary>
        /// Eight entries end in Sound. Like the rest, they hold only a name, not any audio.
        /// </summary>
        public const string ReadySound = nameof(ReadySound);
        public const string WarningSound = nameof(WarningSound);
        public const string InfoSound = nameof(InfoSound);
        public const string CardSound = nameof(CardSound);
        public const string WinSound = nameof(WinSound);
        public const string LoseSound = nameof(LoseSound);
        public const string DiceSound = nameof(DiceSound);
        public const string MoveBeadSound = nameof(MoveBeadSound);

        public const string MyHand = nameof(MyHand);
        public const string OppHand = nameof(OppHand);

        public const string MyStartPack = nameof(MyStartPack);
        public const string OppStartPack = nameof(OppStartPack);

        /// <summary>
        /// The underscore is kept in the value, so this one holds "BackgammonStartPanel_MyDice".
        /// </summary>
        public const string BackgammonStartPanel = nameof(BackgammonStartPanel);
        public const string BackgammonStartPanel_MyDice = nameof(BackgammonStartPanel_MyDice);
        public const string BackgammonStartPanel_OppDice = nameof(BackgammonStartPanel_OppDice);
        public const string BackgammonStartPanel_CenterText = nameof(BackgammonStartPanel_CenterText);

        public const string MyBeadColor = nameof(MyBeadColor);
        public const string OppBeadColor = nameof(OppBeadColor);
        public const string TurnBeadColor = nameof(TurnBeadColor);

        public const string BetIncreasePanel = nameof(BetIncreasePanel);
        public const string BetIncreaseLabel = nameof(BetIncreaseLabel);

        public const string BetSlider = nameof(BetSlider);
        public const string BetSliderLabel = nameof(BetSliderLabel);
        public const string DealerLabel = nameof(DealerLabel);
        public const string BetLabel = nameof(BetLabel);
        public const string MinBetLabel = nameof(MinBetLabel);

        /// <summary>
        /// Several pairs differ only by a My or Opp prefix, and their values differ in the same
        /// way.
        /// </summary>
        public const string MyIndicator = nameof(MyIndicator);
        public const string OppIndicator = nameof(OppIndicator);

        public const string HitButton = nameof(HitButton);
        public const string BetButton = nameof(BetButton);
        public const string StandButton = nameof(StandButton);

        public const string OppGameBalance = nameof(OppGameBalance);
        public const string MyGameBalance = nameof(MyGameBalance);

        public const string SelectBlackjackMovePanel = nameof(SelectBlackjackMovePanel);

        /// <summary>
        /// These are const fields, so their text is copied into code that uses them at compile
        /// time; other assemblies keep the old text until they are rebuilt.
        /// </summary>
        public const string RoundResultPanel = nameof(RoundResultPanel);
        public const string RoundResultWinnerLabel = nameof(RoundResultWinnerLabel);
        public const string RoundResultMessage = nameof(RoundResultMessage);
        public const string RoundResultMyHandCards = nameof(RoundResultMyHandCards);
        public const string RoundResultMyHandValue = nameof(RoundResultMyHandValue);
        public const string RoundResultOppHandCards = nameof(RoundResultOppHandCards);
        public const string RoundResultOppHandValue = nameof(RoundResultOppHandValue);

        /// <summary>
        /// The class is static and holds only constants, so it can never be instantiated.
        /// </summary>
        public const string ReconnectDialog = nameof(ReconnectDialog);
        public const string ReconnectDialogMessage = nameof(ReconnectDialogMessage);
        public const string ReconnectDialogCounter = nameof(ReconnectDialogCounter);
        public const string ReconnectDialogQuitButton = nameof(ReconnectDialogQuitButton);
    }
}
