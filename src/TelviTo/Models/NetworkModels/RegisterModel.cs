/*
 * Network record of sign-up data: username, password, email, mobile, a long parent id and an int
 * avatar id. Serialize and Deserialize share that order exactly.
 */
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    public class RegisterModel : INetSerializable
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public long ParentId { get; set; }
        public int AvatarId { get; set; }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Username);
            writer.Put(Password);
            writer.Put(Email);
            writer.Put(Mobile);
            writer.Put(ParentId);
            writer.Put(AvatarId);
        }

        public void Deserialize(NetDataReader reader)
        {
            Username = reader.GetString();
            Password = reader.GetString();
            Email = reader.GetString();
            Mobile = reader.GetString();
            ParentId = reader.GetLong();
            AvatarId = reader.GetInt();
        }

        public override string ToString()
        {
            // The password is replaced by a fixed mask, so neither its content nor its length
            // appears in the text; every other field is shown as stored.
            return
                $"Username: {Username}, Password: ***, Email: {Email}, Mobile: {Mobile}, ParentId: {ParentId}, AvatarId: {AvatarId}";
        }
    }
}
