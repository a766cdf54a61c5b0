using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    /// <summary>
    /// Wire order is UserId (long), Username, Avatar (int); both sides must agree.
    /// </summary>
    public class PlayerModel : INetSerializable
    {
        public long UserId { get; set; }
        public string Username { get; set; }
        public int Avatar { get; set; }

        public void Serialize(NetDataWriter e)
        {
            e.Put(UserId);
            e.Put(Username);
            e.Put(Avatar);
        }

        public void Deserialize(NetDataReader e)
        {
            UserId = e.GetLong();
            Username = e.GetString();
            Avatar = e.GetInt();
        }

        public override string ToString()
        {
            return $"User ID: {UserId}, Username: {Username}, Avatar: {Avatar}";
        }
    }
}
