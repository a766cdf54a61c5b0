using System.Collections.Generic;
using Assets.Code.Backgammon;
using LiteNetLib.Utils;
using TelviTo.Models.NetworkModels;
using UnityEngine;

/// <summary>
/// A point the selected bead can move to with the dice in DiceNeed. Clicking it makes the move and
/// sends it to the server.
/// </summary>
public class highlight : MonoBehaviour
{
    public int row;
    public List<ushort> DiceNeed = new List<ushort>();

    private void Start()
    {
        transform.position = BackgammonScene.HighlightRow(row);
    }

    /// <summary>
    /// The moves go out as the Move handler in BackGammon reads them: a count, then each packet.
    /// </summary>
    private void OnMouseDown()
    {
        if (!BackGammon.gameLogic.SelectedRow.HasValue)
            return;

        var movePackets = BackGammon.gameLogic.MoveBead(BackGammon.gameLogic.SelectedRow.Value, DiceNeed.ToArray());
        BackGammon.gameLogic.SelectedRow = null;
        foreach (var item in BackgammonScene.RowsAllowToMove)
        {
            Destroy(item);
        }

        var writer = new NetDataWriter();
        writer.Put(movePackets.Count);
        foreach (var movePacket in movePackets)
            writer.Put(movePacket);
        Network.Instance.SendMessage(MessageTag.Move, writer);
    }
}
