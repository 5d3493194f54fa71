/*
 * Tracks objects on detectLayer inside this trigger, skipping the owning character and duplicates.
 * While active, it picks the nearest living one within detectAngle of forward as the character's
 * currentTarget. StartDetection and StopDetection switch the Targeting coroutine on and off.
 * actionUpdateTarget listeners get the detected list while active and an empty list otherwise,
 * whenever the list changes or activity toggles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class target_detection_script : MonoBehaviour {
    public event Action<List<GameObject>> actionUpdateTarget;
    
    public List<GameObject> detectedTarget = new List<GameObject>();   // массив для обнаружений цели

    public LayerMask detectLayer;
    public float detectAngle = 45f;
    public bool isActive;

    float angleToTarget;
    Coroutine updateCoroutine;

    character_controller_script characterController;

    /// <summary>
    /// Stays empty; it is handed to listeners while detection is inactive.
    /// </summary>
    List<GameObject> nonTarget = new List<GameObject>();

    public void StartDetection() {
        // The isActive guard stops a second call from starting another coroutine.
        if (!isActive) {
            isActive = true;
            updateCoroutine = StartCoroutine(UpdateTargeting());
            OnUpdateTarget();
        }
    }

    public void StopDetection() {
        isActive = false;
        if (updateCoroutine != null) {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }
        OnUpdateTarget();
    }

    private void Awake () {
        characterController = GetComponentInParent<character_controller_script>();
	}

    void OnTriggerEnter(Collider collider) {
        if (((1 << collider.gameObject.layer) & detectLayer) != 0 && characterController.gameObject != collider.gameObject && !detectedTarget.Contains(collider.gameObject)) {
            detectedTarget.Add(collider.gameObject);
            // Objects entering while detection is inactive are still recorded, but listeners are
            // told only while active.
            if (isActive)
                OnUpdateTarget();
        }
    }

    void OnTriggerExit(Collider collider) {
        if (((1 << collider.gameObject.layer) & detectLayer) != 0 && characterController.gameObject != collider.gameObject && detectedTarget.Contains(collider.gameObject)) {
            detectedTarget.Remove(collider.gameObject);
            if (isActive)
                OnUpdateTarget();
        }
    }

    IEnumerator UpdateTargeting () {
        while (true) {
            Targeting();
            yield return 0.5f;
        }
    }

    void Targeting () {
        if (!isActive)
            return;
        bool updateTarget = false;
        for (int i = 0; i < detectedTarget.Count; i++) {
            // Destroyed objects compare as null in Unity; the i-- keeps the element shifted into
            // slot i from being skipped.
            if (!detectedTarget[i]) {
                detectedTarget.RemoveAt(i);
                updateTarget = true;
                i--;
            }
        }

        damage_system_script chosenOne = null;
        if (detectedTarget.Count > 0) {
            var chosenOneDistance = float.PositiveInfinity;
            foreach (var nextEnemy in detectedTarget) {
                if (nextEnemy == null)
                    continue;
                var direction = (nextEnemy.transform.position - transform.position);
                angleToTarget = Vector3.Angle(direction, transform.forward);
                // Comparing squared distances keeps the ordering without taking a square root.
                var distanceToEnemy = direction.sqrMagnitude;
                if (distanceToEnemy < chosenOneDistance && angleToTarget <= detectAngle) {
                    damage_system_script chosenOneNext = nextEnemy.GetComponent<damage_system_script>();
                    // Candidates with no damage system, or ones that are not alive, are skipped
                    // and the previous pick stays.
                    if (chosenOneNext == null || !chosenOneNext.IsLive())
                        continue;
                    chosenOne = chosenOneNext;
                    chosenOneDistance = distanceToEnemy;
                }
            }
        }
        // With no valid candidate this clears the target. Only removals from the list notify
        // listeners, not a changed pick.
        characterController.currentTarget = chosenOne;
        if (updateTarget)
            OnUpdateTarget();
	}

    public void OnPlayerDeath() {
        StopDetection();
        characterController.currentTarget = null;
        OnUpdateTarget();
    }

    void OnUpdateTarget() {
        if (actionUpdateTarget != null)
            actionUpdateTarget(isActive ? detectedTarget : nonTarget);
    }
}
