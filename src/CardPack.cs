using Assets.Code.Game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hand of cards: handstr holds the card codes joined by '-' ("BB" is a card's back, empty for no
/// card), and hand_draw lays out one child card for each code.
/// </summary>
public class CardPack : MonoBehaviour
{
    public string handstr = "";
    private string drawnHand;

    /// <summary>
    /// Most callers only set handstr, so the hand is drawn again whenever it has changed.
    /// </summary>
    private void Update()
    {
        if (handstr != drawnHand)
            hand_draw();
    }

    public void hand_draw()
    {
        drawnHand = handstr;
        for (var i = transform.childCount - 1; i >= 0; i--)
            Destroy(transform.GetChild(i).gameObject);

        if (string.IsNullOrEmpty(handstr))
            return;

        foreach (var code in handstr.Split('-'))
        {
            var card = new GameObject(code);
            card.AddComponent<Image>().sprite = GameTools.FindSP_cards(false, code);
            card.transform.SetParent(transform);
        }
    }
}
