/*
 * Builds and drives the visible mech for a character. On wake it spawns a holder and a skin under
 * this object, attaches thruster, dust and projector effects to named joints, and hands the mech
 * parts to the assembler. Update polls the assembler until it reports completion, then shows the
 * holder, caches the skin's materials and fires actionMechLoaded. Other code writes the public
 * accel and boost fields. Each frame those fields are smoothed into current values, which feed the
 * animator, thruster scale, ground projector, engine audio, booster spawns and stencil flashes in
 * LateUpdate. Everything after UpdateAnimation waits until isReady is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterMechController : MonoBehaviour {

    #region Options_value
    [Header("Models")]
        [SerializeField] private U_MechCollection_Info _mechInfo = null;
        /// <summary>
        /// Invoked on the first Update in which the assembler reports completion; a subscriber
        /// added after that point does not see that load.
        /// </summary>
        public System.Action actionMechLoaded;
        public bool isReady = false;
        /// <summary>
        /// UpdateAnimation uses this to switch the animator into its menu state and hide the burner
        /// dust; clearing it afterwards does not switch back.
        /// </summary>
        public bool isMenuState = false;
        /// <summary>
        /// When true, movement parameters and weapon triggers are not sent to the animator, while
        /// smoothing and effects keep running.
        /// </summary>
        public bool isAnimationDesabled = false;

        public chr_assembler_script chrAssembler {
            get { return _chrAssembler; }
        }
        public U_MechCollection_Info mechInfo {
            // Before Awake the assembler is still null, so the value is stored for Awake to load;
            // afterwards it goes straight to the assembler. There is no getter.
            set {
                if (_chrAssembler) {
                    _chrAssembler.LoadNewMechs(value);
                } else {
                    _mechInfo = value;
                }
            }
        }

        public GameObject holder = null;
        public GameObject mechSkin = null;

        public GameObject afterBurner = null;
        private Transform boosterJoint = null;
        private string boosterPath = "boost_joint";

        public GameObject burnerProjector = null;
        public Color burnerProjectionColor = Color.white;
        private Projector burnerProj = null;
        private float burnerRange = 0;

        public GameObject sideBoost = null;
        private Transform sideLBoosterJoint = null;
        private string sideLBoosterPath = "L_sideBoost_joint";
        private Transform sideRBoosterJoint = null;
        private string sideRBoosterPath = "R_sideBoost_joint";

        public GameObject burnerDust = null;
        private ParticleSystem burnerParticle = null;

        public Transform chestLJoint = null;
        private string chestLPath = "L_chest_joint";
        public Transform chestRJoint = null;
        private string chestRPath = "R_chest_joint";

        public Animator animator {
            get { return _animator; }
        }

    [Header("Action Setting")]
        public float accelForward = 0;
        public float accelSideWay = 0;
        public float accelTurn = 0;
        /// <summary>
        /// One-shot requests, set directly or via StartSideBoost, consumed and cleared by
        /// UpdateStrafeBoost once the mech is ready.
        /// </summary>
        public bool sideLBoost = false;
        public bool sideRBoost = false;
        public bool thrusterBoost = false;
        public bool mainBoost = true;

    [Header("Damage Setting")]
        private Texture2D stencilTexture;
        private Color stencilColor;
        public Color damageColor;
        public Texture2D damageStencil;
        public Color highlightColor;
        public Texture2D highlightStencil;
        /// <summary>
        /// Dissolve range for the stencil flash: at or below 1.5 it animates, and 2 means idle.
        /// Awake overwrites the serialized value with 2.
        /// </summary>
        public float stencilRange = -0.25f;
        public bool stencilLoop;
        /// <summary>
        /// Setting damageST or highST starts one flash. UpdateStencil checks damage second, so
        /// damage wins when both are set in the same frame.
        /// </summary>
        public bool damageST;
        public bool highST;
    #endregion

    #region Components
        [HideInInspector]
        public chr_assembler_script _chrAssembler = null;
        private Animator _animator = null;
        /// <summary>
        /// Filled once, when the mech first becomes ready; stencil writes go to these material
        /// instances.
        /// </summary>
        public List<Material> _materials = new List<Material>();
    #endregion

        private AudioSource audioS;

        private int anm_Menu_State = 0;
        private int anm_forward_float = 0;
        private int anm_strafe_float = 0;
        private int anm_turn_float = 0;
        private int shader_DissTex;
        private int shader_TintColor;
        private int shader_DissRange;

        /// <summary>
        /// Ramp speed in units per second for the current values chasing the accel targets.
        /// </summary>
        private float accelAnimate = 2f;
        private float currentForward = 0f;
        private float currentSideway = 0f;
        private float currentTurn = 0f;

    #region Unity_region

    /// <summary>
    /// The steps must run in this order: the holder exists before the skin is parented to it, the
    /// skin before any joint lookup, and the afterburner before the projector is moved onto it.
    /// </summary>
    private void Awake() {
        anm_Menu_State = Animator.StringToHash("Menu_State");
        anm_forward_float = Animator.StringToHash("forward_float");
        anm_strafe_float = Animator.StringToHash("strafe_float");
        anm_turn_float = Animator.StringToHash("turn_float");

        stencilColor = highlightColor;
        stencilTexture = highlightStencil;
        shader_DissTex = Shader.PropertyToID("_DissTex");
        shader_TintColor = Shader.PropertyToID("_TintColor");
        shader_DissRange = Shader.PropertyToID("_DissRange");
        stencilRange = 2;

        // The prefab field is replaced by its instance, so after Awake holder and mechSkin point
        // at scene objects.
        holder = Instantiate(holder, transform.position + Vector3.up * -1.45f, transform.rotation, transform) as GameObject;
        holder.name = "mech_Holder";

        mechSkin = Instantiate(mechSkin, holder.transform.position, holder.transform.rotation, holder.transform) as GameObject;
        mechSkin.name = "mech_skin";
        mechSkin.layer = gameObject.layer;
        mechSkin.GetComponent<Animator>().runtimeAnimatorController = holder.GetComponent<Animator>().runtimeAnimatorController;
        _animator = mechSkin.GetComponent<Animator>();
        _chrAssembler = mechSkin.GetComponent<chr_assembler_script>();
        chestLJoint = Transform_Helper.FindChild(mechSkin.transform, chestLPath);
        chestRJoint = Transform_Helper.FindChild(mechSkin.transform, chestRPath);

        burnerDust = Instantiate(burnerDust, transform.position + Vector3.up * -1, burnerDust.transform.rotation, transform) as GameObject;
        burnerParticle = burnerDust.transform.GetChild(0).GetComponent<ParticleSystem>();

        sideLBoosterJoint = Transform_Helper.FindChild(mechSkin.transform, sideLBoosterPath);
        sideRBoosterJoint = Transform_Helper.FindChild(mechSkin.transform, sideRBoosterPath);

        boosterJoint = Transform_Helper.FindChild(mechSkin.transform, boosterPath);
        afterBurner = Instantiate(afterBurner, boosterJoint.position, boosterJoint.rotation, boosterJoint.transform) as GameObject;
        burnerProj = burnerProjector.GetComponent<Projector>();
        burnerRange = 90;
        // The referenced projector object itself is reparented, not instantiated. Its local
        // rotation is 80% of the way from the afterburner's forward toward its up axis.
        burnerProjector.transform.parent = afterBurner.transform;
        burnerProjector.transform.localPosition = Vector3.zero;
        burnerProjector.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.LookRotation(Vector3.up), 0.8f);

        audioS = GetComponent<AudioSource>();
        audioS.pitch = 0.5f;

        // A mech given before Awake is loaded directly. Otherwise the assembler uses the shared
        // collection holder, and it also auto-updates when no in-game manager exists.
        if(_mechInfo){
            _chrAssembler.LoadNewMechs(_mechInfo);
        } else {
            _chrAssembler.SetMechHolder(uManager_script.instance.mechColectHolder);
            if(inGame_manager_script.s_Instance == null){
                _chrAssembler.isAutoUpdate = true;
            }
        }
    }

    private void Start () {
    }

    private void Update () {
        // This block runs once, because nothing here resets isReady.
        if(!isReady && _chrAssembler.IsComplated()){
            isReady = true;
            holder.gameObject.SetActive(true);
            UpdateMaterials();
            if(actionMechLoaded != null) actionMechLoaded();
        }
        UpdateAnimates();
    }

    private void LateUpdate () {
        UpdateAnimation();
        if(!isReady) return;
        UpdateStrafeBoost();
        UpdateBooster();
        UpdateProjector();
        UpdateStencil();
        UpdateEngineAudio();
    }
    #endregion

    private void UpdateMaterials(){
        // Walks two levels under the assembler's set group, and each grandchild must carry a
        // SkinnedMeshRenderer. Reading .material gives a per-renderer copy, so stencil changes
        // affect only this mech.
        _materials.Clear();
        GameObject setGroup = _chrAssembler.setGroup;
        for(int i = 0; i < setGroup.transform.childCount; i++){
            for(int c = 0; c < setGroup.transform.GetChild(i).transform.childCount; c++){
                _materials.Add(setGroup.transform.GetChild(i).transform.GetChild(c).GetComponent<SkinnedMeshRenderer>().material);
            }
        }
    }

    private void UpdateAnimates(){
        // MoveTowards makes a linear ramp: with accelAnimate 2, going from 0 to 1 takes 0.5
        // seconds of game time.
        currentForward = Mathf.MoveTowards(currentForward, accelForward, time_manager_script.deltaTime * accelAnimate);
        currentSideway = Mathf.MoveTowards(currentSideway, accelSideWay, time_manager_script.deltaTime * accelAnimate);
        currentTurn = Mathf.MoveTowards(currentTurn, accelTurn, time_manager_script.deltaTime * accelAnimate);
    }

    private void UpdateEngineAudio(){
        float current = audioS.pitch;
        float min = 0.1f;
        float percent = 0.5f;
        // roll is the squared planar speed, so roll*roll > 0.01 means roll > 0.1, which is a
        // combined speed above about 0.32. Example: forward 0.5 gives roll 0.25 and full engine;
        // turning alone at 0.2 gives 0.75; idle stays at 0.5.
        float roll = (currentForward*currentForward) + (currentSideway*currentSideway);
        if(roll*roll > min*min){
            percent = 1f;
        } else if((currentTurn*currentTurn) > (min*min)){
            percent = 0.75f;
        }
        // Volume eases toward at most 0.65 and pitch toward percent, each at a rate of deltaTime
        // per frame.
        audioS.volume = Mathf.Lerp(audioS.volume, percent * 0.65f, 1 * time_manager_script.deltaTime);
        audioS.pitch = Mathf.Lerp(audioS.pitch, percent, 1 * time_manager_script.deltaTime);
    }

    private void UpdateBooster(){
        // Example with mainBoost on: forward 1 and sideways 0 give result 1, dust scale (2,2,1)
        // and lifetime 0.3. Standing still gives result 0.1 but high 0, which stops emission.
        // Sideways speed counts at half weight inside the square root.
        float low = mainBoost == false ? 0.001f : 0.1f;
        float high = mainBoost == false ? 0 : Mathf.Abs(Mathf.Sqrt((currentForward*currentForward) + ((currentSideway*currentSideway) * 0.5f)));
        float result = Mathf.Max(low, high);
        afterBurner.transform.localScale = new Vector3(result, result, result);
        burnerDust.transform.localScale = new Vector3(result + 1, result + 1, result * 1);
        var main = burnerParticle.main;
        var emit = burnerParticle.emission;
        main.startLifetime = 1.3f - result;
        emit.enabled = high > 0;
    }

    private void UpdateProjector(){
        // Field of view follows the raw inputs, and alpha uses smoothed forward with raw sideways.
        // Example: forward input 1 targets 90 degrees, and alpha reaches 0.25 once currentForward
        // is 1. This easing uses Unity's Time.deltaTime instead of time_manager_script.
        burnerRange = 90 * Mathf.Max(accelForward, Mathf.Abs(accelSideWay));
        burnerProj.fieldOfView = Mathf.Lerp(burnerProj.fieldOfView, burnerRange, Time.deltaTime * 5);
        Color prjCol = burnerProjectionColor;
        prjCol.a = (currentForward + Mathf.Abs(accelSideWay)) * 0.25f;
        burnerProj.material.SetColor("_Color", prjCol);
    }

    private void UpdateStrafeBoost(){
        // Each flag spawns one effect and is cleared, so each request fires once. thrusterBoost
        // reuses the effect at the main booster joint.
        if(sideRBoost){
            sideRBoost = false;
            CreateSideBooster(sideRBoosterJoint);
        }
        if(sideLBoost){
            sideLBoost = false;
            CreateSideBooster(sideLBoosterJoint);
        }
        if(thrusterBoost){
            thrusterBoost = false;
            CreateSideBooster(boosterJoint);
        }
    }

    private void CreateSideBooster(Transform attach){
        Instantiate(sideBoost, attach.position, attach.rotation, attach.transform);
    }

    /// <summary>
    /// Returns the flash to idle and drops any pending or looping flash.
    /// </summary>
    public void ResetStencil(){
        stencilRange = 2;
        highST = false;
        damageST = false;
        stencilLoop = false;
    }

    private void UpdateStencil(){
        if(highST == true){
            stencilRange = 0;
            stencilColor = highlightColor;
            stencilTexture = highlightStencil;
            highST = false;
        }

        if(damageST == true){
            stencilRange = 0;
            stencilColor = damageColor;
            stencilTexture = damageStencil;
            damageST = false;
        }

        // Textures and tint are pushed only when the range is at or below 0, that is, when a flash
        // starts. Each material gets a random texture offset, so the pattern differs per start.
        if(stencilRange <= 0){
            for(int i = 0; i < _materials.Count; i++){
                _materials[i].SetTexture(shader_DissTex, stencilTexture);
                _materials[i].SetTextureOffset(shader_DissTex, new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)));
                _materials[i].SetColor(shader_TintColor, stencilColor);
            }
        }

        // The range eases toward 1.25 and the flash ends once it passes 1.2. Example at 60 fps:
        // the factor is about 0.042, so 0 becomes about 0.052 on the first frame, and the steps
        // shrink as the value nears the end. With stencilLoop the range jumps back to 0, and the
        // next frame re-applies the texture with a new offset.
        if(stencilRange <= 1.5f){
            stencilRange = Mathf.Lerp(stencilRange, 1.25f, 2.5f * time_manager_script.deltaTime);
            for(int i = 0; i < _materials.Count; i++){
                _materials[i].SetFloat(shader_DissRange, stencilRange);
            }
            if(stencilRange > 1.2f) stencilRange = stencilLoop == false ? 2 : 0f;
        }
    }

    private void UpdateAnimation(){
        // The menu check runs even when animation is disabled and before the mech is ready.
        if(isMenuState == true && _animator.GetBool(anm_Menu_State) == false){
            _animator.SetBool(anm_Menu_State, true);
            burnerDust.SetActive(false);
        }
        if(isAnimationDesabled == true){
            return;
        }
        // Forward is scaled by the global character controller's frictionDelta, and strafe is
        // doubled, before reaching the animator.
        _animator.SetFloat(anm_forward_float, currentForward * character_controller_script.instance.moveSetting.frictionDelta);
        _animator.SetFloat(anm_strafe_float, (currentSideway * 2));
        _animator.SetFloat(anm_turn_float, currentTurn);
    }

    /// <summary>
    /// The sign picks the side: negative is left, positive is right, and zero does nothing.
    /// </summary>
    public void StartSideBoost (float right) {
        if(right < 0){
            sideLBoost = true;
        }
        if(right > 0){
            sideRBoost = true;
        }
    }

    /// <summary>
    /// The right arm uses animator layer 1 and the left arm layer 2; the layer goes to full weight
    /// and is not lowered here. Any other point or weapon type does nothing.
    /// </summary>
    public void StartWeaponAnimation(WeaponEquipPoint point, WeaponType type){
        if(isAnimationDesabled == true){
            return;
        }
        if(point == WeaponEquipPoint.rightArm){
            if(type == WeaponType.gun){
                _animator.SetTrigger("R_Arm_Gun");
                _animator.SetLayerWeight(1, 1);
            }else if (type == WeaponType.launcher){
                _animator.SetTrigger("R_Arm_Launcher");
                _animator.SetLayerWeight(1, 1);
            }
        } else if(point == WeaponEquipPoint.leftArm){
            if(type == WeaponType.gun){
                _animator.SetTrigger("L_Arm_Gun");
                _animator.SetLayerWeight(2, 1);
            }else if (type == WeaponType.launcher){
                _animator.SetTrigger("L_Arm_Launcher");
                _animator.SetLayerWeight(2, 1);
            }
        }
    }

}
