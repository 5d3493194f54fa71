/*
 * Turns a joint toward a local target rotation at a set speed. The component disables itself in
 * Awake. RotateTarget, RotateBack and LookAtPoint set the target and enable it, and LateUpdate
 * then steps the joint every frame, staying enabled even after the target is reached.
 */
using UnityEngine;

public class CharacterJointAnimation : MonoBehaviour {
    private Transform _joint;
    public Transform joint {
        get { return _joint; }
        set {
            if (_joint != value) {
                initialRotation = value.rotation;
                def = raw = value.localRotation;
                _joint = value;
            }
        }
    }

    [System.NonSerialized]
    public Quaternion initialRotation;

    private Quaternion raw;
    private Quaternion def;

    public Quaternion target;
    public float speed;
    public float maxAngle;

    void Awake () {
        enabled = false;
    }

	/// <summary>
	/// Start runs only once the component is first enabled, so raw and def restart from the joint's
	/// local rotation at that moment.
	/// </summary>
	void Start () {
        def = raw = joint.localRotation;
    }

    void LateUpdate () {
        raw = Quaternion.RotateTowards(raw, target, speed * time_manager_script.deltaTime);
        joint.localRotation = raw;
    }

    public void RotateTarget (Quaternion localTarget, float speed) {
        if (maxAngle > 0)
            localTarget = Quaternion_Helper.Limit(localTarget, def, maxAngle);
        if (target != localTarget) {
            target = localTarget;
            this.speed = speed;
            enabled = true;
        }
    }

    public void RotateBack (float speed) {
        RotateTarget(def, speed);
    }

    public void LookAtPoint (Vector3 target, float speed) {
        RotateTarget(Quaternion.LookRotation(joint.parent.InverseTransformPoint(target) - joint.localPosition), speed);
    }
}
