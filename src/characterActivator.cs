/*
 * Deactivates each GameObject in unlocalDisableObjects; CharacterNetworkTransfer calls it for
 * characters that another client controls.
 */
using UnityEngine;
using Project.Networking;

public class characterActivator : MonoBehaviour {
    [SerializeField]
    private GameObject[] unlocalDisableObjects;

    public void RemoteDisableObjects(){
        foreach (var obj in unlocalDisableObjects)
        {
            obj.SetActive(false);
        }
    }
}
