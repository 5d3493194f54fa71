using UnityEngine;

public class CanvasCameraSelector : MonoBehaviour
{
    /// <summary>
    /// If we can't get a camera reference when this
    /// Canvas wakes up, this string is the name of the camera
    /// we will look for to set as our renderCamera in case
    /// we use the CanvasRenderMode.ScreenSpaceCamera
    /// </summary>
    public string targetCameraName = "UICamera";

    // Use this for initialization
    void Start()
    {
        //Get a list of all the cams in the scene at this point in time
        var cams = Camera.allCameras;

        //Verify we have a Canvas available to operate on
        Canvas canvas = GetComponent<Canvas>();
        // Without a Canvas component nothing changes.
        if (canvas)
        {
            //Loop on all cams
            for (int i = 0; i < cams.Length; i++)
            {
                //Check the name of this camera, if it matches the camera set in the inspector
                if (cams[i].name == targetCameraName)
                {
                    //Change the renderer of the Canvas
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;

                    //Set the Canvas UI to render on this camera
                    canvas.worldCamera = cams[i];
                }
            }
        }
    }
}
