/*
 * Network record of a user's profile and payment details, each string value paired with a bool
 * readonly flag. Serialize and Deserialize walk the same sequence, alternating one string and its
 * flag for all eight fields, so a new field needs its pair inserted at the same position on both
 * sides. ToString prints every value in full next to its flag.
 */
using System.Text;
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    public class ProfileModel : INetSerializable
    {
        public string Username { get; set; }
        /// <summary>
        /// Each flag sits right after its own string on the wire, so a value and its flag must
        /// always move together.
        /// </summary>
        public bool UsernameReadonly { get; set; }

        public string CardHolderName { get; set; }
        public bool CardHolderNameReadonly { get; set; }
        public string Email { get; set; }
        public bool EmailReadonly { get; set; }

        public string Mobile { get; set; }
        public bool MobileReadonly { get; set; }

        /// <summary>
        /// Shaba is carried like the other details: a string with its own readonly flag.
        /// </summary>
        public string Shaba { get; set; }
        public bool ShabaReadonly { get; set; }

        public string CardNumber { get; set; }
        public bool CardNumberReadonly { get; set; }

        public string AccountNumber { get; set; }
        public bool AccountNumberReadonly { get; set; }

        public string BankName { get; set; }
        public bool BankNameReadonly { get; set; }

        public void Serialize(NetDataWriter writer)
        {
            // Interleaving string then bool matters because the reader has no field markers;
            // dropping or reordering one Put shifts every later read onto the wrong type.
            writer.Put(Username);
            writer.Put(UsernameReadonly);
            writer.Put(CardHolderName);
            writer.Put(CardHolderNameReadonly);
            writer.Put(Email);
            writer.Put(EmailReadonly);
            writer.Put(Mobile);
            writer.Put(MobileReadonly);
            writer.Put(Shaba);
            writer.Put(ShabaReadonly);
            writer.Put(CardNumber);
            writer.Put(CardNumberReadonly);
            writer.Put(AccountNumber);
            writer.Put(AccountNumberReadonly);
            writer.Put(BankName);
            writer.Put(BankNameReadonly);
        }

        public void Deserialize(NetDataReader reader)
        {
            // Reads mirror the writer pair by pair; Username and its flag come first, BankName and
            // its flag last.
            Username = reader.GetString();
            UsernameReadonly = reader.GetBool();
            CardHolderName = reader.GetString();
            CardHolderNameReadonly = reader.GetBool();
            Email = reader.GetString();
            EmailReadonly = reader.GetBool();
            Mobile = reader.GetString();
            MobileReadonly = reader.GetBool();
            Shaba = reader.GetString();
            ShabaReadonly = reader.GetBool();
            CardNumber = reader.GetString();
            CardNumberReadonly = reader.GetBool();
            AccountNumber = reader.GetString();
            AccountNumberReadonly = reader.GetBool();
            BankName = reader.GetString();
            BankNameReadonly = reader.GetBool();
        }

        /// <summary>
        /// One line per field, each showing the value and its readonly flag, in the same order as
        /// the wire layout.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine($"Username: {Username} (Readonly: {UsernameReadonly})");
            sb.AppendLine($"CardHolderName: {CardHolderName} (Readonly: {CardHolderNameReadonly})");
            sb.AppendLine($"Email: {Email} (Readonly: {EmailReadonly})");
            sb.AppendLine($"Mobile: {Mobile} (Readonly: {MobileReadonly})");
            sb.AppendLine($"Shaba: {Shaba} (Readonly: {ShabaReadonly})");
            sb.AppendLine($"CardNumber: {CardNumber} (Readonly: {CardNumberReadonly})");
            sb.AppendLine($"AccountNumber: {AccountNumber} (Readonly: {AccountNumberReadonly})");
            sb.AppendLine($"BankName: {BankName} (Readonly: {BankNameReadonly})");

            return sb.ToString();
        }
    }
}
