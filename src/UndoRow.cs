using LiteNetLib.Utils;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Represents an undo operation in the game, storing the movement of a piece from one position to another,
/// the dice roll that triggered the move, and whether a piece hit an opponent's piece during the move.
/// </summary>
public class UndoRow : INetSerializable 
{
    /// <summary>
    /// The source position of the move (where the piece is being moved from).
    /// </summary>
    public int From;

    /// <summary>
    /// The destination position of the move (where the piece is being moved to).
    /// </summary>
    public int To;

    /// <summary>
    /// The dice roll that was used to perform this move.
    /// </summary>
    public ushort Dice;

    /// <summary>
    /// Indicates whether the move caused an opponent's piece to be hit.
    /// </summary>
    public bool hit;

    /// <summary>
    /// Parameterless constructor required for serialization.
    /// </summary>
    public UndoRow() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="UndoRow"/> class, with the specified move parameters.
    /// </summary>
    /// <param name="from">The starting position of the move.</param>
    /// <param name="to">The destination position of the move.</param>
    /// <param name="dice">The dice roll associated with the move.</param>
    /// <param name="hit">Indicates whether an opponent's piece was hit during the move (default is false).</param>
    public UndoRow(int from, int to, ushort dice, bool hit = false)
    {
        // Fields are assigned straight from the arguments without range checks, so any row index
        // including wait rows can be stored.
        this.From = from;
        this.To = to;
        this.Dice = dice;
        this.hit = hit;
    }

    /// <summary>
    /// Deserializes the move data from the given <see cref="NetDataReader"/> instance.
    /// </summary>
    /// <param name="reader">The data reader to deserialize the data from.</param>
    public void Deserialize(NetDataReader reader)
    {
        // Read order must match the write order in Serialize exactly: int, int, ushort, bool.
        From = reader.GetInt();
        To = reader.GetInt();
        Dice = reader.GetUShort();
        hit = reader.GetBool();
    }

    /// <summary>
    /// Serializes the move data into the given <see cref="NetDataWriter"/> instance.
    /// </summary>
    /// <param name="writer">The data writer to serialize the data into.</param>
    public void Serialize(NetDataWriter writer)
    {
        // Changing the order or types here requires the same change in Deserialize, or peers will
        // misread every later field.
        writer.Put(From);
        writer.Put(To);
        writer.Put(Dice);
        writer.Put(hit);
    }

    /// <summary>
    /// Returns a string representation of the <see cref="UndoRow"/> instance, including the move details.
    /// </summary>
    /// <returns>A string representing the undo move's details.</returns>
    public override string ToString() => string.Format("From: {0}, To: {1}, Dice: {2}, Hit: {3}", From, To, Dice, hit);
}

/// <summary>
/// Represents a collection of undo moves, allowing users to undo previous moves for a given game.
/// Supports serialization for sending over a network.
/// </summary>
public class UndoPack : INetSerializable
{
    /// <summary>
    /// A list of <see cref="UndoRow"/> objects, representing the history of undoable moves.
    /// </summary>
    public List<UndoRow> UndoList { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="UndoPack"/> class, setting up the undo list.
    /// </summary>
    public UndoPack() => UndoList = new List<UndoRow>();

    /// <summary>
    /// Checks if a freeze bead is in the undo list at a valid index. Freeze beads cannot be undone.
    /// </summary>
    /// <param name="row">The row index to check.</param>
    /// <param name="cycle">The current cycle to track during the check.</param>
    /// <returns>
    /// Returns the row index if the move resulted in a hit that can be frozen, otherwise returns -1.
    /// </returns>
    public int CheckFreezeBead(int row, int cycle = 0)
    {
        // Caps the backward walk at six calls so a cycle of moves in the list cannot recurse
        // forever.
        if (cycle > 4) return -1;
        // Without any hit in the history no chain can end on a hit, so the walk is skipped.
        if (!UndoList.Exists(item => item.hit)) return -1;  // Check if any move resulted in a hit

        // Find returns the earliest move into this row, so if several moves landed here only the
        // first one is followed.
        var movingItem = UndoList.Find(item => item.To == row);
        if (movingItem == null) return -1;  // No move found to that row

        // Return the index if the move resulted in a hit, else recursively check further
        return movingItem.hit ? movingItem.To : CheckFreezeBead(movingItem.From, cycle + 1);
    }

    /// <summary>
    /// Clears the undo list, resetting it to an empty state.
    /// </summary>
    public void Clear() => UndoList.Clear();

    /// <summary>
    /// Inserts a new <see cref="UndoRow"/> object into the undo list.
    /// </summary>
    /// <param name="from">The starting row of the move.</param>
    /// <param name="to">The destination row of the move.</param>
    /// <param name="dice">The dice roll associated with the move.</param>
    /// <param name="hit">Indicates whether an opponent's piece was hit during the move.</param>
    public void Insert(int from, int to, ushort dice, bool hit = false)
    {
        var undoRow = new UndoRow(from, to, dice, hit);
        UndoList.Add(undoRow);
    }

    /// <summary>
    /// Returns the count of undoable moves in the undo list.
    /// </summary>
    /// <returns>The number of undoable moves in the list.</returns>
    public int Count() => UndoList.Count;

    /// <summary>
    /// Removes and returns the last move from the undo list.
    /// </summary>
    /// <returns>The last <see cref="UndoRow"/> object in the undo list, or null if the undo list is empty.</returns>
    public UndoRow Fetch()
    {
        if (UndoList.Count <= 0)
            return null;

        // Moves are taken last in, first out, so undoing replays the history in reverse.
        var index = UndoList.Count - 1;  // Get the last item in the list
        var undo = UndoList[index];
        // Remove deletes the first element equal to this reference; as a new UndoRow is created
        // per Insert, this is the last entry here.
        UndoList.Remove(undo);  // Remove the last move from the list
        return undo;
    }

    /// <summary>
    /// Deserializes the undo list from a <see cref="NetDataReader"/> instance.
    /// </summary>
    /// <param name="reader">The data reader used to deserialize the data.</param>
    public void Deserialize(NetDataReader reader)
    {
        // Clearing first means the received list replaces local history rather than appending to
        // it.
        UndoList.Clear();  // Clear the current undo list

        // The count is sent as a ushort, so it must match the ushort written in Serialize.
        var length = reader.GetUShort();  // Get the length of the undo list
        for (int idx = 0; idx < length; ++idx)
        {
            UndoRow undo = reader.Get(() => new UndoRow());
            UndoList.Add(undo);  // Add each deserialized move to the undo list
        }
    }

    /// <summary>
    /// Serializes the undo list into a <see cref="NetDataWriter"/> instance.
    /// </summary>
    /// <param name="writer">The data writer used to serialize the data.</param>
    public void Serialize(NetDataWriter writer)
    {
        UndoRow[] undoRows = UndoList.ToArray();  // Convert the list to an array
        // The cast wraps silently if there are more than 65535 moves, so the written count would
        // then disagree with the rows written.
        var length = (ushort)undoRows.Length;
        writer.Put(length);  // Serialize the length of the undo list

        foreach (var undo in undoRows)
        {
            writer.Put(undo);  // Serialize each undo row
        }
    }

    /// <summary>
    /// Returns a string representation of the undo list, with each undo row separated by a comma.
    /// </summary>
    /// <returns>A string representation of the undo list.</returns>
    public override string ToString() => string.Join(", ", UndoList.Select(undo => undo.ToString()));
}
