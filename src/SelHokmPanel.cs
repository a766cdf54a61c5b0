/*
 * Each frame copies HokmGame.ShowHokmSelectPanel into Panel's visibility and shows NarasPanel only
 * for WithNaras, so HideHokmSelect lasts only until the next Update while the flag is set.
 */
using Code;
using TelviTo.Models.NetworkModels.Enums;
using UnityEngine;
using UnityEngine.UI;

public class SelHokmPanel : MonoBehaviour
{

    public GameObject Panel;
    public GameObject NarasPanel;
    public void HideHokmSelect()
    {
        Panel.SetActive(false);
    }


    void Update()
    {
        if (HokmGame.ShowHokmSelectPanel)
        {
            Panel.SetActive(true);
            NarasPanel.SetActive(HokmGame.HokmType == HokmType.WithNaras);

        }
        else
        {
            Panel.SetActive(false);

        }


    }
}
