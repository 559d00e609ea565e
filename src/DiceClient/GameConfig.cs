namespace DiceClient
{
	public class GameConfig
	{
		public int		UserMaxLevel		= 0;	// 유저 최대 레벨
		/// <summary>
		/// Base stamina follows level × 10 + 50; level 5 gives 100.
		/// </summary>
		public int		BaseStamina			= 0;	// 기본 스태미나 : ( 유저 레벨 × 10 ) + 50
		public int		MaxStamina			= 0;	// 스태미나 최대 증가량
		public int		StaminaChargeTime	= 0;	// 스태미나 충전에 필요한 시간 (분)
		public int		UserMaxVIP			= 0;	// 유저 최대 VIP 레벨
		public int		ChaSlot2OpenLevel	= 0;	// 두 번째 캐릭터 슬롯 오픈 레벨
		public int		ChaSlot3OpenLevel	= 0;	// 세 번째 캐릭터 슬롯 오픈 레벨
		public int		ChaSlot4OpenLevel	= 0;	// 네 번째 캐릭터 슬롯 오픈 레벨

		/// <summary>
		/// Five grade caps, one per grade; element 0 is grade 1.
		/// </summary>
		public int[]	GradeMaxLevel		= {	10, 15, 20, 25, 30	};	// 등급 개방 레벨
		public int		MaxStatusValue		= 105;	// 주사위 리롤, 스킬 사용에 따른 스텟 증가 최대 범위
		public int		Grade1MaxLevel		= 0;	// 1등급 강화 최대 레벨
		public int		Grade2MaxLevel		= 0;	// 2등급 강화 최대 레벨
		public int		Grade3MaxLevel		= 0;	// 3등급 강화 최대 레벨
		public int		Grade4MaxLevel		= 0;	// 4등급 강화 최대 레벨
		public int		Grade5MaxLevel		= 0;	// 5등급 강화 최대 레벨

		public int		Attack2AddGrade		= 0;	// 두 번째 공격 스킬을 사용할 수 있는 강화 등급
		public int		Attack3AddGrade		= 0;	// 세 번째 공격 스킬을 사용할 수 있는 강화 등급
		public int		Attack4AddGrade		= 0;	// 네 번째 공격 스킬을 사용할 수 있는 강화 등급

		public int		DiceMaxLevel		= 0;	// 주사위 최대 레벨
		public int		Effect1AddLevel		= 0;	// 효과 1 이 강화될 수 있는 레벨
		public int		Effect2AddLevel		= 0;	// 효과 2 가 강화될 수 있는 레벨
		public int		Effect3AddLevel		= 0;	// 효과 3 이 강화될 수 있는 레벨

		public int		AutoChargingRatio	= 0;	// 기력 자동 회복 증가 비율
		public int		RepairCostDiscountRatio = 0;// 수선비 할인 비율
		public int		BonusIncreaseRatio	= 0;	// 주사위 연출을 획득할 수 있는 보너스 배율의 증가
		public int		DiceControlRatio	= 0;	// 리롤 스킬에 의해 조작되는 주사위 눈금 비율
		public int		DoubleChanceIncreaseRatio = 0;	// 주사위가 더블 눈이 나왔을 때 보너스 확률 증가 비율
		public int		RPSubtractDeclineRatio = 0;	// RP 패배 시 감소 비율
		public int		BackDoIncreaseRatio	= 0;	// 주사위 1이 나올 때 돌진 확률
		public int		ChanceCardIncreaseRatio	= 0;// 주사위 1이 나올 때 찬스 카드 확률
		public int		GoldGetIncreaseRatio = 0;	// 골드 획득 증가 비율
		public int		EXPGetIncreaseRatio = 0;	// 경험치 획득 증가 비율
		public int		RPGetIncreaseRatio	= 0;	// RP 승리 시 획득 증가 비율

		public int		NormalShopRefreshPrice = 50;	// 일반상점 새로고침 비용
		public int		NormalShopDailyRefreshCount	= 5;	// 일반상점 일일 새로고침 횟수
		public int		VIPShopRefreshPrice	= 100;	// VIP상점 새로고침 비용
		public int		VIPShopDailyRefreshCount = 3;	// VIP상점 일일 새로고침 가능 횟수
		public int		TokenShopRefreshPrice	= 20;	// 토큰상점 새로고침 비용
		public int		TokenShopDailyRefreshCount = 5;	// 토큰상점 일일 새로고침 가능 횟수
		public int		EventShopRefreshPrice	= 50;	// 이벤트상점 새로고침 비용
		public int		VIPShopRequiredGrade = 5;		// VIP 상점 개방을 위한 군단 강화 등급
		public int		EventShopOpenLevel	= 10;		// 이벤트 상점 개방을 위한 레벨 조건
		/// <summary>
		/// Compared against the player's money, so it is ulong to match large balances.
		/// </summary>
		public ulong	EventShopOpenMoney	= 50000000;	// 이벤트 상점 개방을 위한 보유 금액 조건
		/// <summary>
		/// Chance in percent, 5 meaning five percent.
		/// </summary>
		public float	EventShopOpenChance	= 5;		// 이벤트 상점이 개방될 확률
		public int		EventShopOpenTime	= 60;		// 이벤트 상점 체류 시간

	}
}
