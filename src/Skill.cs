/// <summary>
/// Looks up localized skill texts in the Skill table, keyed by the enum member name, with an
/// "_info" or "_coreInfo" suffix for the descriptions.
/// </summary>
public class Skill {
    public static string GetDisplayName(SpecialActionList skillId) {
        return LocalizationHelper.GetTextByKey(LocCSV.Skill, skillId.ToString());
    }

    public static string GetInfo(SpecialActionList skillId) {
        return LocalizationHelper.GetTextByKey(LocCSV.Skill, skillId.ToString () +"_info");
    }

    public static string GetCoreInfo(SpecialActionList skillId) {
        return LocalizationHelper.GetTextByKey(LocCSV.Skill, skillId.ToString() + "_coreInfo");
    }
}
