/*
 * Drive part asset whose preview model is its assigned model.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "01_U_Data/01_Asset/uMechDrive")]
public class U_MechDrive_Info : U_MechBase
{
    [Space(10)] public GameObject uModel;

    public override GameObject previewModel => uModel;
}
