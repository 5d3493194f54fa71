/*
 * Builds a mech's skill objects once the mech reports ready, and passes damage and HP events from
 * the damage system on to them. Start subscribes to the damage system on the same GameObject. When
 * a mech controller and a parent node are both set, it starts a coroutine that waits for
 * readiness, reads four skill slots and a skill-up rate from the mech data, and creates one child
 * object for each non-empty slot. Each created skill gets callbacks that re-raise its start,
 * finish and rate changes as this component's public events. Damage taken and damage dealt go to
 * every registered skill, and an HP of exactly zero stops and disables them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルを管理する
/// </summary>
public class SkillManager : MonoBehaviour
{
    /// <summary>
    /// スキル発動時のアクション
    /// </summary>
    public event Action<SkillController> actionSkillStart;
    /// <summary>
    /// スキル終了時のアクション
    /// </summary>
    public event Action<SkillController> actionSkillFinish;
    /// <summary>
    /// スキル発動率変更時のアクション
    /// </summary>
    public event Action<SkillController> actionSkillRateChanged;

    /// <summary>
    /// アタッカースキルリスト
    /// </summary>
    public List<SkillController> skillList;
    /// <summary>
    /// 動的に追加されるNULLオブジェクト
    /// </summary>
    public GameObject searchSkillNode;
    /// <summary>
    /// ダメージシステム
    /// </summary>
    [NonSerialized]
    public damage_system_script damageSystem;
    /// <summary>
    /// MECHコントローラ
    /// </summary>
    [NonSerialized]
    public CharacterMechController mechController;
    /// <summary>
    /// アタック系スキルインデックスのカウンター
    /// </summary>
    public int currentAtkIdx { private set; get; }
    /// <summary>
    /// ディフェンス系スキルインデックスのカウンター
    /// </summary>
    public int currentDefIdx { private set; get; }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        // Both components come from this same GameObject. The subscriptions below need the damage
        // system to be present, while the mech controller is only checked before skills are built.
        damageSystem = GetComponent<damage_system_script>();
        mechController = GetComponent<CharacterMechController>();

        // ダメージを受けた時のアクション
        damageSystem.actionDamage += OnDamage;
        // HP更新時のアクション
        damageSystem.actionChangeHp += OnChangeHp;
        // ダメージを与えた時のアクション
        damageSystem.actionDamageTarget += OnDamageTarget;

        // Without both a mech controller and a node to parent skill objects under, no skills are
        // created, and skillList keeps only what was assigned in the inspector.
        if (mechController && searchSkillNode) {
            // MECHの初期化後にスキルを追加
            StartCoroutine(MakeSkills());
        }
    }
    /// <summary>
    /// 初期化後にスキルを追加する
    /// </summary>
    /// <returns>The skills.</returns>
    IEnumerator MakeSkills()
    {
        // Polls once per frame, so skills are built on the first frame the mech reports ready,
        // when its assembler and mech data can be read.
        while (!mechController.isReady) {
            yield return null;
        }

		chr_assembler_script assembler = mechController.chrAssembler;
        U_MechCollection_Holder mech = assembler.mechHolder;
        // The rate is read once, and the same value is passed to all four slots.
        float upRate = mech.finalSkillUpRate();

		// Slots are created in this order, so the attack and defence counters hand out indices in
		// slot order. For example, two attack-type skills get indices 0 and 1, and the first
		// defence-type skill gets 0.
		CreateSkill(mech.offense1Type, upRate);
		CreateSkill(mech.offense2Type, upRate);
		CreateSkill(mech.defense1Type, upRate);
		CreateSkill(mech.defense2Type, upRate);
    }
    /// <summary>
    /// スキルのオブジェクトを作成する
    /// </summary>
    /// <param name="skillId">Skill identifier.</param>
    /// <param name="upRate">Up rate.</param>
    void CreateSkill(SpecialActionList skillId, float upRate)
    {
		// An empty slot creates no object and uses up no index.
		if (skillId != SpecialActionList.No_Action) {
            GameObject obj = new GameObject(skillId.ToString());
            // Passing false keeps the new object's default local transform, which places it at the
            // node itself instead of preserving a world position.
            obj.transform.SetParent(searchSkillNode.transform, false);
			SkillController skill = obj.AddComponent<SkillController>();
            // The manager, id and rate are set right after AddComponent, before AddSkill reads the
            // skill's upType to choose a counter.
            skill.manager = this;
            skill.skillId = skillId;
            skill.skillUpRate = upRate;
            // 追加する
            AddSkill(skill);
        }
    }
    /// <summary>
    /// 発動しているすべてのスキルを止める
    /// </summary>
    public void StopAllSkill()
    {
        // Disabling after stopping leaves each skill inactive until ActiveAllSkill runs, and
        // ActiveAllSkill only re-enables skills without restarting them.
        foreach (SkillController skill in skillList) {
            skill.StopSkill();
            skill.skillEnabled = false;
        }
    }
    /// <summary>
    /// すべてのスキルを再度アクティブにする
    /// </summary>
    public void ActiveAllSkill()
    {
        skillList.ForEach(delegate (SkillController skill) {
            skill.skillEnabled = true;
        });
    }
    /// <summary>
    /// SpecialActionListのスキルIDから検索
    /// </summary>
    /// <param name="skillId">Skill identifier.</param>
    public SkillController FindSkillController(SpecialActionList skillId)
    {
        // Returns the first skill with that id, or null when none matches; with duplicate ids, the
        // one registered earlier wins.
        SkillController find = skillList.Find(delegate (SkillController data) {
            return skillId == data.skillId;
        });
        return find;
    }
    /// <summary>
    /// SkillUpTypeのカテゴリとインデックスで検索
    /// </summary>
    /// <param name="skillUpType">Skill up type.</param>
    /// <param name="idx">Index.</param>
    public SkillController FindSkillController(SkillUpType skillUpType, int idx)
    {
        // The pair matches the per-category counters from AddSkill, so idx 1 with the attack
        // category means the second attack-type skill registered.
        SkillController find = skillList.Find(delegate (SkillController data) {
            return data.upType == skillUpType && data.index == idx;
        });
        return find;
    }

    /// <summary>
    /// スキルの管理リストに追加する
    /// </summary>
    /// <param name="controller">Controller.</param>
    void AddSkill(SkillController controller)
    {
        skillList.Add(controller);
        // Plain assignment replaces any callback the controller already held, so each skill
        // reports only to this manager.
        controller.actionStart = OnSkillStart;
        controller.actionFinish = OnSkillFinish;
        controller.actionRateChanged = OnSkillRateChanged;
        controller.skillEnabled = true;

        // Every category other than attack shares the defence counter.
        if (controller.upType == SkillUpType.attack) {
            controller.index = currentAtkIdx++;
        } else {
            controller.index = currentDefIdx++;
        }
    }
    /// <summary>
    /// ダメージを受けた時の、ディフェンススキルの発動率上昇アクション
    /// </summary>
    /// <param name="damage">Damage.</param>
    void OnDamage(float damage, damage_system_script.DamageType type, GameObject attacker)
    {
        // Every skill receives damage taken, tagged with the defence category. OnDamageTarget
        // sends damage dealt through the same method, tagged as attack.
        foreach (SkillController skill in skillList) {
            skill.AddDamage(SkillUpType.defence, damage);
        }
    }
    /// <summary>
    /// ダメージを与えた時の、アタックスキルの発動率上昇アクション
    /// </summary>
    /// <param name="damage">Damage.</param>
    void OnDamageTarget(float damage)
    {
        foreach (SkillController skill in skillList) {
            skill.AddDamage(SkillUpType.attack, damage);
        }
    }
    /// <summary>
    /// HPが変更された時のアクション
    /// </summary>
    /// <param name="damageSystem">Damage system.</param>
    /// <param name="newHp">New hp.</param>
    void OnChangeHp(damage_system_script damageSystem, float newHp)
    {
        // HPがゼロだったらスキル無効
        if (newHp == 0) {
            // This is an exact float comparison, so the skills stop only when HP is set to exactly
            // 0.
            StopAllSkill();
        }
    }
    /// <summary>
    /// スキルの発動率が変更された時のアクション
    /// </summary>
    /// <param name="skill">Skill.</param>
    void OnSkillRateChanged(SkillController skill)
    {
        // These private handlers re-raise each skill's callbacks as the public events and skip the
        // call when nobody has subscribed.
        if ( actionSkillRateChanged != null){
            actionSkillRateChanged(skill);
        }
    }
    /// <summary>
    /// スキルが発動開始した時のアクション
    /// </summary>
    /// <param name="skill">Skill.</param>
    void OnSkillStart(SkillController skill)
    {

        if ( actionSkillStart != null){
            actionSkillStart(skill);
        }
    }
    /// <summary>
    /// スキルが終了した時のアクション
    /// </summary>
    /// <param name="skill">Skill.</param>
    void OnSkillFinish(SkillController skill)
    {
        if ( actionSkillFinish != null){
            actionSkillFinish(skill);
        }
    }
}
