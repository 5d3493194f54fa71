/*
 * Weapon asset with separate right and left models, and the preview uses the left one.
 */
using UnityEngine;
[System.Serializable]
[CreateAssetMenu(menuName = "01_U_Data/01_Asset/uMechWeapon")]
public class U_MechWeapon_Info : U_MechBase
{
    [Space(10)] public GameObject uModel_R;
    public GameObject uModel_L;

    public override GameObject previewModel => uModel_L;
}
