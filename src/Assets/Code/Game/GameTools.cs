/*
 * Static helpers for scene code: finding sprites by name inside sprite resources, showing a
 * message prefab, and coroutines that slide a GameObject to a point. MoveOverSpeed turns a speed
 * into a duration and delegates to MoveOverSeconds. It uses the shared isMoving map so that one
 * object is driven by only one MoveOverSpeed at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Game
{
    public class GameTools : MonoBehaviour
    {
        /// <summary>
        /// Per-object flag set while MoveOverSpeed is running for that object. A second call that
        /// arrives meanwhile ends at once instead of fighting over the position.
        /// </summary>
        private static Dictionary<GameObject, bool> isMoving = new Dictionary<GameObject, bool>();
        /// <summary>
        /// Searches the sheets cards-0, cards-1 and cards-2 in that order. It returns the first
        /// sprite named "CardsLow-" + code when isLow is true, or "Cards-" + code otherwise, and
        /// returns null when no sheet has it. Each call loads the sheets again.
        /// </summary>
        public static Sprite FindSP_cards(bool isLow, string code)
        {
            if (isLow)
            {
                foreach (var item in Resources.LoadAll<Sprite>("cards-0"))
                {
                    if (item.name == "CardsLow-" + code)
                    {
                        return item;
                    }
                }
                foreach (var item in Resources.LoadAll<Sprite>("cards-1"))
                {
                    if (item.name == "CardsLow-" + code)
                    {
                        return item;
                    }
                }
                return Resources.LoadAll<Sprite>("cards-2").FirstOrDefault(item => item.name == "CardsLow-" + code);

            }
            else
            {
                foreach (var item in Resources.LoadAll<Sprite>("cards-0"))
                {
                    if (item.name == "Cards-" + code)
                    {
                        return item;
                    }
                }
                foreach (var item in Resources.LoadAll<Sprite>("cards-1"))
                {
                    if (item.name == "Cards-" + code)
                    {
                        return item;
                    }
                }
                return Resources.LoadAll<Sprite>("cards-2").FirstOrDefault(item => item.name == "Cards-" + code);
            }
        }

        /// <summary>
        /// Returns the first sprite at path whose name matches, or null from FirstOrDefault.
        /// </summary>
        public static Sprite FindSprite(string path, string name)
        {
            return Resources.LoadAll<Sprite>(path).FirstOrDefault(item => item.name == name);
        }

        public static void AdminMsg(string input, string backlink = "")
        {
            GameObject adminMsg = (GameObject)Instantiate(Resources.Load("Prefab/AdminMSG"));
            // SendMessage calls the AdminMsg_show method on the new object's components, passing
            // the text and backlink together as one string array.
            adminMsg.SendMessage("AdminMsg_show", new string[] { input, backlink });

        }


        /// <summary>
        /// Duration is distance divided by speed, so 6 units at speed 3 take 2 seconds. The busy
        /// check runs before the first yield, so it happens as soon as the coroutine starts.
        /// </summary>
        public static IEnumerator MoveOverSpeed(GameObject objectToMove, Vector3 end, float speed)
        {
            if (isMoving.TryGetValue(objectToMove, out var isMovingObject) && isMovingObject)
            {
                yield break;
            }

            isMoving[objectToMove] = true;

            float distance = Vector3.Distance(objectToMove.transform.position, end);
            float time = distance / speed;

            yield return MoveOverSeconds(objectToMove, end, time);

            isMoving[objectToMove] = false;
        }

        /// <summary>
        /// Each frame the object is placed at the fraction elapsed/seconds of the straight path
        /// from its starting point. After the loop it snaps exactly to end, which also happens at
        /// once when seconds is zero or less.
        /// </summary>
        public static IEnumerator MoveOverSeconds(GameObject objectToMove, Vector3 end, float seconds)
        {
            float elapsedTime = 0;
            Vector3 startingPos = objectToMove.transform.position;

            while (elapsedTime < seconds)
            {
                objectToMove.transform.position = Vector3.Lerp(startingPos, end, (elapsedTime / seconds));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();

            }
            objectToMove.transform.position = end;
        }
    }

}
