/*
 * Once at start, shows the current sigma logo on both logo images and writes the player's name.
 * Everything is read from the uManager_script singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class intro_hud_script : MonoBehaviour 
{
    public RawImage logoBase;
    public RawImage logoOverlay;

    public Text plyName;

    // Use this for initialization
    void Start()
    {
        if (SingletonBehaviour<uManager_script>.instance.mechCollectionLoaded)
        {
            var sInfo = SingletonBehaviour<uManager_script>.instance.currentSigmaInfo;

            // The logo is set only when the mech collection is loaded and sigma info exists.
            // Otherwise the images keep the textures they already had, but the name is still
            // written.
            if (sInfo)
            {
                logoBase.texture = sInfo.sigmaLogo;
                logoOverlay.texture = sInfo.sigmaLogo;
            }
        }

        plyName.text = SingletonBehaviour<uManager_script>.instance.playerObj.playerName;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
