using System.Runtime.InteropServices;

namespace DiceClient {

    #region Structures


    // Business Class Structures

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sAccountInfo {
        /// <summary>
        /// With Pack = 1 and sequential layout, fields sit back to back with no padding, so the
        /// byte image matches the wire only while field order and sizes stay exactly as declared;
        /// moving or retyping any field shifts every later offset.
        /// </summary>
        public ushort size;

        /// <summary>
        /// ByValTStr with SizeConst 65 marshals an inline fixed buffer of 65 characters including
        /// the terminator, so at most 64 characters survive and longer strings are truncated when
        /// marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string pID;

        public int uID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string name;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sBattleInfo {
        public ushort length;

        /// <summary>
        /// Embedded by value, so its whole packed size is counted inside this struct and any change
        /// to it moves every field below.
        /// </summary>
        public sRoomInfoHeader roomInfoHeader;

        /// <summary>
        /// Player slots are signed bytes, so they range from -128 to 127.
        /// </summary>
        public sbyte firstPlayerSlot;
        public sbyte currentPlayerSlot;

        /// <summary>
        /// ante, like the money fields elsewhere, is a 64-bit long and takes eight bytes in the
        /// packed layout.
        /// </summary>
        public long ante;

        // GameSession 정보들.
        public short gameTurn;

        #region Special Info - 초기화하지 않음

        public sbyte diceCount;
        public sbyte attackCombo;
        public sbyte attackCountByAddManaSkill;

        /// <summary>
        /// I1 makes each bool a single byte on the wire instead of the default four-byte Win32
        /// BOOL; dropping the attribute would shift every following offset.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool extraDiceDouble;

        [MarshalAs(UnmanagedType.I1)]
        public bool extraDiceChanceCard;

        [MarshalAs(UnmanagedType.I1)]
        public bool extraDiceAttack;

        [MarshalAs(UnmanagedType.I1)]
        public bool extraDiceSkill;

        /// <summary>
        /// Embedded by value; its size feeds into the offsets of the two slot fields that follow.
        /// </summary>
        public sOnDiceNumber onDiceNumber;

        public sbyte succeededAttackPlayerSlot;
        public sbyte succeededAttackPawnSlot;

        #endregion
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sBattlePlayer {
        /// <summary>
        /// current score in game 
        /// </summary>
        public int score;

        /// <summary>
        /// R4 pins this to a four-byte float in the packed layout.
        /// </summary>
        [MarshalAs(UnmanagedType.R4)]
        public float mana;

        public long changeCoin;

        /// <summary>
        /// Each flag is marshalled as one byte (U1), not the four-byte default for bool, and the
        /// array must hold exactly 3 elements when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.U1)]
		public bool[] keepCard;
        [MarshalAs(UnmanagedType.R4)]
        public float bigWin;

        /// <summary>
        /// The array length is tied to ePlayerBufType.Max, so adding a player buff type grows this
        /// struct and changes the packet size; both sides must agree on Max. Assigning an array of
        /// any other length fails when the struct is marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)ePlayerBufType.Max, ArraySubType = UnmanagedType.U1)]
        public sbyte[] bufs;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sBattleReward {
        public long money;
        public long gold;

        /// <summary>
        /// Item indexes and quantities are parallel fixed arrays of 5: entry i of rewardItemQtys
        /// belongs to entry i of rewardItemIndexs, and both must hold exactly 5 elements when
        /// marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public int[] rewardItemIndexs;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public int[] rewardItemQtys;

        public int winTimeBoxIndex;
        public sbyte timeBoxSlot;

        public long changeCoinAll;

        public sbyte goalCnt;
        public sbyte missionGoalCnt;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sCarriageInfo {
        public sbyte index;
        public sbyte team;

        public sbyte nodeId;

        /// <summary>
        /// Counts the entries in pawnInfos; as a byte it ranges from 0 to 255.
        /// </summary>
        public byte pawnInfoCount;
        /// <summary>
        /// This array has no MarshalAs size, so it cannot be marshalled inline with the fixed
        /// layout; pawnInfoCount is the only count carried for it, and filling it must be done by
        /// hand from that count.
        /// </summary>
        public sCarriagePawnInfo[] pawnInfos;

        /// <summary>
        /// Like pawnInfos, this array has no fixed marshalled size and no count field of its own,
        /// so its length is not described by the layout.
        /// </summary>
        public sbyte[] bufs;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sCarriagePawnInfo {
        public sbyte playerSlot;
        public sbyte pawnIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sAskUseChanceCard {
        public sbyte playerSlot;
        /// <summary>
        /// With Pack = 1 this int follows the one-byte slot directly at offset 1, making the struct
        /// 5 bytes instead of the padded 8.
        /// </summary>
        public int chanceCardID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sAskUseKeepBufSlot {
        /// <summary>
        /// Fixed at 3 slots, the same count as keepCard in sBattlePlayer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public sbyte[] askUseKeepBufSlot;

        public int askUseKeepBufIndex;

        /// <summary>
        /// A two-byte unsigned count, ranging from 0 to 65535.
        /// </summary>
        public ushort gaActionUnuseCount;
    }


    #endregion

    #region eNetErrorCode

    // Notice: After this definition, Must be take a procedure about protocol version up.
    //		  It will change the isolate client version(copy all of content to this folder 
    //							or update to Version Control Server)
    internal enum eNetErrorCode : ushort {
        /// <summary>
        /// The underlying type is ushort, so codes must stay within 0 to 65535; the largest value
        /// here is 30003.
        /// </summary>
        ERR_SUCCESSED = 0,
        ERR_FAILED = 1,

        // 서버 패킷 버전 정보 체크
        ERR_PROTOCOL_VER = 5,

        // 웹서버 요청 실패
        ERR_HTTP_REQUEST_FAILED = 9,

        // 대전 서버 응답 코드
        ERR_BS_ALREADY_ENTER_ROOM = 10,     // 이미 대전 서버에 입장해 있는 상태다.
        ERR_BS_UID_ZERO = 11,			// 대전 서버에서 유저가 UID가 0이다.
        ERR_BS_UID_DIFFER = 12,			// 대전 서버에 접속한 유저의 UID 또는 PID와 입장 시도자 으 UID또는 PID가 다르다.
        ERR_BS_UID_ALREADY_CONNECT = 13,	// 대전 서버에 이미 컨넥션한 유저가 또 입장 했다.
        ERR_WS_USER_WB_AUTO_R = 14,     // 배틀유저 자동로그아웃
        ERR_WS_USER_WB_AUTO_S = 15,     // 배틀유저 자동로그아웃 실패
        ERR_WS_USER_WB_AUTO_K = 16,     // UID엔베틀서버가없음

        // 월드 서버 배틀서버 매칭 관리자
        ERR_BS_MGR_ENTER_ROOM = 20,		// 대전서버관리모듈에서 대전서버입장실패
        ERR_BS_MGR_GET_ROOM = 21,		// 대전서버관리모듈에서 배틀 시작 패킷 삭제실패
        ERR_BS_MGR_RE_ENTER_ROOM = 22,		// 재입장요청에서 검색실패
        ERR_BS_MGR_PLAYER_BATTLE = 23,		// 대전상대가 이미 게임중
        ERR_BS_MGR_ADD_ROOM = 24,		// 대전시뮬에서 방 생성실패
        ERR_BS_MGR_ROOM_UID = 25,		// 대전시뮬에서 방 uid 없음

        // 대전요청 에러
        ERR_BS_NEED_RE_ENTER_ROOM = 26,		// 재입장 허용
        ERR_BS_BOSS_SLOT = 30,
        ERR_BS_PLAYER_STATE = 31,
        ERR_BS_PLAYER_SLOTNO = 32,
        ERR_BS_PLAYER_TEAM = 33,
        ERR_BS_CUR_PLAYER_SLOTNO = 34,

        ERR_BS_DATA_CHARACTER = 40,
        ERR_BS_CHARACTOR_SLOTNO = 41,
        ERR_BS_CHARACTOR_NO_STARTPOS = 42,
        ERR_BS_CHARACTOR_GOAL = 43,
        ERR_BS_CHARACTOR_NODE_ID = 44,
        ERR_BS_CHARACTOR_CARRIAGE_INDEX = 45,
        ERR_BS_CHARACTOR_SLOTNO_MOVE = 46,

        ERR_BS_CARRIAGE_NEW = 50,
        ERR_BS_CARRIAGE_INDEX = 51,

        ERR_BS_BATTLE_STATE = 60,

        ERR_BS_OTHER_PLAYER_READY = 70,

        ERR_BS_ORDERCARD_SLOTNO = 71,
        ERR_BS_ALREADY_SEL_ORDERCARD_ME = 72,
        ERR_BS_ALREADY_SEL_ORDERCARD_OTHER = 73,

        ERR_BS_DICE_CNT_MAX_TURN = 80,
        ERR_BS_DICE_EXTRA_TURN = 81,
        ERR_BS_DICE_NUMBER_WRONG = 82,
        ERR_BS_DICE_NUMBER_DIFF = 83,


        ERR_BS_TARGET_NODE_ID = 90,
        ERR_BS_TARGET_SCOPE = 91,
        ERR_BS_TARGET_PLAYERSLOT = 92,
        ERR_BS_TARGET_CHARACTOR_SLOTNO = 93,
        ERR_BS_TARGET_CARRIAGE_INDEX = 94,
        ERR_BS_TARGET_BRANCH_NODE_ID = 95,
        ERR_BS_TARGET_LINE_NODE_ID = 96,

        ERR_BS_CHANCECARD_ID = 100,
        ERR_BS_CHANCECARD_CONDITION = 101,
        ERR_BS_DATA_CHANCECARD = 102,
        ERR_BS_USE_KEEPBUFSLOT = 103,

        ERR_BS_DATA_SKILL = 110,
        ERR_BS_SKILLINDEX = 111,
        ERR_BS_SKILL_CHARACTER_REMAINTURN = 112,
        ERR_BS_SKILL_PLAYER_MANA = 113,
        ERR_BS_BUF_NO_USE_SKILL = 114,
        ERR_BS_SKILL_CHANNEL_MIN = 115,

        ERR_BS_GAME_ACTION_NULL = 120,
        ERR_BS_GAME_ACTION_TYPE = 121,

        ERR_BS_ITEMCARD_PLAYER_CNT = 130,
        ERR_BS_ITEMCARD_ID = 131,
        ERR_BS_DATA_ITEMCARD = 132,

        // Not in the first commit's table: named by GameServerProxy.NetError, numbered here in a free slot.
        ERR_BC_CHANGE_PLAY_TURN = 140,          // the turn moved on: a pending ordering-card pick is dropped
        ERR_BATTLE_SET_BIGWIN_DELAY = 141,      // ignored by the client

        ERR_BS_BATTLE_RESULT_DB = 200,
        ERR_BS_CPPCONN = 201,               // 대전 서버의 DB 커넥터

        // 로그인 연결 에러 코드
        ERR_LS_ = 300,   // 로그인 서버
        ERR_LS_WS_INFO = 301,
        ERR_LS_PID = 302,
        ERR_LS_WS_FULL = 303,   // 월드서버 인원수 가득참.
        ERR_LS_VERIFY_DISMATCH = 304,	// 계정 정보가 인증서버 정보와 틀렸다.
        ERR_LS_VERIFY_UNKNOW = 305,	// 계정 정보가 인증서버에서 판단 못함.
        ERR_LS_AUTH = 306,   // 월드 서버가 인증 정보 전송

        ERR_LS_ACCOUNT_GET = 310,   // 계정 정보 얻기 실패
        ERR_LS_ACCOUNT_CREATE = 311,	// 계정 생성 실패

        ERR_LS_ACCOUNT_UPDATE_UID = 312,	// 계정 정보에서 USER UID 업데이트 실패 

        ERR_LS_ACCOUNT_BLOCKDATE = 313,	// 계정 블럭 정보 체크.
        ERR_LS_ACCOUNT_UPDATE_BLUEVIP = 314,	// 블루빕 업데이트 실패

        // 월드 연결 에러 코드(400)
        ERR_WS_ = 400,        // 월드 서버
        ERR_WS_PEER_AUTH = 401,        // 월드 지원 Peer에 대한 인증 실패. 
        ERR_WS_USER_LW_AUTO_R = 402,        // 월드유저 자동로그아웃
        ERR_WS_USER_LW_AUTO_S = 403,        // 월드유저 자동로그아웃 실패
        ERR_WS_USER_LW_AUTO_K = 404,        // UID엔컨넥션이없음

        ERR_WS_BS_INFO = 405,        // 배틀 서버 정보가 정확하지 않음.
        ERR_WS_USER_CREATE = 410,        // 사용자 정보 생성 실패
        ERR_WS_USER_GET = 411,        // 사용자 정보 얻기 실패
        ERR_WS_USER_ADD = 412,        // 사용자 정보 추가 실패
        ERR_WS_USER_ALREADY_CONNECTED = 413,        // 사용자가 이미 접속중임.
        ERR_WS_USER_ALREADY_BATTLE = 414,        // 사용자가 이미 경주중임.
        ERR_WS_USER_ALREADY_MATCHING = 415,        // 사용자가 이미 매칭중임.
        ERR_WS_USER_GOLD = 416,        // 유저가 보유한 골드 부족
        ERR_WS_USER_CASH = 417,        // 유저가 보유한 다이아 부족
        ERR_WS_USER_NAME = 418,        // 유저이름 길이가 작음.
        ERR_WS_USER_LV = 419,        // 유저레벨 클라보다 높음.
        ERR_WS_USER_EXPE = 420,        // 유저가 보유한 경험치 부족.
        ERR_WS_USER_TUTORIAL = 421,
        ERR_WS_USER_LEVELUP_DATA = 422,        // 유저 레벨업 데이터 읽기 실패

        ERR_WS_USER_NAME_UID_NUM = 423,   // 사용자 닉네임 생성실패

        ERR_WS_USER_GCM_CHANGE_DB = 430,		// GCM에서 변경사항 DB반영 취소
        ERR_WS_USER_USINGDECK_SET_DB = 431,
        ERR_WS_USER_NAME_SET_DB = 432,
        ERR_WS_USER_FREEBOXDATE_SET_DB = 433,
        ERR_WS_USER_LV_SET_DB = 434,    // 레벨업 DB 업데이트 실패.
        ERR_WS_USER_MISSIONBOXDATE_SET_DB = 435,
        ERR_WS_USER_TUTORIAL_SET_DB = 436,
        ERR_WS_USER_NAME_SET_DUPLICATE = 437,	// 이름 중복.
        ERR_WS_USER_CHANNEL_NOTICE_DB = 438,

        ERR_WS_GOODS_ADD_DB = 440,

        ERR_WS_INVEN_CNT = 450,		// 아이템 슬롯이 부족하다.

        ERR_WS_CHARACTER_DATA = 460,
        ERR_WS_CHARACTER_LVUP_DATA = 461,
        ERR_WS_CHARACTER_INFO = 462,
        ERR_WS_CHARACTER_ALREADY = 463,
        ERR_WS_CHARACTER_LV = 464,		// 캐릭터 등급 조건 안됨
        ERR_WS_CHARACTER_SLOT = 465,		// 캐릭터 슬록 인덱스 범위 초과
        ERR_WS_CHARACTER_LVUP_DB = 466,
        ERR_WS_CHARACTER_CREATE_DB = 467,

        ERR_WS_DICE_DATA = 480,
        ERR_WS_DICE_LVUP_DATA = 481,
        ERR_WS_DICE_INFO = 482,
        ERR_WS_DICE_ALREADY = 483,
        ERR_WS_DICE_LV = 484,		// 주사위 등급 조건 안됨 + 주사위 존재 안함.
        ERR_WS_DICE_LVUP_DB = 485,
        ERR_WS_DICE_CREATE_DB = 486,


        ERR_WS_STAND_DATA = 500,
        ERR_WS_STAND_INFO = 501,
        ERR_WS_STAND_ALREADY = 502,
        ERR_WS_STAND_BUY_DB = 503,

        ERR_WS_DECK_INFO = 520,
        ERR_WS_DECK_SET_CHARACTER_DB = 521,
        ERR_WS_DECK_SET_DICE_DB = 522,
        ERR_WS_DECK_SET_STAND_DB = 523,

        ERR_WS_TIMEBOX_DATA = 540,
        ERR_WS_TIMEBOX_INFO = 541,
        ERR_WS_TIMEBOX_INFO_ID = 542,
        ERR_WS_TIMEBOX_LOCK = 543,
        ERR_WS_TIMEBOX_OPENING = 544,
        ERR_WS_TIMEBOX_OPEN_DIA = 545,
        ERR_WS_TIMEBOX_ALREADY_OPENING = 546,
        ERR_WS_TIMEBOX_ALREADY_UNLOCK = 547,
        ERR_WS_TIMEBOX_UNLOCK_DB = 548,
        ERR_WS_TIMEBOX_OPNE_DB = 549,

        ERR_WS_TIMEBOXREWARD_DATA = 560,

        ERR_WS_FREEBOX_DATE = 565,
        ERR_WS_MISSIONBOX_DATE = 567,
        ERR_WS_MISSIONBOX_GOALCNT = 568,

        ERR_WS_SHOPITEM_DATA = 570,
        ERR_WS_SHOPITEM_CHANNEL_DATA = 571,
        ERR_WS_SHOPITEM_ENDDATE = 572,
        ERR_WS_SHOPITEM_SLOT = 573,
        ERR_WS_SHOPITEM_SHOPINDEX = 574,
        ERR_WS_SHOPITEM_BOUGHT = 575,

        ERR_WS_SHOPITEM_SET_DB = 576,
        ERR_WS_SHOPITEM_BUY_DB = 577,

        ERR_WS_SHOPBOX_DATA = 590,

        ERR_WS_SHOPDIA_DATA = 600,

        ERR_WS_SHOPDIA_GOOGLE_STR_JSON = 601,		// 구글 다이아 상품 결재 반영 중 JSON 읽기 실패.
        ERR_WS_SHOPDIA_GOOGLE_PRODUCT_ID = 602,		// 구글 다이아 상품 결재 반영 중 PRODUCT ID가 다름.
        ERR_WS_SHOPDIA_GOOGLE_BILL_CHECK = 603,		// 구글 다이아 상품 결재 반영 중 결재 에러 체크.

        ERR_WS_SHOPGOLD_DATA = 610,

        ERR_WS_ACHIEVEMENT_DATA = 620,
        ERR_WS_ACHIEVEMENT_STEP = 621,
        ERR_WS_ACHIEVEMENT_CON_COUNT = 622,

        ERR_WS_MAIL_READ_DB = 630,
        ERR_WS_MAIL_DELETE_DB = 631,
        ERR_WS_MAIL_ITEMTAKE_DB = 632,
        ERR_WS_MAIL_ADD_DB = 633,
        ERR_WS_MAIL_INFO = 634,
        ERR_WS_MAIL_ALREADY_ITEMTAKE = 635,

        ERR_WS_BLUEVIP_REDEEM_REWARD = 650,

        ERR_WS_QQHALL_REDEEM_NEW = 651,		// QQ Hall 활동 참여 보상 받기 실패.
        ERR_WS_QQHALL_REDEEM_LEVEL = 652,		// QQ Hall 레벨업 보상 받기 실패.
        ERR_WS_QQHALL_REDEEM_DAILY = 653,		// QQ Hall 일일 보상 받기 실패.

        ERR_WS_GOODS_DATA = 660,

        ERR_WS_CHANNEL_GOLDMODE_DATA = 670,

        ERR_WS_BATTLE_ENTER_ADD_QUEUE = 800,
        ERR_WS_BATTLE_ENTER_REMOVE_QUEUE = 801,

        // 서버간 연결 인증 에러
        ERR_S_S_ = 10000,
        ERR_B_W_PEER_AUTH = 10001,
        ERR_W_L_PEER_AUTH = 12000,
        ERR_B_M_PEER_AUTH = 13000,
        ERR_W_M_PEER_AUTH = 14000,
        ERR_W_S_PEER_AUTH = 15000,

        ERR_L_MS_PEER_AUTH = 20000,
        ERR_W_MS_PEER_AUTH = 20001,
        ERR_B_MS_PEER_AUTH = 20002,
        ERR_M_MS_PEER_AUTH = 20003,
        ERR_S_MS_PEER_AUTH = 20004,

        ERR_ADM_MS_PEER_AUTH = 30000,
        ERR_ADM_MS_BLOCK_USER_ENDDATE = 30001,
        ERR_ADM_MS_BLOCK_USER_DB_UID = 30002,
        ERR_ADM_MS_BLOCK_USER_DB_PID = 30003,
    };

    #endregion

    #region eNetMessageID

    public enum eNetMessageID : ushort {
        /// <summary>
        /// The underlying type is ushort, so IDs must stay within 0 to 65535; the largest ID here
        /// is 30201.
        /// </summary>
        MSG_NULL = 0,
        MSG_PING = 1,
        MSG_PONG = 2,
        MSG_QUIT = 5,

        MSG_DUPLICATE_UID = 10,
        MSG_USER_BLOCK = 11,

        MSG_LS_VERSION_VERIFY = 90,
        MSG_LS_AUTH = 100,
        MSG_LS_ON_WAIT_USER_CNT = 110,

        // World
        MSG_WS_AUTH = 200,
        MSG_WS_BATTLE_ENTER = 205,
        MSG_WS_BATTLE_EXIT = 206,
        MSG_WS_ON_BATTLE_START = 207,

        MSG_WS_USERINFO_OTHER = 209,
        MSG_WS_USERINFO = 210,
        MSG_WS_USER_NAME_SET = 211,
        MSG_WS_USINGDECK_SET = 212,
        MSG_WS_USER_LVUP = 213,
        MSG_WS_USER_TUTORIAL_STEP = 214,
        MSG_WS_USER_NAME_RECOMMNAD = 215,

        MSG_WS_USER_CHANNEL_NOTICE = 216,

        MSG_WS_CHARACTER_CREATE = 220,
        MSG_WS_CHARACTER_LVUP = 221,

        MSG_WS_DICE_CREATE = 230,
        MSG_WS_DICE_LVUP = 231,

        MSG_WS_STAND_BUY = 240,

        MSG_WS_DECK_SET_CHARACTER = 250,
        MSG_WS_DECK_SET_DICE = 251,
        MSG_WS_DECK_SET_STAND = 252,

        MSG_WS_TIMEBOX_UNLOCK = 260,
        MSG_WS_TIMEBOX_OPEN = 261,

        MSG_WS_FREEBOX_OPEN = 265,
        MSG_WS_MISSIONBOX_OPEN = 267,

        MSG_WS_SHOP_ITEM_LIST = 270,
        MSG_WS_SHOP_ITEM_REFRESH = 271,
        MSG_WS_SHOP_ITEM_BUY = 272,

        MSG_WS_SHOP_BOX_BUY = 275,
        MSG_WS_SHOP_DIA_BUY = 276,
        MSG_WS_SHOP_GOLD_BUY = 277,

        MSG_WS_ACHIEVEMENT_LIST = 300,
        MSG_WS_ACHIEVEMENT_DO = 301,

        MSG_WS_MAIL_LIST = 310,
        MSG_WS_MAIL_READ = 311,
        MSG_WS_MAIL_ITEMTAKE = 312,
        MSG_WS_MAIL_DELETE = 313,
        MSG_WS_ON_MAIL_NEW = 314,

        MSG_WS_ON_BROADCAST = 400,
        MSG_WS_ON_GOLD_BATTLE_TIMES = 401,

        // RANKING
        MSG_RS_RANKING_USERMONEY = 900,

        MSG_WS_BLUE_VIP_UPDATE = 1000,
        MSG_WS_BLUE_VIP_REDEEM_REWARD = 1001,

        MSG_WS_QQHALL_REDEEM_NEW = 1002,
        MSG_WS_QQHALL_REDEEM_LEVEL = 1003,
        MSG_WS_QQHALL_REDEEM_DAILY = 1004,

        // BattleServer
        #region BattleServer
        MSG_BS_AUTH = 1500,
        MSG_BS_RE_ENTER_ROOM = 1501,

        // Game Flow
        MSG_BS_ON_START_GAME = 1510,
        MSG_BS_ON_END_GAME = 1511,
        MSG_BS_LOADING_END = 1512,
        MSG_BS_ON_LOADING_END = 1513,

        // 카드받기
        MSG_BS_SELECT_ORDERING_CARD = 1514,
        MSG_BS_ON_SELECT_ORDERING_CARD = 1515,

        // Turn Flow
        MSG_BS_ON_BEGIN_TURN = 1520,
        MSG_BS_ON_END_TURN = 1521,

        MSG_BS_USE_SKILL = 1530,
        MSG_BS_ON_USE_SKILL = 1531,

        // 카드
        MSG_BS_USE_ITEMCARD = 1534,			// 아이템 사용
        MSG_BS_ON_USE_ITEMCARD = 1535,

        MSG_BS_DISCARD_ITEMCARD = 1536,      // 카드 버리기
        MSG_BS_ON_DISCARD_ITEMCARD = 1537,


        // 주사위
        MSG_BS_ASK_DICE_NUMBER = 1540,		// 주사위 눈 정보 요청
        MSG_BS_DICE_NUMBER = 1541,
        MSG_BS_ON_DICE_NUMBER = 1542,

        // 찬스카드
        MSG_BS_ASK_USE_B_CHANCE_CARD = 1550,
        MSG_BS_USE_B_CHANCE_CARD = 1551,
        MSG_BS_ON_USE_B_CHANCE_CARD = 1552,

        // 이동
        MSG_BS_ASK_MOVE_CHARACTER = 1560,
        MSG_BS_MOVE_CHARACTER = 1561,
        MSG_BS_ON_MOVE_CHARACTER = 1562,

        // 찬스카드
        MSG_BS_ASK_USE_A_CHANCE_CARD = 1570,
        MSG_BS_USE_A_CHANCE_CARD = 1571,
        MSG_BS_ON_USE_A_CHANCE_CARD = 1572,

        // 주사위 나머지 굴리기
        MSG_BS_ASK_DICE_END = 1580,
        MSG_BS_DICE_END = 1581,
        MSG_BS_ON_DICE_END = 1582,

        // 사용가능 카드 슬롯을 서버에게 요청
        MSG_BS_ASK_USE_KEEPBUFSLOT = 1590,
        MSG_BS_USE_KEEPBUFSLOT = 1591,
        MSG_BS_ON_USE_KEEPBUFSLOT = 1592,

        // GameAction
        #region GameAction Message

        MSG_BS_ON_GA_CARRIAGE_MOVE_DICE_START = 1600,
        MSG_BS_ON_GA_CARRIAGE_MOVE_DICE = 1601,
        MSG_BS_ON_GA_CARRIAGE_MOVE_SKILL = 1602,
        MSG_BS_ON_GA_CARRIAGE_MOVE_SPRING = 1603,
        MSG_BS_ON_GA_CARRIAGE_MOVE_SEPARATE = 1604,

        MSG_BS_ON_GA_CARRIAGE_POSITION_CHANGE = 1610,
        MSG_BS_ON_GA_CARRIAGE_ADD_CHARACTER = 1611,
        MSG_BS_ON_GA_CARRIAGE_GOAL = 1612,
        MSG_BS_ON_GA_CARRIAGE_COMBINE = 1613,

        MSG_BS_ON_GA_CARRIAGE_DEATH_MOVEAT = 1620,
        MSG_BS_ON_GA_CARRIAGE_DEATH_MINE = 1621,
        MSG_BS_ON_GA_CARRIAGE_DEATH_SKILL = 1622,

        MSG_BS_ON_GA_CARRIAGE_SETBUF = 1630,

        MSG_BS_ON_GA_MINE_INSTALL = 1640,
        MSG_BS_ON_GA_SPRING_INSTALL = 1641,
        MSG_BS_ON_GA_CHANCECARD_INSTALL = 1642,
        MSG_BS_ON_GA_GLUE_INSTALL = 1643,


        MSG_BS_ON_GA_PLAYER_MANA = 1650,
        MSG_BS_ON_GA_PLAYER_GAMEPOINT = 1651,
        MSG_BS_ON_GA_PLAYER_REPAIR_MONEY = 1652,
        MSG_BS_ON_GA_PLAYER_BONUS_MONEY = 1653,
        MSG_BS_ON_GA_PLAYER_INIT_SKILL_COOL_TIME = 1654,
        MSG_BS_ON_GA_PLAYER_SET_KEEPBUF = 1660,
        MSG_BS_ON_GA_PLAYER_SET_BIGWIN = 1661,
        MSG_BS_ON_GA_PLAYER_SET_VISION = 1662,
        MSG_BS_ON_GA_PLAYER_SET_BUF = 1663,

        MSG_BS_ON_GA_PLAYER_ADD_ITEMCARD = 1670,

        MSG_BS_ON_GA_EXTRADICE_CHANCECARD = 1690,
        MSG_BS_ON_GA_EXTRADICE_DOUBLE = 1691,
        MSG_BS_ON_GA_EXTRADICE_ATTACK = 1692,
        MSG_BS_ON_GA_EXTRADICE_SKILL = 1693,
        #endregion
        #endregion

        /// <summary>
        /// 1800 and 1999 bound the range of battle messages relayed between clients; MSG_BS_SPEECH
        /// and MSG_BS_USING_SKILL sit inside it, so new relayed messages belong between these two
        /// values.
        /// </summary>
        MSG_BS_CLIENT_RELAY_START = 1800,

        // Emotion
        MSG_BS_SPEECH = 1801,

        // skill animation
        MSG_BS_USING_SKILL = 1802,

        MSG_BS_CLIENT_RELAY_END = 1999,

        // WorldServer
        MSG_B_W_AUTH = 10000,
        MSG_B_W_BATTLE_RESULT = 10001,

        // login server
        MSG_W_L_AUTH = 12000,

        // 월드서버가 로그인서버로 접속인원 전송.
        MSG_W_L_USER_CNT = 12001,

        // match server
        MSG_W_M_AUTH = 13000,
        MSG_W_M_BATTLE_ENTER = 13010,
        MSG_W_M_BATTLE_EXIT = 13011,

        MSG_W_M_ON_BATTLE_START = 13020,

        MSG_B_M_AUTH = 14000,
        MSG_B_M_BATTLE_CNT = 14001,

        MSG_W_S_AUTH = 15000,

        // Monitoring Server와 다른 서버 간의 패킷
        MSG_L_MS_AUTH = 20000,
        MSG_W_MS_AUTH = 20001,
        MSG_B_MS_AUTH = 20002,
        MSG_M_MS_AUTH = 20003,
        MSG_S_MS_AUTH = 20004,

        MSG_L_MS_USER_CNT = 20005,
        MSG_W_MS_USER_CNT = 20006,
        MSG_B_MS_USER_CNT = 20007,
        MSG_B_MS_BATTLE_CNT = 20008,

        MSG_L_MS_SERVER_INFO = 20009,
        MSG_W_MS_SERVER_INFO = 20010,
        MSG_B_MS_SERVER_INFO = 20011,
        MSG_M_MS_SERVER_INFO = 20012,
        MSG_S_MS_SERVER_INFO = 20013,

        // 서버 프로세스가 종료되기 전에 모니터링 서버로 패킷을 전송 하려는 메시지
        MSG_MS_X_QUIT_SERVER = 20014,
        MSG_MS_W_RANKING_UPDATE = 20015,

        MSG_MS_X_EVENT_UPDATE = 20016,

        // Admin 유저 블럭 적용 배치
        MSG_MS_X_USER_BLOCK = 20017,

        // 브로드 캐스팅
        MSG_MS_W_BROADCAST = 20018,

        // 우편기능(시스템 지급)
        MSG_MS_W_MAIL_ADD = 20019,
        MSG_MS_W_MAIL_UPDATE = 20020,

        // 다운로드 후 구매확인
        MSG_WS_BUY_SUCCESS = 20021,

        // 블루빕 업데이트
        MSG_MS_W_UPDATE_BLUE_VIP = 20022,

        // 로그인 
        MSG_L_MS_WEB_LOG_LOGIN = 20023,

        // 신규가입
        MSG_L_MS_WEB_LOG_Create_New = 20024,

        // 로그아웃
        MSG_W_MS_WEB_LOG_LOGOUT = 20025,

        // 매칭 대기 시간 전달.
        MSG_MS_M_MATCH_LIMIT_SEC = 20100,

        // 현재 GoldBattle 매치 이용수 전달
        MSG_MS_W_GOLD_BATTLE_TIMES = 20110,

        // ADMIN SERVER
        MSG_ADM_MS_AUTH = 30000,
        MSG_ADM_MS_SERVER_INFO = 30010,
        MSG_ADM_MS_LOGIN_SERVER_INFO = 30011,
        MSG_ADM_MS_WORLD_SERVER_INFO = 30012,
        MSG_ADM_MS_BATTLE_SERVER_INFO = 30013,
        MSG_ADM_MS_MATCH_SERVER_INFO = 30014,
        MSG_ADM_MS_SOCIAL_SERVER_INFO = 30015,

        MSG_ADM_MS_USER_CNT = 30020,
        MSG_ADM_MS_BATTLE_CNT = 30021,

        // 우편 - 가상 유저 보관함에 보관
        MSG_ADM_MS_SEND_MAIL = 30030,
        MSG_ADM_MS_MAIL_UPDATE = 30031,

        // 악성 사용자 블럭 관리
        MSG_ADM_MS_BLOCK_USER_UID = 30040,
        MSG_ADM_MS_BLOCK_USER_PID = 30041,

        // 공지 - 브로드 캐스팅
        MSG_ADM_MS_BROADCAST = 30050,

        // 매치업 기준 시간 설정
        MSG_ADM_MS_MATCH_LIMIT_SEC = 30060,

        // 골드대전 일일 제한 횟수 업데이트
        MSG_ADM_MS_GOLD_BATTLE_TIMES = 30070,

        // 이벤트 업데이트
        MSG_ADM_MS_EVENT_UPDATE = 30100,

        // 블루빕 관리
        MSG_ADM_MS_UPDATE_BLUE_VIP = 30200,

        // 다운로드 후 구매확인
        MSG_ADM_MS_BUY_SUCCESS = 30201,
    };

    #endregion

    #region Game Common

    /// <summary>
    /// These values are not the same numbering as eSkillId: for example Teleportation is 3 here and
    /// 1 there, so the two must not be cast into each other.
    /// </summary>
    public enum eSkillType : int {
        None = 0,

        // Target Pawn
        MoveToShortcut	= 1,    // 지름길로 이동
        MoveForward		= 2,    // 앞으로 이동
        Teleportation	= 3,    // 순간이동

        Separation		= 4,    // 수레 분리
        LineCombine		= 5,    // 수레 연결대상
        AutoCombine		= 6,    // 자동 연결

        DiceLargerValue		= 7,    // 더 큰 수만 나옴
        DiceSmallerValue	= 8,    // 더 작은 수만 나옴
        OneMoreRoll			= 9,	// 굴리기 한번 더 실행
        DiceDouble			= 10,    // 두배지급
        DiceCurse			= 11,	// 이동 저주
        DiceBack			= 12,    // 한칸 뒤로

        Invincible		= 13,	// 무적
        LeapAttack		= 14,   // 도약 공격
        /// <summary>
        /// 15 and 26 are not used in this numbering.
        /// </summary>
        RefillMana		= 16,	// Player Mana의 수치를 max로 만듬.
        RangedAttack	= 17,	// 원거리 공격
        LineAttack		= 18,    // 선봉대 공격
        ConsumeMana		= 19,	// 마나 소모		 선택한 Player의 Mana를 설정한 수치만큼 감소.
        Net				= 20,    // 그물
        ScopeAttack		= 21,    // 범위 공격
        NoUseSkill		= 22,	// 스킬 사용 불가.
        ManaRemove		= 23,	// 선택한 Player의 Mana를 0으로 설정.
        Flypaper		= 24,    // 덫.
        CoercionMove	= 25,    // 강제 이동
        PositionChange		= 27,    // 자리교체
        Vision				= 28,    // 시야 확보
        ReleaseBuff			= 29,	// 버프 해제
        MoveForwardAll		= 30,    // 전체 앞으로 이동
        CoercionMoveAll		= 31,    // 전체 강제 이동
        DragToMe			= 32,	// 수레 당겨오기
        MoveToOutside		= 33,	// 바깥으로 이동
        EvadeAttack			= 34,	// 이동 시 회피
        MoveBack3			= 35,	// 3칸 뒤로

        // Not in the first commit's table: named by BasePlayScene.OnUseMoveSkill, numbered here after the last type.
        RangedAttackInfantry	= 36,
        LeapAttackInfantry		= 37,
        ScopeAttackInfantry		= 38,
    }

    /// <summary>
    /// 스킬 인덱스
    /// </summary>
    public enum eSkillId : int {
        Teleportation		= 1, // 순간이동
        AutoCombine			= 2, // 자동연결
        DiceDouble			= 3,
        Back				= 4,
        RefillMana			= 5,
        RangedAttack		= 6,
        CoercionMove		= 7, // 강제이동
        Vision				= 8,
        DiceCurse			= 9,
        Net					= 10,
        PositionChange		= 11, // 위치교체
        MoveToShortcut		= 12, // 지름길로 이동
        MoveForward			= 13, // 앞으로 이동
        Separation			= 14, // 수레분리
        MoveCombine			= 15, // 수레연결 대상선택
        Invincible			= 16,
        LeapAttack			= 17,    // 건너띔 공격
        LineAttack			= 18,
        NoUseSkill			= 19,  // 묶음
        RemoveMana			= 20,
        DiceLargerValue		= 21, // 높은 수만
        DiceSmallerValue	= 22, // 낮은 수만
        ConsumeMana			= 23, // 마나소모
        ScopeAttack			= 24,
        Flypaper			= 25, // 끈끈이
        ReleaseBuff			= 26,
        MoveForwardAll		= 27,
        CoercionMoveAll		= 28,
        DragToMe			= 29,	// 수레 당기기
        MoveToOutside		= 30,	// 수레 끌어내기
        EvadeAttack			= 31,	// 회피 스킬
        MoveBack			= 32,	// 뒤로 이동
        OneMoreRoll			= 33,	// 굴리기 한번 더
    }

    /// <summary>
    /// Values 0 to 3 serve as indexes into a buffer array, and Max gives its length; new entries
    /// have to go before Max.
    /// </summary>
    public enum ePawnBufType : int {
        StealthRemainTurn = 0, 			// 은신.
        NoMovementRemainTurn = 1, 			// 이동금지.
        DefenceACSRemainTurn = 2, 			// 방어 주술. // 적의 넉백스킬 무효.
        DefenceAttackCount = 3, 			// 적용 중첩 개수. // 공격 스킬을 방어.

        Max					= 4,
    }

    /// <summary>
    /// Values 0 to 5 index sBattlePlayer.bufs, and Max sets that array's marshalled length, so
    /// changing this enum changes the packet layout.
    /// </summary>
    public enum ePlayerBufType : int {
        DiceCurseRemainTurn = 0, 			// 주사위 저주.
        NoUseSkillRemainTurn = 1, 			// 스킬 사용 불가.
        GetManaPerKill = 2, 			// 처치 시 마나 획득
        SkipMove = 3, 			// 이동 스킵.
        SubManaPerDiceMove = 4, 			// 주사위 이동 시 마나 감소
        /// <summary>
        /// This slot holds a dice buff value; ePlayerDiceBufType has values up to 51, which fit in
        /// the sbyte range of bufs.
        /// </summary>
        DiceBufType = 5, 			// 주사위 컨트롤.

        Max					= 6,
    }

    public enum ePlayerDiceBufType : int {
        None = 0, 			// 기본 주사위.
        DiceControl_Lucky = 1, 			// 럭키
        DiceControl_Double = 2, 			// 더블.
        DiceControl_BackDo = 3, 			// 빽도
        DiceControl_Large = 4, 			// 큰수
        DiceControl_Small = 5, 			// 작은수
        DiceControl_Num1 = 6, 			// 숫자.
        DiceControl_Num2 = 7,
        DiceControl_Num3 = 8,
        DiceControl_Num4 = 9,
        DiceControl_Num5 = 10,
        DiceControl_NumSelect = 11,
        /// <summary>
        /// Values jump from 11 to 50, so this range cannot be iterated as a contiguous sequence.
        /// </summary>
        Dice_Two_Sum = 50,
        Dice_Two_Choice = 51,
    }

    public enum eSortingLayer : int {
        Default,
        UI,
        Character,
    }

    public enum eTargetSelect {
        None = 0,
        Pawn = 1,
        Mine = 2,       // Player.ActionAfterMoveChanceCard: demining with no node to pick
    }

    public enum eShowItemCardType {
        /// <summary>
        /// None is -1 so that 0 can stand for Add.
        /// </summary>
        None = -1,
        Add = 0,
        Use = 1,
        Discard = 2,
        OnlyShow = 3,
    }

    #endregion

    /// <summary>
    /// 통신사 유입 경로.
    /// 
    /// 중국 : 텐쎈트 // QQ 허브
    /// 유럽 : 구글 설정.
    /// </summary>
    public enum ePublisher {
        /// <summary>
        /// Values 0 to 3 are channel kinds, 500 and above are test channels, and 1000 and above
        /// name individual stores.
        /// </summary>
        DEFAULT = 0,

        QQ_HALL = 1,	// QQ 허브, 통신사 포장.

        GOOGLE_APPLE = 2,	// 구글 플레이, 애플 앱스토어.

        QUICKSDK = 3,	// 양국 게이트웨이

        Test_ch = 500,
        Test_ko = 501,

        Tencent = 1000,
        GooglePlayStore = 1001,
        AppleGamecenter = 1002,
    }

}
