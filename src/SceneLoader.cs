/*
 * Casts an int from a UI event to SceneList and starts that load.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    [EnumAction(typeof(SceneList))]
    public void LoadScene(int sceneNo)
    {
        loading_scn_script.instance._Load((SceneList)sceneNo);
    }
}
