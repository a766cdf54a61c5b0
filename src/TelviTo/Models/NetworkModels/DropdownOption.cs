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

        public void Serialize(NetDataWriter e)
        {
            e.Put(Text);
            e.Put(Value);
            e.Put(MinPrice);
        }

        public void Deserialize(NetDataReader e)
        {
            Text = e.GetString();
            Value = e.GetShort();
            MinPrice = e.GetInt();
        }

        public override string ToString()
        {
            return $"Text: {Text}, Value: {Value}, MinPrice: {MinPrice}";
        }
    }
}
