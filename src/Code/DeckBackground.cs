/*
 * Tints the attached Image from two static flags shared by every instance. State turns the tint
 * on, and IsOver, set by mouse enter and exit, switches the enabled tint from translucent red to
 * translucent black.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Code
{
    public class DeckBackground : MonoBehaviour
    {
        public static bool State;
        public static bool IsOver;

        private Image backgroundImage;
        private Color32 currentColor;

        void Awake()
        {
            backgroundImage = GetComponent<Image>();
        }

        void Update()
        {
            var preferedColor = CalculateColor();

            // The color is reassigned only when the computed value changes, so the Image is not
            // touched every frame.
            if (preferedColor.Equals(currentColor))
            {
                return;
            }

            currentColor = preferedColor;
            backgroundImage.color = currentColor;
        }

        void OnMouseEnter()
        {
            IsOver = true;
        }

        void OnMouseExit()
        {
            IsOver = false;
        }

        /// <summary>
        /// When State is false the alpha is 0, fully transparent, whatever IsOver holds.
        /// </summary>
        private static Color32 CalculateColor()
        {
            if (State)
            {
                if (IsOver)
                {
                    return new Color32(0, 0, 0, 100);
                }
                else
                {
                    return new Color32(255, 53, 39, 100);
                }
            }
            else
            {
                return new Color32(255, 53, 39, 0);
            }
        }
    }
}
