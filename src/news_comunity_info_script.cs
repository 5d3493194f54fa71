/*
 * Runs a news banner carousel. UpdateNews waits for the news list, hides the surplus indicator
 * dots and creates one banner per entry. Update then moves to the next banner every timer seconds,
 * wrapping at the end, and eases the content strip toward that banner's offset. Each banner is 760
 * units wide.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class news_comunity_info_script : MonoBehaviour {
    public Transform bannerContent;

    public Vector2 contentVectorMin;
    public Vector2 contentVectorMax;

    public GameObject bannerObj;
    public int index;

    public float timer;
    float timerCount;

    public List<GameObject> banners;

    public GameObject[] checkItems;
    public GameObject highlightItem;

    bool isLoadingFinish;

	// Use this for initialization
	void Start () {
        // Update does nothing until this coroutine sets isLoadingFinish.
        StartCoroutine(UpdateNews());
	}

    void Update(){
        if(isLoadingFinish){
            timerCount += time_manager_script.deltaTime;
            if(timerCount >= timer){
                timerCount = 0;

                index += 1;
                // The index wraps to 0 after the last banner. For example, with 3 banners the
                // sequence is 0, 1, 2, 0.
                if(index > banners.Count-1){
                    index = 0;
                }

                highlightItem.transform.position = checkItems[index].transform.position;
            }
            
            // Lerp with deltaTime*5 eases the strip toward its target. For example, with 3 banners
            // at index 1, offsetMin heads to x -760 and offsetMax to x 760.
            bannerContent.gameObject.GetComponent<RectTransform>().offsetMin = Vector2.Lerp(bannerContent.gameObject.GetComponent<RectTransform>().offsetMin, new Vector2(760*index*-1,0), time_manager_script.deltaTime*5);
            bannerContent.gameObject.GetComponent<RectTransform>().offsetMax = Vector2.Lerp(bannerContent.gameObject.GetComponent<RectTransform>().offsetMax, new Vector2(760 * (banners.Count-1) - (760*index),0), time_manager_script.deltaTime*5);
        }
    }


    IEnumerator UpdateNews(){
        // The loop waits only while the info object exists but its list is still null; if there is
        // no info object, it exits at once.
        while(SingletonBehaviour<uManager_script>.instance.myNewsInfo != null && SingletonBehaviour<uManager_script>.instance.myNewsInfo.myNews == null){
            yield return null;
        }

        for(int i = 0; i < checkItems.Length; i++){
            // Indicator dots beyond the number of news entries are hidden; all of them are hidden
            // when there is no news info.
            if(SingletonBehaviour<uManager_script>.instance.myNewsInfo == null || i > SingletonBehaviour<uManager_script>.instance.myNewsInfo.myNews.Count-1){
                checkItems[i].SetActive(false);
            }
        }

        if(SingletonBehaviour<uManager_script>.instance.myNewsInfo != null){
            for(int i = 0; i < SingletonBehaviour<uManager_script>.instance.myNewsInfo.myNews.Count; i++){
                banners.Add(Instantiate(bannerObj, bannerContent));
                banners[i].GetComponent<news_comunity_tab_script>().bannerImg.sprite = SingletonBehaviour<uManager_script>.instance.myNewsInfo.myNews[i].news_Image;

                // After the loop the strip sits at -760*(count-1), on the last banner, which
                // matches the index set below.
                bannerContent.gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(-760*i,0);
            }
        }

        // Starting on the last banner makes the first timer tick wrap to banner 0.
        index = banners.Count-1;

        isLoadingFinish = true;
    }
}
