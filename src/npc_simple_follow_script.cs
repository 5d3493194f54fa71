/*
 * Drives an NPC that walks to targetFollow, aims its chest joints and weapons at the nearest entry
 * of aimedTarget, and plays a dissolve-stencil flash when hurt or highlighted. Update sets
 * nextPosition according to _actionState. FixedUpdate adjusts nextPosition through groundCheck,
 * moves the rigidbody there and turns toward the nearest target or the follow direction.
 * LateUpdate smooths a local velocity for the animator, runs the aiming and weapon triggers, and
 * advances the stencil effect. Collision callbacks keep the isGrounded and isStuck flags that the
 * movement code reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class npc_simple_follow_script : MonoBehaviour
{
    /// <summary>
    /// Layer index derived in Start from weaponSetting.targetLayer; RayToTarget compares hit layers
    /// against it.
    /// </summary>
    private int targetLayerInt;
    /// <summary>
    /// One-shot request flags that LateUpdate reads and clears to restart the matching stencil
    /// effect.
    /// </summary>
    public bool hitDamage;
    public bool hitHighlight;
    public WeaponSettings weaponSetting = new WeaponSettings();

    /// <summary>
    /// Joint paths are relative to this transform and are resolved with transform.Find in Start and
    /// SetWeapon.
    /// </summary>
    string chestR_path = "base_joint/main_joint/spine_01_joint/spine_02_joint/chest_joint/R_chest_joint";
    Transform chestR_joint;
    /// <summary>
    /// The smoothed rotation actually written to the joint; chestR_aim is the rotation it eases
    /// toward each frame.
    /// </summary>
    Quaternion chestR_raw;
    Quaternion chestR_aim;
    string weaponRPath = "base_joint/main_joint/spine_01_joint/spine_02_joint/chest_joint/R_chest_joint/R_shoulder_joint/R_elborn_joint/R_wrist_joint";
    GameObject weaponR;
    WeaponType weapR_Type;

    string chestL_path = "base_joint/main_joint/spine_01_joint/spine_02_joint/chest_joint/L_chest_joint";
    Transform chestL_joint;
    Quaternion chestL_raw;
    Quaternion chestL_aim;
    string weaponLPath = "base_joint/main_joint/spine_01_joint/spine_02_joint/chest_joint/L_chest_joint/L_shoulder_joint/L_elborn_joint/L_wrist_joint";
    GameObject weaponL;
    WeaponType weapL_Type;

    public List<GameObject> aimedTarget;

    /// <summary>
    /// Marks which stencil effect is running; LateUpdate starts only one at a time.
    /// </summary>
    private bool damageST;
    private bool highST;
    public SkinnedMeshRenderer[] npc_Renders;

    public GameObject npc_Skin;
    private Animator animator;
    private Vector3 previousPos;
    private Vector3 velocity;
    private Vector3 angularSpeed;

    public NPC_ActionState _actionState;

    public MoveSettings moveSetting = new MoveSettings();
    public PhysicSettings physSetting = new PhysicSettings();
    public StencilSettings stencilSetting = new StencilSettings();
    public GameObject targetFollow;

    public float speed;
    Rigidbody rBody;
    int groundLayerInt;
    public bool isGrounded;
    public bool isFail;
    public bool isStuck;
    /// <summary>
    /// Dissolve progress: -0.25 marks a fresh start, where texture and colour are applied, and it
    /// then eases toward 1.25.
    /// </summary>
    private float stencilRange = -0.25f;

    /// <summary>
    /// Target for the next MovePosition, written by GotoPos, groundCheck and OnCollisionStay.
    /// </summary>
    Vector3 nextPosition = Vector3.zero;
    /// <summary>
    /// Look direction that FixedUpdate turns the body toward.
    /// </summary>
    Vector3 rotation = Vector3.forward;
    public float frictionOut = 0.75f;

    /// <summary>
    /// Only contacts on the ground layer change the grounded flags.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == groundLayerInt)
        {
            if(!isGrounded)
            {
                isGrounded = true;
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.layer == groundLayerInt)
        {
            // A ground contact while not grounded counts as stuck and lifts the target position by
            // 0.1 per contact callback; this happens when one ground collider's exit cleared
            // isGrounded while another still touches.
            if (!isGrounded)
            {
                isStuck = true;
                nextPosition.y += 0.1f;
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.layer == groundLayerInt)
        {
            // Any ground exit clears both flags, even if another ground collider is still
            // touching.
            if(isGrounded)
            {
                isGrounded = false;
                isStuck = false;
            }
        }
    }

    void groundCheck()
    { 
        RaycastHit hit;
        // Casts straight down with unlimited length, so ground at any depth below clears isFail.
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, Mathf.Infinity, moveSetting.ground))
        {
            isFail = false;
            Debug.DrawLine(gameObject.transform.position, hit.point, Color.red);
        }
        else
        {
            // With no ground below and the NPC airborne or already failing, y becomes the current
            // y plus gravityForce×dt×multiplier, e.g. 0.75×0.02×1 = 0.015 per step.
            if (!isGrounded || isFail)
            {
                isFail = true;
                nextPosition = new Vector3(nextPosition.x, (transform.position + new Vector3(0, physSetting.gravityForce * Time.deltaTime * time_manager_script.time_Multiply, 0)).y , nextPosition.z);
            }
            else if (!isGrounded && (!isFail || !isStuck))
            {
                nextPosition = new Vector3(nextPosition.x, (transform.position + new Vector3(0, -physSetting.gravityForce * Time.deltaTime * time_manager_script.time_Multiply, 0)).y, nextPosition.z);
            }
        }
        
    }

    // Use this for initialization
    void Start()
    {
        // log2 of the mask turns it into a layer index, e.g. mask 256 gives layer 8; with several
        // bits set it truncates to the highest one.
        groundLayerInt = (int)Mathf.Log(moveSetting.ground.value, 2);
        targetLayerInt = (int)Mathf.Log(weaponSetting.targetLayer.value, 2);

        //set animator component
        npc_Skin = gameObject;
        // npc_Skin is overwritten with this object, so the animator and renderers always come from
        // here and its children.
        animator = npc_Skin.GetComponent<Animator>();

        chestR_joint = transform.Find(chestR_path).transform;
        chestL_joint = transform.Find(chestL_path).transform;
        SetWeapon();
        npc_Renders = npc_Skin.GetComponentsInChildren<SkinnedMeshRenderer>();
        MaterialStencil();

        //move set
        nextPosition = transform.position;
        rotation = transform.forward;

        if (GetComponent<Rigidbody>())
        {
            rBody = GetComponent<Rigidbody>();
        }
        else
        {
            // Without a rigidbody only an error is logged.
            Debug.LogError("Needs a Rigid Body");
        }

        var damageSystem = GetComponent<damage_system_script>();
        // HP is forced to 1000, and HP changes now trigger the damage flash through OnChangeHp.
        damageSystem.hp = 1000f;
        damageSystem.actionChangeHp += OnChangeHp;
    }

    // Update is called once per frame
    void Update()
    {
        // Only Go_To_Target changes nextPosition; in the other states it keeps its last value.
        switch (_actionState)
        {
            case NPC_ActionState.Station:
                break;

            case NPC_ActionState.Look_Player:

                break;

            case NPC_ActionState.Go_To_Target:
                if (targetFollow != null)
                {
                    GotoPos();
                }
                break;
        }
    }

    void FixedUpdate()
    {
        
        //check is grop grounded.
        groundCheck();


        // Runs every physics step, even when nextPosition has not changed.
        rBody.MovePosition(nextPosition);

        if (aimedTarget.Count > 0)
        {
            // The start value limits the search to targets closer than about 173 units (squared
            // length 30000); if none qualifies, the previous rotation is kept.
            Vector3 targetDist = new Vector3(100, 100, 100);
            for (int i = 0; i < aimedTarget.Count; i++)
            {
                if(aimedTarget[i] != null)
                {
                    Vector3 distanceV = aimedTarget[i].transform.position - transform.position;
                    if (distanceV.sqrMagnitude < targetDist.sqrMagnitude)
                    {
                        targetDist = distanceV;
                        rotation = targetDist;
                    }
                }
            }
        }

        // Eases toward the look direction at a rate of 3×dt per step.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(rotation), 3 * Time.deltaTime * time_manager_script.time_Multiply);
    }

    void LateUpdate()
    {
        // Velocity since the last frame, converted to local space so that z is forward speed and x
        // is sideways speed for the animator.
        Vector3 vel = (transform.position - previousPos) / Time.deltaTime * time_manager_script.time_Multiply;

        vel = transform.InverseTransformDirection(vel);
        previousPos = transform.position;

        // A lerp factor of dt×multiplier makes velocity a slow running average of vel.
        velocity = Vector3.Lerp(velocity, vel, 1 * Time.deltaTime * time_manager_script.time_Multiply);

        if (weaponL != null || weaponR != null)
        {
            Attack();
        }

        if(hitDamage)
        {
            stencilRange = -0.25f;
            damageST = true;
            highST = false;
            hitDamage = false;
        }

        // If both flags are set in one frame, highlight wins because it runs second; resetting
        // stencilRange to -0.25 makes MaterialStencil reapply texture and colour.
        if (hitHighlight)
        {
            stencilRange = -0.25f;
            damageST = false;
            highST = true;
            hitHighlight = false;
        }

        MaterialStencil();

        AnimUpdate();
    }

    void GotoPos()
    {
        if(targetFollow)
        {
            var distanceVector = transform.position - targetFollow.transform.position;
            distanceVector *= -1;
            distanceVector.y = 0;
            // Moves only when more than 0.25 units away horizontally (squared, 0.0625), stepping
            // forwardVel×dt×multiplier toward the target's full position, e.g. 12×0.016 ≈ 0.19
            // units per frame; rotation is updated even when close.
            if ((distanceVector.sqrMagnitude > 0.25f * 0.25f))
            {
                var vel = (transform.position - targetFollow.transform.position) / Time.deltaTime * time_manager_script.time_Multiply;
                vel = transform.InverseTransformDirection(vel);

                nextPosition = Vector3.MoveTowards(transform.position, targetFollow.transform.position, moveSetting.forwardVel * Time.deltaTime * time_manager_script.time_Multiply);
            }

            rotation = distanceVector;
        }
        
        // While airborne and neither failing nor stuck, the target height drops by 0.1 each frame.
        if (!isGrounded && !isFail && !isStuck)
        {
            nextPosition.y -= 0.1f;
        }
    }

    void SetWeapon()
    {
        if (weaponSetting.rightWep)
        {
            // The weapon spawns 0.07 below the wrist joint, rotated (0,90,90) relative to it and
            // parented to it; its type chooses the right-arm animator trigger.
            weaponR = Instantiate(weaponSetting.rightWep, transform.Find(weaponRPath).transform.position + Vector3.up * -0.07f,
                transform.Find(weaponRPath).rotation * Quaternion.Euler(new Vector3(0, 90, 90)),transform.Find(weaponRPath).transform);
            weapR_Type = weaponR.GetComponent<weapon_controller_script>().weaponType;
        }
        if (weaponSetting.leftWep)
        {
            // The left weapon uses the mirrored rotation (0,-90,-90).
            weaponL = Instantiate(weaponSetting.leftWep, transform.Find(weaponLPath).transform.position + Vector3.up * -0.07f,
                transform.Find(weaponLPath).rotation * Quaternion.Euler(new Vector3(0, -90, -90)), transform.Find(weaponLPath).transform);
            weapL_Type = weaponL.GetComponent<weapon_controller_script>().weaponType;
        }
    }

    void Attack()
    {
        if (aimedTarget.Count > 0)
        {
            if (weaponR)
            {
                Vector3 targetDist = new Vector3(100, 100, 100);
                GameObject targetGoal = null;
                for (int i = 0; i < aimedTarget.Count; i++)
                {
                    // A destroyed entry or a placer whose enemy died is removed, and aiming for this
                    // frame stops after that one removal; one still loading its enemy is passed over.
                    if (aimedTarget[i] != null && aimedTarget[i].GetComponent<enemy_placer_script>().prefab != null)
                    {
                        Vector3 distanceV = aimedTarget[i].transform.GetChild(0).transform.position - weaponR.transform.position;
                        if (distanceV.sqrMagnitude < targetDist.sqrMagnitude)
                        {
                            targetDist = distanceV;
                            targetGoal = aimedTarget[i];
                        }
                    }
                    else if (aimedTarget[i] == null || aimedTarget[i].GetComponent<enemy_placer_script>()._death)
                    {
                        aimedTarget.RemoveAt(i);
                        return;
                    }
                }
                // If no target was closer than the start value, the chest holds its rotation and
                // does not fire.
                chestR_aim = targetGoal == null ? chestR_joint.transform.rotation : Quaternion.LookRotation(targetDist);
                chestR_raw = Quaternion.Lerp(chestR_raw, chestR_aim, 5 * Time.deltaTime * time_manager_script.time_Multiply);

                // Fires only when the nearest target exists and a 100-unit ray toward it first
                // hits something on the target layer.
                if (targetGoal != null && RayToTarget(weaponR.transform.position, targetDist, 100f))
                {
                    print("FIRE!!!");
                    weaponR.GetComponent<weapon_controller_script>().trigger = true;
                    weaponR.GetComponent<weapon_controller_script>().currentTarget = targetGoal == null ? null : targetGoal.GetComponent<damage_system_script>();
                }
                else
                {
                    weaponR.GetComponent<weapon_controller_script>().trigger = false;
                }
            }

            if (weaponL)
            {
                Vector3 targetDist = new Vector3(100, 100, 100);
                GameObject targetGoal = null;
                // The left side picks the nearest non-null entry by its own position, without the
                // placer checks used on the right.
                for (int i = 0; i < aimedTarget.Count; i++)
                {
                    if (aimedTarget[i] != null)
                    {
                        Vector3 distanceV = aimedTarget[i].transform.position - weaponL.transform.position;
                        if (distanceV.sqrMagnitude < targetDist.sqrMagnitude)
                        {
                            targetDist = distanceV;
                            targetGoal = aimedTarget[i];
                        }
                    }
                }

                chestL_aim = targetGoal == null ? chestL_joint.transform.rotation : Quaternion.LookRotation(targetDist);
                chestL_raw = Quaternion.Lerp(chestL_raw, chestL_aim, 5 * Time.deltaTime * time_manager_script.time_Multiply);

                if (targetGoal != null && RayToTarget(weaponL.transform.position, targetDist, 100f))
                {
                    weaponL.GetComponent<weapon_controller_script>().trigger = true;
                    weaponL.GetComponent<weapon_controller_script>().currentTarget = targetGoal == null ? null : targetGoal.GetComponent<damage_system_script>();
                }
                else
                {
                    weaponL.GetComponent<weapon_controller_script>().trigger = false;
                }
            }
        }
        else
        {
            // With no targets, each chest eases toward its current joint rotation at 10×dt and the
            // weapon trigger is released.
            if (weaponR)
            {
                chestR_aim = chestR_joint.transform.rotation;
                chestR_raw = Quaternion.Lerp(chestR_raw, chestR_aim, 10 * Time.deltaTime * time_manager_script.time_Multiply);
                
                weaponR.GetComponent<weapon_controller_script>().trigger = false;
            }

            if(weaponL)
            {
                chestL_aim = chestL_joint.transform.rotation;
                chestL_raw = Quaternion.Lerp(chestL_raw, chestL_aim, 10 * Time.deltaTime * time_manager_script.time_Multiply);

                weaponL.GetComponent<weapon_controller_script>().trigger = false;
            }
        }
        // Only a side with a weapon is written, so a side with no weapon keeps the rotation it had
        // before.
        if (weaponR) chestR_joint.transform.rotation = chestR_raw;
        if (weaponL) chestL_joint.transform.rotation = chestL_raw;
    }

    /// <summary>
    /// Returns true only when the first collider hit within the distance is on the target layer, so
    /// anything in between blocks the shot; aimDir need not be normalized.
    /// </summary>
    bool RayToTarget(Vector3 pos, Vector3 aimDir, float distance)
    {
        RaycastHit hit;
        if (Physics.Raycast(pos, aimDir, out hit, distance))
        {
            if(hit.collider.gameObject.layer == targetLayerInt)
            {
                Debug.DrawRay(pos + (Vector3.up * 5), aimDir * 100f, Color.cyan);
                return true;
            }
        }

        return false;
    }

    void OnChangeHp(damage_system_script damageSystem, float newHp)
    {
        // Counts as damage when the damage system's current hp is above the new value.
        if (damageSystem.hp > newHp)
        {
            hitDamage = true;
        }
    }

    void MaterialStencil()
    {
        if (damageST)
        {
            if (stencilRange <= -0.25f)
            {
                for (int i = 0; i < npc_Renders.Length; i++)
                {
                    // Each renderer's own material instance is written, so renderers sharing the
                    // material asset are left as they are.
                    npc_Renders[i].material.SetTexture("_DissTex", stencilSetting.damageStencil);
                    npc_Renders[i].material.SetColor("_TintColor", stencilSetting.damageColor);
                }
            }

            // Damage eases at 2.5×dt, while highlight uses 1×dt; either effect ends once the range
            // passes 1.2, short of the 1.25 it approaches.
            stencilRange = Mathf.Lerp(stencilRange, 1.25f, 2.5f * Time.deltaTime * time_manager_script.time_Multiply);
            for (int i = 0; i < npc_Renders.Length; i++)
            {
                npc_Renders[i].material.SetFloat("_DissRange", stencilRange);
            }

            if (stencilRange > 1.2f)
            {
                damageST = false;
            }
        }

        if(highST)
        {
            if (stencilRange <= -0.25f)
            {
                for (int i = 0; i < npc_Renders.Length; i++)
                {
                    npc_Renders[i].material.SetTexture("_DissTex", stencilSetting.highlightStencil);
                    npc_Renders[i].material.SetColor("_TintColor", stencilSetting.highlightColor);
                }
               
            }
            stencilRange = Mathf.Lerp(stencilRange, 1.25f, 1f * Time.deltaTime * time_manager_script.time_Multiply);
            for (int i = 0; i < npc_Renders.Length; i++)
            {
                npc_Renders[i].material.SetFloat("_DissRange", stencilRange);
            }

            if (stencilRange > 1.2f)
            {
                highST = false;
            }
        }
    }

    void AnimUpdate()
    {
        // Forward speed is normalized by forwardVel and scaled by 0.45, so 12 units/s at the
        // default forwardVel gives 0.45; strafe and turn both come from sideways speed at
        // different scales.
        animator.SetFloat("forward_float", (velocity.z / moveSetting.forwardVel) * 0.45f);
        animator.SetFloat("strafe_float", velocity.x * 0.25f);
        animator.SetFloat("turn_float", velocity.x * 0.15f);

        // Triggers and layer weights are set every frame, with layer 1 for the right arm and layer
        // 2 for the left; other weapon types leave the weights untouched.
        if (weapR_Type == WeaponType.gun)
        {
            animator.SetTrigger("R_Arm_Gun");
            animator.SetLayerWeight(1, 1f);
        }
        else if(weapR_Type == WeaponType.launcher)
        {
            animator.SetTrigger("R_Arm_Launcher");
            animator.SetLayerWeight(1, 1f);
        }

        if (weapL_Type == WeaponType.gun)
        {
            animator.SetTrigger("L_Arm_Gun");
            animator.SetLayerWeight(2, 1f);
        }
        else if (weapL_Type == WeaponType.launcher)
        {
            animator.SetTrigger("L_Arm_Launcher");
            animator.SetLayerWeight(2, 1f);
        }
    }

    [System.Serializable]
    public class WeaponSettings
    {
        /// <summary>
        /// Converted to a single layer index in Start.
        /// </summary>
        public LayerMask targetLayer;
        public GameObject rightWep;
        public GameObject leftWep;
        public GameObject rightSpecWep;
        public GameObject leftSpecWep;
    }

    [System.Serializable]
    public class MoveSettings
    {
        public LayerMask ground;
        public float forwardVel = 12;
        public float rotateVel = 100;
        public float jumpVel = 25;
        public bool jumpEnable = true;
        public float sideBoost = 100;
    }

    [System.Serializable]
    public class PhysicSettings
    {
        public float downAccel = 0.75f;
        public float torqueAccel = 1f;
        public float frictionOut = 0.75f;
        public float gravityForce = 0.75f;
    }

    [System.Serializable]
    public class StencilSettings
    {
        /// <summary>
        /// Texture and colour pairs applied at the start of each damage or highlight effect.
        /// </summary>
        public Color damageColor;
        public Texture2D damageStencil;
        public Color highlightColor;
        public Texture2D highlightStencil;
    }
}
