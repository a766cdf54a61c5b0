/*
 * Gives every object tagged "ColorButton", including inactive ones, one shared color scheme when
 * this component wakes. Each found object gets a white Image and the same ColorBlock on its
 * Button, Dropdown or Toggle. Its RtlText turns white, and a Slider gets a variant that keeps the
 * normal color when selected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UPersian.Components;

public class ButtonColorSetter : MonoBehaviour
{
    public static Color normalColor = new Color32(236, 185, 52, 255);
    public static Color highlightColor = new Color32(137, 109, 34, 255);
    public static Color disabledColor = new Color32(99, 86, 52, 255);
    public static Color labelColor = Color.white;

    private void Awake()
    {
        UpdateButtonProperties();
    }

    private List<GameObject> GetAllObjectsWithTag(string tagName)
    {
        // The true argument includes inactive objects. Every GameObject has a Transform, so each
        // call scans all loaded objects.
        return UnityEngine.Object
            .FindObjectsOfType<Transform>(true)
            .Where(trans => trans.CompareTag(tagName))
            .Select(trans => trans.gameObject)
            .ToList();
    }

    public void UpdateButtonProperties()
    {
        foreach (GameObject obj in GetAllObjectsWithTag("ColorButton"))
        {
            Image im = obj.GetComponent<Image>();
            if (im != null)
            {
                // A white base leaves the ColorBlock tint alone to decide the color that shows.
                im.color = Color.white;
            }

            // Pressed and selected share the disabled color. A multiplier of 1 applies the palette
            // colors unscaled.
            ColorBlock colBlock = new ColorBlock()
            {
                normalColor = normalColor,
                highlightedColor = highlightColor,
                selectedColor = disabledColor,
                pressedColor = disabledColor,
                disabledColor = disabledColor,
                colorMultiplier = 1
            };

            Button button = obj.GetComponent<Button>();
            if (button != null)
            {
                button.colors = colBlock;
            }

            Dropdown dropdown = obj.GetComponent<Dropdown>();
            if (dropdown != null)
            {
                dropdown.colors = colBlock;
            }

            Toggle toggle = obj.GetComponent<Toggle>();
            if (toggle != null)
            {
                toggle.colors = colBlock;
            }

            RtlText title = obj.GetComponent<RtlText>();
            if (title != null)
            {
                title.color = labelColor;
            }

            Slider s = obj.GetComponent<Slider>();
            if (s != null)
            {
                // ColorBlock is a struct and each iteration builds a new one, so this change
                // reaches only the slider.
                colBlock.selectedColor = normalColor;
                s.colors = colBlock;
            }
        }
    }
}
