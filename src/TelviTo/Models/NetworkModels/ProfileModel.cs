using System.Text;
using LiteNetLib.Utils;

namespace TelviTo.Models.NetworkModels
{
    /// <summary>
    /// Each value travels with its readonly flag right after it: string, bool, string, bool, for
    /// eight pairs.
    /// </summary>
    public class ProfileModel : INetSerializable
    {
        public string Username { get; set; }
        public bool UsernameReadonly { get; set; }

        public string CardHolderName { get; set; }
        public bool CardHolderNameReadonly { get; set; }
        public string Email { get; set; }
        public bool EmailReadonly { get; set; }

        public string Mobile { get; set; }
        public bool MobileReadonly { get; set; }

        public string Shaba { get; set; }
        public bool ShabaReadonly { get; set; }

        public string CardNumber { get; set; }
        public bool CardNumberReadonly { get; set; }

        public string AccountNumber { get; set; }
        public bool AccountNumberReadonly { get; set; }

        public string BankName { get; set; }
        public bool BankNameReadonly { get; set; }

        /// <summary>
        /// Adding or reordering a field here needs the same change in Deserialize, or every later
        /// pair is misread.
        /// </summary>
        public void Serialize(NetDataWriter e)
        {
            e.Put(Username);
            e.Put(UsernameReadonly);
            e.Put(CardHolderName);
            e.Put(CardHolderNameReadonly);
            e.Put(Email);
            e.Put(EmailReadonly);
            e.Put(Mobile);
            e.Put(MobileReadonly);
            e.Put(Shaba);
            e.Put(ShabaReadonly);
            e.Put(CardNumber);
            e.Put(CardNumberReadonly);
            e.Put(AccountNumber);
            e.Put(AccountNumberReadonly);
            e.Put(BankName);
            e.Put(BankNameReadonly);
        }

        /// <summary>
        /// Reads strictly alternate GetString and GetBool, in the same order as Serialize.
        /// </summary>
        public void Deserialize(NetDataReader e)
        {
            Username = e.GetString();
            UsernameReadonly = e.GetBool();
            CardHolderName = e.GetString();
            CardHolderNameReadonly = e.GetBool();
            Email = e.GetString();
            EmailReadonly = e.GetBool();
            Mobile = e.GetString();
            MobileReadonly = e.GetBool();
            Shaba = e.GetString();
            ShabaReadonly = e.GetBool();
            CardNumber = e.GetString();
            CardNumberReadonly = e.GetBool();
            AccountNumber = e.GetString();
            AccountNumberReadonly = e.GetBool();
            BankName = e.GetString();
            BankNameReadonly = e.GetBool();
        }

        /// <summary>
        /// This text includes email, mobile, card, account and Shaba values in full, so anything
        /// that logs it carries those values.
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
