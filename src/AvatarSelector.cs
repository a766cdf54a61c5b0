/*
 * Lets the player pick an avatar index from a slider, shows its sprite whenever the index changes,
 * and on save stores it locally and sends it to the server.
 */
using Code;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;
public class AvatarSelector : MonoBehaviour
{
    public int num;
    private int oldnum;
    private void Start()
    {
        GetComponent<Image>().sprite = Assets.Code.Game.GameTools.FindSprite("profile", "avatar_sp_0");
    }

    public void SaveAvatar()
    {
        GameBase.MyAvatar = num;
        var writer = new NetDataWriter();
        writer.Put(this.num);
        Network.Instance.SendMessage(TelviTo.Models.NetworkModels.MessageTag.SaveAvatar, writer);

    }

    public void UpdateAvatar(float value)
    {
        num = (int)value;
    }

    private void Update()
    {
        if (oldnum != num)
        {
            // An out-of-range index, such as 70 from the slider, becomes 0, and the next frame
            // then shows avatar_sp_0 unless that sprite is already shown.
            if (num >= 0 && num <= 63)
            {
                oldnum = num;
                GetComponent<Image>().sprite = Assets.Code.Game.GameTools.FindSprite("profile", "avatar_sp_" + num);
            }
            else
            {
                num = 0;
            }
        }



    }

}
