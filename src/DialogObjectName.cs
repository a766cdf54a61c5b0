/// <summary>
/// Holds the string names of the dialog's title, message and left, right and center buttons and
/// their text labels, so dialog objects can be looked up by name.
/// </summary>
public static class DialogObjectName
{
    public static string Title = "DialogTitle";
    public static string Message = "DialogMessage";
    public static string LeftButton = "DialogLeftButton";
    public static string LeftButtonText = "DialogLeftButtonText";
    public static string RightButton = "DialogRightButton";
    public static string RightButtonText = "DialogRightButtonText";
    public static string CenterButton = "DialogCenterButton";
    public static string CenterButtonText = "DialogCenterButtonText";
}
