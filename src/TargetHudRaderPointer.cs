/*
 * Places one marker on a UI canvas for a single damage_system_script target. Each frame the marker
 * shows only while the target lies within detectionAngle degrees of the main camera's forward
 * direction. While shown, it follows the target's damage point, converted to canvas-local
 * coordinates. center_hud_script creates these markers and fills in target, uiCamera,
 * canvasTransform and detectionAngle before their Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetHudRaderPointer : MonoBehaviour
{

    public damage_system_script target;
    public Camera mainCamera;
    public Camera uiCamera;
    public RectTransform canvasTransform;
    public float detectionAngle;

    private Image image;
    private Animator animator;
    private int resetHash;

    void Start ()
    {
        if (mainCamera == null)
            mainCamera = Camera.main;

        image = GetComponent<Image>();
        animator = GetComponent<Animator>();
        resetHash = Animator.StringToHash("reset");
        SetVisible(false);
    }

    void Update()
    {
        if (isVisible)
        {
            SetVisible(true);
            transform.localPosition = screenPos();
        }
        else
        {
            SetVisible(false);
        }
    }

    void SetVisible(bool enable)
    {
        // Acting only on a change means the reset trigger fires once per hidden-to-visible switch,
        // so the animation restarts from its beginning instead of being retriggered every frame.
        if (enable != image.enabled)
        {
            image.enabled = enable;
            animator.enabled = enable;
            if (enable)
                animator.SetTrigger(resetHash);
        }
    }

    bool isVisible
    {
        // Check target visibility
        get 
        {
            if (target == null)
                return false ;

            // Check within view angle
            Vector3 targetDir = target.transform.position - mainCamera.transform.position;
            float angle = Vector3.Angle(mainCamera.transform.forward, targetDir);
            // Vector3.Angle is unsigned, from 0 to 180. With detectionAngle 30, a target 31
            // degrees off axis is hidden. Targets behind the camera are past 90 degrees, so they
            // stay hidden whenever detectionAngle is below 90.
            if (angle > detectionAngle)
                return false;

            return true;
        }
    }

    Vector2 screenPos()
    {
        var screenPos = mainCamera.WorldToScreenPoint(target.damagePoint);

        Vector2 pos;

        // The screen point is mapped into canvasTransform's local space through uiCamera, and that
        // result becomes the marker's localPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle
            (canvasTransform,
              screenPos,
               uiCamera,
                out pos);

        return pos;
    }

}
