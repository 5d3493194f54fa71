/*
 * Asset describing one interaction dialog sequence: scene type, pause flag, dialog lines and an
 * audio clip. UpdateTexts refills each line's text from the Interact localization table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "06_Interact/chrSequence_set")]
public class interact_chr_SObj:ScriptableObject
{
    public int sequence;
    public InteractSceneType sceneType;
    public bool isPauseble;

    public List<DialogSequencer> dialogText;
    public AudioClip aClip;

    [HideInInspector]
    public string folderPath;
    [HideInInspector]
    public int choiceFolder;

    public void UpdateTexts()
    {
        dialogText.ForEach(dlg =>
        {
            if (string.IsNullOrEmpty(dlg.textKey))
            {
                dlg.text = string.Empty;
            }
            else
            {
                // The key is this asset's name, an underscore and the line's textKey, so an asset
                // named intro with textKey 01 looks up intro_01.
                string objKey = this.name + "_" + dlg.textKey;
                dlg.text = LocalizationHelper.GetTextByKey(LocCSV.Interact, objKey);
            }
        });
    }
}
