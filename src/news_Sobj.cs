/*
 * Asset holding the list of NewsInfo entries shown as news.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "30_News/news_List")]
public class news_Sobj:ScriptableObject
{
    public List<NewsInfo> myNews;
}
