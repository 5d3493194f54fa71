/*
 * Animates an operator character from its own audio. The eyes follow a target, while mouth and
 * mood blends come from the parent AudioSource's spectrum. Update turns the eyes, samples the
 * spectrum into per-vowel blends and a smoothed amplitude, then writes them to the Animator. A
 * once-per-second call started in Start rolls blinks, tension targets and idle or talking pose
 * variants. mood_In is written from outside whenever a dialog line appears.
 */
using UnityEngine;

public class console_oper_script : MonoBehaviour
{
    public Animator opAnimator;

    public Transform head_trans;
    public Transform eye_L_trans;
    public Transform eye_R_trans;
    public Vector3 eyeLookOffset;
    public float fieldOfViewAngle;
    public Transform look_trans;
    public bool lookCam;

    /// <summary>
    /// GetSpectrumData needs a power of two from 64 to 8192, so keep this length in that range.
    /// </summary>
    public int sampleDataLength = 1024;
    AudioSource audioSource;
    float amplitude;
    public float blendSmooth = .1f;
    public float scaleMul;

    public equalizerBlock[] eqCollect;

    float[] clipSampleData;

    float mood;
    public float mood_In;

    float tension;
    public float tension_In;

    public float blinkRate;

    public int defaultTypeVar;
    public int lookTypeVar;
    public int posesTypeVar;

    [System.Serializable]
    public class equalizerBlock
    {
        public string phonetic;
        /// <summary>
        /// Used as an index into the spectrum array, so it must be below sampleDataLength.
        /// </summary>
        public int hertz;
        public float intensity;
        public float blend;
    }

    void Start()
    {
        clipSampleData = new float[sampleDataLength];
        audioSource = GetComponentInParent<AudioSource>();
        audioSource.outputAudioMixerGroup = mixer_manager_script.instance.interfaceMixer;

        InvokeRepeating("_UpdateOnceSecond", 1, 1);
    }

    void Update()
    {
        Vector3 diff = (look_trans.position + eyeLookOffset) - head_trans.position;
        float curAngle = Vector3.Angle(diff, head_trans.forward);

        // The eyes turn to the target only while it lies within half of fieldOfViewAngle of the
        // head's forward; otherwise they ease back to the head's rotation.
        if (curAngle < fieldOfViewAngle * 0.5f && lookCam)
        {
            eye_L_trans.rotation = Quaternion.Lerp(eye_L_trans.rotation, Quaternion.LookRotation(diff), .1f);
            eye_R_trans.rotation = Quaternion.Lerp(eye_R_trans.rotation, Quaternion.LookRotation(diff), .1f);
        }
        else
        {
            eye_L_trans.rotation = Quaternion.Lerp(eye_L_trans.rotation, head_trans.rotation, .1f);
            eye_R_trans.rotation = Quaternion.Lerp(eye_R_trans.rotation, head_trans.rotation, .1f);
        }

        audioSource.GetSpectrumData(clipSampleData, 0, FFTWindow.BlackmanHarris);

        float p = 0;

        // Each blend eases toward its bin's magnitude times intensity and scaleMul, while p sums
        // the raw bin values.
        for (int i = 0; i < eqCollect.Length; i++)
        {
            float sample = clipSampleData[eqCollect[i].hertz];
            eqCollect[i].blend = Mathf.Lerp(eqCollect[i].blend, Mathf.Abs(clipSampleData[eqCollect[i].hertz]) * eqCollect[i].intensity * scaleMul, Time.deltaTime * time_manager_script.time_Multiply * blendSmooth);
            p += sample;
        }

        // Target is the mean over blocks: bins of 0.02 and 0.04 give 0.03.
        amplitude = Mathf.Lerp(amplitude, p / eqCollect.Length, Time.deltaTime * time_manager_script.time_Multiply * blendSmooth);

        UpdateAnim();
        _UpdateTension();
    }

    void UpdateAnim()
    {
        opAnimator.SetFloat("vogal_Neutral_float", (amplitude) * scaleMul * 2.5f);

        // Needs at least five blocks, in vowel order A, E, I, O, U.
        opAnimator.SetFloat("vogal_A_float", eqCollect[0].blend);
        opAnimator.SetFloat("vogal_E_float", eqCollect[1].blend);
        opAnimator.SetFloat("vogal_I_float", eqCollect[2].blend);
        opAnimator.SetFloat("vogal_O_float", eqCollect[3].blend);
        opAnimator.SetFloat("vogal_U_float", eqCollect[4].blend);

        // The target is mood_In times a fresh random factor each frame, so the expression drifts
        // between zero and mood_In.
        mood = Mathf.Lerp(mood, mood_In * Random.value, Time.deltaTime * time_manager_script.time_Multiply * blendSmooth * .5f);
        opAnimator.SetFloat("exp_mood", mood);
    }

    void _UpdateOnceSecond()
    {
        // Blinks when the roll exceeds blinkRate: a blinkRate of 0.8 gives about a 20% chance each
        // second.
        if (Random.value > blinkRate)
        {
            opAnimator.SetTrigger("blink_trigger");
        }

        tension_In = Random.value * 2 - 1;
        _UpdateStand();
    }

    void _UpdateTension()
    {
        tension = Mathf.Lerp(tension, tension_In, Time.deltaTime * time_manager_script.time_Multiply * blendSmooth * .5f);
    }

    void _UpdateStand()
    {
        // Scaling Random.value by a count yields a variant index from 0 up to that count; the
        // count itself comes up only on a roll of exactly 1.
        int r = (int)(defaultTypeVar * Random.value);
        int y = (int)(lookTypeVar * Random.value);
        int p = (int)(posesTypeVar * Random.value);

        float rV = Random.value;
        // While talking, rolls up to 0.3 pick a default variant, rolls above 0.35 pick an info
        // variant, and rolls in between set nothing. While silent, rolls up to 0.7 pick a default
        // variant and rolls above that pick a look variant.
        if (audioSource.isPlaying)
        {
            if(rV > 0 && rV <= .3f)
            {
                opAnimator.SetInteger("default_type", r);
                opAnimator.SetTrigger("type_trigger");
            }
            else if (rV > .35f && rV <= 1f)
            {
                opAnimator.SetInteger("info_type", y);
                opAnimator.SetTrigger("type_trigger");
            }
        }
        else
        {
            if (rV > 0 && rV <= .7f)
            {
                opAnimator.SetInteger("default_type", r);
                opAnimator.SetTrigger("type_trigger");
            }
            else if (rV > .7f && rV <= 1f)
            {
                opAnimator.SetInteger("look_type", y);
                opAnimator.SetTrigger("type_trigger");
            }
            else
            {
                opAnimator.SetInteger("poses_type", p);
                opAnimator.SetTrigger("type_trigger");
            }
        }
    }
}
