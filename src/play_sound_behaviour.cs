using UnityEngine;

public class play_sound_behaviour : StateMachineBehaviour {

    private AudioSource audio;
    public bool enterAudio;
    public AudioClip _clipEnter;
	public bool exitAudio;
	public AudioClip _clipExit;
    public bool stayAudio;
    public AudioClip _clipStay;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (enterAudio && _clipEnter != null)
        {
            // Looks the AudioSource up on each call; the animated object must have one.
            audio = animator.gameObject.GetComponent<AudioSource>();
            audio.PlayOneShot(_clipEnter, 1f);
        }
    }

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (stayAudio && _clipStay != null)
		{
			animator.gameObject.GetComponent<AudioSource>().Stop();
		}
		if (exitAudio && _clipExit != null)
		{
            audio = animator.gameObject.GetComponent<AudioSource>();
            audio.PlayOneShot(_clipExit, 1f);
		}
	}

    /// <summary>
    /// OnStateIK runs every frame while IK is on, so the looped clip is started only when it is not
    /// already playing, and OnStateExit stops it; with IK Pass off it never runs.
    /// </summary>
    override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    if (stayAudio && _clipStay != null) {
			audio = animator.gameObject.GetComponent<AudioSource>();
			if (audio.isPlaying && audio.clip == _clipStay) return;
			audio.loop = true;
			audio.clip = _clipStay;
			audio.Play ();
		} 
	}


}
