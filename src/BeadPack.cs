/*
 * Holds a backgammon-style board as bead rows and sends it over the network with LiteNetLib.
 * GameRows holds the playable rows by position, while WaitRow and OutRow keep one extra row per
 * color, keyed by BeadColor. GameRow routes the four special NetworkConstants indexes to the
 * dictionaries. Each Setup method starts from SetupEmptyBoard and then stacks beads for a fixed
 * position. Serialize, ToString and GameRow read the White and Black keys directly, so a pack
 * needs SetupEmptyBoard or Deserialize first, because the default constructor leaves both
 * dictionaries empty.
 */
using System.Collections.Generic;
using System.Linq;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib.Utils;

public class BeadPack : INetSerializable
{
    /// <summary>
    /// SetupEmptyBoard fills this so that each row's RowIndex equals its list position.
    /// </summary>
    public List<BeadRow> GameRows;
    /// <summary>
    /// WaitRow and OutRow rows carry the special NetworkConstants indexes as RowIndex, not a list
    /// position.
    /// </summary>
    public Dictionary<BeadColor, BeadRow> WaitRow;
    public Dictionary<BeadColor, BeadRow> OutRow;

    #region Constructors
    public BeadPack()
    {
        GameRows = new List<BeadRow>();
        WaitRow = new Dictionary<BeadColor, BeadRow>();
        OutRow = new Dictionary<BeadColor, BeadRow>();
    }
    #endregion

    #region Serialize , Deserialize , ToString

    /// <summary>
    /// Wire layout is the row count as a ushort, each game row, then White wait, Black wait, White
    /// out and Black out. Deserialize reads in this exact order, so both must change together.
    /// </summary>
    public void Serialize(NetDataWriter writer)
    {
        ushort len = (ushort)GameRows.Count;

        writer.Put(len);

        foreach (var row in GameRows)
        {
            writer.Put(row);
        }

        // The indexer throws KeyNotFoundException if a color key is missing, so both dictionaries
        // must hold White and Black.
        writer.Put(WaitRow[BeadColor.White]);
        writer.Put(WaitRow[BeadColor.Black]);

        writer.Put(OutRow[BeadColor.White]);
        writer.Put(OutRow[BeadColor.Black]);

    }
    public void Deserialize(NetDataReader reader)
    {
        ushort len = reader.GetUShort();

        for (int i = 0; i < len; i++)
        {
            // Each row is built fresh and filled by its own Deserialize, which also restores its
            // RowIndex.
            var row = reader.Get(() => new BeadRow());
            GameRows.Add(row);
        }

        // The dictionaries are rebuilt rather than updated, so rows held from before the read are
        // no longer part of the pack.
        WaitRow = new Dictionary<BeadColor, BeadRow>();
        OutRow = new Dictionary<BeadColor, BeadRow>();

        WaitRow[BeadColor.White] = reader.Get(() => new BeadRow());
        WaitRow[BeadColor.Black] = reader.Get(() => new BeadRow());

        OutRow[BeadColor.White] = reader.Get(() => new BeadRow());
        OutRow[BeadColor.Black] = reader.Get(() => new BeadRow());

    }
    public override string ToString()
    {
        // Game rows print their own stored RowIndex, while the special rows print the constant
        // index instead of reading theirs.
        var gameRows = string.Join(", ", GameRows.Select(row => $"RowIndex: {row.RowIndex}, Count: {row.Count}, Color: {row.Color}"));

        var waitRowWhite = $"RowIndex: {NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE}, Count: {WaitRow[BeadColor.White].Count}";
        var waitRowBlack = $"RowIndex: {NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK}, Count: {WaitRow[BeadColor.Black].Count}";

        var outRowWhite = $"RowIndex: {NetworkConstants.BACKGAMMON_OUT_ROW_WHITE}, Count: {OutRow[BeadColor.White].Count}";
        var outRowBlack = $"RowIndex: {NetworkConstants.BACKGAMMON_OUT_ROW_BLACK}, Count: {OutRow[BeadColor.Black].Count}";

        return $"GameRows: [{gameRows}], WaitRowWhite: [{waitRowWhite}], WaitRowBlack: [{waitRowBlack}], OutRowWhite: [{outRowWhite}], OutRowBlack: [{outRowBlack}]";
    }
    #endregion

    #region Helper
    /// <summary>
    /// Get special row by index
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <returns></returns>
    public BeadRow GameRow(int rowIndex)
    {
        // Special indexes are tested first. Any other value goes to GameRows, where an index
        // outside 0..Count-1 throws ArgumentOutOfRangeException.
        switch (rowIndex)
        {
            case NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE:
                return WaitRow[BeadColor.White];
            case NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK:
                return WaitRow[BeadColor.Black];
            case NetworkConstants.BACKGAMMON_OUT_ROW_WHITE:
                return OutRow[BeadColor.White];
            case NetworkConstants.BACKGAMMON_OUT_ROW_BLACK:
                return OutRow[BeadColor.Black];
            default: 
                return GameRows[rowIndex];
        }
    }
    #endregion

    #region Prebuilt Game Summary
    /// <summary>
    /// Setup standard Game
    /// </summary>
    public void SetupStandardGame()
    {
        // Each side gets 15 beads: White 2+5+3+5 on rows 0, 11, 16 and 18, and Black 5+3+5+2 on
        // rows 5, 7, 12 and 23.
        SetupEmptyBoard();

        GameRows[0].AddBead(2, BeadColor.White);
        GameRows[5].AddBead(5, BeadColor.Black);
        GameRows[7].AddBead(3, BeadColor.Black);
        GameRows[11].AddBead(5, BeadColor.White);
        GameRows[12].AddBead(5, BeadColor.Black);
        GameRows[16].AddBead(3, BeadColor.White);
        GameRows[18].AddBead(5, BeadColor.White);
        GameRows[23].AddBead(2, BeadColor.Black);
    }

    /// <summary>
    /// Setup move beads out situation game
    /// </summary>
    /// <param name="fillAllRows">if true will fill all home rows with both beads</param>
    public void SetupMoveBeadsOut(bool fillAllRows = false)
    {
        SetupEmptyBoard();

        // With fillAllRows, rows 0 to 5 get two Black beads each and rows 18 to 23 get three White
        // each, and the early return leaves both out rows at zero.
        if(fillAllRows)
        {
            for (int i = 0; i < 6; i++)
            {
                GameRows[i].AddBead(2, BeadColor.Black);
            }
            for (int i = 18; i < 24; i++)
            {
                GameRows[i].AddBead(3, BeadColor.White);
            }

            return;            
        }

        OutRow[BeadColor.White].Count = 2;
        OutRow[BeadColor.Black].Count = 3;

        GameRows[0].AddBead(4, BeadColor.Black);
        GameRows[1].AddBead(4, BeadColor.Black);
        GameRows[2].AddBead(6, BeadColor.Black);

        GameRows[23].AddBead(4, BeadColor.White);
        GameRows[22].AddBead(4, BeadColor.White);
        GameRows[21].AddBead(4, BeadColor.White);
    }

    /// <summary>
    /// Setup situation that white has bead  out and black try to do so by has bead in waite
    /// </summary>
    public void SetupMoveBeadsOutWhileOppHasBead()
    {
        SetupEmptyBoard();

        OutRow[BeadColor.White].Count = 1;
        OutRow[BeadColor.Black].Count = 0;
        // Black has one bead waiting, while White has one bead out and two beads on each of rows
        // 19 to 23.
        WaitRow[BeadColor.Black].Count = 1;

        GameRows[3].AddBead(2, BeadColor.Black);
        GameRows[5].AddBead(3, BeadColor.Black);
        GameRows[7].AddBead(3, BeadColor.Black);
        GameRows[12].AddBead(5, BeadColor.Black);
        GameRows[18].AddBead(1, BeadColor.Black);

        for (int i = 19; i < 24; i++)
        {
            GameRows[i].AddBead(2, BeadColor.White);
        }
    }

    /// <summary>
    /// Setup situation for simple hits (hit parameter)
    /// </summary>
    public void SetupHitBeads(bool fillAllRows = false)
    {
        // Uses the same rows as SetupStandardGame but puts one bead on each, so every occupied row
        // holds a single bead.
        SetupEmptyBoard();

        GameRows[0].AddBead(1, BeadColor.White);
        GameRows[5].AddBead(1, BeadColor.Black);
        GameRows[7].AddBead(1, BeadColor.Black);
        GameRows[11].AddBead(1, BeadColor.White);
        GameRows[12].AddBead(1, BeadColor.Black);
        GameRows[16].AddBead(1, BeadColor.White);
        GameRows[18].AddBead(1, BeadColor.White);
        GameRows[23].AddBead(1, BeadColor.Black);
    }
            
    /// <summary>
    /// There is no valid move for a single dice or double dices -> only case to keep turn
    /// </summary>
    public void SetupNoAllowedMove()
    {
        // Both home areas get three beads per row, and Black also has one bead in its wait row.
        SetupEmptyBoard();

        for(int i = 0 ;i < 6 ;i++)
        {
            GameRows[i].AddBead(3, BeadColor.Black);
        }
        for (int i = 18; i < 24; i++)
        {
            GameRows[i].AddBead(3, BeadColor.White);
        }

        OutRow[BeadColor.White].Count = 2;
        OutRow[BeadColor.Black].Count = 3;
        WaitRow[BeadColor.Black].Count = 1;
    }
    /// <summary>
    /// Setup empty board
    /// </summary>
    public void SetupEmptyBoard()
    {
        // Rows are recreated rather than emptied, and both dictionaries are replaced with new
        // instances, so references to old rows stop reflecting the board.
        GameRows.Clear();
        // The setup methods index rows up to 23, so they rely on BACKGAMMON_ROWS_COUNT being at
        // least 24.
        for (short i = 0; i < NetworkConstants.BACKGAMMON_ROWS_COUNT; i++)
        {
            GameRows.Add(new BeadRow { RowIndex = i});
        }
        WaitRow = new Dictionary<BeadColor, BeadRow>
        {
            { BeadColor.White , new BeadRow{ RowIndex = NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE } },
            { BeadColor.Black , new BeadRow{ RowIndex = NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK } }
        };
        OutRow = new Dictionary<BeadColor, BeadRow>
        {
            { BeadColor.White , new BeadRow{ RowIndex = NetworkConstants.BACKGAMMON_OUT_ROW_WHITE } },
            { BeadColor.Black , new BeadRow{ RowIndex = NetworkConstants.BACKGAMMON_OUT_ROW_BLACK } }
        };
    }
    #endregion
}
