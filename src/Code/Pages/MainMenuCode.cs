/*
 * Runs the main menu screen, swapping the create and cancel buttons every frame by the waiting
 * flag. When enabled, it shows any pending game news once and asks the server for the channel
 * message. Replies arrive through ServerIncomeMessageEvent, which is subscribed only while the
 * menu is enabled. A Telegram reply opens the received address in the browser. An OnlineList reply
 * rebuilds the online list from a string array by cloning the sample text once per name.
 */
using Assets.Code.Game;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;

namespace Code.Pages
{
    public class MainMenuCode : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values already saved in scenes under the earlier field names
        /// after a rename.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("Butt_CreateGame")]
        public GameObject buttCreateGame;

        /// <summary>
        /// Template cloned once per online user; it needs an RtlText component, since each clone's
        /// text is set through it.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("Sample")]
        public Text sample;

        [UnityEngine.Serialization.FormerlySerializedAs("OnlineList")]
        public GameObject onlineList;

        [UnityEngine.Serialization.FormerlySerializedAs("Butt_CancelGame")]
        public GameObject buttCancelGame;
        
        /// <summary>
        /// Runs every frame, so the button states follow GameBase.IsWaiting within one frame of a
        /// change.
        /// </summary>
        private void Update()
        {
            if (GameBase.IsWaiting)
            {
                buttCancelGame.SetActive(true);
                buttCreateGame.SetActive(false);
            }
            else
            {
                buttCancelGame.SetActive(false);
                buttCreateGame.SetActive(true);
            }
        }

        private void OnEnable()
        {
            Network.Instance.ServerIncomeMessageEvent += Listener_NetworkReceiveEvent;
            // The news is cleared after it is shown, so enabling the menu again does not repeat
            // it.
            if (GameBase.GameNews != "")
            {
                GameTools.AdminMsg(GameBase.GameNews, "");
                GameBase.GameNews = "";
            }
            //پیام کانال تلگرام
            Network.Instance.SendMessage(MessageTag.Telegram);
        }

        private void OnDisable()
        {
            Network.Instance.ServerIncomeMessageEvent -= Listener_NetworkReceiveEvent;
        }

        private void Listener_NetworkReceiveEvent(MessageTag messageTag, NetPacketReader reader, byte channel, LiteNetLib.DeliveryMethod deliveryMethod)
        {
            // Tags other than these two are ignored here.
            switch (messageTag)
            {
                case MessageTag.Telegram:
                    //لینک کانال تلگرام را از سرور می گیرد
                    Application.OpenURL(reader.GetString());
                    break;
                case MessageTag.OnlineList:
                    onlineList.SetActive(true);
                    // Earlier entries are destroyed and detached from the list before the new names
                    // are added.
                    for (var i = onlineList.transform.childCount - 1; i >= 0; i--)
                        Destroy(onlineList.transform.GetChild(i).gameObject);
                    // Destroy only takes effect after the current frame, so detaching now keeps
                    // the old entries out of the list while the new ones are added.
                    onlineList.transform.DetachChildren();
                    // An empty array leaves the list shown but with no entries.
                    var users = reader.GetStringArray();
                    foreach (var user in users)
                    {
                        var newObj = Instantiate(sample);
                        newObj.GetComponent<RtlText>().text = user;
                        newObj.transform.SetParent(onlineList.transform);
                        // SetParent keeps the world transform by default, which can change the
                        // local scale under a scaled parent, so the scale is reset to 1 after
                        // parenting.
                        newObj.transform.localScale = new Vector3(1, 1);
                    }
                    break;
            }
        }
    }
}
