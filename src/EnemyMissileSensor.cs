using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 적 미사일 센서
/// 자신을 타겟으로 한 미사일을 감지한다
/// </summary>
public class EnemyMissileSensor : MonoBehaviour
{
    /// <summary>
    /// 감지 타겟 레이어 (미사일 레이어)
    /// </summary>
    public LayerMask targetLayer;

    /// <summary>
    /// 자기 자신
    /// </summary>
    public damage_system_script owner;

    /// <summary>
    /// 감지된 미사일
    /// </summary>
    public List<GameObject> detectedTarget = new List<GameObject>();

    /// <summary>
    /// 충돌 처리
    /// </summary>
    /// <param name="collider"></param>
    void OnTriggerEnter(Collider collider)
    {
        // Layer bit test: a collider on layer 8 contributes 1<<8 = 256, which must be set in
        // targetLayer or the collider is ignored.
        if( ((1<<collider.gameObject.layer) & targetLayer)  != 0 )
        {
            hoaming_missile_script missile = collider.gameObject.GetComponent<hoaming_missile_script>();
            // Only missiles whose target is this sensor's owner are tracked; other missiles
            // crossing the trigger are skipped even on the right layer.
            if(missile != null && missile.targetT == owner)
                detectedTarget.Add(collider.gameObject);
        }
    }

    /// <summary>
    /// 충돌 처리
    /// </summary>
    /// <param name="collider"></param>
    void OnTriggerExit(Collider collider)
    {
        // Removal is by layer only, so a missile that was never added is simply not found and
        // nothing changes.
        if (((1 << collider.gameObject.layer) & targetLayer) != 0)
            detectedTarget.Remove(collider.gameObject);
    }

    /// <summary>
    /// 삭제 되었는지 갱신
    /// </summary>
    void UpdateObjects()
    {
        // Destroyed objects compare equal to null in Unity but stay in the list, so they are
        // purged here before distances are read.
        if(detectedTarget.Count > 0)
        {
            int n = detectedTarget.Count;
            List<GameObject> removes = new List<GameObject>(n);
            for (int i = 0; i < n; ++i)
                if (detectedTarget[i] == null)
                    removes.Add(detectedTarget[i]);

            n = removes.Count;
            for (int i = 0; i < n; ++i)
                detectedTarget.Remove(removes[i]);
        }
    }

    /// <summary>
    /// Per-frame cache of the nearest missile; Update clears it so the search runs at most once per
    /// frame while a result exists.
    /// </summary>
    GameObject currentNearTarget;

    void Update()
    {
        currentNearTarget = null;
    }

    /// <summary>
    /// 가장 가까운 미사일 검출
    /// </summary>
    /// <returns></returns>
    public GameObject NearDetectObject()
    {
        // A cached missile destroyed this frame tests false and forces a fresh search.
        if( currentNearTarget )
            return currentNearTarget;

        UpdateObjects();

        float dist = float.PositiveInfinity;
        Transform myT = transform;
        int n = detectedTarget.Count;
        GameObject retTargetT = null;
        for (int i = 0; i < n; ++i)
        {
            GameObject go = detectedTarget[i];
            if (!go)
                continue;
            // Squared distance keeps the order of real distances and skips the square root.
            float d = (go.transform.position - myT.position).sqrMagnitude;
            if (d < dist)
            {
                retTargetT = go;
                dist = d;
            }
        }
        // Null when no missile is tracked, and a null result is not cached, so each call then
        // searches again.
        currentNearTarget = retTargetT;
        return retTargetT;
    }
}
