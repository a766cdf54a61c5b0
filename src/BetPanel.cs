/*
 * Drives a bet panel for the BlackjackUI state. The slider runs from the current bet to the
 * smaller of the two game balances, and its label shows the value rounded down to a multiple of
 * the minimum bet. A button name picks which bet is sent, and a hand value of 19 or more first
 * asks for confirmation.
 */
using System;
using System.Collections;
using Assets.Code.Game;
using Code;
using Code.UI;
using TelviTo.Models.NetworkModels;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;

public class BetPanel : GameMonoBehaviour
{
    private enum BetButton
    {
        Double,
        AllIn,
        SliderValue
    }

    /// <summary>
    /// Uses the smaller balance so that the bet fits both players' balances.
    /// </summary>
    private static int MaxValue => (int) Math.Min(BlackjackUI.MyGameBalance, BlackjackUI.OppGameBalance);

    private static int MinValue => BlackjackUI.Bet;

    private void OnEnable()
    {
        var slider = FindComponent<Slider>("BetSlider");
        if (slider == null) return;
        slider.minValue = MinValue;
        slider.maxValue = MaxValue;
        slider.value = MinValue;
    }

    public void OnValueChanged(float newValue)
    {
        var labelText = FindComponent<RtlText>("BetSliderLabel");
        var roundedValue = RoundToMinBet(newValue);
        labelText.text = string.Format("مقدار: {0}", ((decimal) roundedValue).NumberToMoney());
    }

    private static long RoundToMinBet(float floatValue)
    {
        var value = (int) floatValue;
        var minBet = BlackjackUI.MinBet;
        // Rounds down to a multiple of MinBet: with MinBet 50, a value of 230 becomes 230 - 30 =
        // 200. A MinBet of 0 makes the modulo throw.
        return value % minBet == 0
            ? value
            : value - (value % minBet);
    }

    public void SendBet(string actionString)
    {
        // actionString must match a BetButton name exactly, or Enum.Parse throws.
        var action = (BetButton) Enum.Parse(typeof(BetButton), actionString);
        NetDataWriter packet = new NetDataWriter();
        int bet;
        switch (action)
        {
            case BetButton.Double:
                bet = BlackjackUI.Bet * 2;
                break;
            case BetButton.AllIn:
                bet = MaxValue;
                // For AllIn, MaxValue is written here and again as bet below, so this packet
                // carries two ints where the other actions carry one.
                packet.Put(MaxValue);
                break;
            case BetButton.SliderValue:
                bet = (int) RoundToMinBet(FindComponent<Slider>("BetSlider").value);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(action), action, null);
        }

        packet.Put(bet);
        // With 19 or more, the packet is captured by the lambda and sent from the dialog's
        // callback instead of immediately.
        if (BlackjackUI.MyHandValue >= 19)
        {
            ShowAreYouSureDialog("آیا مطمئنید؟", "شما می‌خواهید کارت بگیرید؟",
                () => { Network.Instance.SendMessage(MessageTag.Bet, packet); });
        }
        else
        {
            Network.Instance.SendMessage(MessageTag.Bet, packet);
        }
    }
}
