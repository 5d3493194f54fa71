/*
 * Keeps a remote Animator in step with the owner's through Photon serialization. After SetTarget,
 * each write sends only the parameters whose value changed since the last write, then the current
 * state hash for every layer. Reading applies the received parameters and plays a layer's state
 * when it differs. Bool, float and int parameters all travel as floats; trigger parameters are
 * encoded as 0 and are not applied on read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Project.Networking
{
    [RequireComponent(typeof(PhotonView))]
    public class PhotonSyncAnimator : MonoBehaviour, IPunObservable {
        
        /// <summary>
        /// One changed parameter: its index in the Animator and its value as a float.
        /// </summary>
        private struct Parameter
        {
            public int idx;
            public float value;
        }

        /// <summary>
        /// Last value written for each parameter index, so unchanged parameters are skipped on the
        /// next write; only the writing side uses it.
        /// </summary>
        private List<float> syncParameters = new List<float>();

        public Animator target { get; private set; }

        /// <summary>
        /// Must be called before serialization does anything. It clears the cache, which
        /// SerializeParameters then indexes by parameter index, so it needs one entry per parameter
        /// of the new Animator.
        /// </summary>
        public void SetTarget(Animator target)
        {
            this.target = target;
            syncParameters.Clear();
            syncParameters.Resize(target.parameterCount);
        }

        void Start()
        {
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Nothing is written or read until a target is set. Parameters go first and states
            // second, and the reader follows the same order.
            if (target != null)
            {
                SerializeParameters(stream);
                SerializeStates(stream);
            }
        }

        private void SerializeParameters(PhotonStream stream)
        {
            if (stream.isWriting)
            {
                List<Parameter> temp = new List<Parameter>(target.parameterCount);

                for (int i = 0, length = target.parameterCount; i < length; i++)
                {
                    AnimatorControllerParameter p = target.GetParameter(i);

                    float value = 0;

                    if (p.type == AnimatorControllerParameterType.Bool)
                    {
                        value = target.GetBool(p.nameHash) ? 1 : 0;
                    }

                    if (p.type == AnimatorControllerParameterType.Float)
                    {
                        value = target.GetFloat(p.nameHash);
                    }

                    if (p.type == AnimatorControllerParameterType.Int)
                    {
                        value = target.GetInteger(p.nameHash);
                    }

                    // Example: a float parameter that moves from 0.5 to 0.75 is recorded as (i,
                    // 0.75); if it is still 0.75 at the next write, it is left out.
                    if (syncParameters[i] != value)
                    {
                        syncParameters[i] = value;

                        Parameter ret;
                        ret.idx = i;
                        ret.value = value;
                        temp.Add(ret);
                    }
                }

                // The count comes before the pairs so the reader knows how many index-value pairs
                // follow.
                stream.SendNext(temp.Count);

                for (int i = 0, length = temp.Count; i < length; i++)
                {
                    stream.SendNext(temp[i].idx);
                    stream.SendNext(temp[i].value);
                }
            }
            else
            {
                int count = (int)stream.ReceiveNext();
                int parameterCount = target.parameterCount;

                // The count is capped at the local parameter count, and out-of-range indices are
                // skipped, so a different controller cannot index past this Animator's parameters.
                if (count > parameterCount)
                {
                    count = parameterCount;
                }

                for (int i = 0; i < count; i++)
                {
                    int idx = (int)stream.ReceiveNext();
                    float value = (float)stream.ReceiveNext();

                    if (idx < 0 || idx >= parameterCount)
                    {
                        continue;
                    }

                    AnimatorControllerParameter p = target.GetParameter(idx);

                    if (p.type == AnimatorControllerParameterType.Bool)
                    {
                        // Any nonzero float reads as true, matching the 1 or 0 the writer sends.
                        target.SetBool(p.nameHash, value == 0 ? false : true);
                    }

                    if (p.type == AnimatorControllerParameterType.Float)
                    {
                        target.SetFloat(p.nameHash, value);
                    }

                    if (p.type == AnimatorControllerParameterType.Int)
                    {
                        // The int was sent as a float and is cast back: 3 travels as 3f and
                        // returns as 3.
                        target.SetInteger(p.nameHash, (int)value);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one short name hash per layer with no count, so both sides must have the same
        /// layer count.
        /// </summary>
        private void SerializeStates(PhotonStream stream)
        {
            if (stream.isWriting)
            {
                for (int i = 0, length = target.layerCount; i < length; i++)
                {
                    int stateHash = (target.GetCurrentAnimatorStateInfo(i)).shortNameHash;
                    stream.SendNext(stateHash);
                }
            }
            else
            {
                for (int i = 0, length = target.layerCount; i < length; i++)
                {
                    int stateHash = (int)stream.ReceiveNext();

                    // A zero hash is ignored, and a layer already in the received state is not
                    // restarted, so Play fires only on a state change.
                    if (stateHash != 0)
                    {
                        if (stateHash != target.GetCurrentAnimatorStateInfo(i).shortNameHash)
                        {
                            target.Play(stateHash, i);
                            
                        }
                    }
                }
            }
        }
    }
}
