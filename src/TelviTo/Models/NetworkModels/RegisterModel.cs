using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    /// <summary>
    /// Wire order is four strings, then ParentId (long), then AvatarId (int).
    /// </summary>
    public class RegisterModel : INetSerializable
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public long ParentId { get; set; }
        public int AvatarId { get; set; }

        public void Serialize(NetDataWriter e)
        {
            e.Put(Username);
            // The password is written as a plain string field inside the packet.
            e.Put(Password);
            e.Put(Email);
            e.Put(Mobile);
            e.Put(ParentId);
            e.Put(AvatarId);
        }

        public void Deserialize(NetDataReader e)
        {
            Username = e.GetString();
            Password = e.GetString();
            Email = e.GetString();
            Mobile = e.GetString();
            ParentId = e.GetLong();
            AvatarId = e.GetInt();
        }

        /// <summary>
        /// The password is replaced by asterisks so that printing this model leaves it out.
        /// </summary>
        public override string ToString()
        {
            return
                $"Username: {Username}, Password: ***, Email: {Email}, Mobile: {Mobile}, ParentId: {ParentId}, AvatarId: {AvatarId}";
        }
    }
}
