/*
 * Refresh button for search results. A click sends a Refresh request with an empty payload, then
 * disables the button under a done label for two seconds before restoring it.
 */
using System.Collections;
using LiteNetLib.Utils;
using TelviTo.Models.NetworkModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UPersian.Components;

public class UpdateSearchResultsButton : MonoBehaviour
{
    public Button button;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
    }

    /// <summary>
    /// The button stays non-interactable while the coroutine runs, so clicks cannot stack requests
    /// or timers.
    /// </summary>
    private void TaskOnClick()
    {
        var writer = new NetDataWriter();
        Network.Instance.SendMessage(MessageTag.Refresh, writer);

        StartCoroutine(ChangeButtonState());
    }

    private void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(TaskOnClick);
        // A disable stops ChangeButtonState midway, so a refresh cut short is given its end here.
        if (button != null && !button.interactable)
        {
            button.GetComponentInChildren<RtlText>().text = "بروزرسانی";
            button.interactable = true;
        }
    }

    private IEnumerator ChangeButtonState()
    {
        button.GetComponentInChildren<RtlText>().text = "بروزرسانی انجام شد";
        button.interactable = false;
        yield return new WaitForSeconds(2f);
        button.GetComponentInChildren<RtlText>().text = "بروزرسانی";
        button.interactable = true;
    }


    private void OnDisable()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
