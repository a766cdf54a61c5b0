/*
 * Sends the inspector-set Hokm value as a short under SelectHokm when the button is clicked,
 * storing it in HokmGame.Hokm first.
 */
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SelectHokm : MonoBehaviour
{
    public Hokm Hokm;

    void OnEnable()
    {
        GetComponent<Button>()
            .onClick.AddListener(() =>
            {
                NetDataWriter netDataWriter = new NetDataWriter();
                netDataWriter.Put((short)Hokm);
                Code.HokmGame.Hokm = Hokm;
                Network.Instance.SendMessage(MessageTag.SelectHokm, netDataWriter);
            });
    }



    void OnDisable()
    {
        // Pairs with the AddListener in OnEnable, so each click sends one message.
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
