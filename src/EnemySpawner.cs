using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 적 리스폰
/// 지정된 주기로 스폰한다
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    [Serializable]
    public class SpawnInfo
    {
        public GameObject spawnPrefab;
        public float delay;
        public int count;
        public float time;
        public float interval = 1;
    }

    public List<SpawnInfo> spawnList = new List<SpawnInfo>(1);

    /// <summary>
    /// 무조건 파괴
    /// </summary>
    public event Action<EnemySpawner> actionOnDestroy;

    void Start()
    {
        // Every entry is counted before the coroutines start, as one that spawns nothing ends
        // inside StartCoroutine.
        currentSpawnListCount = spawnList.Count;
        foreach( var s in spawnList )
        {
            // One coroutine per entry; currentSpawnListCount counts entries still spawning, and
            // the spawner cannot finish while any remain.
            StartCoroutine(UpdateSpawn(s));
        }
    }

    /// <summary>
    /// 시간간격을 두고 스폰한다
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    IEnumerator UpdateSpawn(SpawnInfo info)
    {
        if (info.delay > 0)
            yield return new WaitForSecondsRealtime(info.delay);

        // Zero time or count is raised to 1 so an entry spawns at least once.
        float timer = info.time;
        int count = info.count;

        if( timer == 0 )
            timer = 1;
        if( count == 0 )
            count = 1;
            
        // The loop ends when either limit runs out, and a negative time or count ends it before
        // any spawn.
        while (timer > 0 && count > 0)
        {
            GameObject go = Instantiate(info.spawnPrefab, transform.position, transform.rotation, transform);
            go.SetActive(true);

            enemy_placer_script[] placers = go.GetComponentsInChildren<enemy_placer_script>();

            for( int i = 0; i < placers.Length; ++i )
            {
                placers[i].actionOnDeath += OnEnemyDeath;
            }
            // Every placer found under the new instance adds one living enemy; each death
            // subtracts one.
            currentSpawnCount += placers.Length;

            yield return new WaitForSecondsRealtime(info.interval);

            // A configured count of 0 or less is never decremented, so only time limits the loop;
            // likewise time 0 or less leaves only count, and with both 0 the entry spawns once.
            if(info.count > 0 || info.time == 0)
                count--;
            if (info.time > 0)
                timer -= info.interval;
        }

        currentSpawnListCount--;

        // The last entry to finish may see enemies still alive; in that case the final death
        // triggers OnDestroy instead.
        if (IsSpawnFinished())
            OnDestroy();
    }

    int currentSpawnListCount;
    int currentSpawnCount;

    /// <summary>
    /// 적 사망
    /// </summary>
    /// <param name="enemy"></param>
    void OnEnemyDeath(enemy_placer_script enemy)
    {
        --currentSpawnCount;

        if (IsSpawnFinished())
            OnDestroy();
    }

    /// <summary>
    /// 파괴 됨
    /// </summary>
    void OnDestroy()
    {
        if( actionOnDestroy != null )
        {
            actionOnDestroy(this);
            // Heard once: the engine calls this again when the finished spawner is destroyed.
            actionOnDestroy = null;
        }

        // Deactivation rather than destruction, so listeners receive this spawner while it still
        // exists.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 스폰이 종료되었는가
    /// </summary>
    /// <returns></returns>
    public bool IsSpawnFinished()
    {
        // True only when all entries finished spawning and every counted enemy has died.
        return currentSpawnCount == 0 && currentSpawnListCount == 0;
    }
}
