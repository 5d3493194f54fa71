using UnityEngine;

public class top_hud_script : MonoBehaviour
{
    public RectTransform radarDir;
    /// <summary>
    /// Default is 5 units; the inspector value replaces it.
    /// </summary>
    public float inRadarDist = 5f;

    // Use this for initialization
    void Start()
    {
    }
}
