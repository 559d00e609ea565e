// Stand-in for the game's servers: the error codes it answers with. The numbers are the client's
// eNetErrorCode values (that enum is internal to the client); the client shows the enum name.
namespace DiceServer
{
    public static class ErrorCode
    {
        public const ushort OK = 0;
        public const ushort FAILED = 1;
        public const ushort PROTOCOL_VER = 5;
        public const ushort LS_PID = 302;
        public const ushort WS_PEER_AUTH = 401;
        public const ushort WS_USER_GET = 411;
        public const ushort WS_USER_ALREADY_BATTLE = 414;
        public const ushort WS_USER_ALREADY_MATCHING = 415;
        public const ushort WS_USER_GOLD = 416;
        public const ushort WS_USER_CASH = 417;
        public const ushort WS_USER_NAME = 418;
        public const ushort WS_USER_LV = 419;
        public const ushort WS_USER_EXPE = 420;
        public const ushort WS_USER_TUTORIAL = 421;
        public const ushort WS_USER_LEVELUP_DATA = 422;
        public const ushort WS_USER_NAME_SET_DUPLICATE = 437;
        public const ushort WS_INVEN_CNT = 450;
        public const ushort WS_CHARACTER_DATA = 460;
        public const ushort WS_CHARACTER_LVUP_DATA = 461;
        public const ushort WS_CHARACTER_INFO = 462;
        public const ushort WS_CHARACTER_ALREADY = 463;
        public const ushort WS_CHARACTER_LV = 464;
        public const ushort WS_CHARACTER_SLOT = 465;
        public const ushort WS_DICE_DATA = 480;
        public const ushort WS_DICE_LVUP_DATA = 481;
        public const ushort WS_DICE_INFO = 482;
        public const ushort WS_DICE_ALREADY = 483;
        public const ushort WS_DICE_LV = 484;
        public const ushort WS_STAND_DATA = 500;
        public const ushort WS_STAND_INFO = 501;
        public const ushort WS_STAND_ALREADY = 502;
        public const ushort WS_DECK_INFO = 520;
        public const ushort WS_TIMEBOX_DATA = 540;
        public const ushort WS_TIMEBOX_INFO = 541;
        public const ushort WS_TIMEBOX_INFO_ID = 542;
        public const ushort WS_TIMEBOX_OPEN_DIA = 545;
        public const ushort WS_TIMEBOX_ALREADY_OPENING = 546;
        public const ushort WS_TIMEBOX_ALREADY_UNLOCK = 547;
        public const ushort WS_FREEBOX_DATE = 565;
        public const ushort WS_MISSIONBOX_DATE = 567;
        public const ushort WS_MISSIONBOX_GOALCNT = 568;
        public const ushort WS_SHOPITEM_DATA = 570;
        public const ushort WS_SHOPITEM_ENDDATE = 572;
        public const ushort WS_SHOPITEM_SLOT = 573;
        public const ushort WS_SHOPITEM_SHOPINDEX = 574;
        public const ushort WS_SHOPITEM_BOUGHT = 575;
        public const ushort WS_SHOPBOX_DATA = 590;
        /// <summary>
        /// Diamonds cost real money: the stand-in never takes a payment, so every diamond purchase
        /// answers that the bill could not be checked.
        /// </summary>
        public const ushort WS_SHOPDIA_BILL_CHECK = 603;
        public const ushort WS_SHOPGOLD_DATA = 610;
        public const ushort WS_ACHIEVEMENT_DATA = 620;
        public const ushort WS_ACHIEVEMENT_STEP = 621;
        public const ushort WS_ACHIEVEMENT_CON_COUNT = 622;
        public const ushort WS_MAIL_INFO = 634;
        public const ushort WS_MAIL_ALREADY_ITEMTAKE = 635;
        public const ushort WS_BLUEVIP_REDEEM_REWARD = 650;
        public const ushort WS_QQHALL_REDEEM_NEW = 651;
        public const ushort WS_QQHALL_REDEEM_LEVEL = 652;
        public const ushort WS_QQHALL_REDEEM_DAILY = 653;
        public const ushort WS_BATTLE_ENTER_REMOVE_QUEUE = 801;
    }
}
