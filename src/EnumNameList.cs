/// <summary>
/// Declares the named constants the rest of the program uses for server results, scene and hangar
/// navigation, localisation CSV tables, mech part loading, missions, NPC behaviour, skills and
/// weapons. Most members take implicit sequential values from zero. The two [Flags] enums give each
/// member its own bit, so members can be combined with bitwise OR.
/// </summary>
public enum DBServerNextSceneType
{
	Unknown,
	None,			//エラー注意書き表示のみ
	Store,			//ストア
	Title,			//タイトル
	/// <summary>
	/// Set apart from the sequential 0–3 above, so a stored or compared value for this member is
	/// 100, not 4.
	/// </summary>
	RetryOrTitle = 100	//リトライ・タイトル
}

public enum DBServerResponse
{
	None,
	Success,					//成功
	Error,						//エラー
	NetworkUnavailable,			//接続エラー：リトライ
	NetworkUnavailableToTitle,	//接続エラー：タイトル
	ValidationError,			//アプリチェックエラー
	ValidationNonCompletion,	//アプリを最後まで実行していないと発生
	UnknownItem,				//アイテム・反映が失敗
	UnknownError,				//不明なエラー
	UserMismatchError,			//ユーザーコードが違う
	PendingTest					//保留テスト用
};

[System.Flags]
public enum FsmConditionFlag
{
	update = 0x01,
	finish = 0x02,
}

public enum Hangar_State{
	Default,	// デフォルトカスタムルーム
	Interact,	// インタラクトシーンへ
	Custom,		// カスタマイズ画面へ
	Shop,		// ショップシーンへ
	Quest,		// クエスト画面へ
	Map,		//マップ画面へ
}


public enum InteractSceneType{
	_hangar,	// デフォルトカスタムルーム
	_inGame,	//ゲーム（ゲーム以外ではページ遷移時、インタラクトシーンのSEと同じセットを再生。ゲームでは、SEDef_jp_tpsなどゲーム専用の。）
}

// CSVLoader CSVファイル一覧
public enum LocCSV{
	UI = 0,		//UIテキスト用
	Quest,		//クエストテキスト用
	Skill,		//スキルプリセット・パッシブスキルレベル値に関連するテキスト
	Interact,	//インタラクト系バナーのテキスト
	Parts,		//パーツテキスト用
	Shop,		//ショップ系タイトルのテキスト用
	UserRank,	// ユーザーランク
}

[System.Flags]
public enum MechLoadingFlags {
	head = 0x01,
	body = 0x02,
	arm  = 0x04,
	leg  = 0x08,
	wepL = 0x10,
	wepR = 0x20,
	drive  = 0x40,
	sigma  = 0x80,
	/// <summary>
	/// All eight part bits, 0x01 through 0x80, ORed together.
	/// </summary>
	all  = 0xFF,
	/// <summary>
	/// 0x4F is head 0x01 + body 0x02 + arm 0x04 + leg 0x08 + drive 0x40, leaving out both weapons
	/// and sigma.
	/// </summary>
	def  = 0x4F,
}

public enum MissionType{
	Enter_Area,			//指定エリアに入ったら
	Go_To_Position,		//指定地点に来たら
	Eliminate_All,		//全滅させたら
	Waypoint,			//経由地点：イベントを始めるためのポジション作り用
	Mid_Boss,			//中ボス討伐
	Boss,				//ボス討伐
	Ranker,				//ランカー撃破
}

public enum NPC_ActionState{
	Station,		// 待機
	Look_Player,	// プレイヤーを見る
	Go_To_Target,	// 指定位置へ移動
}

public enum SceneList {
	Null,
	IntroLogo_000,
	Start_TopScreen_000,
	LoginScreen,
	TitleScreen_000,
	Hangar_000,
	InGame_000,
	Scene_Manager,
	LoadScreen,
	MultiGame_000,
	MultiGame_001,
	InGame_Test,
	MultiGame_Test,
	NetworkLobby,
}

public enum SkillUpType{
	attack,
	defence,
}






public enum SpecialActionList{
	No_Action,
	armor_lv1,
	armor_lv2,
	armor_lv3,
	armor_lv4,
	bio_lv1,
	bio_lv2,
	bio_lv3,
	bio_lv4,
	shield_lv1,
	shield_lv2,
	shield_lv3,
	shield_lv4,
	shieldBreaker_lv1,
	shieldBreaker_lv2,
	shieldBreaker_lv3,
	shieldBreaker_lv4,
	toxic_lv1,
	toxic_lv2,
	toxic_lv3,
	toxic_lv4,
}

public enum U_Device_OSType {
	/// <summary>
	/// No member is 0, so a field of this type that is never assigned holds a value with no name.
	/// </summary>
	ios = 1,
	android = 2,
}

public enum WeaponEquipPoint {
	any,
	leftArm,
	rightArm,
}

public enum WeaponType {
	gun,
	launcher,
	stingLauncher,
}
