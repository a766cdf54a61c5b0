/*
 * Turns a button into a dialog trigger: while the object is enabled, a click opens the quit,
 * resign or update dialog chosen by the Dialog field, through helpers inherited from
 * GameMonoBehaviour.
 */
using System;
using Code.UI;
using TelviTo.Models.NetworkModels.Enums;
using UnityEngine;
using UnityEngine.UI;

public class DialogTools : GameMonoBehaviour
{
    public Dialogs Dialog;

    private void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(delegate
        {
            switch (Dialog)
            {
                case Dialogs.Quit:
                    ShowQuitDialog();
                    break;
                case Dialogs.Resign:
                    ShowResignDialog();
                    break;
                case Dialogs.Update:
                    ShowUpdateDialog("آیا میخواهید آپدیت کنید؟");
                    break;
                case Dialogs.DC:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });
    }


    private void OnDisable()
    {
        // Removes every listener on the Button, including any added elsewhere, so re-enabling
        // leaves only the handler from OnEnable.
        GetComponent<Button>().onClick.RemoveAllListeners();
    }

}
