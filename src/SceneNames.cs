/*
 * Names of the game's scenes as strings, plus AllScenes listing every one with Loading first; the
 * list copies the field values when the class is initialized.
 */
using System.Collections.Generic;

public static class SceneNames
{
    public static string Connect = "Connect";
    public static string Backgammon = "Backgammon";
    public static string Hokm = "Hokm";
    public static string Blackjack = "Blackjack";
    public static string HokmPreview = "HokmPreview";
    public static string Login = "Login";
    public static string MainMenu = "MainMenu";
    public static string Loading = "Loading";

    public static List<string> AllScenes = new List<string>
    {
        Loading,
        Connect,
        Backgammon,
        Hokm,
        Blackjack,
        HokmPreview,
        Login,
        MainMenu
    };
}
