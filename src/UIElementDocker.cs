/*
 * Moves this object once, in Start, so that its x and/or y sit on a screen edge or the screen
 * centre as seen by uiCamera, plus an offset. Each axis is resolved separately by projecting a
 * screen point at the near clip plane into world space. Choosing None keeps that axis's current
 * world value. The sum is truncated to whole units, and the object's z is kept.
 */
using UnityEngine;

/// <summary>
/// Simple script to allow users to dock UI element to one of the screen edges. 
/// Defaults to Unity's anchors positions
/// </summary>
[ExecuteInEditMode]
public class UIElementDocker : MonoBehaviour
{
    private Vector3 originalPosition;
    private Vector3 elementStartPosition;
    /// <summary>
    /// Result of the latest screen-to-world projection; each switch case uses only its x or its y.
    /// </summary>
    private Vector3 modifierVector;

    public enum DOCK_POSITION_V {None, Top, Bottom, Middle}
    public enum DOCK_POSITION_H {None, Left, Right, Middle}
    
    public Camera uiCamera;
    public Vector2 elementPositionOffset;

    public DOCK_POSITION_V dockVertical;
    public DOCK_POSITION_H dockHorizontal;
    
    // Start is called before the first frame update
    void Start()
    {
        originalPosition = this.transform.position;

        // A screen x of 0, the full width or half the width becomes a world x; the projected y is
        // ignored here.
        switch (dockHorizontal)
        {
            case DOCK_POSITION_H.Left:
                modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, 0, uiCamera.nearClipPlane));
                originalPosition = new Vector3(modifierVector.x, originalPosition.y, originalPosition.z);
                break;
            case DOCK_POSITION_H.Right:
                modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, uiCamera.nearClipPlane));
                originalPosition = new Vector3(modifierVector.x, originalPosition.y, originalPosition.z);
                break;
            case DOCK_POSITION_H.Middle:
                modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, 0, uiCamera.nearClipPlane));
                originalPosition = new Vector3(modifierVector.x, originalPosition.y, originalPosition.z);
                break;
        }
        
        
        // Does the same for y, using 0, Screen.height or half of it, and keeps the x chosen above.
        switch (dockVertical)
        {
            case DOCK_POSITION_V.Top: 
                modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, Screen.height, uiCamera.nearClipPlane));
                originalPosition = new Vector3(originalPosition.x,
                    modifierVector.y,
                    originalPosition.z);
                break;
            case DOCK_POSITION_V.Bottom: 
                modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, 0, uiCamera.nearClipPlane));
                originalPosition = new Vector3(originalPosition.x,
                    modifierVector.y,
                    originalPosition.z);
                break;
            case DOCK_POSITION_V.Middle: 
                modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, Screen.height * 0.5f, uiCamera.nearClipPlane));
                originalPosition = new Vector3(originalPosition.x,
                    modifierVector.y,
                    originalPosition.z);
                break;
        }

        // The int casts truncate toward zero, so -8.4 becomes -8 and 3.7 becomes 3; the element
        // can land up to one unit short of the edge, toward world zero.
        originalPosition = new Vector3(
            (int) (originalPosition.x + elementPositionOffset.x),
            (int) (originalPosition.y + elementPositionOffset.y),
            this.transform.position.z);
        this.transform.position = originalPosition;
    }
}
