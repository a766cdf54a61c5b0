/*
 * Button that asks the server for the new-game options of its configured game, sent as a short.
 * The click listener is added on enable, and all listeners are removed on disable.
 */
using TelviTo.Models.NetworkModels;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;


public class NewGameScene : MonoBehaviour
{
    public TelviTo.Models.NetworkModels.Enums.GameName GameName;

    private void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            var writer = new NetDataWriter();
            writer.Put((short)GameName);
            Network.Instance.SendMessage(MessageTag.GetNewGameConfigs, writer);
        });
    }

    private void OnDisable()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
