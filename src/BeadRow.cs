/*
 * Counts the beads on one board row and the color that owns it, and sends those values over the
 * network.
 */
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib.Utils;

public class BeadRow : INetSerializable
{
    #region Props
    private BeadColor clr;
    public short RowIndex { get; set; }
    public ushort Count { get; set; }
    public BeadColor Color
    {
        get
        {
            // An empty row reports NotSet, whatever color was stored before.
            if (Count == 0)
                return BeadColor.NotSet;

            return clr;
        }
        set
        {
            clr = value;
        }
    }

    #endregion

    #region Aux

    public void AddBead(ushort count, BeadColor? color = null)
    {
        Count += count;
        // A null or NotSet color leaves the current owner unchanged, so beads can be added without
        // restating the color.
        if (color != null && color != BeadColor.NotSet)
            Color = color.Value;
    }
    public void RemoveBead(ushort count)
    {
        // Removing more beads than present clamps to zero instead of wrapping the unsigned count,
        // so Count 2 minus 3 gives 0.
        if (Count < count)
            Count = 0;
        else
            Count -= count;

        if (Count == 0)
            Color = BeadColor.NotSet;
    }

    #endregion

    #region Serialize , Deserialize
    public void Serialize(NetDataWriter writer)
    {
        writer.Put(Count);
        writer.Put((ushort)Color);
        writer.Put(RowIndex);
    }
    public void Deserialize(NetDataReader reader)
    {
        Count = reader.GetUShort();
        Color = (BeadColor)reader.GetUShort();
        RowIndex = reader.GetShort();
    }
    #endregion

    public override string ToString()
    {
        return $"RowIndex: {RowIndex}, Count: {Count}, Color: {Color}";
    }
}
