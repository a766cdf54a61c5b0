/*
 * Sets this Image's sprite to the "l" + num entry of the "respack" pack whenever num changes,
 * starting from "l1".
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Game;

public class DiceSelector : MonoBehaviour
{
    public int num = 1;
    private int oldnum = 1;
    private void Start()
    {
        GetComponent<Image>().sprite = GameTools.FindSprite("respack", "l1");
    }
    private void Update()
    {
        if (this.oldnum == this.num)
        {
            return;
        }
        // Values outside 0 to 63 reset num to 0, so the next frame shows "l0".
        if (this.num < 0 || this.num > 63)
        {
            this.num = 0;
            return;
        }
        this.oldnum = this.num;
        GetComponent<Image>().sprite = GameTools.FindSprite("respack", "l" + this.num.ToString());

    }
}
