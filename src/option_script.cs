/*
 * Options panel with settings, road map and account tabs, all reading from and writing to the
 * uManager_script singleton. Each time it is enabled, it switches to the settings tab, fills the
 * account texts and loads the stored volumes into the sliders. Every frame while the settings tab
 * is visible, it writes the slider values back to playerObj.volumeSet. The road map tab rebuilds
 * one news tab per myNewsInfo entry, and OnBanner_Open shows an entry's details and marks it read
 * by recording its news_ID in noticeConfirmID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class option_script:MonoBehaviour
{
    public static option_script instance;
    public GameObject settingMenu;
    public GameObject roadMapMenu;
    public GameObject accountMenu;
    public GameObject newsScreen;

    [Space(10)]
    public Text versionId;
    public Text email;
    public Text userID;
    public Text playerID;
    public Text rank;
    public Text diaR;
    public Text creditR;

    [Header("Sliders")]
    public Slider masterVolume;
    public Slider bgmVolume;
    public Slider voiceVolume;

    [Header("News")]
    public GameObject newsTab;
    public GameObject newsContent;
    public GameObject newsHolder;
    public List<GameObject> _newsList;
    public List<int> noticeConfirmID;
    [Header("Debug")]
    public GameObject resetButton;
    public GameObject debugButton;
    private void Start()
    {
        // The first instance to reach Start keeps the static slot; any later one destroys its own
        // GameObject.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }
    private void OnEnable()
    {
        // The reset and debug buttons are hidden again on every enable.
        resetButton.SetActive(false);
        debugButton.SetActive(false);

        settingMenu.SetActive(true);
        roadMapMenu.SetActive(false);
        accountMenu.SetActive(false);

        ResetOptionInfo();
        // Runs in OnEnable, before any Update, so the sliders hold the stored volumes before
        // SetVolume first copies them back; reversing this would overwrite the saved volumes with
        // the sliders' current values.
        InnitVolume();
    }

    private void Update()
    {
        if (settingMenu.activeSelf)
        {
            SetVolume();
        }
    }
    void InnitVolume()
    {
        // Maps a stored volume v to v / 80 + 1, so -80 gives 0, -40 gives 0.5 and 0 gives 1.
        masterVolume.value = uManager_script.instance.playerObj.volumeSet.masterVolume / 80 + 1;
        bgmVolume.value = uManager_script.instance.playerObj.volumeSet.bgmVolume / 80 + 1;
        voiceVolume.value = uManager_script.instance.playerObj.volumeSet.voiceVolume / 80 + 1;
    }
    void SetVolume()
    {
        // Inverse of InnitVolume: a slider at 0.25 stores (0.25 - 1) * 80 = -60. This changes only
        // the in-memory playerObj; nothing here saves it.
        uManager_script.instance.playerObj.volumeSet.masterVolume = (masterVolume.value - 1) * 80;
        uManager_script.instance.playerObj.volumeSet.bgmVolume = (bgmVolume.value - 1) * 80;
        uManager_script.instance.playerObj.volumeSet.voiceVolume = (voiceVolume.value - 1) * 80;
    }
    public void ResetOptionInfo()
    {
        versionId.text = Application.version;
        userID.text = uManager_script.instance.deviceObj.encryptUserID.ToString();
        playerID.text = uManager_script.instance.playerObj.playerName;
        rank.text = uManager_script.instance.playerObj.rankLevel.ToString();
        diaR.text = uManager_script.instance.playerObj.diamond.ToString();
        creditR.text = uManager_script.instance.playerObj.credit.ToString();
        // A null or empty email shows the localized regist_mail_placeholder text instead.
        if (uManager_script.instance.userObj.uEmail != null && uManager_script.instance.userObj.uEmail != string.Empty)
        {
            email.text = uManager_script.instance.userObj.uEmail;
        }
        else
        {
            email.text = LocalizationHelper.GetTextByKey(LocCSV.UI, "regist_mail_placeholder");
        }
    }

    public void OnSetting_Select()
    {
        settingMenu.SetActive(true);
        roadMapMenu.SetActive(false);
        accountMenu.SetActive(false);
    }

    public void OnRoadMap_Select()
    {
        settingMenu.SetActive(false);
        roadMapMenu.SetActive(true);
        accountMenu.SetActive(false);

        // The old tab objects are destroyed before LoadNewsTabs clears _newsList, because after
        // Clear their references would be lost and the tabs would stay in the holder.
        for (int i = 0; i < _newsList.Count; i++)
        {
            Destroy(_newsList[i].gameObject);
        }
        LoadNewsTabs();
    }

    public void OnAccount_Select()
    {
        settingMenu.SetActive(false);
        roadMapMenu.SetActive(false);
        accountMenu.SetActive(true);
    }

    public void OnBanner_Open(int index)
    {
        newsScreen.SetActive(true);
        newsScreen.GetComponent<news_canvas_info_script>().index = index;
        // index must be valid for both myNews and _newsList, which holds only while LoadNewsTabs
        // has built one tab per news entry in the same order.
        newsScreen.GetComponent<news_canvas_info_script>().newsImage.sprite = uManager_script.instance.myNewsInfo.myNews[index].news_Image;
        newsScreen.GetComponent<news_canvas_info_script>().newsHeader.text = uManager_script.instance.myNewsInfo.myNews[index].news_Header + " ver:" + Application.version.ToString();
        newsScreen.GetComponent<news_canvas_info_script>().newsSummary.text = uManager_script.instance.myNewsInfo.myNews[index].news_Summary;
        newsScreen.GetComponent<news_canvas_info_script>().newsDescription.text = uManager_script.instance.myNewsInfo.myNews[index].raw_Description.text;
        // An entry is marked read only if it is new and its news_ID is not yet recorded, so
        // noticeConfirmID gets no duplicates. The flag is cleared on both the data entry and its
        // tab.
        if (uManager_script.instance.myNewsInfo.myNews[index].isNew && !noticeConfirmID.Contains(uManager_script.instance.myNewsInfo.myNews[index].news_ID))
        {
            noticeConfirmID.Add(uManager_script.instance.myNewsInfo.myNews[index].news_ID);
            uManager_script.instance.myNewsInfo.myNews[index].isNew = false;
            _newsList[index].GetComponent<news_list_info_script>().isNew = false;
        }
    }

    public void OnBanner_Close()
    {
        newsScreen.SetActive(false);
    }

    public void LoadNewsTabs()
    {
        _newsList.Clear();
        for (int i = 0; i < uManager_script.instance.myNewsInfo.myNews.Count; i++)
        {
            // Each tab is parented to newsHolder, and its list position i matches its myNews
            // index, which OnBanner_Open relies on.
            _newsList.Add(Instantiate(newsTab, newsHolder.transform));
            _newsList[i].GetComponent<news_list_info_script>().iconLabel.text = uManager_script.instance.myNewsInfo.myNews[i].news_Label;
            _newsList[i].GetComponent<news_list_info_script>().newsIndex = i;
            _newsList[i].GetComponent<news_list_info_script>().isNew = uManager_script.instance.myNewsInfo.myNews[i].isNew;
            _newsList[i].GetComponent<news_list_info_script>().newsHeader.text = uManager_script.instance.myNewsInfo.myNews[i].news_Header + " ver:" + Application.version.ToString();
            _newsList[i].GetComponent<news_list_info_script>().newsSummary.text = uManager_script.instance.myNewsInfo.myNews[i].news_Summary;
            // Grows the content area by 190 units per tab; after the third tab, offsetMin.y is
            // -570. With no news, the offset is left as it was.
            newsContent.GetComponent<RectTransform>().offsetMin = new Vector2(0, -190 * (i + 1));
        }
    }
}
