/*
 * Spawns a particle effect. The master instantiates it as a networked scene object and other
 * clients load it locally from Resources. On Start it plays its sound once. Each frame, the copy
 * it owns removes itself once the particles stop: the master uses PhotonNetwork.Destroy and a
 * local copy uses Destroy. Networked copies on other clients leave the removal to the master.
 */
using UnityEngine;
using Project.Networking;

namespace Project.Networking
{
    /// <summary>
    /// photonオブジェクトとしてパーティクル消えて無くなるまで.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PhotonParticle : MonoBehaviour
    {
        private ParticleSystem ps = null;
        public AudioClip sound;
        [System.NonSerialized] public AudioSource audio;
        public float vol = 1.5f;

        /// <summary>
        /// A non-master client in a room spawns only a local copy, which the other clients do not
        /// receive.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 pos, Quaternion rotation)
        {
            // 通信してたら通信して、そうでないならリソースから引っ張る.
            if (PhotonManager.instance && PhotonManager.isMaster)
            {
                // ネットワークを通じて同じプレハブのインスタンスがゲーム上にある同じ位置に生まれる.
                return PhotonNetwork.InstantiateSceneObject(prefabName, pos, rotation, 0, null);
            }
            else
            {
                // 自分のゲーム内にインスタンスを生む.
                return Object.Instantiate<GameObject>(Resources.Load(prefabName) as GameObject, pos, rotation);
            }
        }

        void Start()
        {
            // パーティクル取得.
            ps = GetComponent<ParticleSystem>();

            // サウンドPlay.
            audio = GetComponent<AudioSource>();
            if (audio)
            {
                audio.PlayOneShot(sound, vol); //レートを変えないように.
            }
        }

        // Update is called once per frame
        void Update()
        {
            // マスター以外では処理しない, but a local copy (view id 0) is this client's own to remove.
            if (PhotonManager.instance && !PhotonManager.isMaster && GetComponent<PhotonView>().viewID != 0) return;

            // パーティクル消えた終了.
            if (ps && !ps.isPlaying)
            {
                // Without a ParticleSystem, ps stays null, so the object is never removed here.
                if (PhotonManager.instance && PhotonManager.isMaster)
                {
                    PhotonNetwork.Destroy(this.gameObject);
                }
                else Destroy(this.gameObject);
            }
        }
    }
}
