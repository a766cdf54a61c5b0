/// <summary>
/// Six named card modes, valued 0 through 5 in the order declared.
/// </summary>
public enum CardMode
{
    P1hand,
    P2hand,
    Deck,
    Stack,
    PS,
    MyHandPreview
}
