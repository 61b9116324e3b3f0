using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script to be attached to any button needing to look like one of the popup buttons, allving for easy modificatuon in the inspector
/// </summary>
[RequireComponent(typeof(Button))]
public class CustomButton : MonoBehaviour
{
    [Header("BUTTON IMAGE")]
    [SerializeField] private Image buttonImage;               // button image to change the color of
    [SerializeField] private Color normalImageColor;        // "normal" color of the button (i.e., visible but ready to be pressed)
    [SerializeField] private Color highlightedImageColor;   // "highlighted" color of the button (i.e., the button doesn't do anything but tells which popup we are on)
    [Header("BUTTON TEXT")]
    [SerializeField] private TextMeshProUGUI buttonText;    // the button "label"
    [SerializeField] private Color normalTextColor;         // color of the button label when button is "normal"
    [SerializeField] private Color highlightedTextColor;    // color of the button label when button is "highlighted"
    [Header("BOOL")]
    public bool isSelected;                                 //boolean controlling the state of the button
    private Button thisButton;

    public bool disableOnSelect = true;                     //if any button is set to no longer be interactible when it is the one selected

    /// <summary>
    /// Get the button component on the button, if it's missing do nothing
    /// </summary>
    private void OnEnable()
    {
        // Fetched on every enable so the first ModifyButton call can also set interactable;
        // ModifyButton calls made before this skip the interactable part.
        thisButton = GetComponent<Button>();
        if(thisButton == null)
        {
            return;
        }
        // Reapplies the current state each time the button is shown, because parents toggling it
        // on can leave it looking stale.
        ModifyButton(isSelected, disableOnSelect);
    }

    /// <summary>
    /// Method to be called to change the apperance of the button when the button state changes (also the button may not be clicked twice)
    /// </summary>
    /// <param name="_isSelected">Bool controlling whether the button should read as selected or non-selected</param>
    /// <param name="_disableOnSelect">Bool controlling whether the button should be non-interactable after being selected or not</param>
    public void ModifyButton(bool _isSelected, bool _disableOnSelect = true)
    {
        isSelected = _isSelected;
        if (buttonImage)
        {
            buttonImage.color = _isSelected ? highlightedImageColor : normalImageColor;
        }
        if (buttonText)
        {
            buttonText.color = _isSelected ? highlightedTextColor : normalTextColor;
        }
        if (thisButton)
        {
            // Always made interactable first, so a previously selected button unlocks when it is
            // deselected.
            thisButton.interactable = true; 
            if (_isSelected && _disableOnSelect)
            {
                thisButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Method with no input that can be used on a real soon as the button is pressed, meaning any toggles dictated by code aren't overridden
    /// </summary>
    public void ModifyButtonOnPress()
    {
        // Highlights without disabling, so the button stays clickable and later code-driven
        // toggles can still change it.
        ModifyButton(true, false);
    }
}
