using System.Text;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    /// <summary>
    /// Fields go on the wire in the order listed in Serialize; Deserialize must mirror that order
    /// and the short widths.
    /// </summary>
    public class GameInfoModel : INetSerializable
    {
        public string UniqueId { get; set; } = string.Empty;
        public GameState GameState { get; set; }
        public GameName GameName { get; set; }
        public GameTime GameTime { get; set; }
        public GameWaitState GameWaitState { get; set; }
        public long GamePrice { get; set; }
        public short GameCount { get; set; }
        public short GameType { get; set; }

        public void Serialize(NetDataWriter e)
        {
            e.Put(UniqueId);
            // Enums are sent as shorts, so enum values must fit in a short and stay numbered the
            // same on both sides.
            e.Put((short)GameName);
            e.Put((short)GameState);
            e.Put((short)GameTime);
            e.Put((short)GameWaitState);
            e.Put(GamePrice);
            e.Put(GameCount);
            e.Put(GameType);
        }

        public void Deserialize(NetDataReader e)
        {
            UniqueId = e.GetString();
            // Names appear before state here although the properties are declared the other way
            // round; the wire order is what counts.
            GameName = (GameName)e.GetShort();
            GameState = (GameState)e.GetShort();
            GameTime = (GameTime)e.GetShort();
            GameWaitState = (GameWaitState)e.GetShort();
            GamePrice = e.GetLong();
            GameCount = e.GetShort();
            GameType = e.GetShort();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Unique ID: " + UniqueId);
            sb.AppendLine("Game Name: " + GameName);
            sb.AppendLine("Game State: " + GameState);
            sb.AppendLine("Game Time: " + GameTime);
            sb.AppendLine("Game Wait State: " + GameWaitState);
            sb.AppendLine("Game Price: " + GamePrice);
            sb.AppendLine("Game Count: " + GameCount);
            sb.AppendLine("Game Type: " + GameType);

            return sb.ToString();
        }
    }
}
