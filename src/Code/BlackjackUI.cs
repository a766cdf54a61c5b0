/*
 * Drives the blackjack table screen from server messages. While enabled, it subscribes to the
 * network's incoming-message event and, for each message tag, reads packet fields in a fixed order
 * into static state whose setters immediately rewrite the matching labels. Game-state and preview
 * messages fill hands, bet, balances, roles, turn, timer and win counts. Round-result messages
 * fill a result panel mapped to this client's side, and next-dealer messages show the start cards.
 * A bet change picks a sound and may flash an increase panel, and delayed Invoke calls hide panels
 * or clear start packs again after three seconds.
 */
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;

namespace Code
{
    public class BlackjackUI : GameBase
    {
        /// <summary>
        /// Reset to the current UTC time whenever a round result arrives.
        /// </summary>
        public static DateTime DealerSetTime { get; set; } = DateTime.UtcNow;

        private static Role DealerRole { get; set; } = Role.None;

        private static Role PlayerRole { get; set; } = Role.None;

        public static int MyHandValue { get; set; }

        private static int _minBet;

        /// <summary>
        /// The setter also writes the minimum-bet label, so assigning it needs an RtlText named
        /// MinBetLabel in the scene.
        /// </summary>
        public static int MinBet
        {
            get => _minBet;
            set
            {
                _minBet = value;
                FindComponent<RtlText>("MinBetLabel").text = $"کمترین بت: {Fa.NumberToMoney(value)}";
            }
        }

        private static int _bet;

        public static int Bet
        {
            get => _bet;
            private set
            {
                _bet = value;

                FindComponent<RtlText>("BetLabel").text = $"بت: {Fa.NumberToMoney(value)}";
            }
        }

        /// <summary>
        /// Write-only: assigning a role shows this player's own username when it equals MyRole, and
        /// the opponent's username otherwise.
        /// </summary>
        private static Role DealerLabel
        {
            set
            {
                var dealerLabel = FindComponent<RtlText>("DealerLabel");
                dealerLabel.text = $"بانکدار: {(value == MyRole ? MyUsername : OppUsername)}";
            }
        }

        private static long _myGameBalance = 0;

        /// <summary>
        /// These balance setters echo the raw number to their labels without the money formatting
        /// used for the bet labels.
        /// </summary>
        public static long MyGameBalance
        {
            get => _myGameBalance;
            private set
            {
                _myGameBalance = value;
                FindComponent<RtlText>("MyGameBalance").text = $"{value}";
            }
        }

        private static long _oppGameBalance = 0;

        public static long OppGameBalance
        {
            get => _oppGameBalance;
            private set
            {
                _oppGameBalance = value;
                FindComponent<RtlText>("OppGameBalance").text = $"{value}";
            }
        }

        /// <summary>
        /// Each access looks the component up again, because nothing is cached.
        /// </summary>
        private static CardPack MyHand => FindComponent<CardPack>("MyHand");

        private static CardPack OppHand => FindComponent<CardPack>("OppHand");

        private static CardPack MyStartPack => FindComponent<CardPack>("MyStartPack");

        private static CardPack OppStartPack => FindComponent<CardPack>("OppStartPack");

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps the handler attached only while
        /// this screen is active.
        /// </summary>
        private void OnEnable()
        {
            Network.Instance.ServerIncomeMessageEvent += Listener_NetworkReceiveEvent;

            ShowImReadyDialog();
        }


        /// <summary>
        /// Fields are read by position, so every branch must read in exactly the order the server
        /// wrote them; one missing or extra read shifts every later value.
        /// </summary>
        private void Listener_NetworkReceiveEvent(MessageTag messageTag, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
        {
            if (messageTag == MessageTag.GetGame)
            {
                MyHand.handstr = reader.GetString();
                OppHand.handstr = reader.GetString();

                ReadBetBalanceAndRoles(reader);

                // Only the game-state message carries the available-actions array, so the preview
                // branch skips this read and changes no buttons.
                ShowButtonsBasedOnAvailableActions(reader);

                Turn = (Role)reader.GetShort();
                ReadTime(reader);
                PlayerTotalWin[Role.Player1] = reader.GetShort();
                PlayerTotalWin[Role.Player2] = reader.GetShort();

                MyHandValue = reader.GetInt();
            }
            else if (messageTag == MessageTag.ShowEndGameResult)
            {
                var message = reader.GetString();
                var reason = reader.GetString();
                ShowEndGameDialog(message, reason);
            }
            else if (messageTag == MessageTag.ShowRoundResult)
            {
                DealerSetTime = DateTime.UtcNow;

                var cards1 = reader.GetString();
                var cards2 = reader.GetString();
                var value1 = reader.GetInt();
                var value2 = reader.GetInt();
                // cards1 and value1 belong to the dealer and cards2 and value2 to the other side,
                // which is why the mapping below tests MyRole against DealerRole.
                var winner = (Role)reader.GetShort();

                var resultMessage = reader.GetString();
                ShowHideObject("RoundResultPanel", true);

                // A preview viewer has no own side, so the winner's username is shown instead of a
                // win or lose line.
                if (!IsGamePreview)
                    FindComponent<RtlText>("RoundResultWinnerLabel").text = winner == MyRole ? "شما برنده شدید." : "شما بازنده شدید.";
                else
                {
                    var winnerUsername = PlayerUsername[winner];
                    FindComponent<RtlText>("RoundResultWinnerLabel").text = $"{winnerUsername} برنده شد.";
                }

                PlaySoundBasedOnResult(winner);

                var roundResultMyHandCards = FindComponent<CardPack>("RoundResultMyHandCards");
                roundResultMyHandCards.handstr = MyRole == DealerRole ? cards1 : cards2;
                roundResultMyHandCards.hand_draw();
                var handValue = MyRole == DealerRole ? value1 : value2;

                var roundResultMyHandValue = FindComponent<RtlText>("RoundResultMyHandValue");
                roundResultMyHandValue.text = $"{handValue}";
                // Each value background is green for the winner's side and red for the other.
                roundResultMyHandValue.GetComponentInParent<Image>().color = winner == MyRole ? Color.green : Color.red;

                var roundResultOppHandCards = FindComponent<CardPack>("RoundResultOppHandCards");
                roundResultOppHandCards.handstr = MyRole == DealerRole ? cards2 : cards1;
                roundResultOppHandCards.hand_draw();
                handValue = MyRole == DealerRole ? value2 : value1;

                var roundResultOppHandValue = FindComponent<RtlText>("RoundResultOppHandValue");
                roundResultOppHandValue.text = $"{handValue}";
                roundResultOppHandValue.GetComponentInParent<Image>().color = winner != MyRole ? Color.green : Color.red;

                FindComponent<RtlText>("RoundResultMessage").text = resultMessage;
            }
            else if (messageTag == MessageTag.GamePreview)
            {
                {
                    MyHand.handstr = reader.GetString();
                    OppHand.handstr = reader.GetString();

                    ReadBetBalanceAndRoles(reader);

                    Turn = (Role)reader.GetShort();
                    ReadTime(reader);
                    PlayerTotalWin[Role.Player1] = reader.GetShort();
                    PlayerTotalWin[Role.Player2] = reader.GetShort();
                }
            }
            else if (messageTag == MessageTag.ShowNextDealer)
            {
                var cards1 = reader.GetString();
                var cards2 = reader.GetString();
                DealerRole = (Role)reader.GetShort();
                PlayerRole = DealerRole.Opposite();

                DealerLabel = DealerRole;

                // Unlike the round result, start packs arrive in Player1, Player2 order, not
                // dealer order.
                MyStartPack.handstr = MyRole == Role.Player1 ? cards1 : cards2;
                OppStartPack.handstr = MyRole == Role.Player1 ? cards2 : cards1;
                // HideStartGamePanel runs three seconds later and empties both start packs.
                Invoke(nameof(HideStartGamePanel), 3);
            }
        }

        private void OnDisable()
        {
            Network.Instance.ServerIncomeMessageEvent -= Listener_NetworkReceiveEvent;
        }

        private void ProcessMessage(object sender, NetDataReader reader)
        {
        }

        private void ReadBetBalanceAndRoles(NetDataReader reader)
        {
            MinBet = reader.GetInt();

            var newBet = reader.GetInt();
            // Runs before Bet is assigned, so the comparison and the increase label use the
            // previous bet; the balances it compares are still those from the previous message.
            PlaySoundBasedOnBet(newBet);

            Bet = newBet;
            var balance1 = reader.GetLong();
            var balance2 = reader.GetLong();
            // Here both roles are read from the packet, whereas ShowNextDealer derives the player
            // role with Opposite.
            DealerRole = (Role)reader.GetShort();
            PlayerRole = (Role)reader.GetShort();
            DealerLabel = DealerRole;
            // Balances arrive in Player1, Player2 order and are mapped to my side and the
            // opponent's side by MyRole.
            MyGameBalance = MyRole == Role.Player1 ? balance1 : balance2;
            OppGameBalance = MyRole == Role.Player1 ? balance2 : balance1;
        }

        private static void PlaySoundBasedOnResult(Role winner)
        {
            if (winner == MyRole)
            {
                FindComponent<AudioSource>("WinSound")?.Play();
            }
            else
            {
                FindComponent<AudioSource>("LoseSound")?.Play();
            }
        }

        /// <summary>
        /// Example: previous Bet 100, MinBet 50, balances 500 and 800. A new bet of 500 matches a
        /// balance, so it plays the warning sound with a +400 panel. A bet of 300 plays the info
        /// sound with a +200 panel. An unchanged 100, or a bet equal to MinBet, only plays the card
        /// sound.
        /// </summary>
        private void PlaySoundBasedOnBet(int newBet)
        {
            if (newBet != Bet && (newBet == _myGameBalance || newBet == _oppGameBalance))
            {
                FindComponent<AudioSource>("WarningSound")?.Play();
                ShowBetIncreasePanel(newBet);
            }
            else if (newBet != Bet && newBet != _minBet)
            {
                FindComponent<AudioSource>("InfoSound")?.Play();
                ShowBetIncreasePanel(newBet);
            }
            else
            {
                FindComponent<AudioSource>("CardSound")?.Play();
            }
        }

        /// <summary>
        /// The label shows the difference from the still-current Bet, and the panel hides itself
        /// after three seconds.
        /// </summary>
        private void ShowBetIncreasePanel(int newBet)
        {
            ShowHideObject("BetIncreasePanel", true);
            FindComponent<RtlText>("BetIncreaseLabel").text = $"+{newBet - Bet}";
            Invoke(nameof(HideBetIncreasePanel), 3);
        }

        private void HideRoundResultPanel()
        {
            ShowHideObject("RoundResultPanel", false);
        }

        private void HideBetIncreasePanel()
        {
            ShowHideObject("BetIncreasePanel", false);
        }

        private void HideStartGamePanel()
        {
            MyStartPack.handstr = "";
            OppStartPack.handstr = "";
        }

        /// <summary>
        /// Each button is shown only if its action is in the server's list; an empty array hides
        /// all three.
        /// </summary>
        private static void ShowButtonsBasedOnAvailableActions(NetDataReader reader)
        {
            var availableActions = reader.GetUShortArray().Select(a => (BlackjackActions)a).ToList();
            ShowHideObject("BetButton", availableActions.Contains(BlackjackActions.Bet));
            ShowHideObject("HitButton", availableActions.Contains(BlackjackActions.Hit));
            ShowHideObject("StandButton", availableActions.Contains(BlackjackActions.Stand));
        }
    }
}
