/*
 * Base class for game screens, with helpers that find scene objects by name, read command-line
 * values and build dialogs from the Prefab/Dialog resource. ConfigureDialog sets the title, the
 * message and an optional centre close button. Callers then wire the left and right buttons
 * through ConfigureDialogButton, which replaces their runtime click listeners. Two coroutines
 * drive timed panels. The ready panel counts down and sends ReadyToPlay. The reconnect dialog
 * resends the reconnect token each second until StopReconnectProcess ends it or it gives up and
 * loads the connect scene.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Code.Game;
using TelviTo.Models.NetworkModels;
using TelviTo.Models.NetworkModels.Enums;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;
using Object = UnityEngine.Object;

namespace Code.UI
{
    public class GameMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Handle of the running reconnect dialog coroutine, set by ShowReconnectDialog and cleared
        /// by StopReconnectProcess.
        /// </summary>
        private Coroutine reconnectCoroutine;

        protected static void ShowHideObject(string objectName, bool active)
        {
            // Passing true includes inactive objects, so hidden panels can be found and shown; the
            // first object with a matching name is used, and no match does nothing.
            FindObjectsOfType<GameObject>(true).FirstOrDefault(f => f.name == objectName)?.SetActive(active);
        }

        protected static T FindComponent<T>(string name) where T : Object
        {
            // GameObject.Find only returns active objects, so callers activate an object through
            // ShowHideObject before looking up its components.
            var gameObject = GameObject.Find(name);
            if (gameObject == null)
            {
                Debug.Log($"GameObject with name {name} not found.");
                return null;
            }

            var component = gameObject.GetComponent<T>();
            if (component == null)
            {
                Debug.Log($"Component of type {typeof(T)} not found on GameObject with name {name}.");
            }

            return component;
        }

        protected static string GetArgument(string argName)
        {
            var commandLineArgs = Environment.GetCommandLineArgs();
            // The loop stops one short of the end so i + 1 stays in range; for the arguments
            // "-port 9050", GetArgument("-port") returns "9050", while a name given as the last
            // argument returns null.
            for (int i = 0; i < commandLineArgs.Length - 1; i++)
            {
                if (commandLineArgs[i] == argName)
                {
                    return commandLineArgs[i + 1];
                }
            }
            return null;
        }

        private static GameObject ConfigureDialog(string title, string message, string centerButtonText = null)
        {
            var dialogObject = Instantiate(Resources.Load("Prefab/Dialog")) as GameObject;
            // Title and message are found by name in the whole scene, not inside dialogObject.
            FindComponent<Text>(DialogObjectName.Title).text = title;
            FindComponent<Text>(DialogObjectName.Message).text = message;
            if (centerButtonText != null)
            {
                ShowHideObject(DialogObjectName.CenterButton, true);
                // The centre button only closes this dialog.
                ConfigureDialogButton(DialogObjectName.CenterButton, centerButtonText, () => Destroy(dialogObject));
            }
            else
            {
                ShowHideObject(DialogObjectName.CenterButton, false);
            }
            return dialogObject;
        }

        protected static void ShowMessageDialog(string message)
        {
            ConfigureDialog("پیام", message, "باشه");
        }

        protected static void ShowQuitDialog()
        {
            ShowHideObject("MainMenu", false);
            var dialog = ConfigureDialog("خروج", "آیا میخواهید از بازی خارج شوید؟");
            // Yes quits the application; the dialog is not destroyed first.
            ConfigureDialogButton(DialogObjectName.LeftButton, "بله", Application.Quit);
            ConfigureDialogButton(DialogObjectName.RightButton, "خیر", () => Destroy(dialog));
        }

        protected void ShowImReadyDialog()
        {
            StartCoroutine(ReadyDialogCoroutine());
        }

        protected void ShowEndGameDialog(string message, string reason)
        {
            ShowHideObject("EndGameResultPanel", true);
            FindComponent<RtlText>("EndGameResultText").text = message;
            FindComponent<RtlText>("EndGameResultReason").text = reason;
        }

        private IEnumerator ReadyDialogCoroutine()
        {
            ShowHideObject("InGameReadyPanel", true);
            // Waits one frame after showing the panel before its text is looked up.
            yield return null;
            var inGameReadyText = FindComponent<RtlText>("InGameReadyText");
            // The counter shows 3, 2, 1 at one-second steps, so ReadyToPlay is sent about
            // three seconds after the panel appears.
            for (var i = 3; i > 0; i--)
            {
                inGameReadyText.text = $"شروع بازی در {i} ثانیه";
                yield return new WaitForSeconds(1);
            }

            inGameReadyText.text = "منتظر بازیکن دیگر...";
            Network.Instance.SendMessage(MessageTag.ReadyToPlay);
            // After ReadyToPlay is sent, the panel stays three more seconds and is then hidden,
            // whatever the reply.
            for (var i = 3; i > 0; i--)
            {
                yield return new WaitForSeconds(1);
            }
            ShowHideObject("InGameReadyPanel", false);
        }

        protected void ShowReconnectDialog()
        {
            reconnectCoroutine = StartCoroutine(ReconnectDialogCoroutine());
        }

        private IEnumerator ReconnectDialogCoroutine()
        {
            ShowHideObject("ReconnectDialog", true);
            yield return null;

            SendReconnectRequest();
            var reconnectText = FindComponent<RtlText>("ReconnectDialogCounter");

            // Three rounds of three seconds send one request per second, so with the first request
            // that is ten requests over about nine seconds before giving up.
            for (var retry = 0; retry < 3; retry++)
            {
                for (var second = 3; second > 0; second--)
                {
                    if (reconnectText != null)
                    {
                        reconnectText.text = $"اتصال مجدد در {second} ثانیه";
                    }
                    yield return new WaitForSeconds(1);
                    // Each request carries the same GameBase.ReconnectToken.
                    SendReconnectRequest();
                }
            }

            ShowHideObject("ReconnectDialog", false);
            SceneName.GotoScene(RoomName.Connect);
        }

        protected void StopReconnectProcess()
        {
            if (reconnectCoroutine != null)
            {
                StopCoroutine(reconnectCoroutine);
                reconnectCoroutine = null;
                // The dialog is hidden only when a reconnect coroutine was running.
                ShowHideObject("ReconnectDialog", false);
            }
        }

        private static void SendReconnectRequest()
        {
            NetDataWriter writer = new NetDataWriter();
            writer.Put(GameBase.ReconnectToken);
            Network.Instance.SendMessage(MessageTag.Reconnect, writer);
        }

        protected static void ShowResignDialog()
        {
            ShowHideObject("MainMenu", false);
            var dialog = ConfigureDialog("اعلام باخت", "آیا مطمئن هستید؟");
            ConfigureDialogButton(DialogObjectName.LeftButton, "بله", () =>
            {
                Network.Instance.SendMessage(MessageTag.ResignGame);
                Destroy(dialog);
            });
            ConfigureDialogButton(DialogObjectName.RightButton, "خیر", () => Destroy(dialog));
        }

        protected static void ShowUpdateDialog(string message)
        {
            var dialog = ConfigureDialog("آپدیت", message);
            // Yes opens the update link and leaves the dialog open.
            ConfigureDialogButton(DialogObjectName.LeftButton, "بله", () => Application.OpenURL(GameBase.UpdateLink));
            ConfigureDialogButton(DialogObjectName.RightButton, "خیر", () => Destroy(dialog));
        }

        protected static void ShowAreYouSureDialog(string title, string message, Action onYesAction)
        {
            ShowHideObject("MainMenu", false);
            var dialog = ConfigureDialog(title, message);
            ConfigureDialogButton(DialogObjectName.LeftButton, "بله", () =>
            {
                // The caller's action runs before the dialog is destroyed.
                onYesAction();
                Destroy(dialog);
            });
            // No refreshes game parameters through GameBase.UpdateParameters before closing.
            ConfigureDialogButton(DialogObjectName.RightButton, "خیر", () =>
            {
                GameBase.UpdateParameters();
                Destroy(dialog);
            });
        }

        private static void ConfigureDialogButton(string buttonName, string buttonText, Action onClickAction = null)
        {
            ShowHideObject(buttonName, true);
            FindComponent<Text>(buttonName + "Text").text = buttonText;
            var button = FindComponent<Button>(buttonName);
            // Clearing runtime-added listeners keeps a reused button from running earlier actions;
            // listeners set in the inspector are not removed by this call.
            button.onClick.RemoveAllListeners();
            // With no action, the button is shown and labelled but gets no runtime listener.
            if (onClickAction != null)
            {
                button.onClick.AddListener(onClickAction.Invoke);
            }
        }
    }
}
