/*
 * One timed dialog line: the time it appears, its text, operator mood and UI layout.
 */
using UnityEngine;

[System.Serializable]
public class DialogSequencer
{
    public float sec;
    [ReadOnly]
    public string text;
    public string textKey;
    public float mood;
    public CutType type;
    public enum CutType
    {
        _default,
        _fullscreen, _playerStatus, _bottomMenu
    }
}
