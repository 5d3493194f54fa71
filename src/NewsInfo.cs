/*
 * Serializable news entry holding the ID, new flag, text fields, description asset and image.
 */
using System;
using UnityEngine;

[Serializable]
public class NewsInfo
{
	public int news_ID;
	public bool isNew;
	public string news_Label;
	public string news_Header;
	public string news_Summary;
	public TextAsset raw_Description;
	public Sprite news_Image;
}
