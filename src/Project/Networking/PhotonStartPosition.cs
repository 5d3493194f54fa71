/*
 * Empty marker component used to tag start positions.
 */
using UnityEngine;

namespace Project.Networking
{
    public class PhotonStartPosition : MonoBehaviour {
    }
}
