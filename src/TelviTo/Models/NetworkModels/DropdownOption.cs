using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    /// <summary>
    /// One option of a create-game dropdown. Wire order is Text, Value (short), MinPrice (int).
    /// </summary>
    public class DropdownOption : INetSerializable
    {
        public string Text { get; set; }
        public short Value { get; set; }
        public int MinPrice { get; set; }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Text);
            writer.Put(Value);
            writer.Put(MinPrice);
        }

        public void Deserialize(NetDataReader reader)
        {
            Text = reader.GetString();
            Value = reader.GetShort();
            MinPrice = reader.GetInt();
        }

        public override string ToString()
        {
            return $"Text: {Text}, Value: {Value}, MinPrice: {MinPrice}";
        }
    }
}
