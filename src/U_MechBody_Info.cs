/*
 * Body part asset whose preview model is its assigned body model.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "01_U_Data/01_Asset/uMechBody")]
public class U_MechBody_Info : U_MechBase
{
    [Space(10)] public GameObject uModel;

    public override GameObject previewModel => uModel;
}
