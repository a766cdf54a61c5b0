using System.Collections.Generic;
using System.Linq;
using LiteNetLib.Utils;

/// <summary>
/// <see cref="DicePack"/> usage: actions that use a dice
/// </summary>
public class SingleMove : INetSerializable
{
    public SingleMove() { }

    public int From { get; set; }
    public int To { get; set; }
    public ushort Dice { get; set; }




    public void Serialize(NetDataWriter writer)
    {
        writer.Put(From);
        writer.Put(To);
        writer.Put(Dice);
    }

    public void Deserialize(NetDataReader reader)
    {
        From = reader.GetInt();
        To = reader.GetInt();
        Dice = reader.GetUShort();
    }

    public override string ToString()
    {
        return $"From: {From}, To: {To}, Dice: {Dice}";
    }
}

/// <summary>
/// The moves a player makes in one action, each tied to the die it spends.
/// </summary>
public class MovePacket : List<SingleMove>, INetSerializable
{
    public MovePacket(int from, int to, ushort dice)
    {
        Add(new SingleMove { From = from, To = to, Dice = dice });
    }

    public MovePacket() { }

    /// <summary>
    /// Add one move
    /// Prevent duplicate moves
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="dice"></param>
    public void Add(int from, int to, ushort dice)
    {
        // Only this overload skips exact repeats; the base List Add used by the constructor,
        // Deserialize and Clone does not.
        var duplicate = this.Any(s => s.From == from && s.To == to && s.Dice == dice);
        if(!duplicate)
        {
            Add(new SingleMove { From = from, To = to, Dice = dice });
        }
    }

    /// <summary>
    /// First() and Last() throw InvalidOperationException on an empty packet.
    /// </summary>
    public int Start => this.First().From;
    public int End => this.Last().To;
    public ushort[] Dices => this.Select(x => x.Dice).ToArray();

    public void Serialize(NetDataWriter writer)
    {
        // Count goes out as an int before the moves, and Deserialize reads it first to know how
        // many moves follow.
        writer.Put(Count);
        foreach(var move in this)
        {
            writer.Put(move);
        }
    }

    public void Deserialize(NetDataReader reader)
    {
        // Cleared first so reading into a reused packet replaces its moves instead of appending.
        Clear();
        var count = reader.GetInt();
        for(int i = 0; i < count; i++)
        {
            var move = reader.Get(() => new SingleMove());
            Add(move);
        }
    }

    public override string ToString()
    {
        return string.Join(", ", this.Select(move => move.ToString()));
    }

    public MovePacket Clone()
    {
        var packet = new MovePacket();
        foreach(var move in this)
        {
            // Copies each move as it is, repeats included, past the de-duplicating Add.
            packet.Add(new SingleMove { From = move.From, To = move.To, Dice = move.Dice });
        }
        return packet;
    }
}
