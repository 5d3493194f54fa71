/*
 * Exposes the scene's multiplayer mode through a static instance set in Awake; OnDestroy clears it
 * only if no newer instance has replaced it.
 */
using UnityEngine;

namespace Project.Networking
{
    /// <summary>
    /// シーンごとのマルチの遊び方（対敵か対人か）.
    /// </summary>
    public class MultiModeSetting : MonoBehaviour
    {
        public static MultiModeSetting instance;

        public character_controller_script.MultiMode multiMode;

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
