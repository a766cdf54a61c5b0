/*
 * Drives a turn timer's canvas, two fill images and a number, for either the local player or the
 * opponent. Update shows it only during that side's turn and Calc fills it in. The green phase
 * runs first with the red ring full; once green time runs out, the red ring counts down.
 */
using Code;
using TelviTo.Models.NetworkModels.Enums;
using UnityEngine;
using UnityEngine.UI;

public class TimerCode : MonoBehaviour
{
    public bool IsMy = true;
    public Image RedC;
    public Image GreenC;
    public Text Num;

    private void Calc(Role role)
    {
        var green = GameBase.GreenCircleRemainTime;
        var red = GameBase.RedCircleRemainTime(role);

        // When both times are zero or less, returns without touching the canvas, which keeps
        // whatever state it had.
        if (green > 0 || red > 0)
            gameObject.GetComponent<Canvas>().enabled = true;
        else
            return;

        if (green > 0)
        {
            RedC.GetComponent<Image>().fillAmount = 1;
            GreenC.GetComponent<Image>().fillAmount = GameBase.GreenCircle;
        }
        else
        if (red > 0)
        {
            GreenC.GetComponent<Image>().fillAmount = 0;
            RedC.GetComponent<Image>().fillAmount = GameBase.RedCircle(role);
        }

        if (green > 0)
        {
            // Integer division by 1000, so 4850 shows 4.
            Num.text = ((int)(green) / 1000).ToString();
            Num.color = new Color32(01, 0x47, 0x00, 0xff);
        }
        else if (red > 0)
        {
            Num.text = ((int)(red) / 1000).ToString();
            Num.color = Color.red;
        }
        else
            gameObject.GetComponent<Canvas>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameBase.MyRole != Role.None)
        {
            if (IsMy == true)
            {
                if (GameBase.Turn == GameBase.MyRole)
                    Calc(GameBase.MyRole);
                else
                    gameObject.GetComponent<Canvas>().enabled = false;
            }
            else
            {
                // The opponent instance shows the opposite role's red time during turns that are
                // not the local player's.
                if (GameBase.Turn != GameBase.MyRole)
                    Calc(GameBase.MyRole.Opposite());
                else
                    gameObject.GetComponent<Canvas>().enabled = false;

            }

        }
    }
}
