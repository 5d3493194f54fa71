/*
 * Opens the app store by calling a static Java method through Unity's AndroidJavaClass bridge, so
 * only the Android path is driven here.
 */
using UnityEngine;
/*
 * UniStoreOpener
 * 
 * ストアを開くクラスです
 * 
 * 
 * 
 * 
 */
public class UniStoreOpener {
	//******************************
	//**	定数定義
	//******************************

	private const string itunesAppId = "YOUR_ITUNES_APP_ID";//iphoneのソースから取得可能なAppId

	//******************************
	//**	コンストラクタ
	//******************************
	public UniStoreOpener () {}

	//******************************
	//**	実行メソッド
	//******************************
	#region Method

	/**
	 * OpenStore
	 * 
	 * ストアを開くメソッドを実行する。
	 */
	public static void OpenStore() {
		AndroidJavaClass c = new AndroidJavaClass("jp.ne.donuts.storeopener.StoreOpener");
		// Calls the static Java method Open with no arguments and reads no result back.
		c.CallStatic("Open");
	}
	#endregion Method
}
