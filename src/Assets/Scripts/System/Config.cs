/// <summary>
/// 게임 설정값.
/// </summary>
public static class Config
{
	/// <summary>
	/// Static fields, not const, so they can be reassigned at runtime; Init assigns nothing.
	/// </summary>
	public static bool IS_TEST_MODE = false;

	// 성벽 체력, 튜토리얼의 좀비 우리 체력
	public static int WALL_HP_COUNT = 10;
	public static int GAME_LIFE_COUNT = 10;

	// 새 블록이 2일 비율 : 4일 비율
	public static int BLOCK_RATIO_VALUE_2 = 9;
	public static int BLOCK_RATIO_VALUE_4 = 1;

	// 부서진 건물 타워가 돌아오기까지의 턴 수
	public static int DESTORY_TOWER_RESTORE_TURNS = 5;

	// 좀비 웨이브가 시작되는 최소 타워 값, Stage_01에서 자동 정렬을 주는 최소 타워 값
	public static int WAVE_START_MIN_TOWER_VALUE = 8;
	public static int STAGE1_MIN_TOWER_VALUE = 32;

	// 이 웨이브 전까지만 자동 정렬 광고를 권한다.
	public static int AUTO_ALIGN_ADS_LIMIT_WAVE = 10;

	// 보상 광고 오브젝트가 나타나기까지의 초, 전면 광고 사이의 최소 초
	public static int REWARD_ADS_TIMES = 60;
	public static int MIN_ADS_SHOW_TIMES = 180;

	// 몇 판마다 리뷰를 요청하는지
	public static int REVIEW_CONDITION_COUNT = 5;

	// 처음부터 열려 있는 스테이지 수 (Stage_00부터)
	public static int DEFAULT_UNLOCK_MODE_COUNT = 1;

	// Blitz 모드 제한 시간(초)
	public static int BLITZ_MODE_TIME = 180;

	public static string SPRITE_NAME_COLLECTION_BG01 = "2048_ui_collection_bg01";
	public static string SPRITE_NAME_COLLECTION_BG02 = "2048_ui_collection_bg02";

	public static void Init()
	{
	}
}
