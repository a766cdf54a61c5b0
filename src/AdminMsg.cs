using LiteNetLib.Utils;
using TelviTo.Models.NetworkModels;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The admin message popup that GameTools.AdminMsg makes from Prefab/AdminMSG. Closing it sends the
/// back-link, when there is one, so the server counts the message as read.
/// </summary>
public class AdminMsg : MonoBehaviour
{
    public Text Message;
    public Button CloseButton;
    private string backLink;

    private void OnEnable()
    {
        CloseButton.onClick.AddListener(Close);
    }

    private void OnDisable()
    {
        CloseButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Called through SendMessage with { message, backlink }.
    /// </summary>
    public void AdminMsg_show(string[] data)
    {
        Message.text = data[0];
        backLink = data[1];
    }

    private void Close()
    {
        if (!string.IsNullOrEmpty(backLink))
        {
            var writer = new NetDataWriter();
            writer.Put(backLink);
            Network.Instance.SendMessage(MessageTag.BackLink, writer);
        }
        Destroy(gameObject);
    }
}
