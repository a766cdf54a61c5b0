using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Returns a Persian display label for each listed game, and an empty string for any other enum
    /// value, so callers get no text rather than an exception.
    /// </summary>
    public static string ToFarsi(this TelviTo.Models.NetworkModels.Enums.GameName gameName)
    {
        switch (gameName)
        {
            case TelviTo.Models.NetworkModels.Enums.GameName.Backgammon:
                return "تخته نرد";
            case TelviTo.Models.NetworkModels.Enums.GameName.Blackjack:
                return "بیست و یک";
            case TelviTo.Models.NetworkModels.Enums.GameName.Hokm:
                return "حکم";
            default:
                return "";
        }
    }
    /// <summary>
    /// Works like the game-name overload: each listed speed gets a Persian label and any unlisted
    /// value gives an empty string.
    /// </summary>
    public static string ToFarsi(this TelviTo.Models.NetworkModels.Enums.GameTime gameTime)
    {
        switch (gameTime)
        {
            case TelviTo.Models.NetworkModels.Enums.GameTime.Normal:
                return "نرمال";
            case TelviTo.Models.NetworkModels.Enums.GameTime.Fast:
                return "سریع";
            case TelviTo.Models.NetworkModels.Enums.GameTime.Relax:
                return "آرام";
            default:
                return "";
        }
    }
    /// <summary>
    /// Depth-first search that checks the node itself before its children in index order, so the
    /// first name match found wins.
    /// </summary>
    public static Transform Search(this Transform target, string name)
    {
        if (target.name == name) return target;
        for (int i = 0; i < target.childCount; ++i)
        {
            var found = Search(target.GetChild(i), name);
            // A null here means the subtree had no match, so the loop moves on to the next child;
            // null is returned only when nothing matches.
            if (found != null) return found;
        }
        return null;
    }
}
