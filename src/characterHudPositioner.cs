/*
 * Keeps a name label above a target on a UI canvas. screenPos starts from the character's
 * upperPosition when there is one. It bends points far outside the view back toward it, converts
 * the result to canvas space, lifts the label and clamps it so the whole text stays on the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class characterHudPositioner : MonoBehaviour {
    public Transform target;
    public string displayName;

    public Camera mainCamera;
    public Camera uiCamera;
    public RectTransform canvasTransform;

    public Text nameText;

    character_controller_script character;

    void Start () {
        if (mainCamera == null)
            mainCamera = Camera.main;
        if (target != null) {
            character = target.GetComponent<character_controller_script>();
        }
        nameText.text = displayName;
    }

    void Update () {
        if (target != null)
            transform.localPosition = screenPos();
   }

    public Vector2 screenPos () {
        var worldPos = target.position;
        if (character)
            worldPos = character.upperPosition;
        var viewportPos = worldPos - mainCamera.transform.position;
        bool isRight = Vector3.Dot(mainCamera.transform.right, viewportPos) > 0;
        var angle = Vector3.Angle(mainCamera.transform.forward, viewportPos);
        var cross = Vector3.Cross(mainCamera.transform.forward, viewportPos);
        if (!isRight) cross = -cross;
        // A direction more than fieldOfView degrees off the camera's forward is rotated back to
        // exactly that angle on either side. For example, 100 degrees with a field of view of 60
        // is turned 40 degrees toward forward.
        if (angle > mainCamera.fieldOfView) {
            viewportPos = Quaternion.AngleAxis((angle - mainCamera.fieldOfView) * (!isRight ? 1 : -1), cross) * viewportPos;
            worldPos = mainCamera.transform.position + viewportPos;
        }

        worldPos = mainCamera.WorldToScreenPoint(worldPos);
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasTransform, worldPos, uiCamera, out localPos);

        localPos.y += 32.0f;

        var canvasSizeHalf = canvasTransform.sizeDelta.x / 2.0f;
        var canvasSizeHalfY = canvasTransform.sizeDelta.y / 2.0f;

        var nameSizeHalf = nameText.rectTransform.rect.size.x / 2.0f;
        var nameYSizeHalf = nameText.rectTransform.rect.size.y / 2.0f;

        // Clamps using half sizes. On a 1920-wide canvas with a 200-wide name, x = -900 would put
        // the left edge at -1000, past -960, so x becomes -860.
        if (localPos.x - nameSizeHalf < -canvasSizeHalf) {
            localPos.x = nameSizeHalf - canvasSizeHalf;
        }
        if (localPos.y - nameYSizeHalf < -canvasSizeHalfY) {
            localPos.y = nameYSizeHalf - canvasSizeHalfY;
        }

        if (localPos.x + nameSizeHalf > canvasSizeHalf) {
            localPos.x = -nameSizeHalf + canvasSizeHalf;
        }
        if (localPos.y + nameYSizeHalf > canvasSizeHalfY) {
            localPos.y = -nameYSizeHalf + canvasSizeHalfY;
        }

        return localPos;
    }
}
