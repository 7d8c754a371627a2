/*
 * Declares the user-state API that views and managers call: read access to game data such as maps,
 * towers, enemies, waves and store products, the player's own records for each, and the actions
 * that change them. ProjectRoot builds one UserService and registers it under this interface. It
 * then runs the preload and the Init steps, and calls CommitUnitOfWork and CommitDatabase once
 * start-up is done. Lookup members hand out user records such as UserTower, UserEnemy or
 * UserPlayerSkill, and the action members take those records back as arguments, so a caller
 * fetches a record before changing it.
 */
using System;
using System.Collections.Generic;
using Melsatra;
using VELTEVEX.Business;

namespace VELTEVEX.Services {
	/// <summary>
	/// The members of UserService that views and managers call; they resolve it from SC under this
	/// interface.
	/// </summary>
	public interface IUserService {
		List<UserAchievement> UserAchievementList { get; }
		void UpdateAchievementAmount(string achievementType, long amount);
		bool CanCollectUserAchievementReward(UserAchievement userAchievement);
		void CollectUserAchievementReward(UserAchievement userAchievement);
		float UserBonusDamage { get; }
		UserBonus GetUserBonus(string bonusType);
		void AddUserBonus(Bonus bonus);
		Enemy GetEnemy(int enemyId);
		ObservableDictionary<int, UserEnemy> UserEnemyDict { get; }
		UserEnemy GetUserEnemy(int enemyId);
		UserEnemy GetPrevEnemy(UserEnemy userEnemy);
		UserEnemy GetNextEnemy(UserEnemy userEnemy);
		void UnlockUserEnemy(UserEnemy userEnemy);
		void ReadUserEnemy(UserEnemy userEnemy);
		bool IsTargetEnemySkill(string enemySkillType);
		string CurrentLanguage { get; }
		void SetLanguage(string language);
		string GetTowerText(string towerTextType, int towerId);
		string GetEnemyText(string enemyTextType, int enemyId);
		string GetUIText(string uiTextName);
		string GetOtherText(string otherTextType, int referenceId);
		List<Map> MapList { get; }
		Map GetMap(int mapId);
		UserMap GetUserMap(int mapId);
		UserMap GetHardModeUserMap(int unlockMapId);
		void CheckUpdateWaveRecord();
		UserObstacle GetUserObstacle(int slot);
		void SetUserObstacleHealth(UserObstacle userObstacle, int health);
		void RemoveUserObstacle(UserObstacle userObstacle);
		UserBonusman UserBonusman { get; }
		/// <summary>
		/// BonusmanView switches on UserBonusman.ActionType values Come, Active, Leave and
		/// LeaveSadly, and calls this with Active when the walk in ends and with Cooldown when the
		/// walk out ends; noAds defaults to false.
		/// </summary>
		bool UpdateBonusmanAction(string actionType, bool noAds = false);
		void WatchAdsUserBonusman();
		UserSalesman UserSalesman { get; }
		/// <summary>
		/// Takes an action-type string like UpdateBonusmanAction, but has no noAds flag.
		/// </summary>
		bool UpdateSalesmanAction(string actionType);
		List<UserPlayerSkill> UserPlayerSkillList { get; }
		UserPlayerSkill GetUserPlayerSkill(int playerSkillId);
		UserPlayerSkill GetNextWaveUnlockPlayerSkill();
		void UpgradeUserPlayerSkill(UserPlayerSkill userPlayerSkill);
		void ActivatePlayerSkill(UserPlayerSkill userPlayerSkill, int referenceId);
		void SelectUserPlayerSkill(UserPlayerSkill userPlayerSkill);
		void UpdatePlayerSkill(UserPlayerSkill userPlayerSkill);
		bool CanUpgradeUnlockedPlayerSkill();
		List<StoreProduct> StoreProductList { get; }
		StoreProduct GetStoreProductBySku(string sku);
		StoreProductBundle GetStoreProductBundle(int storeProductId);
		UserStoreProductBundle GetAvailableUserStoreProductBundle();
		void EarnUserStoreProductBundle(StoreProduct storeProduct);
		List<UserTowerSlot> UserTowerSlotList { get; }
		/// <summary>
		/// The stat members below take a UserTowerSlot, not a UserTower; this member gets the slot
		/// for a tower.
		/// </summary>
		UserTowerSlot GetUserTowerSlot(UserTower userTower);
		Tower GetTower(int towerId);
		List<TowerUpgrade> TowerUpgradeList { get; }
		float GetTowerGachaLevelMultiplier(UserTower userTower);
		ObservableDictionary<int, UserTower> UserTowerDict { get; }
		UserTower GetPrevTower(UserTower userTower);
		UserTower GetNextTower(UserTower userTower);
		void UpgradeTower(UserTower userTower);
		void UpdateTowerUpgradeInfo(UserTower userTower, int level);
		void UpdateTowerGachaLevelInfo(UserTower userTower, int gachaLevel);
		void ReadTower(UserTower userTower);
		bool CanAssignUserTower();
		void AssignTower(UserTower userTower, UserTowerSlot userTowerSlot);
		bool CanUpgradeAssignedTower();
		void RemoveTower(UserTowerSlot userTowerSlot);
		void RemoveAllTower();
		int GetUserTowerAttack(UserTowerSlot userTowerSlot);
		float GetTowerBuffSpeedBuff(UserTowerSlot userTowerSlot);
		float GetUserTowerSpeed(UserTowerSlot userTowerSlot);
		float GetUserTowerSkillSpeed(UserTowerSlot userTowerSlot);
		bool IsCritical(UserTowerSlot userTowerSlot);
		void AddToBuffTowerList(UserTower buffTower, List<UserTowerSlot> userTowerSlotList);
		List<GachaInfo> GachaTowerPiece(string currencyType, long currencyAmount, string rarity, int specificTowerId = 0);
		Dictionary<string, UserTutorial> UserTutorialDict { get; }
		UserTutorial GetUserTutorial(string tutorialName);
		bool CheckStartTutorial(string tutorialName);
		void CheckFinishTutorial(string tutorialName);
		bool IsTutorialStarted(string tutorialName);
		/// <summary>
		/// With no argument this checks Wave3LikeBubble, which the Tutorial class marks as the end
		/// of the main tutorial.
		/// </summary>
		bool IsTutorialFinished(string tutorialName = "Wave3LikeBubble");
		void UpdateGameProgress(float time);
		void ResumeUpdateGameTime(DateTime signOut, DateTime now, bool fromPause);
		List<WaveConfig> WaveConfigList { get; }
		WaveConfig GetWaveConfig(int wave, int mapId);
		RetryConfig GetCurrentRetryConfig();
		List<EnemyWave> SmallEnemyWaveList { get; }
		List<EnemyWave> MiddleEnemyWaveList { get; }
		List<EnemyWave> HeroEnemyWaveList { get; }
		List<EnemyWave> SpecialEnemyWaveList { get; }
		List<EnemyWave> StaticEnemyWaveList { get; }
		List<EnemyWave> GetEnemyWaveList(string enemyType, int mapId, int wave);
		EnemyWave GetEnemyWave(string enemyType, int mapId, int wave, int enemyId);
		List<EnemyWave> GetSummonEnemyWaveList(EnemyWave summonerEnemyWave);
		void UpdateHeroEnemyCollectCount(EnemyWave enemyWave);
		void UpdateSpecialEnemyCollectCount(EnemyWave enemyWave);
		void EnemyEarnCoin(EnemyWave enemyWave);
		int GetEnemyEarnOrb(EnemyWave enemyWave);
		int GetEnemyEarnGem(EnemyWave enemyWave);
		UserWave GetUserWave(int mapId, int wave);
		void CompleteWave();
		long GetClearWaveEarnOrb();
		void SelectMap(int mapId);
		void SubmitLeaderboardScore();
		/// <summary>
		/// VELTEVEXApplicationDetails.EnableCheat is fixed at false.
		/// </summary>
		bool CheatForceBonusman { get; }
		void ToggleForceBonusmanNextWave();
		bool CheatForceSalesman { get; }
		void ToggleForceSalesmanNextWave();
		int CheatWaveIncrement { get; }
		void ToggleCheatWaveIncrement();
		bool CheatBuyIAP { get; }
		void ToggleCheatBuyIAP();
		/// <summary>
		/// ProjectRoot calls CommitUnitOfWork and then CommitDatabase as the last start-up steps,
		/// after the views and UpdateManager are initialised; the IUnitOfWork that SC holds is the
		/// one from IDataAccessObjectExtensionMethods.
		/// </summary>
		void CommitUnitOfWork();
		void CommitDatabase();
		/// <summary>
		/// previousVersion has the shape of ProjectRoot.PreviousVersion's result, the dot-separated
		/// integer parts of a version, e.g. "1.2.0" gives 1, 2, 0. refundCoin and refundGem are
		/// ref, so the method can write amounts into the caller's variables.
		/// </summary>
		void AppUpdateHandle(IList<int> previousVersion, ref long refundCoin, ref long refundGem);
		UserStats UserStats { get; }
		void MarkUsedCheat();
		void EnableGameSpeed();
		void UpdateEnemyKillCount(int count);
		void TapjoyTrackEvent(string tapjoyEvent, int value, string type);
		UserData UserData { get; }
		void UpdateSignOutTime();
		/// <summary>
		/// The generic members name the currency by a type string. Gem has its own Can/Spend/Earn
		/// members here, while coin and orb have only an Earn member.
		/// </summary>
		bool CanSpendCurrency(string currencyType, long amount);
		void SpendCurrency(string currencyType, long amount);
		void EarnCurrency(string currencyType, long amount);
		void EarnCoin(long amount);
		bool CanSpendGem(long amount);
		void SpendGem(long amount);
		void EarnGem(long amount);
		void EarnOrb(long amount);
		void LoseWave();
		void Retry(int retryWave, bool waveBonus);
		void RefreshFreeRetryCooldown();
		void UpdateGameAction(string actionType);
		/// <summary>
		/// Every general setting comes back as a float looked up by key, so a whole-number setting
		/// has to be converted by the caller.
		/// </summary>
		float GetGeneralConfig(string key);
	}
}
