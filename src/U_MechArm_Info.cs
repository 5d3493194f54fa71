/*
 * Arm part asset whose preview model is its assigned arm model.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "01_U_Data/01_Asset/uMechArm")]
[System.Serializable]
public class U_MechArm_Info : U_MechBase
{
    [Space(10)] public GameObject uModel;

    public override GameObject previewModel => uModel;
}
