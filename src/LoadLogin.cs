/*
 * Runs the login screen over the shared network connection. On enable it subscribes to server
 * messages and sends the device identifier, and the server's reply can fill in and lock the
 * username field. When both -username and -password arguments are present it fills the fields and
 * logs in after a short random delay. Login sends the credentials and disables the button until
 * the next server message arrives. The listener then either shows the pin pad or handles the login
 * result, which on success copies player data into GameBase and opens the main menu.
 */
using Code;
using Code.UI;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LoadLogin : GameMonoBehaviour
{
    public GameObject debugPanel;
    /// <summary>
    /// FormerlySerializedAs lets Unity load inspector values saved under the listed names.
    /// </summary>
    [FormerlySerializedAs("_user")]
    public GameObject usernameInput;
    [FormerlySerializedAs("_pass")]
    public GameObject passwordInput;
    [FormerlySerializedAs("_email")]
    public GameObject emailInput;
    [FormerlySerializedAs("PinPad_panel")]
    public GameObject pinPadPanel;
    [FormerlySerializedAs("PinPad_text")]
    public InputField pinpadInput;
    [FormerlySerializedAs("loginbutt")]
    public Button loginButton;

    /// <summary>
    /// Pairs with the += in OnEnable so each enable/disable cycle leaves the subscription count
    /// balanced.
    /// </summary>
    private void OnDisable()
    {
        Network.Instance.ServerIncomeMessageEvent -= Listener_NetworkReceiveEvent;
    }

    /// <summary>
    /// PlayerPrefs.GetString returns an empty string for a missing key, so the fields start blank
    /// when nothing is stored.
    /// </summary>
    private void Start()
    {
        var user = PlayerPrefs.GetString("username");
        var pass = PlayerPrefs.GetString("password");

        usernameInput.GetComponent<InputField>().text = user;
        passwordInput.GetComponent<InputField>().text = pass;
    }

    private void OnEnable()
    {
        // Subscribing before sending ensures the reply to the request below reaches the listener.
        Network.Instance.ServerIncomeMessageEvent += Listener_NetworkReceiveEvent;

        debugPanel.SetActive(false);

        var id = SystemInfo.deviceUniqueIdentifier;
        var netDataWriter = new NetDataWriter();
        // Payload is a single string; the server's reply is read in the LoadLogin case of the
        // listener.
        netDataWriter.Put(id);
        Network.Instance.SendMessage(MessageTag.LoadLogin, netDataWriter);
        
        var username = GetArgument("-username");
        var password = GetArgument("-password");

        // Auto-login needs both arguments; if either is missing the user logs in by hand.
        if (username != null && password != null)
        {
            StartCoroutine(DelayedLogin(username, password));
        }
        
    }

    /// <summary>
    /// Waits a random 1 to 2 seconds, then fills and unlocks the username field before Login reads
    /// both fields.
    /// </summary>
    private IEnumerator DelayedLogin(string username, string password)
    {
        var delay = Random.Range(1f, 2f);
        yield return new WaitForSeconds(delay);
        usernameInput.GetComponent<InputField>().text = username;
        passwordInput.GetComponent<InputField>().text = password;
        usernameInput.GetComponent<InputField>().readOnly = false;
        Login();
    }

    /// <summary>
    /// Reads must follow the server's write order for each tag.
    /// </summary>
    private void Listener_NetworkReceiveEvent(MessageTag messageTag, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
    {
        // Runs for every incoming message of any tag, so the button is re-enabled after the one
        // Login disabled.
        loginButton.enabled = true;
        loginButton.GetComponentInChildren<Text>().text = "ورود";

        switch (messageTag)
        {
            case MessageTag.LoadLogin:
                // Payload order is string then bool.
                var lastUserName = reader.GetString();
                var lastUserNameIsReadOnly = reader.GetBool();

                // A null or empty name leaves the field and the stored name as they are.
                if (!string.IsNullOrEmpty(lastUserName))
                {
                    PlayerPrefs.SetString("username", lastUserName);
                    usernameInput.GetComponent<InputField>().text = lastUserName;
                    usernameInput.GetComponent<InputField>().readOnly = lastUserNameIsReadOnly;
                }
                break;
            // Carries no payload; the panel collects digits through Pinnum.
            case MessageTag.PinPad:
                pinPadPanel.SetActive(true);
                break;
            case MessageTag.Login:

                var success = reader.GetBool();
                if (success)
                {
                    // Success layout after the bool: PlayerModel, long balance, int online count,
                    // string reconnect token.
                    var playerModel = reader.Get<PlayerModel>(() => new PlayerModel());
                    var balance = reader.GetLong();
                    var onlineCount = reader.GetInt();
                    GameBase.ReconnectToken = reader.GetString();
                    GameBase.MyUsername = playerModel.Username;
                    GameBase.MyAvatar = playerModel.Avatar;
                    GameBase.MyUserId = playerModel.UserId;
                    GameBase.MyBalance = balance;
                    GameBase.OnlineCount = onlineCount;
                    SceneName.GotoScene(RoomName.MainMenu);
                }
                else
                {
                    // On failure a non-empty username is stored and the field is locked.
                    var lastUser = reader.GetString();

                    if (!string.IsNullOrEmpty(lastUser))
                    {
                        PlayerPrefs.SetString("username", lastUser);
                        usernameInput.GetComponent<InputField>().text = lastUser;
                        usernameInput.GetComponent<InputField>().readOnly = true;
                    }

                }

                break;
        }
    }

    /// <summary>
    /// Sends the email text as typed, without checks; an empty field sends an empty string.
    /// </summary>
    public void Forgot()
    {
        var email = emailInput.GetComponent<InputField>().text;

        var netDataWriter = new NetDataWriter();
        netDataWriter.Put(email);
        Network.Instance.SendMessage(MessageTag.ForgotPassword, netDataWriter);
    }

    /// <summary>
    /// "ok" sends whatever is typed, even fewer than four digits; "clr" clears. Any other value is
    /// appended, and reaching exactly four characters sends at once. Example: "1","2","3","4" gives
    /// "1234", which is sent, then cleared.
    /// </summary>
    public void Pinnum(string num)
    {

        switch (num)
        {
            case "ok":
                SendPinPad();
                pinpadInput.text = "";
                break;
            case "clr":
                pinpadInput.text = "";
                break;
            default:
                pinpadInput.text += num;

                if (pinpadInput.text.Length == 4)
                {
                    SendPinPad();
                    pinpadInput.text = "";
                }
                break;
        }

    }

    /// <summary>
    /// Does not clear the field; both callers in Pinnum clear it after sending.
    /// </summary>
    public void SendPinPad()
    {
        var pinpad = pinpadInput.text;

        var netDataWriter = new NetDataWriter();
        netDataWriter.Put(pinpad);
        Network.Instance.SendMessage(MessageTag.PinPad, netDataWriter);
    }

    public void Login()
    {
        // Stays disabled until the listener gets the next server message.
        loginButton.enabled = false;
        loginButton.GetComponentInChildren<Text>().text = "در حال ورود";

        // Only a Windows player build reports Windows; every other runtime, the editor included,
        // reports Android.
        var platform = PlatformTypes.Android;

        if (Application.platform == RuntimePlatform.WindowsPlayer)
            platform = PlatformTypes.Windows;

        var user = usernameInput.GetComponent<InputField>().text;
        var pass = passwordInput.GetComponent<InputField>().text;


        PlayerPrefs.SetString("username", user);
        // The password is not kept on the device; one saved by an earlier version is removed.
        PlayerPrefs.DeleteKey("password");
        PlayerPrefs.Save();

        // The server must read these in this order: username, password, platform as a short, app
        // version.
        var netDataWriter = new NetDataWriter();
        netDataWriter.Put(user);
        netDataWriter.Put(pass);
        netDataWriter.Put((short)platform);
        netDataWriter.Put(Application.version);
        Network.Instance.SendMessage(MessageTag.Login, netDataWriter);
    }

    public void CloseApp()
    {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }
}
