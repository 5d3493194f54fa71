/*
 * Syncs a target Transform's local position, rotation and scale from its owner to the other
 * clients over Photon. The owner writes whichever of the three are enabled; other clients store
 * them as goals and set isUpdate. On non-owners, FixedUpdate snaps to the first received values,
 * then moves toward each new goal at a rate fixed when the packet arrived, or jumps straight there
 * when interpolation is off or the position gap reaches a threshold. The enabled flags must match
 * on both sides, because values are read in the fixed order position, rotation, scale.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Project.Networking
{
	[RequireComponent(typeof(PhotonView))]
	public class PhotonSyncTransform : MonoBehaviour, IPunObservable
	{
		/// <summary>
		/// disabled sets the value only when a packet arrives; leap moves toward it over the
		/// following steps.
		/// </summary>
		public enum InterpolateOption
		{
			disabled = 0, //なし
			leap = 1, // 飛ぶ
		}
		
		[Header("Position")]

		public bool isSyncPosition = true;

		[Space(50)]
		private Vector3 syncPosition;

		/// <summary>
		/// Position gaps at or above this jump straight to the goal; 0 turns jumping off.
		/// </summary>
		public float teleportForGreaterDistances = 5;

		public InterpolateOption interpolatePosition = InterpolateOption.leap;

		/// <summary>
		/// Position speed, computed on each received packet and reused until the next one.
		/// </summary>
		private float positionRate;

		[Header("Rotation")]
		
		public bool isSyncRotation = true;

		private Quaternion syncRotation;

		public InterpolateOption interpolateRotation = InterpolateOption.leap;

		private float rotationRate;

		[Header("Scale")]
		
		public bool isSyncScale = true;

		private Vector3 syncScale;

		public InterpolateOption interpolateScale = InterpolateOption.leap;

		private float scaleRate;

		public Transform target { get; private set; }

        /// <summary>
        /// Seeds the goals with the target's current values and clears both flags, so the first
        /// packet after this snaps instead of interpolating.
        /// </summary>
        public void SetTarget(Transform target)
        {
            this.target = target;
            syncPosition = target.localPosition;
            syncRotation = target.localRotation;
            syncScale = target.localScale;
            isInitalize = false;
            isUpdate = false;
        }

        /// <summary>
        /// False until the first received packet has been applied directly.
        /// </summary>
        private bool isInitalize;

		/// <summary>
		/// Set when a packet is read and cleared after FixedUpdate uses it.
		/// </summary>
		private bool isUpdate;

		private float updateDeltaTime;

		private PhotonView photonView;

		void Start ()
		{
			// updateDeltaTime is 60 divided by Photon's serialize send rate: at a rate of 10 it is
			// 6, and it scales each interpolation rate below.
			photonView = GetComponent<PhotonView> ();

			// 送信間隔を貰う
			updateDeltaTime = 60f / PhotonNetwork.sendRateOnSerialize;
		}
		
		void FixedUpdate ()
		{
			//自分以外で同期する必要があるなら
			if (!photonView.isMine && target)
			{
				//まだターゲットが初期化できていないなら
				if (!isInitalize)
				{
					if (isUpdate)
					{
						if (isSyncPosition)
						{
							target.localPosition = syncPosition;
						}
				
						if (isSyncRotation)
						{
							target.localRotation = syncRotation;
						}

						if (isSyncScale)
						{
							target.localScale = syncScale;
						}

						isInitalize = true;
						isUpdate = false;
					}
				}
				else
				{
                    //補完に使うタイムもインスタンス時間に合わせる
                    float deltaTime = time_manager_script.deltaTime;

                    if (isSyncPosition)
					{
						if (interpolatePosition == InterpolateOption.disabled)
						{
							if (isUpdate)
							{
								target.localPosition = syncPosition;
							}
						}
						else
						{
							bool isTeleport = false;

							if (isUpdate)
							{
								// Example: with updateDeltaTime 6 and a gap of 0.5, positionRate
								// is 3, so each step moves at most deltaTime times 3; with a
								// threshold of 5, a gap of 7 jumps instead.
								float distance = Vector3.Distance(syncPosition, target.localPosition);

								//ワープ判定のオンオフ
								if (teleportForGreaterDistances == 0 || distance < teleportForGreaterDistances)
								{
									positionRate = distance * updateDeltaTime;
								}
								else
								{
									isTeleport = true;
									positionRate = 0;
								}
							}

							// Between packets isTeleport stays false, so movement continues at the
							// last rate toward the stored goal.
							if (!isTeleport)
							{
                                //相当な距離でない場合は補完して示
								Vector3 pos = Vector3.MoveTowards(target.localPosition, syncPosition, deltaTime * positionRate);

								target.localPosition = pos;
							}
							else
							{
                                //相当な距離だったら飛ばす
								target.localPosition = syncPosition;
							}
						}
					}

					if (isSyncRotation)
					{
						if (interpolateRotation == InterpolateOption.disabled)
						{
							if (isUpdate)
							{
								target.localRotation = syncRotation;
							}
						}
						else
						{
							if (isUpdate)
							{
								// Rotation and scale have no jump threshold; their rates are the
								// angle or distance at packet time times updateDeltaTime.
								rotationRate = Quaternion.Angle(syncRotation, target.localRotation) * updateDeltaTime;
							}

							target.localRotation = Quaternion.RotateTowards(target.localRotation, syncRotation, deltaTime * rotationRate);
						}
					}

					if (isSyncScale)
					{
						if (interpolateScale == InterpolateOption.disabled)
						{
							if (isUpdate)
							{
								target.localScale = syncScale;
							}
						}
						else
						{
							if (isUpdate)
							{
								scaleRate = Vector3.Distance(syncScale, target.localScale) * updateDeltaTime;
							}

							target.localScale = Vector3.MoveTowards(target.localScale, syncScale, deltaTime * scaleRate);
						}
					}

					isUpdate = false;
				}
			}
		}
		
		public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
		{
			// Nothing is written or read while this side has no target, so both ends need
			// SetTarget before data flows.
			if (target == null)
			{
				return;
			}

			if (stream.isWriting)
			{
				if (isSyncPosition)
				{
					stream.SendNext(target.localPosition);
				}

				if (isSyncRotation)
				{
					stream.SendNext(target.localRotation);
				}

				if (isSyncScale)
				{
					stream.SendNext(target.localScale);
				}
			}
			else
			{
				if (isSyncPosition)
				{
					syncPosition = (Vector3)stream.ReceiveNext();
				}

				if (isSyncRotation)
				{
					syncRotation = (Quaternion)stream.ReceiveNext();
				}

				if (isSyncScale)
				{
					syncScale = (Vector3)stream.ReceiveNext();
				}

				// Marks fresh goals for the next FixedUpdate, which snaps on the first one and
				// otherwise recomputes the rates.
				isUpdate = true;
			}
		}
	}
}
