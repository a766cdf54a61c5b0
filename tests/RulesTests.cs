/*
 * Checks backgammon move rules, wire round trips, money text and packet summaries, all through the
 * client's own classes. Every test builds its own board, config or packet, so no state is shared
 * between tests. The board helpers start from the standard layout with a chosen turn and dice,
 * optionally cleared so a test can place beads by hand. RoundTrip writes a model and reads it into
 * a fresh instance, so the asserts see only what survived the wire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LiteNetLib.Utils;
using TelviTo.Models.Games;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using Xunit;

namespace AceGame.Tests
{
    /// <summary>
    /// The rules the games rest on, through the client's own classes.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Turn and dice are set after ResetGame, so every test starts from the standard layout
        /// with exactly the dice it passes, in the order given.
        /// </summary>
        private static BackgammonLogic Board(BeadColor turn, params ushort[] dice)
        {
            var logic = new BackgammonLogic();
            logic.ResetGame();
            logic.TurnColor = turn;
            logic.Dice.Availables = dice.ToList();
            return logic;
        }

        /// <summary>
        /// Clears the rows after Board has set turn and dice, so a test can add beads one row at a
        /// time, as Setup below does.
        /// </summary>
        private static BackgammonLogic EmptyBoard(BeadColor turn, params ushort[] dice)
        {
            var logic = Board(turn, dice);
            logic.Beads.SetupEmptyBoard();
            return logic;
        }

        /// <summary>
        /// Reads from offset 0 up to writer.Length into a new T made by the factory, which the
        /// new() constraint allows; the result is a separate object from the one written.
        /// </summary>
        private static T RoundTrip<T>(T model) where T : class, INetSerializable, new()
        {
            var writer = new NetDataWriter();
            writer.Put(model);
            return new NetDataReader(writer.Data, 0, writer.Length).Get(() => new T());
        }

        [Fact]
        public void A_roll_on_the_standard_board_offers_the_open_points_only()
        {
            var logic = Board(BeadColor.White, 3, 5);

            // AvailableRows lists the source rows with a legal move; it is sorted because only its
            // contents are under test.
            Assert.Equal(new[] { 0, 11, 16, 18 }, logic.AvailableRows().OrderBy(r => r));
            // Row 5 holds five black beads, so the 5 from row 0 is blocked; the 3 then the 5 is not.
            var targets = logic.ShowAvailableOptions(0);
            // Targets come back by row: 0 + 3 = 3, and 0 + 3 + 5 = 8 through the open row 3.
            Assert.Equal(new[] { 3, 8 }, targets.Select(t => t.TargetRow));
            Assert.Equal(new ushort[] { 3, 5 }, targets[1].DiceNeed);
        }

        [Fact]
        public void Doubles_chain_one_die_after_another()
        {
            // A double is four equal dice in Availables.
            var logic = Board(BeadColor.White, 2, 2, 2, 2);

            var targets = logic.ShowAvailableOptions(0);
            // Each target chains one more die: 2, 4, 6, 8, so the last needs all four.
            Assert.Equal(new[] { 2, 4, 6, 8 }, targets.Select(t => t.TargetRow));
            Assert.Equal(4, targets[3].DiceNeed.Length);

            // Three dice in one call make one move whose End is 0 + 2 + 2 + 2 = 6, leaving a
            // single 2.
            var moved = logic.MoveBead(0, new ushort[] { 2, 2, 2 });
            Assert.Equal(6, Assert.Single(moved).End);
            Assert.Equal(1, logic.Beads.GameRows[6].Count);
            Assert.Equal(new ushort[] { 2 }, logic.Dice.Availables);

            // Two beads moved from one point with the same die are two equal moves in one packet.
            var twoBeads = new MovePacket { new SingleMove { From = 0, To = 2, Dice = 2 }, new SingleMove { From = 0, To = 2, Dice = 2 } };
            // Clone keeps both equal moves, so duplicates in a packet are not merged.
            Assert.Equal(2, twoBeads.Clone().Count);
        }

        [Fact]
        public void A_waiting_bead_must_enter_first_and_only_on_an_open_point()
        {
            var logic = Board(BeadColor.White, 3, 6);
            // Takes a bead from row 0 and puts it in White's wait row, which must then be emptied
            // before any other move.
            logic.TransferBead(0, NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE);

            var move = Assert.Single(logic.AvailableMoves());
            // Start -30 is the wait row as it shows in a move. Entering with die d lands on row d
            // - 1, so the 3 gives row 2, while the 6 would give row 5, held by black.
            Assert.Equal((-30, 2), (move.Start, move.End));
            Assert.Equal(BoardState.WhiteWaiting, logic.GetTableState());
        }

        [Fact]
        public void A_hit_sends_the_lone_bead_to_its_waiting_row_and_undo_brings_it_back()
        {
            var logic = Board(BeadColor.White, 5, 1);
            // The asserts show this layout puts one black bead on row 5.
            logic.Beads.SetupHitBeads();

            // 0 + 5 lands on the lone black bead, which goes to Black's wait row.
            logic.MoveBead(0, new ushort[] { 5 });
            Assert.Equal(BeadColor.White, logic.Beads.GameRows[5].Color);
            Assert.Equal(1, logic.Beads.WaitRow[BeadColor.Black].Count);

            // Undo puts back the moved bead, the hit bead and the die; the 5 comes back after the
            // unused 1.
            Assert.True(logic.UndoMove());
            Assert.Equal(BeadColor.White, logic.Beads.GameRows[0].Color);
            Assert.Equal(BeadColor.Black, logic.Beads.GameRows[5].Color);
            Assert.Equal(0, logic.Beads.WaitRow[BeadColor.Black].Count);
            Assert.Equal(new ushort[] { 1, 5 }, logic.Dice.Availables);
            // With the history empty, a second undo reports false.
            Assert.False(logic.UndoMove());
        }

        [Fact]
        public void A_die_larger_than_the_furthest_bead_bears_that_bead_off()
        {
            var logic = Board(BeadColor.White, 6);
            logic.Beads.SetupMoveBeadsOut();

            // Every white bead is in the home block, so bearing off is allowed.
            Assert.Equal(BoardState.WhiteAllowToMoveOut, logic.GetTableState());
            var move = Assert.Single(logic.AvailableMoves());
            // End 30 is White's out row. From 21 an exact 3 would bear off, but no bead stands
            // further back, so the larger 6 may be used.
            Assert.Equal((21, 30), (move.Start, move.End));
            logic.MoveBead(21, new ushort[] { 6 });
            Assert.Equal(3, logic.Beads.OutRow[BeadColor.White].Count);
        }

        [Fact]
        public void A_bead_that_hit_in_the_home_block_may_not_run_on_to_an_own_point_there()
        {
            // The 2 from 17 reaches 19, hitting there if blackOn19. The remaining 2 from 19 would
            // then reach White's own pair on 21, and that run is what the flag decides.
            BackgammonLogic Setup(bool blackOn19)
            {
                var logic = EmptyBoard(BeadColor.White, 2, 2);
                logic.Beads.GameRows[0].AddBead(1, BeadColor.White);
                logic.Beads.GameRows[17].AddBead(1, BeadColor.White);
                logic.Beads.GameRows[21].AddBead(2, BeadColor.White);
                if (blackOn19)
                    logic.Beads.GameRows[19].AddBead(1, BeadColor.Black);
                logic.MoveBead(17, new ushort[] { 2 });
                return logic;
            }

            Assert.DoesNotContain(19, Setup(blackOn19: true).AvailableRows());
            Assert.Contains(19, Setup(blackOn19: false).AvailableRows());
        }

        [Fact]
        public void The_board_keeps_its_undo_history_through_the_wire()
        {
            var logic = Board(BeadColor.White, 3, 5);
            logic.P1Color = BeadColor.White;
            logic.P2Color = BeadColor.Black;
            logic.MoveBead(0, new ushort[] { 3 });

            // TurnColor, the one undo entry and the unused 5 must all cross the wire for undo to
            // work on the copy.
            var copy = RoundTrip(logic);
            Assert.Equal(BeadColor.White, copy.TurnColor);
            Assert.Equal(1, copy.Undo.Count());
            Assert.Equal(new ushort[] { 5 }, copy.Dice.Availables);
            Assert.True(copy.UndoMove());
            // Undoing on the copy puts the bead back on row 0.
            Assert.Equal(2, copy.Beads.GameRows[0].Count);
        }

        [Fact]
        public void A_new_game_config_sends_a_selected_index_only_when_its_list_has_options()
        {
            // The type list has one option, so its -1 is sent; the time list is empty, so its
            // index 2 is not.
            var config = new NewGameConfig { SelectedGame = "Hokm", SelectedGameCountOption = 1, SelectedGameTypeOption = -1, SelectedGameTimeOption = 2, GamePrice = 30000, GamePriceMax = 900000, GamePriceMin = 20000, GamePriceStep = 5000 };
            config.GameCountOptions.Add(new DropdownOption { Text = "1", Value = 1, MinPrice = 10000 });
            config.GameCountOptions.Add(new DropdownOption { Text = "3", Value = 3, MinPrice = 30000 });
            config.GameTypeOptions.Add(new DropdownOption { Text = "Normal", Value = 0 });

            var copy = RoundTrip(config);
            Assert.Equal(1, copy.SelectedGameCountOption);
            Assert.Equal(-1, copy.SelectedGameTypeOption);
            // The time list is empty, so its index 2 is not sent and the price fields still line up.
            Assert.Equal(0, copy.SelectedGameTimeOption);
            // GamePrice is a long and the other three are ints, so the tuple is built with 30000L.
            Assert.Equal((30000L, 900000, 20000, 5000), (copy.GamePrice, copy.GamePriceMax, copy.GamePriceMin, copy.GamePriceStep));
            Assert.Equal(new short[] { 1, 3 }, copy.GameCountOptions.Select(o => o.Value));
            Assert.Equal(30000, copy.GameCountOptions[1].MinPrice);
        }

        /// <summary>
        /// 25490 gives 25.4K, not 25.5K, because the decimal is cut rather than rounded; a negative
        /// amount keeps its sign.
        /// </summary>
        [Theory]
        [InlineData(0, "0")]
        [InlineData(999, "999")]
        [InlineData(1000, "1K")]
        [InlineData(25490, "25.4K")]
        [InlineData(1500000, "1.5M")]
        [InlineData(2000000000, "2B")]
        [InlineData(-2500, "-2.5K")]
        public void Money_is_shown_with_a_suffix_and_truncated_to_one_decimal(long number, string text)
        {
            Assert.Equal(text, Fa.NumberToMoney(number));
        }

        [Fact]
        public void Money_of_a_trillion_or_more_is_refused()
        {
            // NumberToMoney is also an extension on decimal; 10^12 and above throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((decimal)1000000000000).NumberToMoney());
        }

        [Fact]
        public void A_packet_summarises_its_items_by_type()
        {
            var packet = Packet.Create();
            // An empty packet prints as empty braces.
            Assert.Equal("Pkt: {}", packet.ToString());

            packet.Write(7);
            packet.Write("a");
            packet.Write(new[] { 1, 2 });
            // A null item prints as [NULL]; arrays print their element type and a bracketed,
            // comma-separated list, empty if no items.
            packet.Write(null);
            packet.Write(new string[0]);
            Assert.Equal("Pkt: {[Int32: 7], [String: a], [Int32[]: [1, 2]], [NULL], [String[]: []]}", packet.ToString());
        }
    }
}
