using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Applies the theme colour to every splash image in Awake, before any Start runs.
/// </summary>
public class Ranker_Intro_Canvas : MonoBehaviour {

    public Text ranker_Name;
    public RawImage ranker_Logo;
    public Color themeColor;

    public Image[] splashes;

    // Use this for initialization
    void Awake () {
        for (int i=0; i<splashes.Length; i++)
        {
            splashes[i].color = themeColor;
        }
    }

    void Start()
    {

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
