using UnityEngine;

namespace DiceClient
{
	public static class Constants
	{
		public const int MAX_CHANCE_CARD =  2;	// 기회 카드 개수

        public const int MaxMissionGoalCount = 20;
        public const int MissionBox_OpenLimit = 12;

		public const int TutorialBoxIndex = 1000;

        public const float RESULT_EXIT_TIME = 30.0f;    // 결과 화면에서 나가기까지 걸리는 시간(초 단위)

		public const int FreeBoxID = 1001;

        public const int OnceReqRankingCount = 50;

        /// <summary>
        /// QuickSDK product codes and endpoints for the Android and iOS payment and login flow.
        /// </summary>
        public const string Product_code_Android	= "YOUR_ANDROID_PRODUCT_CODE";
		public const string Product_code_IOS		= "YOUR_IOS_PRODUCT_CODE";
		public const string PayCallback				= "http://203.0.113.10/web/api/delivery_quicksdk.php";
		public const string CheckUrl				= "http://checkuser.sdk.quicksdk.net/v2/checkUserInfo";

		/// <summary>
		/// Length limits for QuickSDK login token and product code strings.
		/// </summary>
		public const int MAX_QUICK_SDK_LOGIN_TOKEN = 512;
		public const int MAX_QUICK_SDK_PRODUCTCODE = 64;

		public const string YouMeng_AppKey_Android = "YOUR_UMENG_APPKEY_ANDROID";
		public const string YouMeng_AppKey_Ios     = "YOUR_UMENG_APPKEY_IOS";
		public const string YouMeng_AppKey_Windows = "YOUR_UMENG_APPKEY_WINDOWS";

		/// <summary>
		/// Static rather than const so both modes can be switched at runtime.
		/// </summary>
		public static bool NO_GOLD_MODE	=	true;		// 각자 몬스터 고정, 골드 사용 없이 게임 진행됨
		public static bool NO_SKILL_MODE	=	true;	// 각자 몬스터 고정, 스킬 사용 없이 게임 진행됨

		public const int	CHANCE_CARD_ID_NULL		= -1;
		public const int	PAWN_SKILL_COOL_TIME	= 3;

		public const int	DICE_CNT_MAX_PER_ONETIME= 3;	
		public const int	DICE_MAX_TIMES_PER_TURN	= 3;
		/// <summary>
		/// Sentinel dice values sit at or below zero so they can never be taken for a real face.
		/// </summary>
		public const int	DICE_NUM_NULL           = -2;   // 넘겨줄 때 로직적으로 안사용하는 값
        public const int	DICE_NUM_BACK_DO        = -1;   // 넘겨줄 때 로직적으로 안사용하는 값
        public const int	DICE_NUM_CHANCECARD     = 0;

		/// <summary>
		/// Major version must match the server's exactly or connection is refused.
		/// </summary>
		public static sbyte	PROTOCOL_VER_MAJOR = 8;		// 메이저 프로토콜 버전. 접속시 동일 버전 아니면 접속 불가...
		public static sbyte	PROTOCOL_VER_MINOR = 1;		// 마이너 프로토콜 버전

		public const int	SIMPLE_ACCOUNT_NAME	= 24;	// 영문 아이디 길이
		public const int	MAX_USER_NAME	    = 64;	// 닉네임 길이
		public const int	MAX_ACCOUNT_PID	    = 64;	// 계정 PID 길이
        public const int	MAX_QQ_PID          = 64;   // QQ     PID 길이
        /// <summary>
        /// Counted in characters, not bytes.
        /// </summary>
        public const int	MAX_SPEECH          = 32;   // 10는 한자, 나머지 한글... 114 bytes

		public static int MAX_CONNECT_COUNT = 1;	// 최대 접속 가능한 수 1

		public const int	CHARACTER_SLOT_CNT = 4;		// 캐릭터 슬롯 수 4
		public const int	PLAYER_SLOT_CNT	= 3;		// 플레이어 슬롯 수 3
		public const int	BATTLE_REWARD_ITEM_CNT = 5;		// 전투 승리보상 슬롯 5

		public const int	IP_ADDRESS_STR_LEN = 40;	// xxx.xxx.xxx.xxx 형태의 IP 주소 스트링 길이

		public const int	PLAYER_KEEPBUF_SLOT_SKIPMOVE = 0;
		public const int	PLAYER_KEEPBUF_SLOT_ATTACK = 1;

		/// <summary>
		/// Tutorial games use two players, the user and one guide bot.
		/// </summary>
		public static byte	PLAYER_NUM_FOR_BEGINNER = 2;	// 튜토리얼 플레이어 수 - 플레이어2 : 가이드 봇1
		public static byte	PLAYER_NUM = 3;		// 일반 플레이어 수 - 플레이어랑 봇2
		public static int	MAX_PAWN_COUNT = 3;	// 캐릭터 장수

		public const int	LAST_ROOT_NODE = 19;		// the last node of the outer loop before the root (Board line 3 ends at 19)

		public static int	MAX_MOVABLE_NODE_NUM = 4;	// 이동 가능 갈래 수 - 추후 상황에 따라 수정 가능...
		public static int	MAX_DICE_COUNT = 3;			// 사용할 주사위 개수
		/// <summary>
		/// After 30 turns the game ends in a draw.
		/// </summary>
		public static int	MAX_GAME_TURN = 30;			// 최대 게임 턴 수, 30턴 지나면 무승부로 끝난다

		public static int	MAX_ROLL_COUNT = 3;		// 한 턴에 최대 주사위 굴리는 횟수

		public static int	MAX_BIG_WIN_MAG = 4;			// 큰 승리 배당률
		public static int	SCORE_COMPLETE_PAWN = 5;		// 캐릭터 1장 완료
		/// <summary>
		/// Indexed by completed pawns minus two: two gives 15, three gives 30, four gives 40.
		/// </summary>
		public static int[] SCORE_COMPLETE_COMBINE_PAWN = { 15, 30, 40 };	// 캐릭터 2장 완료, 3장 완료, 4장 완료
		public static int	SCORE_ATTACK = 1;				// 일반 공격 킬 추가 점수
		/// <summary>
		/// A combo attack doubles the score, so a normal kill of 1 becomes 2.
		/// </summary>
		public static int   ATTACK_COMBO_MAG = 2;	        // 콤보 공격 시 2배

		public static int CARD_SLOT_CNT = 3;
		public const int MAX_ITEM_CARD = 3;			// 게임 중 생성 가능한 아이템 카드 최대개수: 총 5개
		public const int MAX_ADD_ITEM_CARD = 2;			// 게임 중 생성 가능한 아이템 카드 최대개수: 총 5개

		public static float	WIN_CHANCE_WAITTIME	= 0.3f;
		public static float	JUMP_DURATION = 0.7f;
		public static int	EFF_FX_Toon_Circle_COUNT = 6;
		public static float EFF_PAY_DURATION = 0.65f;								// Pay 이펙트 재생시간
		public static float EFF_Mana_DURATION = 1.9f;								// Mana 이펙트 재생시간
		public static float POSITION_CHANGE_DURATION = 0.7f;							// 배치 바꾸기 연출 시간
        public static float MOVE_DURATION = 0.3f;                                   // 말이 한칸 움직이는데 걸리는 시간
        public static float CAMERA_ZOOM_DURATION = 0.35f;                            // 카메라 줌 속도

		public static float AUTO_DELAY = 0.5f;			
		public static float SHOW_MY_TURN_TIME   = 1.0f;
		public static float SHOW_BATTLE_END_TIME = 1.5f;	// 결과화면 까지 걸리는 시간

		public static float ROLL_THE_DICE_TIME = 50.0f;	// 주사위 굴리기 제한시간
		public static float ACTION_TIME = 20.0f;			// 각 플레이 제한시간

		/// <summary>
		/// Tutorial limits are the normal ones plus 600 seconds: 50 becomes 650 for a roll and 20
		/// becomes 620 for an action.
		/// </summary>
		public static float ROLL_THE_DICE_TIME_FOR_BEGINNER = ROLL_THE_DICE_TIME+600.0f;	// 튜토 주사위 굴리기 제한시간
		public static float ACTION_TIME_FOR_BEGINNER = ACTION_TIME+600.0f;					// 튜토 각 플레이 제한시간

		public static float CHANCE_CARD_TIME = 10.0f;		// 기회 카드로 이동 제한시간
		public static float SELECT_ORDERING_CARD_TIME = 5.0f;	// 캐릭터 배치 전략으로 선택 제한시간

		public static float EFF_USE_SKILL_DURATION = 0.5f;			// 스킬 사용 이팩트 재생 시간
		public static float MOVE_PAWN_CARD_DURATION = 0.65f;			// 캐릭터, 기회 카드 이동 이팩트 재생 시간
		public static float MOVE_NET_DURATION = 0.7f;			// 그물 이동 이팩트 재생 시간

		public static float END_GAME_ZOOM_DURATION = 1.0f;	// 게임 종료시, 주사위 펼치는 시간

		public static float PAWN_Y_POS = 0.0f;	// 캐릭터 Y위치가 보는 방향에 따라 달라서 지정해줌

		/// <summary>
		/// At 1800 seconds per step and at most 5 steps, time-based refill covers 2.5 hours.
		/// </summary>
		public const int SD_STAMINA_SECONDS_PER_ADD = 1800;	// 초단위, 30분씩 증가
		public const int SD_STAMINA_TIME_ADD_MAX = 5;		// 스태미나 충전 가능 횟수
		public const int SD_STAMINA_MAX = 999;			// 스태미나 최대 축적치
		
		public const int TIMEBOX_SLOT_CNT = 4;  //슬롯개수/날짜별로 하나하나 시간이 다르게 됨
		public static int MAX_CHANCE_CARD_BOX  = 2;  // 기회카드로 획득할 수 있는 보물상자 개수
		/// <summary>
		/// Unix time in seconds; dates near the signed 32-bit limit overflow beyond this.
		/// </summary>
		public const int TIME_20380101 = 2145884401;   // 2038년까지만 지원하자~ :)
		public static int[] ScoreBoxID = { 1101, 1102, 1103, 1104, 1105 };

		public const int SHOP_ITEM_SLOT_CNT = 3;
        public const int SHOP_ITEM_REFRESH_CASH = 50;

        public const int CHARACTER_SKILL_USE_ROUNT = 3;
		public const int MAIL_ITEM_CNT = 5;				// 메일 아이템 슬롯: 5개
		public const int MAIL_READ_10 = 10;				// 메일 읽으세요
		public const int MAIL_ITEMTAKE_10 = 10;			// 아이템은 잠금하시고 받으세요
		public const int MAIL_DELETE_10 = 10;			// 잠금 없는 메일을 삭제하시면 아이템을 볼 수 없습니다
		public const int MAIL_LOCK_10 = 10;				// 기간 내 잠금하지 않은 아이템은 자동 삭제됩니다
		public const int MAIL_LIST_MAX_CNT = 64;		// 메일 받는 편지 수 상한

		public const string EDITOR_REPLAY = "EditorReplay";
		public const string EDITOR_REPLAY_PATH = "EditorReplayPath";
		public const string VELRAFEN_SHADER = "NJG";

		public static string STANDALONE_LAUNCHER_PATH	= "Launcher.exe";
		public static string STANDALONE_WEB_BOX_PATH	= "DiceBox.exe";
		public static string DOWNLOAD_STANDALONE_URL	= string.Empty;
		/// <summary>
		/// Format arguments {0} to {2} are filled by the caller; the G before {0} is part of the
		/// pay parameter.
		/// </summary>
		public static string RECHARGE_URL				= "http://qqgameplatcdn.qq.com/social_hall/app_frame/?appid=YOUR_QQ_APP_ID&param=pay|G{0}|{1}|{2}";
		public static string BLUE_VIP_OFFICIAL_WEBSITE	= "http://gamevip.qq.com/?ADTAG=VIP.WEB.klfxq";
		public static string BLUE_VIP_PURCHASE			= "http://qqgameplatcdn.qq.com/social_hall/app_frame/?appid=YOUR_QQ_APP_ID&param=bluevip||{0}";

		public const string gauge_bar_green	= "gauge_glass_bar_green";
		public const string gauge_bar_yellow= "gauge_glass_bar_yellow";
		public const string gauge_bar_red	= "gauge_glass_bar_red";

		public const int EMOTION_COUNT		= 5;
		public const int EMOTIONTEXT_COUNT	= 6;

		public static readonly string achievement_collector_i	= "YOUR_ACHIEVEMENT_COLLECTOR_I_ID";
		public static readonly string achievement_collector_ii	= "YOUR_ACHIEVEMENT_COLLECTOR_II_ID";
		public static readonly string achievement_arena_2		= "YOUR_ACHIEVEMENT_ARENA_2_ID";
		public static readonly string achievement_arena_3		= "YOUR_ACHIEVEMENT_ARENA_3_ID";
		public static readonly string achievement_box_open		= "YOUR_ACHIEVEMENT_BOX_OPEN_ID";
		public static readonly string achievement_box_collector	= "YOUR_ACHIEVEMENT_BOX_COLLECTOR_ID";
		public static readonly string achievement_box_destroyer	= "YOUR_ACHIEVEMENT_BOX_DESTROYER_ID";
		public static readonly string achievement_rookie		= "YOUR_ACHIEVEMENT_ROOKIE_ID";
		public static readonly string achievement_veteran		= "YOUR_ACHIEVEMENT_VETERAN_ID";
		public static readonly string achievement_legend		= "YOUR_ACHIEVEMENT_LEGEND_ID";
		public static readonly string achievement_test			= "YOUR_ACHIEVEMENT_TEST_ID";

		public static readonly string leaderboard_arena_coin	= "YOUR_LEADERBOARD_ARENA_COIN_ID";
		public static readonly string leaderboard_test			= "YOUR_LEADERBOARD_TEST_ID";
	}
}
