/*
 * Fills one UI element with a piece of game state chosen by Name, such as a username, avatar,
 * balance, count, latency or bead colour, and toggles some shared objects. Start runs
 * HandleParameterUpdate once, and the OnParametersUpdated event reruns it while the object is
 * enabled, so the element follows GameBase. Each refresh first runs UpdateInactiveObjects, then
 * one case of the switch. SetText and SetBeadColor write the result to whichever component the
 * object has.
 */
#region

using Code;
using Code.UI;
using TelviTo.Models.NetworkModels.Enums;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;
using Fa = System.Collections.Fa;

#endregion

public class DisplayHelper : GameMonoBehaviour
{
    /// <summary>
    /// Selects which value HandleParameterUpdate writes; a value with no case in the switch leaves
    /// the element untouched.
    /// </summary>
    public InfoType Name;
    /// <summary>
    /// Player1 or Player2 binds the element to that player's slot; any other value makes the
    /// Username and Avatar cases show the local player's data.
    /// </summary>
    public Role Role;
    private void Start()
    {
        // Fills the element immediately rather than waiting for the next OnParametersUpdated
        // event.
        HandleParameterUpdate();
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed element
        // from being called through the static event.
        GameBase.OnParametersUpdated += HandleParameterUpdate;
    }

    private void OnDisable()
    {
        GameBase.OnParametersUpdated -= HandleParameterUpdate;
    }

    /// <summary>
    /// Runs on every refresh of every DisplayHelper, whatever its Name, and passes visibility
    /// decisions for the named shared objects to ShowHideObject.
    /// </summary>
    void UpdateInactiveObjects()
    {
        if (GameBase.GameName == GameName.Blackjack)
        {
            var isMyTurn = GameBase.Turn == GameBase.MyRole;
            // True only when DealerSetTime lies more than 3000 ms from now in either direction; if
            // the dealer card was set 1200 ms ago, the difference is 1200 and the move panel stays
            // hidden.
            var dealerCardSet = Math.Abs(BlackjackUI.DealerSetTime.Subtract(DateTime.UtcNow).TotalMilliseconds) > 3000;


            ShowHideObject("SelectBlackjackMovePanel", isMyTurn && dealerCardSet && !GameBase.IsGamePreview);
        }

        ShowHideObject("SyncGameButton", !GameBase.IsGamePreview);

        // Chat shows when the stored chat preference is 1 (the default when the key was never
        // saved) and the game is not a preview.
        var chatState = PlayerPrefs.GetInt("chat", 1) == 1 && !GameBase.IsGamePreview;
        ShowHideObject("ChatButton", chatState);
    }

    private void HandleParameterUpdate()
    {

        UpdateInactiveObjects();

        var role = Role;
        // Outside preview, with a player slot set and the local player as Player2, lookups use
        // Role.Opposite() instead of the configured role; BeadColor still switches on the
        // configured Role.
        if (!GameBase.IsGamePreview && role != Role.None && GameBase.MyRole == Role.Player2)
        {
            role = role.Opposite();
        }


        // An exception in any case, such as a missing entry for a role, an absent component or a
        // missing sprite, is swallowed and leaves the element as it was.
        try
        {
            switch (Name)
            {
                case InfoType.Latency:
                    SetText($"{GameBase.Latency} ms");
                    break;
                case InfoType.BlackjackSelectMovePanel:
                     // Same 3000 ms rule as UpdateInactiveObjects, applied to this element's own
                     // active state; once it is hidden, OnDisable unsubscribes it, so it gets no
                     // further refreshes until something else re-enables it.
                     var isMyTurn = GameBase.Turn == GameBase.MyRole;
                     var dealerCardSet = Math.Abs(BlackjackUI.DealerSetTime.Subtract(DateTime.UtcNow).TotalMilliseconds) > 3000;
                    gameObject.SetActive(isMyTurn && dealerCardSet && !GameBase.IsGamePreview);
                    break;
                case InfoType.BeadColor:
                    {
                        // Player slots use the preview game's colours, or MyColor and OppColor in
                        // a live game; None shows the colour of the side to move.
                        switch (Role)
                        {
                            case Role.Player1:
                                SetBeadColor(gameObject, GameBase.IsGamePreview ? BackGammon.gameLogic.P1Color : BackGammon.MyColor);
                                break;
                            case Role.Player2:
                                SetBeadColor(gameObject, GameBase.IsGamePreview ? BackGammon.gameLogic.P2Color : BackGammon.OppColor);
                                break;
                            case Role.None:
                                SetBeadColor(gameObject, BackGammon.gameLogic.TurnColor);
                                break;
                        }
                    }
                    break;


                case InfoType.OnlineCount:
                        GetComponent<RtlText>().text =  "آنلاین: " + GameBase.OnlineCount.ToString() ;
                    break;
                case InfoType.GameCount:
                    {
                        string value;
                        switch (GameBase.GameName)
                        {
                            case GameName.Backgammon:
                                value = GameBase.GameCount.ToString() + " دست";
                                break;
                            case GameName.Hokm:
                                value = GameBase.GameCount.ToString() +  " دست";
                                break;
                            case GameName.Blackjack:
                                // A count of 5 is passed as 5000 to Fa.NumberToMoney.
                                value = Fa.NumberToMoney(GameBase.GameCount * 1000) + "بت ";
                                break;
                            default:
                                    value = GameBase.GameCount.ToString();
                                break;
                        }
                        GetComponent<RtlText>().text = value;
                    }
                    break;

                case InfoType.GameType:
                    GetComponent<RtlText>().text = GameBase.GameType.ToString();
                    break;
                case InfoType.GamePrice:
                    GetComponent<RtlText>().text = Fa.NumberToMoney(GameBase.GamePrice);
                    break;
                case InfoType.GameTime:
                    GetComponent<RtlText>().text = GameBase.GameTime.ToFarsi();
                    break;
                case InfoType.Username:
                    switch (Role)
                    {
                        // The adjusted role indexes the per-player name table; any other Role
                        // shows the local username.
                        case Role.Player1 or Role.Player2:
                            SetText(GameBase.PlayerUsername[role]);
                            break;
                        default:
                            SetText(GameBase.MyUsername);
                            break;
                    }
                    break;
                case InfoType.Balance:
                    SetText($"موجودی: {Fa.NumberToMoney(GameBase.MyBalance)} ");
                    break;
                case InfoType.Avatar:
                    switch (Role)
                    {
                        case Role.Player1 or Role.Player2:
                            GetComponent<AvatarSelector>().num = GameBase.PlayerAvatar[role];
                            break;
                        default:
                            GetComponent<AvatarSelector>().num = GameBase.MyAvatar;
                            break;
                    }
                    break;

                case InfoType.Total:
                    switch (Role)
                    {
                        case Role.Player1 or Role.Player2:
                            SetText(GameBase.PlayerTotalWin[role].ToString());
                            break;
                        default:
                            // Without a player slot, shows the total of the role opposite the
                            // local player.
                            SetText(GameBase.PlayerTotalWin[GameBase.MyRole.Opposite()].ToString());
                            break;
                    }
                    break;
                case InfoType.AgentCode:
                    SetText(GameBase.AgentCode);
                    break;
            }

        }
        catch
        {
            // ignored
        }
    }
    /// <summary>
    /// Writes to RtlText if present, otherwise to Text, and does nothing when the object has
    /// neither.
    /// </summary>
    private void SetText(string stringValue)
    {
        if (GetComponent<RtlText>() != null)
            GetComponent<RtlText>().text = stringValue;
        else if (GetComponent<Text>() != null)
            GetComponent<Text>().text = stringValue;
    }


    /// <summary>
    /// Returns early without an Image. Otherwise it loads every sprite in the respack resource on
    /// each call and picks the bead sprite by name; First throws if a name is absent, and the
    /// caller's catch swallows that exception.
    /// </summary>
    private static void SetBeadColor(GameObject gameObject, BeadColor color)
    {
        var img = gameObject.GetComponent<Image>();
        if (img == null) return;
        var allsprites = Resources.LoadAll<Sprite>("respack");
        var blackSprite = allsprites.First(s => s.name == "BlackBeadSp");
        var whiteSprite = allsprites.First(s => s.name == "WhiteBeadSp");
        img.sprite = color == BeadColor.Black ? blackSprite : whiteSprite;
    }

    /// <summary>
    /// Kinds of value a DisplayHelper can show, chosen per element through Name.
    /// </summary>
    public enum InfoType
    {
        OnlineCount,
        Total,
        GameCount,
        GameType,
        GamePrice,
        GameTime,
        Username,
        Avatar,
        AgentCode,
        Balance,
        BeadColor,
        UndoButton,
        MainMenuButton,
        DiceButton,
        BlackjackSelectMovePanel,
        Latency
    }
}
