/*
 * Holds the state of one backgammon match and derives the legal moves from it: bead rows, dice, an
 * undo stack, player colors and whose turn it is. AvailableMoves picks a board state through
 * GetTableState and builds MovePacket chains for that state. ShowAvailableOptions,
 * CalculateTargetRowBasedOnDice and MoveBead all filter that same list rather than computing
 * targets themselves. MoveBead applies a chosen chain through TransferBead and records each step
 * in Undo so UndoMove can reverse it, and each transfer raises the static BeadTransferEvent.
 * Changing TurnColor to a different color empties Undo, and Serialize and Deserialize must keep
 * the same field order.
 */
using LiteNetLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using TelviTo.Models.NetworkModels.Enums;
namespace TelviTo.Models.Games
{
    [Serializable]
    public class BackgammonLogic : INetSerializable
    {
        /// <summary>
        /// Receives the source row, the index the moving bead had in that row (its count minus one
        /// before removal), and the target row.
        /// </summary>
        public delegate void GameBeadTransferred(int from, int lastBeadNum, int to);
        private BeadColor turnClr = BeadColor.White;
        public BeadColor TurnColor
        {
            get => turnClr;
            set
            {
                // Undo history belongs to one turn: assigning a different color empties it, while
                // assigning the same color keeps it.
                if (value != turnClr) Undo.Clear();
                turnClr = value;
            }
        }
        public UndoPack Undo = new UndoPack();
        public DicePack Dice = new DicePack();
        public BeadPack Beads = new BeadPack();
        /// <summary>
        /// The event is static, so it is shared by every instance. It starts with an empty handler,
        /// so Invoke in TransferBead has a target even with no subscribers.
        /// </summary>
        public static event GameBeadTransferred BeadTransferEvent = new GameBeadTransferred((from, lastBeadNum, to) => { });
        public BeadColor P1Color, P2Color;

        /// <summary>
        /// Row the player picked; the target-checking helpers cast it to int, which throws if it
        /// was never set.
        /// </summary>
        public int? SelectedRow;
        public void ResetGame()
        {
            // Going through the property clears Undo unless the turn was already NotSet.
            // SwitchTurn leaves NotSet unchanged, so it does not pick a first color.
            TurnColor = BeadColor.NotSet;
            Beads.SetupStandardGame(); Dice.ReadyToThrowDice();
        }
        public void SwitchTurn() => TurnColor = TurnColor switch
        {
            BeadColor.White => BeadColor.Black,
            BeadColor.Black => BeadColor.White,
            _ => TurnColor
        };

        /// <summary>
        /// Depth-first search of chained moves. Each die that reaches a legal target adds the
        /// packet to the result, then the search recurses from that target with that die removed
        /// and a cloned packet, so both prefixes and longer chains are listed. Example: from a row
        /// with dice [3, 5], the packets for 3, then 3 followed by 5, then 5, then 5 followed by 3
        /// are added, as long as each step is legal.
        /// </summary>
        private void GetAvailableMoves(int rowIndex, BeadColor beadColor, List<MovePacket> availableMoves, List<ushort> dices, MovePacket currentMove = null)
        {
            if (!dices.Any()) return;

            // In a recursive call the search starts from where the chain so far ends, not from the
            // row passed in.
            rowIndex = currentMove?.Last()?.To ?? rowIndex;

            foreach (ushort currentDice in dices.ToList())
            {
                int? moveTarget = Beads.GameRows[rowIndex].Destination(currentDice, beadColor);

                if (CanMove(moveTarget) && !HitAndRunCheck(rowIndex, moveTarget.Value))
                {
                    bool isNewMove = false;
                    if (currentMove == null)
                    {
                        currentMove = new MovePacket(rowIndex, moveTarget.Value, currentDice);
                        isNewMove = true;
                    }
                    else
                    {
                        currentMove.Add(rowIndex, moveTarget.Value, currentDice);
                    }
                    availableMoves.Add(currentMove);

                    List<ushort> remainingDice = dices.ToList();
                    int idxDice = remainingDice.IndexOf(currentDice);
                    if (idxDice >= 0)
                    {
                        // Removing by index drops only one of several equal dice, so [4,4,4,4]
                        // still leaves three dice for the next step.
                        remainingDice.RemoveAt(idxDice); // just remove one dice
                        GetAvailableMoves(moveTarget.Value, beadColor, availableMoves, remainingDice.ToList(), currentMove.Clone());
                    }

                    // Resets a packet that this level created, so the next die starts a fresh
                    // chain from the same row.
                    if (isNewMove) currentMove = null;
                }
            }
        }
        public List<MovePacket> AvailableMoves()
        {
            List<MovePacket> availableRows = new List<MovePacket>();
            if (Dice.Availables.Count == 0) return availableRows;
            BoardState tableState = GetTableState();

            switch (tableState)
            {
                case BoardState.WhiteAllowMove:
                case BoardState.BlackAllowMove:
                    // Every row of the turn color is a start point, and each search gets its own
                    // copy of the available dice.
                    foreach (var row in Beads.GameRows.Where(g => g.Color == TurnColor))
                    {
                        GetAvailableMoves(row.RowIndex, row.Color, availableRows, Dice.Availables.ToList(), null);
                    }
                    break;

                case BoardState.WhiteWaiting:
                    foreach (ushort dice in Dice.Availables)
                    {
                        // White enters from its waiting row onto row dice − 1, so a 3 targets row
                        // 2.
                        int target = -1 + dice;
                        if (CanMove(target))
                        {
                            availableRows.Add(new MovePacket(NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE, target, dice));
                        }
                    }
                    break;

                case BoardState.BlackWaiting:
                    foreach (ushort dice in Dice.Availables)
                    {
                        // Black enters from the far end, so a 3 targets row BACKGAMMON_ROWS_COUNT
                        // − 3.
                        int target = NetworkConstants.BACKGAMMON_ROWS_COUNT - dice;
                        if (CanMove(target))
                        {
                            availableRows.Add(new MovePacket(NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK, target, dice));
                        }
                    }
                    break;

                case BoardState.WhiteAllowToMoveOut:
                case BoardState.BlackAllowToMoveOut:
                    ushort lastEmptyRow = FindLastEmptyRow(); // You need this for MoveOut states

                    foreach (var row in Beads.GameRows.Where(g => g.Color == TurnColor))
                    {
                        foreach (ushort dice in Dice.Availables)
                        {
                            // A die larger than the distance of the farthest bead in the home area
                            // is reduced to that distance. For example, a 6 with the farthest bead
                            // four rows out moves four.
                            ushort distance = dice > lastEmptyRow ? lastEmptyRow : dice;
                            int? target = row.Destination(distance, BeadColor.NotSet);

                            // This is the only case where the target may be an out row.
                            if (CanMove(target, true) && !HitAndRunCheck(row.RowIndex, target.Value))
                            {
                                availableRows.Add(new MovePacket(row.RowIndex, target.Value, dice));
                            }
                        }
                    }
                    break;
            }
            // The recursive search can reach the same chain by several paths. Grouping by start,
            // end and dice order keeps only the first of each.
            return availableRows.GroupBy(a => $"{a.Start}-{a.End}-{string.Join("#", a.Dices)}").Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Scans the turn player's six home rows from the farthest (i = 6) inward. It returns the
        /// distance i of the first row that holds that player's beads, or 6 if none do. Black's
        /// home is rows 0 to 5; White's is the last six rows.
        /// </summary>
        private ushort FindLastEmptyRow()
        {
            ushort lastEmptyRow = 6;
            for (var i = 6; i > 0; i--)
            {
                int row = 0;
                if (TurnColor == BeadColor.Black) row = -1 + i; 
                if (TurnColor == BeadColor.White) row = NetworkConstants.BACKGAMMON_ROWS_COUNT - i; 

                if (Beads.GameRows[row].Count > 0 && Beads.GameRows[row].Color == TurnColor)
                {
                    lastEmptyRow = Convert.ToUInt16(i);
                    break;
                }
            }
            return lastEmptyRow;
        }
        public List<int> AvailableRows()
        {
            var availableMoves = AvailableMoves();
            return availableMoves.Select(m => m.Start).Distinct().ToList();
        }
        /// <summary>
        /// A waiting bead takes precedence over every other state. The move-out state is returned
        /// only when neither earlier check holds.
        /// </summary>
        public BoardState GetTableState()
        {
            if (Beads.HasWaitingBead(TurnColor))
            {
                return TurnColor == BeadColor.Black ? BoardState.BlackWaiting : BoardState.WhiteWaiting;
            }

            if (Beads.HasBeadsInGameRows(TurnColor))
            {
                return TurnColor == BeadColor.Black ? BoardState.BlackAllowMove : BoardState.WhiteAllowMove;
            }

            return TurnColor == BeadColor.Black ? BoardState.BlackAllowToMoveOut : BoardState.WhiteAllowToMoveOut;
        }
        /// <summary>
        /// A game row is open when it holds fewer than two beads or holds the turn color's beads.
        /// Waiting rows are always accepted, and out rows only when moveOut is true. A null target
        /// or any other value is rejected.
        /// </summary>
        public bool CanMove(int? target, bool moveOut = false)
        {
            if (!target.HasValue) return false;

            if (target.IsValidGameRow())
            {
                return IsValidMoveToGameRow(target.Value);
            }
            if (IsValidWaitingRow(target.Value))
            {
                return true;
            }
            if (IsValidOutRow(target.Value))
            {
                return moveOut;
            }
            return false;
        }

        private bool IsValidMoveToGameRow(int target)
        {
            return Beads.GameRows[target].Count < 2 || Beads.GameRows[target].Color == TurnColor;
        }

        private bool IsValidWaitingRow(int target)
        {
            int[] validRows = { NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK, NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE };
            return validRows.Contains(target);
        }

        private bool IsValidOutRow(int target)
        {
            int[] validOutRow = { NetworkConstants.BACKGAMMON_OUT_ROW_WHITE, NetworkConstants.BACKGAMMON_OUT_ROW_BLACK };
            return validOutRow.Contains(target);
        }

        /// <summary>
        /// Rebuilds the full move list on every call and returns the end of the first chain from
        /// row whose dice add up to diceDistance, or null. With dice [2,4], a distance of 6 can
        /// match 2-then-4 or 4-then-2, whichever comes first in the list.
        /// </summary>
        public int? CalculateTargetRowBasedOnDice(int row, ushort diceDistance)
        {
            return AvailableMoves()
                .FirstOrDefault(m => m.Start == row && m.Dices.Sum(x => x) == diceDistance)?
                .End;
        }
        private bool IsAllowMoveState(BoardState tableState) =>
           tableState == BoardState.BlackAllowMove || tableState == BoardState.WhiteAllowMove;

        private bool IsAllowMoveOutState(BoardState tableState) =>
            tableState == BoardState.BlackAllowToMoveOut || tableState == BoardState.WhiteAllowToMoveOut;

        private bool IsWhiteWaiting(BoardState tableState) =>
            tableState == BoardState.WhiteWaiting && TurnColor == BeadColor.White;

        private bool IsBlackWaiting(BoardState tableState) =>
            tableState == BoardState.BlackWaiting && TurnColor == BeadColor.Black;

        public List<HighLightColumnDto> ShowAvailableOptions(int row)
        {
            SelectedRow = row;
            BoardState tableState = GetTableState();
            List<HighLightColumnDto> availableOptions = new List<HighLightColumnDto>();

            // A bead on the waiting row overrides the clicked row: options come from the waiting
            // row, and SelectedRow is overwritten with it.
            if (IsWhiteWaiting(tableState))
            {
                availableOptions.AddRange(ShowAvailableOptionsForWaiting(NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE));
                return availableOptions;
            }

            if (IsBlackWaiting(tableState))
            {
                availableOptions.AddRange(ShowAvailableOptionsForWaiting(NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK));
                return availableOptions;
            }

            bool moveOut = IsAllowMoveOutState(tableState);

            switch (Dice.Availables.Count)
            {
                case 3:
                case 4:
                    var diceSources = new List<ushort>();
                    var diceCount = Dice.Availables.Count;

                    // Targets are multiples of each die. With [5,5,5,5] the distances are 5, 10,
                    // 15 and 20, each needing one more die. The loop stops at the first distance
                    // that cannot be reached.
                    if (IsAllowMoveState(tableState))
                    {
                        for (var i = 0; i < diceCount; i++)
                        {
                            var distance = Convert.ToUInt16(Dice.Availables[i] * (i + 1));
                            var dice = Dice.Availables[i];
                            var result = CanMoveAndHitAndRunCheck(tableState, distance);

                            if (result == null) break;

                            diceSources.Add(dice);
                            availableOptions.Add(new HighLightColumnDto()
                            {
                                TargetRow = (int)result,
                                DiceNeed = diceSources.ToArray()
                            });
                        }
                    }
                    else
                    {
                        var dice = Dice.Availables[0];
                        var result = CanMoveAndHitAndRunCheck(tableState, dice);
                        if (result != null)
                        {
                            diceSources.Add(Dice.Availables[0]);
                            availableOptions.Add(new HighLightColumnDto()
                            {
                                TargetRow = (int)result,
                                DiceNeed = diceSources.ToArray()
                            });
                        }
                    }
                    break;

                case 2:
                    var result1 = CanMoveAndHitAndRunCheck(tableState, Dice.Availables[0]);
                    if (result1 != null)
                        availableOptions.Add(new HighLightColumnDto()
                        {
                            TargetRow = (int)result1,
                            DiceNeed = Dice.Availables[0].ToArray()
                        });

                    var result2 = CanMoveAndHitAndRunCheck(tableState, Dice.Availables[1]);
                    if (result2 != null)
                        availableOptions.Add(new HighLightColumnDto()
                        {
                            TargetRow = (int)result2,
                            DiceNeed = Dice.Availables[1].ToArray()
                        });

                    // The combined move is offered only when at least one die is usable on its
                    // own.
                    if (result1 != null || result2 != null)
                    {
                        var sum = Dice.Availables[1].AddDice(Dice.Availables[0]);
                        var result3 = CanMoveAndHitAndRunCheck(tableState, sum);
                        if (result3 != null)
                            availableOptions.Add(new HighLightColumnDto()
                            {
                                TargetRow = (int)result3,
                                DiceNeed = Dice.Availables.ToArray()
                            });
                    }
                    break;

                case 1:
                    var availableRow = CalculateTargetRowBasedOnDice((int)SelectedRow, Dice.Availables[0]);
                    if (CanMove(availableRow, moveOut) && !HitAndRunCheck((int)SelectedRow, (int)availableRow))
                    {
                        availableOptions.Add(new HighLightColumnDto()
                        {
                            TargetRow = (int)availableRow,
                            DiceNeed = Dice.Availables[0].ToArray()
                        });
                    }
                    break;
            }
            return availableOptions;
        }

        /// <summary>
        /// Returns the reachable target for the selected row and distance, or null. The int cast of
        /// targetRow runs only after CanMove, which rejects null, has returned true.
        /// </summary>
        private int? CanMoveAndHitAndRunCheck(BoardState boardState, ushort diceDistance)
        {
            bool moveOut = IsAllowMoveOutState(boardState);
            int? targetRow = CalculateTargetRowBasedOnDice((int)SelectedRow, diceDistance);

            if (CanMove(targetRow, moveOut) && !HitAndRunCheck((int)SelectedRow, (int)targetRow))
            {
                return (int)targetRow;
            }
            return null;
        }

        private List<HighLightColumnDto> ShowAvailableOptionsForWaiting(int? selectRow)
        {
            SelectedRow = selectRow;
            List<HighLightColumnDto> availableOptions = new List<HighLightColumnDto>();

            foreach (ushort dice in Dice.Availables)
            {
                var availableRow = CalculateTargetRowBasedOnDice((int)SelectedRow, dice);

                if (CanMove(availableRow))
                {
                    availableOptions.Add(new HighLightColumnDto()
                    {
                        TargetRow = (int)availableRow,
                        DiceNeed = dice.ToArray()
                    });
                }
            }
            return availableOptions;
        }

        /// <summary>
        /// Pops the latest step, moves the bead back from To to From, and returns its die. If that
        /// step hit a bead, the hit bead is then taken from the opponent's waiting row back onto
        /// To. The mover's color is read from From after the bead has returned there, which is why
        /// the reverse transfer comes first.
        /// </summary>
        public bool UndoMove()
        {
            if (Undo.Count() <= 0) return false;

            UndoRow undoRow = Undo.Fetch();
            TransferBead(undoRow.To, undoRow.From);
            Dice.RestoreDice(undoRow.Dice);

            if (undoRow.hit)
            {
                int sourceToMove = (Beads.GameRow(undoRow.From).Color == BeadColor.White ? NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK : NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE);
                TransferBead(sourceToMove, undoRow.To);
            }
            return true;
        }

        /// <summary>
        /// Returns true, which rejects the move, under two conditions together. The target must
        /// already hold the turn player's beads inside that player's block (1 for Black, 4 for
        /// White). Undo.CheckFreezeBead for the starting row must also land in that block.
        /// </summary>
        public bool HitAndRunCheck(int pos, int target)
        {
            if (!IsValidTargetRow(target) || !IsInCorrectBlock(target))
            {
                return false;
            }

            int freezeCheckResult = Undo.CheckFreezeBead(pos, 0);
            return IsInCorrectBlock(freezeCheckResult);
        }

        private bool IsValidTargetRow(int target)
        {
            return Beads.GameRow(target).Count >= 1 && Beads.GameRow(target).Color == TurnColor;
        }

        private bool IsInCorrectBlock(int target)
        {
            return (TurnColor == BeadColor.Black && target.IsInBlock(1)) ||
                   (TurnColor == BeadColor.White && target.IsInBlock(4));
        }

        /// <summary>
        /// Applies, step by step, the first available chain that starts at selectedRow and whose
        /// dice match the given ones. Returns a one-item list with that chain, or an empty list
        /// with the board untouched when nothing matches.
        /// </summary>
        public List<MovePacket> MoveBead(int selectedRow, ushort[] dices)
        {
            List<MovePacket> packetMoves = new List<MovePacket>();
            MovePacket movePacket = AvailableMoves().FirstOrDefault(m => m.Start == selectedRow && m.Dices.HaveSameItems(dices));
            if (movePacket == null) return packetMoves;
            foreach (var packet in movePacket)
            {
                ushort useDice = packet.Dice;
                int from = packet.From;
                int target = packet.To;

                Dice.UseDice(useDice);

                // A single opposing bead on the target is a hit. It goes to its own color's
                // waiting row first, which empties the target before the mover arrives. The step
                // is recorded with the hit flag so UndoMove can bring it back.
                if (Beads.GameRow(target).Count == 1 && Beads.GameRow(target).Color != TurnColor)
                {
                    int transferTo = (Beads.GameRow(target).Color == BeadColor.White ? NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE : NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK);

                    TransferBead(target, transferTo);
                    TransferBead(from, target);
                    Undo.Insert(from, target, useDice, true);
                }
                else
                {
                    TransferBead(from, target);
                    Undo.Insert(from, target, useDice, false);
                }
            }
            packetMoves.Add(movePacket);
            return packetMoves;
        }

        /// <summary>
        /// The target takes the source row's color while the bead is still in the source.
        /// lastBeadNum is the index of the leaving bead, for example 2 for a row of three.
        /// </summary>
        public void TransferBead(int from, int to)
        {
            BeadRow sourceRow = Beads.GameRow(from);
            int lastBeadNum = sourceRow.Count - 1;
            Beads.GameRow(to).AddBead(1, sourceRow.Color);
            sourceRow.RemoveBead(1);
            BeadTransferEvent.Invoke(from, lastBeadNum, to);
        }

        /// <summary>
        /// Reads the fields in exactly the order Serialize writes them. turnClr is set directly, so
        /// the TurnColor setter does not clear the received Undo.
        /// </summary>
        public void Deserialize(NetDataReader reader)
        {
            Beads = reader.Get(() => new BeadPack());
            Dice = reader.Get(() => new DicePack());
            Undo = reader.Get(() => new UndoPack());
            P1Color = (BeadColor)reader.GetShort();
            P2Color = (BeadColor)reader.GetShort();
            turnClr = (BeadColor)reader.GetShort();
        }
        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Beads);
            writer.Put(Dice);
            writer.Put(Undo);
            writer.Put((short)P1Color);
            writer.Put((short)P2Color);
            writer.Put((short)turnClr);
        }
    }
}
