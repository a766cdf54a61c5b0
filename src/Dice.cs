/*
 * Each frame, this die sprite shows one face of the current turn's dice, read from the shared
 * BackGammon.gameLogic state, when its isMy flag matches whether the local color is on turn.
 */
using System.Linq;
using UnityEngine;

public class Dice : MonoBehaviour
{
    SpriteRenderer sr;
    public Sprite num1, num2, num3, num4, num5, num6;
    public bool isMy = false;
    public int num = 1;
    Renderer rend;
    void Start()
    {
    }
    void Update()
    {
        sr = GetComponent<SpriteRenderer>();

        if (isMy == (BackGammon.MyColor == BackGammon.gameLogic.TurnColor))
        {
            // Used values are negated and placed after the available ones, so the sign alone marks
            // a face as spent; for example Availables [3] and Used [5] give faces [3, -5].
            var usageList = BackGammon.gameLogic.Dice.Used.Select(i => i * -1).ToList();

            var faces = BackGammon.gameLogic.Dice.Availables.Select(p => (int)p).Concat(usageList).ToList();
            int face = 0;
            // num is a zero-based index into that list, so num 1 in the example yields -5, which
            // is face 5 and unavailable; an index past the end leaves face 0.
            if (num < faces.Count)
                face = faces[num];

            bool isAvailable = true;
            if (face < 0)
            {
                isAvailable = false;

                face *= -1;
            }
            sr.sortingOrder = 1;
            switch (face)
            {
                case 1:
                    sr.sprite = num1;
                    break;
                case 2:
                    sr.sprite = num2;
                    break;
                case 3:
                    sr.sprite = num3;
                    break;
                case 4:
                    sr.sprite = num4;
                    break;
                case 5:
                    sr.sprite = num5;
                    break;
                case 6:
                    sr.sprite = num6;
                    break;
                default:
                    // Any face outside 1 to 6, including that 0, drops the sprite to sorting order
                    // -1 instead of 1.
                    sr.sortingOrder = -1;
                    break;
            }
            if (!isAvailable)
            {
                sr.material.color = Color.white;
                Color newAlpha = sr.material.color;
                newAlpha.a = .7f; //adjust alpha here from 0 to 1
                sr.color = Color.yellow;
                sr.material.color = newAlpha;
            }
            else
            {
                sr.material.color = Color.white;
                sr.color = Color.white;
            }
        }
        else
        {
            sr.sortingOrder = -1;
        }
    }
}
