/*
 * Network record describing one game listing, written to LiteNetLib's NetDataWriter and read back
 * from NetDataReader through INetSerializable. Serialize and Deserialize must agree on order and
 * width: the string id, four enums each narrowed to a short, the long price, then the two shorts.
 * ToString returns a multi-line text dump of every field.
 */
using System.Text;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    public class GameInfoModel : INetSerializable
    {
        /// <summary>
        /// Starts as an empty string rather than null on a new instance.
        /// </summary>
        public string UniqueId { get; set; } = string.Empty;
        public GameState GameState { get; set; }
        public GameName GameName { get; set; }
        public GameTime GameTime { get; set; }
        public GameWaitState GameWaitState { get; set; }
        public long GamePrice { get; set; }
        public short GameCount { get; set; }
        public short GameType { get; set; }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(UniqueId);
            // GameName is written before GameState, the reverse of property order; Deserialize
            // follows this wire order, and reordering only one side shifts every later field.
            writer.Put((short)GameName);
            writer.Put((short)GameState);
            writer.Put((short)GameTime);
            writer.Put((short)GameWaitState);
            writer.Put(GamePrice);
            writer.Put(GameCount);
            writer.Put(GameType);
        }

        public void Deserialize(NetDataReader reader)
        {
            UniqueId = reader.GetString();
            // Each enum is cast back from a short without a range check, so an unknown number
            // becomes an undefined enum value rather than an error.
            GameName = (GameName)reader.GetShort();
            GameState = (GameState)reader.GetShort();
            GameTime = (GameTime)reader.GetShort();
            GameWaitState = (GameWaitState)reader.GetShort();
            GamePrice = reader.GetLong();
            GameCount = reader.GetShort();
            GameType = reader.GetShort();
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
