/*
 * Moves a rigidbody character toward a target point for a time budget, then stops. MoveTarget
 * enables the component with a budget of distance divided by speed; Update counts the budget down
 * and disables the component, which also halts FixedUpdate. FixedUpdate turns the body toward
 * lookAtTarget or the target on the horizontal plane. It then either moves the body with
 * MovePosition or pushes it with forces, in both cases sliding along surfaces reported by the
 * collision callbacks since the last step. An optional animator float tracks the measured
 * horizontal speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterMover : MonoBehaviour {

    #region Options_value
        /// <summary>
        /// Contact sliding and the wall check run only when gravity is above zero and something is
        /// touching.
        /// </summary>
        public float gravity = 0;
        public bool forceMode = false;
        /// <summary>
        /// Upward push for low walls in force mode; a value of 0 or below turns the wall check off.
        /// </summary>
        public float wallJumpSpeed = 5;

        [Header("Input")]
        public Vector3 targetPoint = Vector3.zero;
        public float rotationSpeed = 0;
        public Transform lookAtTarget = null; // live update target
        public bool moveLock = false;
        /// <summary>
        /// Incremented on every collision enter and decremented on exit, so it counts touching
        /// colliders of any kind, not only ground.
        /// </summary>
        public int groundCollideCount = 0;
        /// <summary>
        /// Velocity planned in the last step; it is zeroed, along with currentRotation, when the
        /// budget runs out.
        /// </summary>
        public Vector3 currentVelocity = Vector3.zero;
        public float currentRotation = 0;

        /// <summary>
        /// Raised with the contact normal for each blocking contact steeper than 60 degrees
        /// (normal.y below 0.5), possibly several times in one step.
        /// </summary>
        public event System.Action<Vector3> actionOnCollideWall;
    #endregion

    #region Components
        private int animationId = 0;
        private Rigidbody _rigidBody = null;
        private Animator _animator = null;
        private CapsuleCollider _collider = null;
    #endregion

    [Header("Settings")]
        public float baseSpeed = 1;
        public float maxSpeed = 1;
        public float maxRotationSpeed = 90;

        public bool isAutoAnimation = true;
        public string animationKey = "forward_float";

        public float speedDownDistance = 4; // distance to stop

        public float speed = 1;
        /// <summary>
        /// Remaining move budget in seconds, set by MoveTarget.
        /// </summary>
        private float time = 0;
    [Header("Output")]
        private List<ContactPoint> groundContacts = new List<ContactPoint>(4);
        private Vector3 lastPosition = Vector3.zero;

    #region Unity_Region
        private void Awake () {
            // Starts idle; MoveTarget is what switches the component on.
            enabled = false;
            _rigidBody = GetComponent<Rigidbody>();
            _animator = GetComponentInChildren<Animator>();
            _collider = GetComponent<CapsuleCollider>();
            animationId = Animator.StringToHash(animationKey);
        }

        private void Update () {
            // Movement ends when the budget runs out, not when the target is reached.
            time -= time_manager_script.deltaTime;
            if(time <= 0f){
                if(isAutoAnimation && _animator){
                    _animator.SetFloat(animationId, 0);
                }
                enabled = false;
                currentVelocity = Vector3.zero;
                currentRotation = 0;
            }
        }

        private void FixedUpdate () {
            #region rotation-root
                Vector3 lookAt = (lookAtTarget) ? lookAtTarget.position : targetPoint;
                Vector3 lookDirection = lookAt - transform.position;
                lookDirection.y = 0;
                Quaternion lookToRotation = Quaternion.LookRotation(lookDirection);

                if(lookToRotation != transform.rotation){
                    Quaternion currentRotation = transform.rotation;
                    lookToRotation = Quaternion.RotateTowards(transform.rotation, lookToRotation, rotationSpeed * time_manager_script.deltaTime);
                    _rigidBody.MoveRotation(lookToRotation);
                    // Degrees turned this step divided by the step length; for example, 3 degrees
                    // over 0.02 s gives 150 degrees per second.
                    this.currentRotation = (Quaternion.Angle(currentRotation, lookToRotation)) / time_manager_script.deltaTime;
                } else {
                    this.currentRotation = 0;
                }
            #endregion

            #region position-root
                Vector3 moveDirextion = targetPoint - transform.position;
                // With a lookAtTarget the body heads straight at the target whatever its facing;
                // without one it drives along its own forward.
                Vector3 velocityDirection = (lookAtTarget) ? ( moveDirextion.normalized ) : (transform.forward);
                float velocityUnit = moveDirextion.magnitude;
                // Aligned or directly opposite directions give 1, and perpendicular gives 0.
                // Example: facing 30 degrees off the target gives 1 - 0.5 = 0.5, so half the
                // requested speed. With a lookAtTarget the angle is 0, so full speed applies.
                float rotationDelta = Mathf.Sin(Vector3.Angle(velocityDirection, moveDirextion) * Mathf.Deg2Rad) * (-1) + 1; // 1 ~ 0
                float velocityDelta = rotationDelta;
                velocityDelta = velocityDelta * speed; // input speed

                currentVelocity = velocityDirection * velocityDelta;
                
                if(moveLock == true){
                    // do nothing
                } else if(forceMode == false){ // position by velocity
                    bool ground = false;
                    Vector3 position = velocityDirection * velocityDelta;
                    if(gravity > 0 && groundCollideCount > 0){
                        foreach (ContactPoint contact in groundContacts) { // under ground detector: bug-fix
                            // Only contacts whose normal opposes the motion count, and the motion
                            // is slid along each of them in turn.
                            if(Vector3.Dot(contact.normal, position) < 0){
                                position = Vector3.ProjectOnPlane(position, contact.normal);
                                if(contact.normal.y < 0.5f){
                                    if(actionOnCollideWall != null) actionOnCollideWall(contact.normal);
                                } else {
                                    ground = true;
                                }
                            }
                        }
                    }
                    // deltaScale is 1 at a 0.01 s step. Gravity is applied as a force, while the
                    // planned motion goes through MovePosition.
                    if(ground == false){ // gravity only
                        float deltaScale = time_manager_script.deltaTime * 100f;
                        Vector3 forceGravity = Vector3_Helper.Force(Vector3.down, gravity, _rigidBody) * deltaScale;
                        _rigidBody.AddForce(forceGravity);
                    }
                    _rigidBody.MovePosition(transform.position + position * time_manager_script.deltaTime);

                } else { // position by force
                    bool ground = false;
                    bool pass = false;
                    float deltaScale = time_manager_script.deltaTime * 100f;
                    Vector3 force = Vector3_Helper.Force(velocityDirection, velocityDelta, _rigidBody) * deltaScale;
                    if(gravity > 0 && groundCollideCount > 0){
                        Vector3 position = force;
                        // wall jump
                        float radius = (_collider) ? ( _collider.radius ) : (1);
                        // center is the straight part of the capsule, so center/2 + radius is half
                        // the height. The ray therefore starts at the capsule top, shifted
                        // sideways by one radius, and points along the motion.
                        float center = (_collider) ? ( Mathf.Max(0, _collider.height - radius * 2) ) : (0);
                        Vector3 center2 = (_collider) ? ( transform.TransformPoint(_collider.center) ) : ( transform.position );
                        Ray wallDetector = new Ray();

                        if(wallJumpSpeed > 0){
                            Vector3 forward = velocityDirection.normalized;
                            Vector3 left = Vector3.Cross(forward, Vector3.up) * radius;
                            Vector3 up = Vector3.up * (center / 2 + radius);
                            wallDetector = new Ray(center2 - left + up, forward);
                        }

                        foreach (ContactPoint contact in groundContacts) { // under ground detector: bug-fix
                            if(Vector3.Dot(contact.normal, force) < 0){
                                if(contact.normal.y < 0.5f){ // wall
                                    RaycastHit wallresult;
                                    // A blocking wall whose collider the ray misses within four
                                    // radii is lower than the capsule top. It counts as a ledge:
                                    // the loop stops, and an upward force is added to the
                                    // unprojected force.
                                    if(wallJumpSpeed > 0 && contact.otherCollider && contact.otherCollider.Raycast(wallDetector, out wallresult, radius * 4) == false){
                                        pass = true;
                                        break;
                                    }
                                    if(actionOnCollideWall != null) actionOnCollideWall(contact.normal);
                                } else { // ground
                                    ground = true;
                                }
                                position = Vector3.ProjectOnPlane(position, contact.normal); // cast new velocity
                            }
                        }
                        if(pass == true){
                            force += Vector3_Helper.Force(Vector3.up, wallJumpSpeed, _rigidBody);
                        } else {
                            // With no ledge, the force is replaced by its projection onto every
                            // blocking surface.
                            force = position; // re-position
                        }
                    }
                    if(ground == false){ // gravity only
                        force += Vector3_Helper.Force(Vector3.down, gravity, _rigidBody) * deltaScale;
                    }
                    _rigidBody.AddForce(force);
                }
            #endregion

            if(isAutoAnimation && _animator){
                // Example: 0.1 units moved in a 0.02 s step is 5 units per second, which with
                // baseSpeed 5 sets the float to 1.
                Vector3 direction = ((transform.position - lastPosition) * (1f / time_manager_script.deltaTime));
                direction.y = 0;
                float value = direction.magnitude / baseSpeed;
                _animator.SetFloat(animationId, value);
            }
            lastPosition = transform.position;
            // Cleared so the next step sees only fresh contacts.
            groundContacts.Clear();
        }
    #endregion

        /// <summary>
        /// Clears any lookAtTarget, so set it after this call. lastPosition is reset only when
        /// starting from idle, so the first speed sample does not jump. A rotationSpeed of 0 means
        /// maxRotationSpeed. Budget example: 10 units at speed 5 gives 2 seconds. A budget no
        /// longer than one frame leaves the component off and zeroes the animator float.
        /// </summary>
        public void MoveTarget (Vector3 targetPoint, float speed, float rotationSpeed = 0) {
            lookAtTarget = null;
            moveLock = false;
            if(enabled == false){
                lastPosition = transform.position;
            }
            if(rotationSpeed == 0){
                rotationSpeed = maxRotationSpeed; // bug-fix 
            }
            this.targetPoint = targetPoint;
            this.speed = speed;
            this.rotationSpeed = rotationSpeed;
            time = ( ( targetPoint - transform.position ).magnitude / speed );
            enabled = time > time_manager_script.deltaTime;
            if(enabled == false){
                if(isAutoAnimation && _animator){
                    _animator.SetFloat(animationId, 0);
                }
            }
        }

        /// <summary>
        /// True only while moving and within 2 degrees of the horizontal facing target.
        /// </summary>
        public bool IsRotation () {
            if(IsRunning()){
                Vector3 lookAt = (lookAtTarget) ? lookAtTarget.position : targetPoint;
                Vector3 lookDirection = lookAt - transform.position;
                lookDirection.y = 0;
                Quaternion lookToRotation = Quaternion.LookRotation(lookDirection);
                return Quaternion.Angle(transform.rotation, lookToRotation) < 2;
            }
            return false;
        }

        /// <summary>
        /// Stops at once without clearing the budget or currentVelocity; a later MoveTarget sets a
        /// new budget.
        /// </summary>
        public void MoveStop () {
            enabled = false;
            if(isAutoAnimation && _animator){
                _animator.SetFloat(animationId, 0);
            }
        }

        public bool IsRunning () {
            return enabled;
        }

        #region Ground_Detector
            /// <summary>
            /// Every contact point is kept, so one collision can add several entries.
            /// </summary>
            private void OnCollisionEnter(Collision collision) {
                groundCollideCount++;
                foreach (ContactPoint contact in collision.contacts) { // under ground detector: bug-fix
                    groundContacts.Add(contact);
                }
            }
            private void OnCollisionStay(Collision collision) {
                foreach (ContactPoint contact in collision.contacts) { // under ground detector: bug-fix
                    groundContacts.Add(contact);
                }
            }
            private void OnCollisionExit(Collision collision) {
                groundCollideCount--;
            }
        #endregion
}
