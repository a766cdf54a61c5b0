/*
 * Network record for a player's id, name and avatar number. Serialize writes long, string and int
 * in that order, Deserialize reads the same sequence, and ToString formats all three on one line.
 */
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    public class PlayerModel : INetSerializable
    {
        public long UserId { get; set; }
        public string Username { get; set; }
        public int Avatar { get; set; }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(UserId);
            writer.Put(Username);
            writer.Put(Avatar);
        }

        public void Deserialize(NetDataReader reader)
        {
            UserId = reader.GetLong();
            Username = reader.GetString();
            Avatar = reader.GetInt();
        }

        public override string ToString()
        {
            return $"User ID: {UserId}, Username: {Username}, Avatar: {Avatar}";
        }
    }
}
