/*
 * Runs the client side of a backgammon match against server messages. On enable it resets the
 * static game logic, lays out the beads, subscribes to incoming messages and shows the ready
 * dialog, and on disable it unsubscribes. Each message then does one of these: replaces the whole
 * game state, replays remote moves, sets the dice, undoes a move, passes the turn or shows the end
 * result. Win totals and time are read after the move and turn-switch payloads. The turn also
 * passes locally once every die has been used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Backgammon;
using Code;
using Code.UI;
using TelviTo.Models.Games;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;

public class BackGammon : GameBase
{
    /// <summary>
    /// Static so that the static helpers below can reach it; a GetGame message replaces the whole
    /// instance.
    /// </summary>
    public static BackgammonLogic gameLogic = new BackgammonLogic();

    /// <summary>
    /// Set only by GetGame, so Move messages are ignored until a full game has been read, rather
    /// than applied to the reset board.
    /// </summary>
    private bool isGameLoaded;

    /// <summary>
    /// MyRole decides which of the two logic colors belongs to this client; OppColor is the mirror
    /// of this choice.
    /// </summary>
    public static BeadColor MyColor => MyRole == Role.Player1 ? gameLogic.P1Color : gameLogic.P2Color;

    public static BeadColor OppColor => MyRole == Role.Player1 ? gameLogic.P2Color : gameLogic.P1Color;


    private void OnEnable()
    {
        isGameLoaded = false;
        gameLogic.ResetGame();
        BackgammonScene.SetupBeads();
        Network.Instance.ServerIncomeMessageEvent += Listener_NetworkReceiveEvent;
        ShowImReadyDialog();
    }

    private void Listener_NetworkReceiveEvent(MessageTag messageTag, NetPacketReader reader, byte channel,
        DeliveryMethod deliveryMethod)
    {
        switch (messageTag)
        {
            case MessageTag.GetGame:
                gameLogic.ResetGame();
                // The ResetGame call above acts on the instance being replaced, and the board is
                // rebuilt from the freshly read logic.
                gameLogic = ReadEntireGame(reader);
                isGameLoaded = true;
                BackgammonScene.SetupBeads();
                break;

            case MessageTag.Move:
                if (!isGameLoaded) break;
                FindComponent<AudioSource>("MoveBeadSound")?.Play();
                // The packet holds a move count, that many MovePackets, two win totals as shorts,
                // then the time, and they must be read in this order.
                var movePacketCount = reader.GetInt();
                var movePackets = new List<MovePacket>();
                for (var i = 0; i < movePacketCount; i++)
                {
                    var movePacket = reader.Get(() => new MovePacket());
                    movePackets.Add(movePacket);
                }

                // Moves for the local player's own turn are skipped unless the game is only being
                // previewed.
                var isRemoteMove = Turn != MyRole || IsGamePreview;
                if (movePackets.Any() & isRemoteMove)
                    foreach (var movePacket in movePackets)
                        if (gameLogic.AvailableRows().Contains(movePacket.Start))
                        {
                            Debug.Log("Move Remotely From " + movePacket.Start + " With Dices " +
                                      string.Join(",", movePacket.Dices));
                            gameLogic.MoveBead(movePacket.Start, movePacket.Dices);
                        }

                PlayerTotalWin[Role.Player1] = reader.GetShort();
                PlayerTotalWin[Role.Player2] = reader.GetShort();
                ReadTime(reader);
                // If these moves used up the dice, the turn passes here without waiting for a
                // SwitchTurn message.
                SwitchTurnIfAllDiceAreDone();
                break;

            case MessageTag.RollDice:
                gameLogic.Dice = reader.Get(() => new DicePack());
                ReadTime(reader);
                PlayRollDiceSound();
                break;

            case MessageTag.Undo:
                if (!gameLogic.UndoMove())
                    ShowMessageDialog("حرکتی برای برگشت وجود ندارد");
                break;

            case MessageTag.SwitchTurn:
                SwitchTurn();
                // After the turn flips, the dice are reset so that the new player can throw.
                gameLogic.Dice.ReadyToThrowDice();
                PlayerTotalWin[Role.Player1] = reader.GetShort();
                PlayerTotalWin[Role.Player2] = reader.GetShort();
                ReadTime(reader);
                break;
            case MessageTag.ShowEndGameResult:
                var description = reader.GetString();
                var winnerText = reader.GetString();
                ShowEndGameDialog(description, winnerText);
                break;
        }
    }

    private void OnDisable()
    {
        Network.Instance.ServerIncomeMessageEvent -= Listener_NetworkReceiveEvent;
    }

    public void PlayRollDiceSound()
    {
        FindComponent<AudioSource>("DiceSound")?.Play();
    }

    private static void ReadTurn(NetDataReader reader)
    {
        // Role and turn color arrive as shorts and are cast back to their enums.
        Turn = (Role) reader.GetShort();
        gameLogic.TurnColor = (BeadColor) reader.GetShort();
    }

    public static void SwitchTurnIfAllDiceAreDone()
    {
        if (gameLogic.Dice.AllDone)
        {
            SwitchTurn();
            gameLogic.Dice.ReadyToThrowDice();
        }
    }

    private static void SwitchTurn()
    {
        // Both the static Turn and the logic's own turn are flipped together.
        Turn = Turn.Opposite();
        gameLogic.SwitchTurn();
    }

    private static BackgammonLogic ReadEntireGame(NetDataReader reader)
    {
        // Reads in a fixed order: game logic, the two win totals, turn and color, then time.
        var backgammonLogic = reader.Get(() => new BackgammonLogic());

        PlayerTotalWin[Role.Player1] = reader.GetShort();
        PlayerTotalWin[Role.Player2] = reader.GetShort();

        ReadTurn(reader);
        ReadTime(reader);
        return backgammonLogic;
    }

    private void ShowDice(ushort[] dice)
    {
        // The sound plays only on the change from ready-to-throw to not ready, that is, when dice
        // values arrive while the board was waiting for a throw.
        var wasReadyToThrow = gameLogic.Dice.IsReadyToThrowDice;
        gameLogic.Dice.Availables = dice.ToList();
        var isReadyToThrow = gameLogic.Dice.IsReadyToThrowDice;
        if (wasReadyToThrow && !isReadyToThrow)
        {
            PlayRollDiceSound();
        }
    }
}
