/// <summary>
/// Four dialog kinds, numbered 0 through 3 in the order declared.
/// </summary>
public enum Dialogs
{
    Quit,
    Resign,
    DC,
    Update
}
