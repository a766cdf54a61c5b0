/*
 * Shows this Image only while a Hakem role is set, and only on the indicator whose IsMe matches
 * whether that role is the local player's.
 */
using Code;
using UnityEngine.UI;
using UnityEngine;
using TelviTo.Models.NetworkModels.Enums;

public class HakemIndicator : MonoBehaviour
{
    public bool IsMe = true;

    void Update()
    {
        bool isMyHakem = HokmGame.Hakem == GameBase.MyRole;

        if (HokmGame.Hakem == Role.None)
        {
            GetComponent<Image>().enabled = false;
            return;
        }

        // Toggle the indicator based on who the Hakem is
        GetComponent<Image>().enabled = isMyHakem ? IsMe : !IsMe;
    }
}
