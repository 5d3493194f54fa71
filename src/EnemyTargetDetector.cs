/*
 * Keeps a list of objects on the target layers that are inside a sphere trigger on this object and
 * within a vertical band around it. The sphere's radius serves as the detection range, and its
 * value at Start is stored as the default.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 적 타겟 감지
/// </summary>
public class EnemyTargetDetector : MonoBehaviour
{
    /// <summary>
    /// 감지 타겟 레이어
    /// </summary>
    public LayerMask targetLayer;

    public List<GameObject> detectedTarget = new List<GameObject>();

    [NonSerialized]
    public SphereCollider _collider;
    [NonSerialized]
    public float defaultDetectionrange;

    /// <summary>
    /// 최대 높이 (높이 차이)
    /// </summary>
    public float detectHeight = 100;

    private void Awake()
    {
        _collider = GetComponent<SphereCollider>();
    }

    private void Start()
    {
        // Awake has already fetched the collider, so this reads the real radius. Without a
        // SphereCollider it stores 0.
        defaultDetectionrange = detectionRange;
    }

    /// <summary>
    /// 감지 범위
    /// </summary>
    public float detectionRange
    {
        get
        {
            // With no SphereCollider the range reads as 0, and setting it does nothing.
            if (_collider)
                return _collider.radius;
            return 0;
        }

        set
        {
            if (_collider)
                _collider.radius = value;
        }
    }

    /// <summary>
    /// 충동 처리
    /// </summary>
    /// <param name="collider"></param>
    private void OnTriggerEnter(Collider collider)
    {
        if ( ((1<<collider.gameObject.layer) & targetLayer) != 0 && !detectedTarget.Contains(collider.gameObject) )
        {
            float dy = collider.gameObject.transform.position.y - transform.position.y;
            // Squares both sides, so the height gap counts the same above or below. With
            // detectHeight 100, an object 120 units higher is skipped on entry, and its later exit
            // finds nothing to remove.
            if(dy*dy < detectHeight*detectHeight)
                detectedTarget.Add(collider.gameObject);
        }
    }

    /// <summary>
    /// 충돌 처리
    /// </summary>
    /// <param name="collider"></param>
    private void OnTriggerExit(Collider collider)
    {
        if (((1 << collider.gameObject.layer) & targetLayer) != 0 && detectedTarget.Contains(collider.gameObject))
            detectedTarget.Remove(collider.gameObject);
    }
}
