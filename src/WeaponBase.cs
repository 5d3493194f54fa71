/*
 * Base for mounted weapons. Each frame, when the weapon is local, it runs the subclass's
 * FireUpdate and, if a speed-down level is set, updates a friction value that callers read through
 * GetRunningFrictionValue. Fire and FireStop only tell the sibling weapon controller that firing
 * started or stopped. Subclasses override them, and IsRunning, to add projectiles, effects and
 * their own idea of being in use.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(weapon_controller_script))]
[RequireComponent(typeof(AudioSource))]
public class WeaponBase : MonoBehaviour
{
    [HeaderAttribute("Gun Setting")]
    public AudioClip[] weaponFiresAudio;
    public GameObject hitBlast;

    public bool isFire = false;
    public bool isLocal = true;
    public float range = 100f;
    public float damageRate = 1f;
    [Tooltip("速度ダウンの速度 1.0で即時")]
    public float speedDownRate = 1f;
    [Tooltip("武器使用時の抵抗値 2.0で移動不能")]
    public float speedDownLevel;
    [Tooltip("減速効果時間")]
    public float speedDownTime = 0.2f;

    public AudioClip sound;
    public float vol = 1.5f;
    [System.NonSerialized] public AudioSource audio;

    public damage_system_script currentTarget;

    // 発射間隔
    public float fireRate = 0.5f;

    protected weapon_controller_script _weaponController;

    private ParticleSystem[] childParticles;

    protected bool _isPerticleEnabled = true;

    public virtual WeaponType weaponType { get { return WeaponType.gun; } }

    private bool _isSpeedDown = false;
    private float _speedDownTimer = 0f;
    private float _speedDownLevel = 0f;

    public virtual bool IsRunning()
    {
        return isFire;
    }

    public float GetRunningFrictionValue()
    {
        if (_isSpeedDown)
        {
            return _speedDownLevel;
        }
        // Outside the slowdown window the friction is 0, whatever level is configured.
        return 0;
    }
    void Awake()
    {
        _weaponController = GetComponent<weapon_controller_script>();
        // 子要素のパーティクルをすべて取得する
        childParticles = GetComponentsInChildren<ParticleSystem>();
    }
    // Use this for initialization
    public virtual void Start()
    {
        // _isPerticleEnabled starts as true, so this call passes the change check and switches
        // every child particle_audio_sync off at startup.
        ParticleEmit(false);

        TransformTracer[] traces = GetComponentsInChildren<TransformTracer>();
        Array.ForEach(traces, delegate (TransformTracer tracer) {
            tracer.gameObject.AddComponent<PauseController>();
        });

        // サウンドクリップのセット
        if (GetComponent<AudioSource>())
        {
            this.audio = GetComponent<AudioSource>();
            // Sends this weapon's audio through the effects mixer group held by the mixer manager
            // singleton.
            this.audio.outputAudioMixerGroup = SingletonBehaviour<mixer_manager_script>.instance.efxMixer;
        }
    }

    /**
     * 減速補正を確定する
     */
    void UpdateSpeedDown()
    {
        // 使用中
        if (IsRunning())
        {
            _isSpeedDown = true;
            // While the weapon is in use, the timer is held at its full value, so the slowdown
            // lasts for speedDownTime after use ends.
            _speedDownTimer = speedDownTime;
        }
        else if (_isSpeedDown)
        {
            _speedDownTimer -= time_manager_script.deltaTime;
            if (_speedDownTimer <= 0f)
            {
                _isSpeedDown = false;
            }
        }

        if (_isSpeedDown)
        {
            // Eases toward forty times the configured level. With speedDownLevel 0.5,
            // speedDownRate 1 and a 1/60 s frame, t is 0.5, so the value goes 0, 10, 15 toward 20;
            // a t of 1 or more reaches 20 at once.
            _speedDownLevel = Mathf.Lerp(_speedDownLevel, this.speedDownLevel * 40f, speedDownRate * 30f * time_manager_script.deltaTime);
        }
        else
        {
            _speedDownLevel = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isLocal)
        {
            FireUpdate();
            // With a level of 0 this tracker never runs, and the friction value stays at its
            // initial 0.
            if (this.speedDownLevel > 0)
            {
                UpdateSpeedDown();
            }
        }
    }
    public virtual void FireUpdate()
    {
    }

    public virtual void Fire()
    {
        if (isLocal)
        {
            _weaponController.callFuncFire(true);
        }
    }

    public virtual void FireStop()
    {
        if (isLocal)
        {
            _weaponController.callFuncFire(false);
        }
    }

    public void ParticleEmit(bool v)
    {
        // The check makes repeated calls with the same value do nothing, and subclasses read this
        // flag to tell whether they are already firing.
        if (this._isPerticleEnabled != v)
        {
            this._isPerticleEnabled = v;
            for (int i = 0; i < childParticles.Length; i++)
            {
                if (childParticles[i].GetComponent<particle_audio_sync>())
                    childParticles[i].GetComponent<particle_audio_sync>().fire = v;
            }
        }
    }
}
