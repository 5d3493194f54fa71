/*
 * Leg part asset whose preview model is its assigned leg model.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "01_U_Data/01_Asset/uMechLeg")]
[System.Serializable]
public class U_MechLeg_Info : U_MechBase
{
    [Space(10)] public GameObject uModel;

    public override GameObject previewModel => uModel;
}
