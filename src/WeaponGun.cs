/*
 * A particle-stream gun with an overheat cycle. Every frame it advances its run timer, then turns
 * the stream on while the trigger is held and the gun is not overheated, and off otherwise.
 * Particle hits on anything but the owner apply damage and spawn a hit effect.
 */
using UnityEngine;

public class WeaponGun : WeaponBase
{
    public float runningTime = 2f;       // 継続稼動時間        
    public float coolingTime = 2f;      //	稼動後の休み時間

    float _runningTimer = 0f;
    bool _isRunnning = true;          // 這射可能期間の判定

    Coroutine soundCoroutine;

    public override void FireUpdate()
    {
        UpdateRunning();
        if (isFire && _isRunnning)
        {
            this.Fire();
        }
        else
        {
            this.FireStop();
        }
    }

    public override bool IsRunning()
    {
        return isFire && _isRunnning;
    }

    // オーバーヒート管理
    void UpdateRunning()
    {
        // 無限稼動
        if (runningTime == 0f)
        {
            return;
        }
        // 這射命令中のみカウント
        _runningTimer += time_manager_script.deltaTime;

        // 稼動限界時間を超えたら
        if (_isRunnning && _runningTimer >= runningTime)
        {
            // The timer advances every frame, firing or not. With runningTime 2 and coolingTime 2,
            // holding the trigger shuts the gun off at 2 s, and it can fire again 2 s later.
            _isRunnning = false;
            // カウンタをクリアする
            _runningTimer = 0f;
        }

        // 這射中ではない
        if (!_isRunnning || !isFire)
        {
            // 休み時間が過ぎたら、稼動可能状態に
            if (_runningTimer >= coolingTime)
            {
                _isRunnning = true;
                // カウンタをクリアする
                _runningTimer = 0f;
            }
        }
    }

    public override void Fire()
    {
        if (_isPerticleEnabled)
        {
            // Fire and FireStop are called every frame, so the particle flag serves as the firing
            // state, and the controller hears only about starts and stops.
            return;
        }
        base.Fire();

        this.ParticleEmit(true);
    }


    public override void FireStop()
    {
        if (!_isPerticleEnabled)
        {
            return;
        }
        base.FireStop();

        this.ParticleEmit(false);
    }

    void OnParticleCollisionEvent(ParticleCollisionEvent hit)
    {
        GameObject obj = hit.colliderComponent.gameObject;

        // オーナーではなかったら
        if (obj != _weaponController.owner)
        {
            damage_system_script damageSystem = obj.GetComponent<damage_system_script>();
            if (damageSystem)
            {
                damageSystem.AddDamage(this.damageRate, _weaponController.owner);
            }
            // ヒットエフェクトを生成
            Instantiate(this.hitBlast, hit.intersection, Quaternion.FromToRotation(Vector3.up, hit.normal));
        }
    }
}
