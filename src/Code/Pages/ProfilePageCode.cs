/*
 * Profile page that loads the user's profile from the server when shown and sends profile, PIN and
 * password changes back. OnEnable subscribes to server messages before requesting GetProfile, so
 * the reply cannot arrive unheard. The listener fills each input and its read-only flag from the
 * returned model. The button methods each pack input text into a NetDataWriter and send it under
 * their own message tag.
 */
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib;
using LiteNetLib.Utils;
using Code.UI;
using UnityEngine.UI;
using UnityEngine;

namespace Code.Pages
{
    public class ProfilePageCode : GameMonoBehaviour
    {
        /// <summary>
        /// UI inputs assigned in the editor; each one corresponds to a ProfileModel field or to a
        /// password or PIN value.
        /// </summary>
        public InputField username, Name, Email, Mobile, shabaID, CardNumber, AccountNumber, BankName, oldpass,newpass1, newpass2, PinNum;

        private void OnEnable()
        {
            Network.Instance.ServerIncomeMessageEvent += Listener_NetworkReceiveEvent;
            Network.Instance.SendMessage(MessageTag.GetProfile);
        }

        private void OnDisable()
        {
            // Unsubscribing stops a hidden page from reacting to messages, and keeps the next
            // OnEnable from adding a second handler.
            Network.Instance.ServerIncomeMessageEvent -= Listener_NetworkReceiveEvent;
        }

        private void Listener_NetworkReceiveEvent(MessageTag messageTag, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
        {
            // Messages with any other tag are ignored here.
            if (messageTag == MessageTag.GetProfile)
            {
                var user = reader.Get(() => new ProfileModel());
                username.text = user.Username;
                Name.text = user.CardHolderName;
                Email.text = user.Email;
                Mobile.text = user.Mobile;
                shabaID.text = user.Shaba;
                CardNumber.text = user.CardNumber;
                AccountNumber.text = user.AccountNumber;
                BankName.text = user.BankName;
                
                // The server decides which fields the user may edit, and each input is locked
                // separately.
                username.readOnly = user.UsernameReadonly;
                Name.readOnly = user.CardHolderNameReadonly;
                Email.readOnly = user.EmailReadonly;
                Mobile.readOnly = user.MobileReadonly;
                shabaID.readOnly = user.ShabaReadonly;
                CardNumber.readOnly = user.CardNumberReadonly;
                AccountNumber.readOnly = user.AccountNumberReadonly;
                BankName.readOnly = user.BankNameReadonly;
            }
        }
        public void open_shaba()
        {
            Application.OpenURL("http://banker.ir/news/19007");
        }
        public void ChangePin()
        {
            var pinNum = new NetDataWriter();
            pinNum.Put(PinNum.text);
            Network.Instance.SendMessage(MessageTag.ChangePin, pinNum);
            // The input is cleared right after sending, so the PIN does not stay on screen.
            PinNum.text = "";
        }

        public void SaveProfile()
        {
            // Only the editable text fields are sent; the read-only flags and the password and PIN
            // inputs are not part of this model.
            ProfileModel profile = new ProfileModel()
            {
                CardHolderName = Name.text,
                Email = Email.text,
                Mobile = Mobile.text,
                Username = username.text,
                CardNumber = CardNumber.text,
                AccountNumber = AccountNumber.text,
                BankName = BankName.text,
                Shaba = shabaID.text,
            };
            var writer = new NetDataWriter();
            writer.Put(profile);
            Network.Instance.SendMessage(MessageTag.SaveProfile, writer);
        }

        public void ChangePassword()
        {
            // When the two new passwords differ, a dialog is shown and nothing is sent.
            if (newpass1.text != newpass2.text)
            {
                ShowMessageDialog("رمز عبور یکسان نیست");
                return;
            }
            var writer = new NetDataWriter();
            // The old password is written first and the new one second, so the reader must take
            // them in that order.
            writer.Put(oldpass.text);
            writer.Put(newpass1.text);
            Network.Instance.SendMessage(MessageTag.ChangePassword, writer);
        }
    }
}
