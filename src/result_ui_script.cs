/*
 * Holds the Text fields for a result screen's reward lines, cost lines and totals.
 */
using UnityEngine;
using UnityEngine.UI;

public class result_ui_script : MonoBehaviour {
    public Text questBaseReward;
    public Text questAchieveReward;
    public Text rewardTotal;

    public Text questBaseCost;
    public Text questAmunitionCost;
    public Text costTotal;

    public Text totalReward;
}
