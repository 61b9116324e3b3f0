using UnityEngine;

/// <summary>
/// Script to be used by any component needing to be scaled to the correct devices screen size
/// </summary>
public class ObjectToScreenSizeModifier : MonoBehaviour
{
    [SerializeField]
    public Camera uiCamera;                 //the camera rendering the UI
    [SerializeField]
    public Vector2 bleed;                   //the scalar bloom, based on portrait x by landscape y

    [SerializeField]
    public ObjectToResize objectToResize = ObjectToResize.transform;    //determines which component type to scale
    /// <summary>
    /// the emun restricting the size things are modified by
    /// </summary>
    public enum ObjectToResize
    {
        transform, rectTransform
    }

    /// <summary>
    /// size modification code, with as few variables as possible, alterered by the two bleed inputs
    /// </summary>
    void Start()
    {
        //the orthographic camera size provides the height of the component
        float height = Mathf.RoundToInt(uiCamera.orthographicSize * 2f + bleed.y);
        //the width = the heidght * screen ratio, adjusted by the second bleed input
        float width = Mathf.RoundToInt(height * ((float)Screen.width / Screen.height) + (bleed.x));

        //the 2 if statements determine the scaling to be done to the scene transform or the canvas recttransform component
        if (objectToResize == ObjectToResize.transform)
        {
            // Z is kept thin at 0.1 so a scaled quad or plane does not gain depth.
            transform.localScale = new Vector3(width, height, .1f);
        }
        else if (objectToResize == ObjectToResize.rectTransform)
        {
            // Assumes a RectTransform exists when this option is chosen; only sizeDelta changes,
            // so anchors should not stretch.
            GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        }
    }
}
