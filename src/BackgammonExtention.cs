using TelviTo.Models.NetworkModels.Enums;
using System;
using System.Linq;

/// <summary>
/// Provides extension methods for the <see cref="BeadRow"/> class to calculate game-specific destinations.
/// </summary>
public static class BackgammonExtention
{
    /// <summary>
    /// Calculates the destination row for a bead based on its color and the dice roll.
    /// </summary>
    /// <param name="row">The current bead row.</param>
    /// <param name="dice">The dice roll value.</param>
    /// <param name="beadColor">The color of the bead (optional, defaults to <see cref="BeadColor.NotSet"/>).</param>
    /// <returns>The destination row index, or null if the color is neither white nor black.</returns>
    public static int? Destination(this BeadRow row, ushort dice, BeadColor beadColor = BeadColor.NotSet)
    {
        // An explicit color overrides the row's own color, so a move can be evaluated for a row
        // whose color is not yet set, such as an empty row.
        var color = beadColor == BeadColor.NotSet ? row.Color : beadColor;
        // Stays null for any color other than White or Black, so callers must treat null as "no
        // destination".
        int? destination = null;

        // White bead destination calculation
        if (color == BeadColor.White)
        {
            // Wait state for row 24 -> 30
            destination = row.RowIndex + dice;
            // Only an exact landing one past the last row maps to 30; overshooting, for example 22
            // + 5 = 27, is returned unchanged and fails IsValidGameRow.
            if (destination == NetworkConstants.BACKGAMMON_ROWS_COUNT)
                destination = NetworkConstants.BACKGAMMON_OUT_ROW_WHITE;
        }

        // Black bead destination calculation
        if (color == BeadColor.Black)
        {
            // Wait state for -1 -> 31
            destination = row.RowIndex - dice;
            // Only an exact landing one before row 0 maps to 31; for example 2 - 4 = -2 is
            // returned as is.
            if (destination == -1)
                destination = NetworkConstants.BACKGAMMON_OUT_ROW_BLACK;
        }

        return destination;
    }

    #region helpers
    /// <summary>
    /// Checks if the given target row index is a valid game row.
    /// </summary>
    /// <param name="target">The target row index.</param>
    /// <returns>True if the index is a valid game row, false otherwise.</returns>
    public static bool IsValidGameRow(this int target) => target >= 0 && target < NetworkConstants.BACKGAMMON_ROWS_COUNT;

    /// <summary>
    /// Checks if the given nullable target row index is a valid game row.
    /// </summary>
    /// <param name="target">The target row index, which may be null.</param>
    /// <returns>True if the index is a valid game row, false if it's null or invalid.</returns>
    public static bool IsValidGameRow(this int? target) => target.HasValue ? target.Value.IsValidGameRow() : false;

    /// <summary>
    /// Determines if the row index is within the specified block range.
    /// </summary>
    /// <param name="row">The row index to check.</param>
    /// <param name="blockNumber">The block number (1 to 4).</param>
    /// <returns>True if the row is within the specified block range, false otherwise.</returns>
    public static bool IsInBlock(this int row, ushort? blockNumber = null)
    {
        // With no block given, the whole board of rows 0 to 23 counts as one block.
        if (blockNumber == null)
            return (row >= 0 && row < NetworkConstants.BACKGAMMON_ROWS_COUNT);

        switch (blockNumber)
        {
            // Each block covers six consecutive rows: block 1 is rows 0-5, block 4 is rows 18-23.
            case 1:
                return row >= 0 && row < 6;
            case 2:
                return row >= 6 && row < 12;
            case 3:
                return row >= 12 && row < 18;
            case 4:
                return row >= 18 && row < 24;
            default:
                break;
        }

        // A block number outside 1 to 4 is never in range.
        return false;
    }

    /// <summary>
    /// Checks if the row index is in either of the wait rows (-30 or -31).
    /// </summary>
    /// <param name="row">The row index to check.</param>
    /// <returns>True if the row is in the wait rows, false otherwise.</returns>
    public static bool IsInWaitRow(this int row) => row == NetworkConstants.BACKGAMMON_WAIT_ROW_WHITE || row == NetworkConstants.BACKGAMMON_WAIT_ROW_BLACK;

    /// <summary>
    /// Determines if a specific bead color has any waiting beads in the wait rows.
    /// </summary>
    /// <param name="beadpack">The bead pack containing bead rows and wait rows.</param>
    /// <param name="beadColor">The color of the beads to check.</param>
    /// <returns>True if the specified color has beads in the wait rows, false otherwise.</returns>
    public static bool HasWaitingBead(this BeadPack beadpack, BeadColor beadColor) => beadpack.WaitRow[beadColor].Count > 0;

    /// <summary>
    /// Determines if a specific bead color has any beads present in the game rows.
    /// </summary>
    /// <param name="beads">The bead pack containing bead rows.</param>
    /// <param name="color">The color of the beads to check.</param>
    /// <returns>True if the specified color has beads in the game rows, false otherwise.</returns>
    public static bool HasBeadsInGameRows(this BeadPack beads, BeadColor color)
    {
        // Black scans rows 6 to 23 and White rows 0 to 17, so each color skips six rows at one end
        // of the board.
        var lowerIndex = color == BeadColor.Black ? 6 : 0;  // Black starts from row 6, White starts from row 0
        var upperIndex = color == BeadColor.Black ? NetworkConstants.BACKGAMMON_ROWS_COUNT : 18; // Exclusive upper bound of the rows to check

        // Iterate through the rows to check for beads of the specified color
        for (int i = upperIndex; i-- > lowerIndex;)
        {
            // Only the row's color is checked, not a bead count, so this relies on a row's color
            // reflecting whether it holds beads.
            if (beads.GameRows[i].Color == color)
                return true;  // If any row contains a bead of the specified color, return true
        }

        return false;  // No beads of the specified color found in game rows
    }

    /// <summary>
    /// Checks if two arrays contain the same items in the same quantities.
    /// </summary>
    /// <typeparam name="T">The type of elements in the arrays.</typeparam>
    /// <param name="array1">The first array.</param>
    /// <param name="array2">The second array.</param>
    /// <returns>True if both arrays contain the same items in the same quantities, false otherwise.</returns>
    public static bool HaveSameItems<T>(this T[] array1, T[] array2)
    {
        // Unequal lengths cannot hold the same multiset, so the grouping work is skipped.
        if (array1.Length != array2.Length)
            return false;

        // Group the elements and count the occurrences
        var dict1 = array1.GroupBy(i => i).ToDictionary(g => g.Key, g => g.Count());
        // Example: {1,1,2} and {1,2,1} both give {1:2, 2:1} and match; {1,1,2} and {1,2,2} do not.
        var dict2 = array2.GroupBy(i => i).ToDictionary(g => g.Key, g => g.Count());

        // Compare dictionaries
        return dict1.Count == dict2.Count && !dict1.Except(dict2).Any();
    }
    #endregion

    #region UShort Extentions
    /// <summary>
    /// Adds a dice roll to the current ushort value and returns the result as a new ushort.
    /// </summary>
    /// <param name="value">The current bead value.</param>
    /// <param name="dice">The dice roll value to add.</param>
    /// <returns>The sum of the current value and the dice roll as a ushort.</returns>
    public static ushort AddDice(this ushort value, ushort dice) => Convert.ToUInt16(value + dice);

    /// <summary>
    /// Converts the ushort value to a one-element ushort array.
    /// </summary>
    /// <param name="value">The ushort value to convert.</param>
    /// <returns>An array containing the current ushort value.</returns>
    public static ushort[] ToArray(this ushort value) => new ushort[] { value };
    #endregion
}
