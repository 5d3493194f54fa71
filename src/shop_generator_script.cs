/*
 * Shows a mech part preview for the shop. Each activation instantiates mechPart, gives it its own
 * material with the preset colours and a blank logo, puts any Animator into its menu state and
 * places the cameras for the camFocus preset. OnClose destroys the instance and deactivates, so
 * mechPart and camFocus must be set before the next activation.
 */
using UnityEngine;
using System.Collections.Generic;

public class shop_generator_script : MonoBehaviour {

    public GameObject shopCamRoot;
    public GameObject shopCamBase;

    public AnimatorOverrideController mechAnimator;

    [HideInInspector]
    public GameObject mechPart;
    [HideInInspector]
    public Material mechMat;

    [HideInInspector]
    GameObject instancePart;

    [HideInInspector]
    public int camFocus;
    
    public List<Vector2> rootOffset;
    public List<Color> materialColor;
    public Texture emptyLogo;

    /// <summary>
    /// Starts hidden, so the preview is built only when it is enabled.
    /// </summary>
    void Awake(){
        if(this.gameObject.activeSelf){
            this.gameObject.SetActive(false);
        }
    }

    void OnEnable(){
        instancePart = Instantiate(mechPart, this.transform);
        // The copied material is assigned to the instance's first child renderer, so colour
        // changes below stay on this preview.
        mechMat = new Material(instancePart.GetComponentInChildren<Renderer>().material.shader);
        mechMat.CopyPropertiesFromMaterial(instancePart.GetComponentInChildren<Renderer>().material);
        instancePart.GetComponentInChildren<Renderer>().material = mechMat;

        // materialColor needs at least six entries, with indices 0 to 4 for the numbered colours
        // and 5 for the emissive colour.
        mechMat.SetColor("_Color01", materialColor[0]);
        mechMat.SetColor("_Color02", materialColor[1]);
        mechMat.SetColor("_Color03", materialColor[2]);
        mechMat.SetColor("_Color04", materialColor[3]);
        mechMat.SetColor("_Color05", materialColor[4]);
        mechMat.SetColor("Color Emissive", materialColor[5]);
        
        mechMat.SetTexture("_LogoMap", emptyLogo);

        // Only a part with an Animator on its root gets the override controller and the Menu_State
        // flag.
        if(instancePart.GetComponent<Animator>()){
            instancePart.GetComponent<Animator>().runtimeAnimatorController = mechAnimator;
            instancePart.GetComponent<Animator>().SetBool("Menu_State", true);
        }
        
        // The rootOffset entry for camFocus gives the root's height in x and the base's distance
        // along z in y. Values outside 0 to 4 leave both camera positions as they were.
        switch(camFocus){
            case 0:
                shopCamRoot.transform.localPosition = new Vector3(0, rootOffset[0].x, 0);
                shopCamBase.transform.localPosition = new Vector3(0, 0, rootOffset[0].y);
            break;
            case 1:
                shopCamRoot.transform.localPosition = new Vector3(0, rootOffset[1].x, 0);
                shopCamBase.transform.localPosition = new Vector3(0, 0, rootOffset[1].y);
            break;
            case 2:
                shopCamRoot.transform.localPosition = new Vector3(0, rootOffset[2].x, 0);
                shopCamBase.transform.localPosition = new Vector3(0, 0, rootOffset[2].y);
            break;
            case 3:
                shopCamRoot.transform.localPosition = new Vector3(0, rootOffset[3].x, 0);
                shopCamBase.transform.localPosition = new Vector3(0, 0, rootOffset[3].y);
            break;
            case 4:
                shopCamRoot.transform.localPosition = new Vector3(0, rootOffset[4].x, 0);
                shopCamBase.transform.localPosition = new Vector3(0, 0, rootOffset[4].y);

                // Preset 4 also turns the part 90 degrees about Y and moves it 0.5 units to its
                // left.
                instancePart.transform.localRotation = Quaternion.Euler(Vector3.up * 90);
                instancePart.transform.localPosition += Vector3.right * -0.5f;
            break;
        }

        // Clears any rotation left from dragging and resets the zoom to 40, the lower bound used
        // by shop_renderCam_script.
        shopCamRoot.transform.localEulerAngles = Vector3.zero;
        shopCamBase.GetComponent<Camera>().fieldOfView = 40;
    }
    

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Destroys the preview instance and deactivates, so the next OnEnable builds a fresh one.
    /// </summary>
    public void OnClose(){
        if(mechPart != null){
            Destroy(instancePart.gameObject);
        }

        gameObject.SetActive(false);
    }
}
