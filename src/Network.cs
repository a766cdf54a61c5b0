/*
 * Keeps one LiteNetLib client alive across scenes, pumps its events every frame, and turns server
 * packets into GameBase state, page toggles and scene changes. Every packet starts with a ushort
 * message tag. FirstNetworkReceiveEvent reads the tag and raises ServerIncomeMessageEvent, and
 * ProcessMessage then reads the rest of the payload in the exact order the server wrote it.
 * Outgoing traffic goes through the SendMessage overloads, which use the same tag-first layout and
 * reliable ordered delivery to the peer that ReConnect creates. Update also keeps the window's
 * aspect ratio matched to the active scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Game;
using Config;
using LiteNetLib;
using LiteNetLib.Layers;
using LiteNetLib.Utils;
using Code;
using Code.UI;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using UnityEngine;
using UPersian.Components;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Screen = UnityEngine.Screen;


public class Network : GameBase
{
    /// <summary>
    /// Handlers get the reader positioned just after the tag. It is recycled as soon as all
    /// handlers return, so they must read synchronously and must not keep it.
    /// </summary>
    public delegate void OnServerIncomeMessage(MessageTag messageTag, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod);

    #region Singleton

    private static Network _instance;

    /// <summary>
    /// Never creates the component. If no instance has woken yet, it starts loading the Loading
    /// scene and still returns null for this call.
    /// </summary>
    public static Network Instance
    {
        get
        {
            if (_instance == null)
            {
                // Find the SceneLoader object in the scene
                var sceneLoader = FindComponent<SceneLoader>("SceneLoader");
                if (sceneLoader == null)
                {
                    // If SceneLoader is not found, load the loading scene
                    SceneManager.LoadScene(SceneNames.Loading);
                }
            }

            return _instance;
        }
    }

    #endregion

    private EventBasedNetListener _listener;
    public EventBasedNetListener Listener => _listener;

    private NetPacketProcessor _netPacketProcessor;
    public NetPacketProcessor NetPacketProcessor => _netPacketProcessor;

    private NetManager _netManager;
    public NetManager NetManager => _netManager;

    private NetPeer _server;
    public NetPeer Server => _server;

    private GameSettings _currentGameSettings;
    public GameSettings CurrentGameSettings => _currentGameSettings;

    public GameSettings GameSettings;
    public RtlText VersionTitle;
    public event OnServerIncomeMessage ServerIncomeMessageEvent;
    private Vector2? lastScreenSize = null;

    private void Awake()
    {
        // Singleton setup
        if (_instance != null && _instance != this)
        {
            // A duplicate destroys itself and returns before SetupSocket, so only the first
            // instance ever owns a NetManager.
            Destroy(gameObject);
            return;
        }

        _instance = this;
        // Surviving scene loads is what lets one connection and one listener serve every scene.
        DontDestroyOnLoad(gameObject);
        // Set the version title
        VersionTitle.text = "V" + Application.version;
        Application.targetFrameRate = 60;
        SetupSocket();

        // Check for existing SceneLoader object directly
        var sceneLoader = FindComponent<SceneLoader>("SceneLoader");
        if (sceneLoader == null)
        {
            // If SceneLoader is not found, load the loading scene
            SceneManager.LoadScene(SceneNames.Loading);
        }
    }

    private void Update()
    {
        // LiteNetLib queues network events until PollEvents, so every listener handler below runs
        // here, on Unity's main thread, once per frame.
        _netManager?.PollEvents();
        CheckAndUpdateResolution();
    }

    private void OnApplicationQuit()
    {
        _netManager?.Stop();
    }

    /// <summary>
    /// Builds a started NetManager without connecting; the server peer is only created by
    /// ReConnect. Removing each handler before adding it keeps a repeated call from subscribing
    /// twice, which would run every handler twice per event.
    /// </summary>
    private void SetupSocket()
    {
        _currentGameSettings = GameSettings;
        _listener = new EventBasedNetListener();
        _netPacketProcessor = new NetPacketProcessor();
        _netManager = new NetManager(_listener);
        _netManager.Start();
        _listener.PeerDisconnectedEvent -= Listener_PeerDisconnectedEvent;
        _listener.PeerDisconnectedEvent += Listener_PeerDisconnectedEvent;
        _listener.NetworkLatencyUpdateEvent -= ListenerOnNetworkLatencyUpdateEvent;
        _listener.NetworkLatencyUpdateEvent += ListenerOnNetworkLatencyUpdateEvent;
        _listener.NetworkReceiveEvent -= FirstNetworkReceiveEvent;
        _listener.NetworkReceiveEvent += FirstNetworkReceiveEvent;

        ServerIncomeMessageEvent -= ProcessMessage;
        ServerIncomeMessageEvent += ProcessMessage;
    }

    private void ListenerOnNetworkLatencyUpdateEvent(NetPeer peer, int latency)
    {
        GameBase.Latency = latency;
        GameBase.UpdateParameters();
    }

    /// <summary>
    /// If no object named ReconnectDialog exists, even an inactive one, the client returns to the
    /// Connect scene. Otherwise it restarts the connection and shows the dialog when ReConnect
    /// reports no exception.
    /// </summary>
    private void Listener_PeerDisconnectedEvent(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        Debug.Log("Disconnected!");
        if (FindObject("ReconnectDialog") == null)
        {
            SceneName.GotoScene(RoomName.Connect);
        }
        else
        {
            if (ReConnect())
                ShowReconnectDialog();
        }
    }

    /// <summary>
    /// The tag must be read before invoking, since handlers expect the reader to start at the
    /// payload. Recycle comes last, after every handler has finished reading.
    /// </summary>
    private void FirstNetworkReceiveEvent(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
    {
        var messageTag = reader.GetUShort().ToMessageTag();
        ServerIncomeMessageEvent?.Invoke(messageTag, reader, channel, deliveryMethod);

        GameBase.UpdateParameters();
        reader.Recycle();
    }

    public bool ReConnect()
    {
        var host = _currentGameSettings.IsLocal ? "127.0.0.1" : _currentGameSettings.Host;

        try
        {
            if (_listener == null)
            {
                _listener = new EventBasedNetListener();
            }

            if (_netManager != null && _netManager.IsRunning)
            {
                // The running manager is stopped first so its socket and peer are released before
                // a new one starts.
                _netManager.Stop();
            }

            _netManager = new NetManager(_listener);
            _netManager.Start();
            _server = _netManager.Connect(host, _currentGameSettings.Port, "<connection-key>");
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes the tag, then the serialized payload, matching the layout FirstNetworkReceiveEvent
    /// expects. A null payload sends the tag alone, and nothing is sent while no server peer
    /// exists.
    /// </summary>
    public void SendMessage<T>(MessageTag messageTag, T data) where T : INetSerializable
    {
        var writer = new NetDataWriter();
        writer.Put((ushort)messageTag);
        if (data != null)
            writer.Put(data);
        _server?.Send(writer, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Copies the bytes of a writer the caller filled without a tag. It returns quietly before any
    /// connection exists.
    /// </summary>
    public void SendMessage(MessageTag messageTag, NetDataWriter data = null)
    {
        if (_server == null)
            return;

        var writer = new NetDataWriter();
        writer.Put((ushort)messageTag);
        if (data != null)
            writer.Put(data.Data, 0, data.Length);
        _server.Send(writer, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Runs every frame but only acts when the measured size changes. In Backgammon, width and
    /// height are swapped in the vector, so entering or leaving that scene counts as a change
    /// unless the window is square.
    /// </summary>
    private void CheckAndUpdateResolution()
    {
        Vector2 currentScreenSize = SceneManager.GetActiveScene().name == "Backgammon"
            ? new Vector2(Screen.height, Screen.width)
            : new Vector2(Screen.width, Screen.height);

        if (lastScreenSize.HasValue && currentScreenSize == lastScreenSize.Value)
        {
            return; // No change in screen size, no need to update
        }

        lastScreenSize = currentScreenSize; // Update the last known screen size
        // Cancelling the pending delayed call means a burst of size changes ends in one
        // adjustment, after the last change.
        StopAllCoroutines();
        StartCoroutine(SetResolutionWithDelay()); // Set the resolution with delay
    }


    private IEnumerator SetResolutionWithDelay()
    {
        yield return new WaitForSeconds(0.5f); // Wait for 0.5 seconds to allow the new resolution to take effect
        AdjustResolutionForCurrentScene();
    }

    /// <summary>
    /// Keeps the height and derives the width with integer division. A height of 1080 gives 1920 in
    /// Backgammon and 607 elsewhere (9720/16 truncated). Each SetResolution changes the screen
    /// size, which schedules one more check; that check finds the width already correct and stops.
    /// </summary>
    private void AdjustResolutionForCurrentScene()
    {
        if (SceneManager.GetActiveScene().name == "Backgammon")
        {
            // Set to 16:9 for Backgammon scene
            int width16x9 = Screen.height * 16 / 9; // Calculate width for 16:9 aspect ratio
            if (Screen.width != width16x9)
            {
                Screen.SetResolution(width16x9, Screen.height, false); // Set the resolution
            }
        }
        else
        {
            // Set to 9:16 for other scenes (portrait)
            int width9x16 = Screen.height * 9 / 16; // Calculate width for 9:16 aspect ratio
            if (Screen.width != width9x16)
            {
                Screen.SetResolution(width9x16, Screen.height, false); // Set the resolution
            }
        }
    }

    /// <summary>
    /// Each case consumes fields in the server's write order; reading one too many or too few
    /// shifts every later value. Tags not listed here are ignored by this handler.
    /// </summary>
    private void ProcessMessage(MessageTag messageTag, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
    {
        switch (messageTag)
        {
            // IsReady and WaitReady carry the same game info. The flag only chooses whether the
            // ready panel offers accept and cancel, or a single cancel.
            case MessageTag.IsReady:
                PlayReadySound();
                FillGameInfo(reader);
                ActiveReadyPanel(true);
                break;
            case MessageTag.WaitReady:
                PlayReadySound();
                FillGameInfo(reader);
                ActiveReadyPanel(false);
                break;
            case MessageTag.Update:
                var updateMessage = reader.GetString();
                GameBase.UpdateLink = reader.GetString();
                ShowUpdateDialog(updateMessage);
                break;
            case MessageTag.GameInfo:
                FillGameInfo(reader);
                // The preview flag follows the whole game-info block, so FillGameInfo must read it
                // all first. GameBase.GameName, just set by FillGameInfo, then picks the scene.
                GameBase.IsGamePreview = reader.GetBool();
                switch (GameBase.GameName)
                {
                    case GameName.Backgammon:
                        SceneName.GotoScene(RoomName.Backgammon);
                        break;
                    case GameName.Blackjack:
                        SceneName.GotoScene(RoomName.Blackjack);
                        break;
                    case GameName.Hokm:
                        if (GameBase.IsGamePreview)
                        {
                            GameBase.IsGamePreview = true;
                            SceneName.GotoScene(RoomName.Hokm);
                        }
                        else
                        {
                            GameBase.IsGamePreview = false;
                            SceneName.GotoScene(RoomName.Hokm);
                        }

                        break;
                    default:
                        break;
                }

                break;
            case MessageTag.ChangeRoom:
                // The room arrives as a short. For MainMenu, the client tells the server it is
                // leaving the game before switching. Profile, NewGame and SearchGame open a page
                // inside the current scene, and any other room loads its scene.
                var roomName = (RoomName)reader.GetShort();

                switch (roomName)
                {
                    case RoomName.MainMenu:
                        SendMessage(MessageTag.LeaveGame);
                        HideAllPages();
                        SceneName.GotoScene(roomName);
                        break;
                    case RoomName.Profile:
                        SendMessage(MessageTag.GetProfile);
                        HideAllPages();
                        FindObject("ProfilePage")?.SetActive(true);
                        break;
                    case RoomName.NewGame:
                        HideAllPages();
                        FindObject("CreateGamePage")?.SetActive(true);
                        break;
                    case RoomName.SearchGame:
                        HideAllPages();
                        FindObject("SearchPage")?.SetActive(true);
                        break;
                    default:
                        SceneName.GotoScene(roomName);
                        break;
                }

                break;
            case MessageTag.MainMenu:
                // The order is an int count, a long balance, a bool in-game flag, a string admin
                // message and an int avatar; the in-game flag is stored as IsWaiting. An admin
                // message is shown only when it has visible text.
                var onlineCount = reader.GetInt();
                var currentBalance = reader.GetLong();
                var isInGame = reader.GetBool();
                var adminMessage = reader.GetString();
                GameBase.MyAvatar = reader.GetInt();
                GameBase.IsWaiting = isInGame;
                GameBase.MyBalance = currentBalance;
                GameBase.OnlineCount = onlineCount;

                if (!string.IsNullOrWhiteSpace(adminMessage))
                {
                    GameTools.AdminMsg(adminMessage, "readmsg");
                }


                SceneName.GotoScene(RoomName.MainMenu);
                FindObject("CreateGamePage")?.SetActive(false);
                break;
            case MessageTag.OnlineListUpdate:
                GameBase.OnlineCount = reader.GetInt();
                break;
            case MessageTag.GetNewGameConfigs:

                // The config is stored before CreateGamePage is activated, so components that read
                // NewGameConfig when enabled, as NewGameUi does, see the new values.
                GameBase.NewGameConfig = reader.Get(() => new NewGameConfig());

                FindObject("CreateGamePage")?.SetActive(true);

                break;
            case MessageTag.SendMessage:
                ShowMessageDialog(reader.GetString());
                break;
            case MessageTag.Reconnect:
                // On success, a preview flag may follow, then a short game name and a unique id;
                // an unknown game name ends the handler. On failure, only a message string
                // follows, written into ReconnectDialogMessage if that text exists.
                var success = reader.GetBool();
                if (success) // reconnect success
                {
                    StopReconnectProcess();
                    var havePreview = reader.GetBool();
                    if (havePreview)
                    {
                        var gameName = (GameName)reader.GetShort();
                        var uniqueId = reader.GetString();
                        // The unique id goes back with GetGame so the server can resend the
                        // state when the game's scene is already open; otherwise the scene is
                        // loaded instead.
                        var writer = new NetDataWriter();
                        writer.Put(uniqueId);

                        var currentScene = SceneManager.GetActiveScene();
                        var activeSceneName = currentScene.name;

                        switch (gameName)
                        {
                            case GameName.Backgammon:
                                if (activeSceneName == SceneNames.Backgammon)
                                {
                                    SendMessage(MessageTag.GetGame, writer);
                                }
                                else
                                {
                                    SceneName.GotoScene(RoomName.Backgammon);
                                }

                                break;
                            case GameName.Blackjack:
                                if (activeSceneName == SceneNames.Blackjack)
                                {
                                    SendMessage(MessageTag.GetGame, writer);
                                }
                                else
                                {
                                    SceneName.GotoScene(RoomName.Blackjack);
                                }

                                break;
                            case GameName.Hokm:
                                if (activeSceneName == SceneNames.Hokm)
                                {
                                    SendMessage(MessageTag.GetGame, writer);
                                }
                                else
                                {
                                    SceneName.GotoScene(RoomName.Hokm);
                                }

                                break;
                            default:
                                return;
                        }
                    }
                }
                else
                {
                    var message = reader.GetString();
                    var txt = GameMonoBehaviour.FindComponent<RtlText>("ReconnectDialogMessage");
                    if (txt != null)
                        txt.text = message;
                }

                break;
        }
    }

    private static void PlayReadySound()
    {
        var sound = GameMonoBehaviour.FindComponent<AudioSource>("ReadySound");
        sound?.Play();
    }

    #region Helpers

    private static void HideAllPages()
    {
        FindObject("ReadyPanel")?.SetActive(false);
        FindObject("SearchPage")?.SetActive(false);
        FindObject("TicketPage")?.SetActive(false);
        FindObject("PaymentPage")?.SetActive(false);
        FindObject("ProfilePage")?.SetActive(false);
        FindObject("CreateGamePage")?.SetActive(false);
    }

    /// <summary>
    /// The panel is always shown; isReady only picks the button set. Lookups include inactive
    /// objects, because hidden buttons must be found before they can be shown.
    /// </summary>
    private static void ActiveReadyPanel(bool isReady)
    {
        var readyPanel = FindObject("ReadyPanel");
        if (readyPanel != null)
        {
            readyPanel.SetActive(true);
        }


        var readyOkButton = FindObjectsOfType<GameObject>(true)
            .FirstOrDefault(f => f.name == "ReadyOkButt");
        var readyCancelButton = FindObjectsOfType<GameObject>(true)
            .FirstOrDefault(f => f.name == "ReadyCancelButt");
        var readySingleCancelButton = FindObjectsOfType<GameObject>(true)
            .FirstOrDefault(f => f.name == "ReadySingleCancelButt");

        if (isReady)
        {
            readyOkButton.SetActive(true);
            readyCancelButton.SetActive(true);
            readySingleCancelButton.SetActive(false);
        }
        else
        {
            readyOkButton.SetActive(false);
            readyCancelButton.SetActive(false);
            readySingleCancelButton.SetActive(true);
        }
    }

    /// <summary>
    /// Scans every loaded GameObject, inactive ones included, and returns the first exact name
    /// match, or null. With duplicate names, which one is returned is not defined.
    /// </summary>
    public static GameObject FindObject(string objectName)
    {
        return FindObjectsOfType<GameObject>(true).FirstOrDefault(f => f.name == objectName);
    }

    private static void FillPlayer(NetDataReader reader, Role role)
    {
        var playerModel = reader.Get(() => new PlayerModel());
        PlayerUserId[role] = playerModel.UserId;
        PlayerUsername[role] = playerModel.Username;
        PlayerAvatar[role] = playerModel.Avatar;
    }

    /// <summary>
    /// Reads in this order: a GameInfoModel, Player1, Player2, a short win total for each player,
    /// then the local role as a short. Callers that read more afterwards, such as the GameInfo
    /// preview flag, rely on this exact length.
    /// </summary>
    public static void FillGameInfo(NetDataReader reader)
    {
        var gameInfoModel = reader.Get(() => new GameInfoModel());
        UniqueId = gameInfoModel.UniqueId;
        GameCount = gameInfoModel.GameCount;
        GameTime = gameInfoModel.GameTime;
        GamePrice = gameInfoModel.GamePrice;
        GameName = gameInfoModel.GameName;
        GameType = gameInfoModel.GameType;

        FillPlayer(reader, Role.Player1);
        FillPlayer(reader, Role.Player2);

        PlayerTotalWin[Role.Player1] = reader.GetShort();
        PlayerTotalWin[Role.Player2] = reader.GetShort();

        MyRole = (Role)reader.GetShort();
    }

    #endregion
}
