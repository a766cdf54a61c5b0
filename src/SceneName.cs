/*
 * Makes a button load the scene named after its Goto room. The static GotoScene overloads do
 * nothing when that scene is already active and otherwise hand the name to the SceneLoader
 * component.
 */
using TelviTo.Models.NetworkModels.Enums;

#region

using Code.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#endregion

public class SceneName : GameMonoBehaviour
{
    public RoomName Goto;
    private void OnEnable()
    {
        GetComponent<Button>().onClick.AddListener(delegate
        {
            GotoScene(Goto.ToString());
        });
    }

    private void OnDisable()
    {
        // Clears all of the Button's listeners, including any added elsewhere.
        GetComponent<Button>().onClick.RemoveAllListeners();
    }

    public static void GotoScene(string sceneName)
    {   
        if (SceneManager.GetActiveScene().name == sceneName) return;

        FindComponent<SceneLoader>("SceneLoader").LoadScene(sceneName);
    }
    public static void GotoScene(RoomName name)
    {
        if (SceneManager.GetActiveScene().name == name.ToString()) return;
        
        FindComponent<SceneLoader>("SceneLoader").LoadScene(name.ToString());
    }
}
