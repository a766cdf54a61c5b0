using LiteNetLib;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;

namespace Code
{
    /// <summary>
    /// Screen for a hokm match. The hakem, the chosen hokm and the rounds won come from server
    /// messages and are kept in statics that the panels and indicators read every frame.
    /// </summary>
    public class HokmGame : GameBase
    {
        public static Hokm Hokm;
        public static HokmType HokmType;
        public static Role Hakem;
        public static bool ShowHokmSelectPanel;
        public static int P1Win;
        public static int P2Win;

        /// <summary>
        /// The statics start afresh for each match.
        /// </summary>
        private void OnEnable()
        {
            Hokm = Hokm.NotSet;
            HokmType = HokmType.Normal;
            Hakem = Role.None;
            ShowHokmSelectPanel = false;
            P1Win = 0;
            P2Win = 0;
            Network.Instance.ServerIncomeMessageEvent += Listener_NetworkReceiveEvent;
            ShowImReadyDialog();
        }

        private void OnDisable()
        {
            Network.Instance.ServerIncomeMessageEvent -= Listener_NetworkReceiveEvent;
        }

        private void Listener_NetworkReceiveEvent(MessageTag messageTag, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
        {
            switch (messageTag)
            {
                case MessageTag.SelectHakem:
                    Hakem = (Role)reader.GetShort();
                    HokmType = (HokmType)reader.GetShort();
                    // Only the hakem chooses the hokm; a watcher never does.
                    ShowHokmSelectPanel = Hakem == MyRole && !IsGamePreview;
                    break;
                case MessageTag.SelectHokm:
                    Hokm = (Hokm)reader.GetShort();
                    ShowHokmSelectPanel = false;
                    break;
                case MessageTag.RoundInfo:
                    P1Win = reader.GetShort();
                    P2Win = reader.GetShort();
                    break;
                case MessageTag.ShowEndGameResult:
                    var message = reader.GetString();
                    var reason = reader.GetString();
                    ShowEndGameDialog(message, reason);
                    break;
            }
        }
    }
}
