/*
 * Sends a network message under the inspector-chosen Tag when the button on the same object is
 * clicked. For Hit and Stand it checks the local blackjack hand value and asks for confirmation
 * when the move looks unusual; in that case the message goes out only from the dialog's confirm
 * callback. The ready-state tags carry GameBase.UniqueId. The click listener exists only while the
 * object is enabled.
 */
using System;
using Code;
using TelviTo.Models.NetworkModels;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;
using Code.UI;

public class MessageTools : GameMonoBehaviour
{
    /// <summary>
    /// Selects both the payload branch below and the tag the message is sent under.
    /// </summary>
    public MessageTag Tag;

    private void OnEnable()
    {
        GetComponent<Button>()
            .onClick.AddListener(() =>
        {
            // A new writer is created for each click, so payloads never carry over between clicks.
            var netDataWriter = new NetDataWriter();
            switch (Tag)
            {
                case MessageTag.Hit:
                    // Example: a hand of 20 opens the dialog; a hand of 15 puts the value and
                    // sends immediately.
                    if (Code.BlackjackUI.MyHandValue >= 19)
                    {
                        ShowAreYouSureDialog("آیا مطمئنید؟",
                            "شما می‌خواهید کارت بگیرید؟", () =>
                            {
                                netDataWriter.Put(Code.BlackjackUI.MyHandValue);
                                Network.Instance.SendMessage(Tag, netDataWriter);
                            });
                        // Returning skips the send at the end; otherwise the click would send at
                        // once and again on confirm.
                        return;
                    }
                    else
                    {
                        netDataWriter.Put(Code.BlackjackUI.MyHandValue);
                    }
                    break;
                case MessageTag.Stand:
                    if (Code.BlackjackUI.MyHandValue <= 10)
                    {
                        ShowAreYouSureDialog("آیا مطمئنید؟",
                            "شما می‌خواهید کارت نگیرید؟", () =>
                            {
                                // The confirmed stand records DealerSetTime before sending with a
                                // null writer.
                                Code.BlackjackUI.DealerSetTime = System.DateTime.UtcNow;
                                Network.Instance.SendMessage(Tag, null);
                            });
                        return;
                    }
                    else
                    {
                        // Stamps the time, then falls through to send the empty writer.
                        Code.BlackjackUI.DealerSetTime = System.DateTime.UtcNow;
                    }
                    break;
                case MessageTag.IsReady:
                case MessageTag.NotReady:
                case MessageTag.ObsoleteNotReady:
                    netDataWriter.Put(GameBase.UniqueId);
                    break;
            }

            // Tags not listed in the switch send an empty writer.
            Network.Instance.SendMessage(Tag, netDataWriter);
        });
    }

    void OnDisable()
    {
        // Clears every listener on the button, so re-enabling does not stack duplicate handlers.
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
