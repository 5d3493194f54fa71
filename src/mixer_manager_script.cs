/*
 * Holds the audio mixer groups and snapshots. Every frame it copies the player's volume settings
 * to exposed mixer parameters. It also crossfades music between two tracks. TrackChange routes the
 * next source to group A or B and moves to that track's snapshot, using a separate snapshot while
 * an interaction runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class mixer_manager_script : SingletonBehaviour<mixer_manager_script>
{
    public AudioMixer masterMixer;
    public AudioMixerGroup ambientMixer;
    public AudioMixerGroup efxMixer;

    public AudioMixerGroup track_Master_Mixer;
    public AudioMixerGroup track_A_Mixer;
    public AudioMixerGroup track_B_Mixer;
    public AudioMixerSnapshot track_A_Dominat;
    public AudioMixerSnapshot track_B_Dominat;
    public AudioMixerSnapshot track_A_Dominat_Interact;
    public AudioMixerSnapshot track_B_Dominat_Interact;

    public AudioMixerGroup interfaceMixer;

    /// <summary>
    /// Snapshot transition time in seconds, also the delay StopPlayback waits.
    /// </summary>
    float transition = 0.5f;

    void Start()
    {
    }

    void Update()
    {
        masterMixer.SetFloat("Track_Master_Volume", SingletonBehaviour<uManager_script>.instance.playerObj.volumeSet.masterVolume);
        masterMixer.SetFloat("Bgm_Volume", SingletonBehaviour<uManager_script>.instance.playerObj.volumeSet.bgmVolume);
        masterMixer.SetFloat("Voice_Volume", SingletonBehaviour<uManager_script>.instance.playerObj.volumeSet.voiceVolume);
    }
    IEnumerator StopPlayback(AudioSource TrackSource)
    {
        yield return new WaitForSeconds(transition);
        TrackSource.Stop();
    }

    public void TrackChange(AudioSource nextTrackSource, int currentIndex, bool interact)
    {
        // Only indices 0 and 1 are handled; any other index does nothing.
        if(currentIndex == 0)
        {
            nextTrackSource.outputAudioMixerGroup = track_A_Mixer;

            nextTrackSource.Play();
            if (interact)
            {
                track_A_Dominat_Interact.TransitionTo(transition);
            }
            else
            {
                track_A_Dominat.TransitionTo(transition);
            }
        }
        else if (currentIndex == 1)
        {
            nextTrackSource.outputAudioMixerGroup = track_B_Mixer;

            nextTrackSource.Play();
            if (interact)
            {
                track_B_Dominat_Interact.TransitionTo(transition);
            }
            else
            {
                track_B_Dominat.TransitionTo(transition);
            }
        }
    }
}
