/*
 * Form for creating a game from the options the server sent in GameBase.NewGameConfig. OnEnable
 * fills the labels and three dropdowns. The slider and the money field both set NewGamePrice, and
 * Update copies it back to both each frame while keeping the slider range at the config limits.
 * CreateGame sends a NewGame request built from the dropdown indexes and the step-rounded slider
 * value.
 */
using System;
using System.Collections;
using System.Linq;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;

public class NewGameUi : MonoBehaviour
{
    public GameName SelectedGame;

    public RtlText PageTitle;

    public RtlText GameCountLabel;
    public Dropdown GameCountDropDown;
    public RtlText GameTypeLabel;
    public Dropdown GameType;
    public RtlText GameTimeLabel;
    public Dropdown GameTimeDropDown;

    public InputField GameMoney;
    public Slider GamePriceSlider;

    private int NewGamePrice;

    /// <summary>
    /// The floor is the larger of the global minimum and the selected count option's minimum. For
    /// example, 1000 and 5000 give 5000.
    /// </summary>
    private int MinGamePrice =>
        Math.Max(Code.GameBase.NewGameConfig.GamePriceMin,
            Code.GameBase.NewGameConfig.GameCountOptions[GameCountDropDown.value].MinPrice);

    void Update()
    {
        if ((int)GamePriceSlider.value != NewGamePrice) GamePriceSlider.value = NewGamePrice;

        // A focused field is left alone so typing is not overwritten mid-edit.
        if (!GameMoney.isFocused)
        {
            var price = ((decimal)NewGamePrice).NumberToMoney();
            if (GameMoney.text != price) GameMoney.text = price;
        }

        if ((int)GamePriceSlider.minValue != MinGamePrice) GamePriceSlider.minValue = MinGamePrice;
        if ((int)GamePriceSlider.maxValue != Code.GameBase.NewGameConfig.GamePriceMax)
            GamePriceSlider.maxValue = Code.GameBase.NewGameConfig.GamePriceMax;
    }

    private void OnEnable()
    {
        // A game string that does not parse leaves SelectedGame at the enum default.
        Enum.TryParse(Code.GameBase.NewGameConfig.SelectedGame, out SelectedGame);

        var title = "ساخت بازی ";
        title += SelectedGame.ToFarsi();
        PageTitle.text = title;

        GameCountLabel.text = Code.GameBase.NewGameConfig.GameCountTitle;
        GameTypeLabel.text = Code.GameBase.NewGameConfig.GameTypeTitle;
        GameTimeLabel.text = Code.GameBase.NewGameConfig.GameTimeTitle;

        GameCountDropDown.options.Clear();
        foreach (var option in Code.GameBase.NewGameConfig.GameCountOptions)
            GameCountDropDown.options.Add(new Dropdown.OptionData(option.Text));
        GameCountDropDown.RefreshShownValue();
        GameType.options.Clear();
        foreach (var option in Code.GameBase.NewGameConfig.GameTypeOptions)
            GameType.options.Add(new Dropdown.OptionData(option.Text));
        GameType.RefreshShownValue();
        GameTimeDropDown.options.Clear();
        foreach (var option in Code.GameBase.NewGameConfig.GameTimeOptions)
            GameTimeDropDown.options.Add(new Dropdown.OptionData(option.Text));
        GameTimeDropDown.RefreshShownValue();

        // Selections are applied after the options are rebuilt, so the indexes point into the new
        // lists.
        GameCountDropDown.value = Code.GameBase.NewGameConfig.SelectedGameCountOption;
        GameType.value = Code.GameBase.NewGameConfig.SelectedGameTypeOption;
        GameTimeDropDown.value = Code.GameBase.NewGameConfig.SelectedGameTimeOption;
    }

    public void OnValueChanged(float newValue)
    {
        newValue = RoundToGamePriceStep(newValue);

        NewGamePrice = Convert.ToInt32(newValue);
    }

    public void OnValueChanged_GameCount()
    {
    }

    /// <summary>
    /// Accepts an integer, or one ending in k that is multiplied by 1000, so "5k" gives 5000.
    /// Unparsable text, or a product beyond int range, falls back to the selected count option's
    /// minimum.
    /// </summary>
    public int ConvertPriceToInt(string price)
    {
        price = price.ToLower();
        try
        {
            if (price.EndsWith('k'))
            {
                price = price[..^1];
                return checked(Convert.ToInt32(price) * 1000);
            }

            return Convert.ToInt32(price);
        }
        catch
        {
            return Code.GameBase.NewGameConfig.GameCountOptions[GameCountDropDown.value].MinPrice;
        }
    }

    public void OnValueChanged2(string newValue)
    {
        var newPrice = ConvertPriceToInt(newValue);
        // Typed prices below the floor are raised to it. There is no upper clamp here; the
        // slider's maximum limits what CreateGame sends.
        NewGamePrice = Math.Max(newPrice, MinGamePrice);
    }


    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Truncates to int, then drops the remainder of GamePriceStep, rounding toward zero. With a
    /// step of 1000, 2500 becomes 2000 and 3000 stays 3000.
    /// </summary>
    private long RoundToGamePriceStep(float floatValue)
    {
        var value = (int)floatValue;
        var gamePriceStep = Code.GameBase.NewGameConfig.GamePriceStep;

        return value % gamePriceStep != 0
            ? value - value % gamePriceStep
            : value;
    }

    public void CreateGame()
    {
        // Reads the slider rather than NewGamePrice; Update copied the price there, limited to the
        // slider's range.
        var priceValue = RoundToGamePriceStep(GamePriceSlider.value);

        var writer = new NetDataWriter();

        var gameInfoRequest = new GameInfoModel
        {
            GameName = SelectedGame,
            GameCount = Code.GameBase.NewGameConfig.GameCountOptions[GameCountDropDown.value].Value,
            GameTime = (GameTime)Code.GameBase.NewGameConfig.GameTimeOptions[GameTimeDropDown.value].Value,
            GameType = Code.GameBase.NewGameConfig.GameTypeOptions[GameType.value].Value,
            GamePrice = priceValue
        };

        writer.Put(gameInfoRequest);

        Network.Instance.SendMessage(MessageTag.NewGame, writer);
    }
}
