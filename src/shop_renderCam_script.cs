/*
 * Handles drags on the shop preview. One touch turns the camera root about Y, and two touches
 * pinch-zoom the render camera's field of view, held between 40 and 80.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class shop_renderCam_script : MonoBehaviour, IDragHandler {

    public GameObject rootCam;
    public Camera renderCam;

    public float zoomCamRange = 0.1f;

    public void OnDrag(PointerEventData data){
        // Drag events come from the EventSystem, but the touch count is read from Input. With zero
        // or more than two touches, nothing happens.
        if(Input.touchCount == 1){
            rootCam.transform.localEulerAngles += (Vector3.up * data.delta.x);
        }
        else if(Input.touchCount == 2){
            var touchZero = Input.GetTouch(0);
            var touchOne = Input.GetTouch(1);

            var touchZeroPrev = touchZero.position - touchZero.deltaPosition;
            var touchOnePrev = touchOne.position - touchOne.deltaPosition;

            var prevMagnitde = (touchZeroPrev - touchOnePrev).magnitude;
            var currnetMagnitde = (touchZero.position - touchOne.position).magnitude;

            // This is the previous finger distance minus the current one, so spreading the fingers
            // lowers the field of view and zooms in. For example, 200 to 250 gives -50, which is
            // -5 degrees at the 0.1 default.
            var diff = prevMagnitde - currnetMagnitde;

            renderCam.fieldOfView += (diff*zoomCamRange);

            // The result is clamped to the range 40 to 80 after each change.
            if(renderCam.fieldOfView < 40){
                renderCam.fieldOfView = 40;
            }

            else if(renderCam.fieldOfView > 80){
                renderCam.fieldOfView = 80;
            }
        }
    }
}
