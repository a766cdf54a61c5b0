/*
 * Drives the connection screen: while enabled, it listens for peer connect and disconnect events
 * and runs a countdown coroutine that then asks the network singleton to reconnect. Each stage is
 * shown on the reconnect button's text. A successful connection stops the countdown and loads the
 * login scene. A disconnect or a failed reconnect call starts a new five-second countdown, while
 * the public ReConnect starts a one-second one. The handlers are removed in OnDisable, so a
 * disabled page stops reacting to network events.
 */
using System.Collections;
using LiteNetLib;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Pages
{
    public class ConnectPage : MonoBehaviour
    {
        public Button reconnectButton;
        /// <summary>
        /// Seconds counted down before the next reconnect call: 1 for the first attempt and for
        /// ReConnect, 5 after a disconnect or a failed call.
        /// </summary>
        private int retryInterval = 1;
        private bool isConnecting;
        /// <summary>
        /// Handle of the running countdown, kept so it can be stopped; null when none is running.
        /// </summary>
        private Coroutine reconnectCoroutine;

        private void OnEnable()
        {
            Network.Instance.Listener.PeerConnectedEvent += OnPeerConnected;
            Network.Instance.Listener.PeerDisconnectedEvent += OnPeerDisconnected;
            // Starts with the current retryInterval, which is 1 on the first enable, so the first
            // attempt comes after about one second.
            StartConnectRoutine();
        }

        private void OnDisable()
        {
            Network.Instance.Listener.PeerConnectedEvent -= OnPeerConnected;
            Network.Instance.Listener.PeerDisconnectedEvent -= OnPeerDisconnected;
            StopConnectRoutine();
        }

        private void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            UpdateButtonText("اتصال قطع شد");
            // A lost connection waits five seconds, so the countdown shows 5, 4, 3, 2, 1 before
            // retrying.
            retryInterval = 5;
            StartConnectRoutine();
        }

        private void OnPeerConnected(NetPeer peer)
        {
            UpdateButtonText("اتصال برقرار شد");
            // Stops any pending countdown so no further reconnect call is made once connected.
            StopConnectRoutine();
            SceneName.GotoScene(SceneNames.Login);
        }

        private void StartConnectRoutine()
        {
            if (!isConnecting)
            {
                isConnecting = true;
                StopConnectRoutine();
                reconnectCoroutine = StartCoroutine(ConnectRoutine());
            }
        }

        private void StopConnectRoutine()
        {
            if (reconnectCoroutine != null)
            {
                StopCoroutine(reconnectCoroutine);
                reconnectCoroutine = null;
            }
            isConnecting = false;
        }

        private IEnumerator ConnectRoutine()
        {
            // With retryInterval 5, this runs five one-second steps showing 5 down to 1, so the
            // reconnect call comes about five seconds after the routine starts.
            for (int i = retryInterval; i > 0; i--)
            {
                UpdateButtonText($"اتصال تا {i} ثانیه دیگر");
                yield return new WaitForSeconds(1);
            }

            UpdateButtonText("در حال تلاش برای اتصال...");
            // A true result only shows the connecting text; leaving the page waits for
            // PeerConnectedEvent.
            if (Network.Instance.ReConnect())
            {
                UpdateButtonText("در حال اتصال...");
                isConnecting = false;
            }
            else
            {
                // A false result schedules another attempt after a five-second countdown.
                retryInterval = 5;
                StartConnectRoutine();
            }
        }

        public void ReConnect()
        {
            // Set first, since the routine reads it as soon as it starts.
            retryInterval = 1;
            StartConnectRoutine();
        }

        private void UpdateButtonText(string text)
        {
            // The Text is looked up on each call, taking the first Text component among the
            // button's children.
            reconnectButton.GetComponentInChildren<Text>().text = text;
        }
    }
}
