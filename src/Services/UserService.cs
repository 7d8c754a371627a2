/*
 * Keeps the player's game state in memory on top of DAO-backed tables. Static game data (enemies,
 * towers, maps, texts, configs) and the per-player User* rows are each read once, on first access
 * of their property, and the User* loaders link each row to its static record. The Init* methods
 * create a missing per-player row for each static record, so later lookups by id find one.
 * Gameplay methods change these cached objects and save the changed row through its DAO; some
 * milestones also call CommitUnitOfWork and CommitDatabase to commit to the SQLite connection
 * straight away. The single UserData row (currencies, map, wave, game action state) and the single
 * UserStats row (counters) are read and written by most sections, while each section serialises
 * its own changes with its own lock object.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Melsatra;
using Melsatra.Data;
using Melsatra.AdsService;
using VELTEVEX.Services;
using VELTEVEX.Models;
using VELTEVEX.Business;
using VELTEVEX.Managers;

namespace VELTEVEX.Services {
	/// <summary>
	/// 使用者的Service，處理所有遊戲資料的新增、刪除與修改
	/// </summary>
	public class UserService : IUserService {
		// Achievement
		private List<Achievement> _AchievementList;
		/// <summary>
		/// Static achievement definitions, read from AchievementDao on first access and then
		/// cached. Like every [Preload] property here, PreloadAsync can call this getter early so
		/// the query does not run during play.
		/// </summary>
		[Preload]
		public List<Achievement> AchievementList {
			get {
				if (_AchievementList == null) {
					_AchievementList = AchievementDao.GetAll().ToList();
				}
				return _AchievementList;
			}
		}
		
		/// <summary>
		/// Linear search of the cached list that returns null for an id with no definition. The
		/// UserAchievementList loader stores that null, and the Achievement != null filters below
		/// then skip such rows.
		/// </summary>
		public Achievement GetAchievement(int achievementId) {
			return AchievementList.FirstOrDefault(x => x.AchievementId == achievementId);
		}
		
		// UserAchievement
		private List<UserAchievement> _UserAchievementList;
		/// <summary>
		/// Per-player progress rows. The first load links each row through GetAchievement, which
		/// loads AchievementList first if it has not been read yet.
		/// </summary>
		[Preload]
		public List<UserAchievement> UserAchievementList {
			get {
				if (_UserAchievementList == null) {
					_UserAchievementList = UserAchievementDao.GetAll().ToList();
					
					foreach (UserAchievement userAchievement in _UserAchievementList) {
						userAchievement.Achievement = GetAchievement(userAchievement.AchievementId);
					}
				}
				return _UserAchievementList;
			}
		}
		
		/// <summary>
		/// Adds a zero-progress row for each definition that has none, creating it through the DAO
		/// before caching it so the table and the list stay in step. Existing rows keep their
		/// progress, so calling this again changes nothing.
		/// </summary>
		public void InitUserAchievement() {
			foreach (Achievement achievement in AchievementList) {
				if (!UserAchievementList.Any(x => x.AchievementId == achievement.AchievementId)) { // 此物件不存在需要新增
					UserAchievement userAchievement = new UserAchievement();
					userAchievement.AchievementId = achievement.AchievementId;
					userAchievement.Amount = 0;
					UserAchievementDao.Create(userAchievement);
					UserAchievementList.Add(userAchievement);
					
					userAchievement.Achievement = GetAchievement(userAchievement.AchievementId);
				}
			}
		}
		
		private object _achievementLock = new object();
		/// <summary>
		/// Adds amount to each linked row of the given type that is still below its target,
		/// clamping at the target. Example: target 10, progress 8, amount 5 gives 13, clamped to 10
		/// and saved; because 10 now equals the target, the reward flag is recomputed. Rows already
		/// at the target are skipped, so progress never passes it.
		/// </summary>
		public void UpdateAchievementAmount(string achievementType, long amount = 1) {
			lock (_achievementLock) {
				foreach (UserAchievement userAchievement in UserAchievementList.Where(x => x.Achievement != null)) {
					if (userAchievement.Achievement.AchievementType == achievementType) {
						if (userAchievement.Amount < userAchievement.Achievement.Amount) {
							userAchievement.Amount = userAchievement.Amount + amount;
							if (userAchievement.Amount > userAchievement.Achievement.Amount) {
								userAchievement.Amount = userAchievement.Achievement.Amount;
							}
							
							UserAchievementDao.Save(userAchievement);
							// Only a row that reaches its target in this call refreshes the flag;
							// smaller increments leave HasAchievementReward unchanged.
							if (userAchievement.Amount == userAchievement.Achievement.Amount) {
								UpdateHasAchievementReward();
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Expects userAchievement.Achievement to be set, as it is for rows whose id has a
		/// definition.
		/// </summary>
		public bool CanCollectUserAchievementReward(UserAchievement userAchievement) {
			return userAchievement.Amount >= userAchievement.Achievement.Amount;
		}
		
		/// <summary>
		/// Collecting resets progress to zero instead of marking the row as done, so the same
		/// achievement can fill up again through later UpdateAchievementAmount calls. The reward
		/// itself is not granted here.
		/// </summary>
		public void CollectUserAchievementReward(UserAchievement userAchievement) {
			lock (_achievementLock) {
				userAchievement.Amount = 0;
				UserAchievementDao.Save(userAchievement);
				
				UpdateHasAchievementReward();
			}
		}
		
		/// <summary>
		/// Recomputed from scratch over all rows, so the flag stays true after one collection while
		/// any other row is still at its target.
		/// </summary>
		public void UpdateHasAchievementReward() {
			UserData.HasAchievementReward = UserAchievementList.Any(x => x.Achievement != null && x.Amount >= x.Achievement.Amount);
		}
		
		// bonus
		public float UserBonusDamage { get; set; }
		/// <summary>
		/// UserBonusDamage and UserBonusEarnCoin cache the summed Amount of the DamageBuff and
		/// EarnCoinBuff rows for GetUserTowerAttack and EnemyEarnCoin. The bonus methods below
		/// recompute them through GetUserBonusAmount whenever they change an Amount.
		/// </summary>
		public float UserBonusEarnCoin { get; set; }
		
		// UserBonus
		private List<UserBonus> _UserBonusList;
		/// <summary>
		/// Persisted buff rows; InitUserBonus makes sure a DamageBuff row and an EarnCoinBuff row
		/// exist.
		/// </summary>
		[Preload]
		public List<UserBonus> UserBonusList {
			get {
				if (_UserBonusList == null) {
					_UserBonusList = UserBonusDao.GetAll().ToList();
				}
				return _UserBonusList;
			}
		}
		
		public UserBonus GetUserBonus(string bonusType) {
			return UserBonusList.FirstOrDefault(x => x.BonusType == bonusType);
		}
		
		/// <summary>
		/// Creates the two buff rows if they are missing, with zero amount and no waves left. It
		/// then copies each row's stored Amount into the cached float, so a buff saved in an
		/// earlier session applies again at once.
		/// </summary>
		public void InitUserBonus() {
			UserBonus userBonus = GetUserBonus("DamageBuff");
			if (userBonus == null) {
				userBonus = new UserBonus();
				userBonus.BonusType = "DamageBuff";
				userBonus.Amount = 0;
				userBonus.RemainWave = 0;
				UserBonusDao.Create(userBonus);
				UserBonusList.Add(userBonus);
			}
			UserBonusDamage = userBonus.Amount;
			userBonus = GetUserBonus("EarnCoinBuff");
			if (userBonus == null) {
				userBonus = new UserBonus();
				userBonus.BonusType = "EarnCoinBuff";
				userBonus.Amount = 0;
				userBonus.RemainWave = 0;
				UserBonusDao.Create(userBonus);
				UserBonusList.Add(userBonus);
			}
			UserBonusEarnCoin = userBonus.Amount;
		}
		
		private object _bonusLock = new object();
		/// <summary>
		/// Overwrites the matching row's Amount and RemainWave with the bonus's BaseAmount and
		/// WaveCount, so a second buff of the same type replaces the first instead of stacking. A
		/// bonus type with no UserBonus row is ignored.
		/// </summary>
		public void AddUserBonus(Bonus bonus) {
			lock (_bonusLock) {
				UserBonus userBonus = UserBonusList.FirstOrDefault(x => x.BonusType == bonus.BonusType);
				if (userBonus != null) {
					userBonus.Amount = bonus.BaseAmount;
					userBonus.RemainWave = bonus.WaveCount;
					
					switch (bonus.BonusType) {
					case "DamageBuff":
						UserBonusDamage = GetUserBonusAmount("DamageBuff");
						break;
						
					case "EarnCoinBuff":
						UserBonusEarnCoin = GetUserBonusAmount("EarnCoinBuff");
						break;
					}
					
					UserBonusDao.Save(userBonus);
				}
			}
		}
		
		/// <summary>
		/// Clears the buff, persists it and refreshes the matching cached float. CompleteWave calls
		/// this when RemainWave reaches zero, and LoseWave calls it for every row.
		/// </summary>
		public void RemoveUserBonus(UserBonus userBonus) {
			lock (_bonusLock) {
				userBonus.RemainWave = 0;
				userBonus.Amount = 0;
				UserBonusDao.Save(userBonus);
				
				switch (userBonus.BonusType) {
				case "DamageBuff":
					UserBonusDamage = GetUserBonusAmount("DamageBuff");
					break;
					
				case "EarnCoinBuff":
					UserBonusEarnCoin = GetUserBonusAmount("EarnCoinBuff");
					break;
				}
			}
		}
		
		/// <summary>
		/// Sums Amount over the rows of the type. With the single row per type that InitUserBonus
		/// creates, this is that row's Amount; with no row it is 0.
		/// </summary>
		public float GetUserBonusAmount(string bonusType) {
			return UserBonusList.Where(x => x.BonusType == bonusType).Sum(x => x.Amount);
		}
		
		// Enemy
		private Dictionary<int, Enemy> _EnemyDict;
		[Preload]
		public Dictionary<int, Enemy> EnemyDict {
			get {
				if (_EnemyDict == null) {
					// ToDictionary throws on a repeated EnemyId, so enemy ids must be unique in
					// the table. Attaching each enemy's skill here loads EnemySkillList on demand.
					_EnemyDict = EnemyDao.GetAll().ToDictionary(x => x.EnemyId);
					
					foreach (Enemy enemy in _EnemyDict.Values) {
						enemy.EnemySkill = GetEnemySkill(enemy.EnemyId);
					}
				}
				return _EnemyDict;
			}
		}
		
		/// <summary>
		/// Returns null instead of throwing for an unknown id, so UserEnemy rows whose id has no
		/// Enemy record load with a null Enemy.
		/// </summary>
		public Enemy GetEnemy(int enemyId) {
			if (EnemyDict.ContainsKey(enemyId)) {
				return EnemyDict[enemyId];
			}
			return null;
		}
		
		// UserEnemy
		private ObservableDictionary<int, UserEnemy> _UserEnemyDict;
		[Preload]
		public ObservableDictionary<int, UserEnemy> UserEnemyDict {
			get {
				if (_UserEnemyDict == null) {
					// Per-player enemy rows keyed by EnemyId, where a duplicate id would throw in
					// ToDictionary. Each row is linked to its static Enemy, which may load
					// EnemyDict first.
					_UserEnemyDict = new ObservableDictionary<int, UserEnemy>(UserEnemyDao.GetAll().ToDictionary(x => x.EnemyId));
					
					foreach (UserEnemy userEnemy in _UserEnemyDict.Values) {
						userEnemy.Enemy = GetEnemy(userEnemy.EnemyId);
					}
				}
				return _UserEnemyDict;
			}
		}
		
		public UserEnemy GetUserEnemy(int enemyId) {
			if (UserEnemyDict.ContainsKey(enemyId)) {
				return UserEnemyDict[enemyId];
			}
			return null;
		}
		
		/// <summary>
		/// Gives each enemy a locked, not-new row so GetUserEnemy finds one for every known enemy.
		/// The new row is created through the DAO, added to the dictionary and linked directly,
		/// since it was not part of the first load.
		/// </summary>
		public void InitUserEnemy() {
			foreach (Enemy enemy in EnemyDict.Values) {
				UserEnemy userEnemy = GetUserEnemy(enemy.EnemyId);
				if (userEnemy == null) {
					userEnemy = new UserEnemy();
					userEnemy.EnemyId = enemy.EnemyId;
					userEnemy.IsUnlocked = false;
					userEnemy.IsNew = false;
					
					UserEnemyDao.Create(userEnemy);
					UserEnemyDict.Add(enemy.EnemyId, userEnemy);
					userEnemy.Enemy = enemy;
				}
			}
		}
		
		private List<UserEnemy> _unlockedEnemyList;
		/// <summary>
		/// Rebuilds the list of unlocked enemies, leaving out Static ones and ordering by Order,
		/// then steps back with wrap-around: for [A, B, C], A gives C and C gives B. The argument
		/// must be in that list and the list must be non-empty, because First() and the index
		/// arithmetic rely on both. The field is overwritten on every call.
		/// </summary>
		public UserEnemy GetPrevEnemy(UserEnemy userEnemy) {
			_unlockedEnemyList = UserEnemyDict.Values.Where(x => x.IsUnlocked && x.Enemy.EnemyType != "Static").OrderBy(x => x.Enemy.Order).ToList();
			if (userEnemy == _unlockedEnemyList.First()) {
				return _unlockedEnemyList.Last();
			}
			return _unlockedEnemyList[_unlockedEnemyList.IndexOf(userEnemy) - 1];
		}
		
		/// <summary>
		/// Uses the same list as GetPrevEnemy and steps forward: for [A, B, C], C wraps round to A.
		/// </summary>
		public UserEnemy GetNextEnemy(UserEnemy userEnemy) {
			_unlockedEnemyList = UserEnemyDict.Values.Where(x => x.IsUnlocked && x.Enemy.EnemyType != "Static").OrderBy(x => x.Enemy.Order).ToList();
			if (userEnemy == _unlockedEnemyList.Last()) {
				return _unlockedEnemyList.First();
			}
			return _unlockedEnemyList[_unlockedEnemyList.IndexOf(userEnemy) + 1];
		}
		
		/// <summary>
		/// Only the first unlock sets IsNew and saves, so calling this again on an unlocked enemy
		/// neither flags it again nor writes to the database.
		/// </summary>
		public void UnlockUserEnemy(UserEnemy userEnemy) {
			if (!userEnemy.IsUnlocked) {
				userEnemy.IsNew = true;
				userEnemy.IsUnlocked = true;
				
				UserEnemyDao.Save(userEnemy);
			}
		}
		
		/// <summary>
		/// Clears the new flag and writes only when the flag actually changes.
		/// </summary>
		public void ReadUserEnemy(UserEnemy userEnemy) {
			if (userEnemy.IsNew) {
				userEnemy.IsNew = false;
				
				UserEnemyDao.Save(userEnemy);
			}
		}
		
		// EnemySkill
		private List<EnemySkill> _EnemySkillList;
		[Preload]
		public List<EnemySkill> EnemySkillList {
			get {
				if (_EnemySkillList == null) {
					_EnemySkillList = EnemySkillDao.GetAll().ToList();
				}
				return _EnemySkillList;
			}
		}
		
		/// <summary>
		/// Returns the first skill row for the enemy, or null; an enemy with several rows only ever
		/// uses the first.
		/// </summary>
		public EnemySkill GetEnemySkill(int enemyId) {
			return EnemySkillList.FirstOrDefault(x => x.EnemyId == enemyId);
		}
		
		/// <summary>
		/// True only for these six type strings; any other value, including null, gives false.
		/// </summary>
		public bool IsTargetEnemySkill(string enemySkillType) {
			return (enemySkillType == "FreezeTower" ||
			        enemySkillType == "AOEFreezeTower" ||
			        enemySkillType == "StunTower" ||
			        enemySkillType == "AOEStunTower" ||
			        enemySkillType == "SlowTower" ||
			        enemySkillType == "SlowAllTower");
		}
		
		// 語系
		private string _CurrentLanguage = "EN";
		public string CurrentLanguage {
			get {
				return _CurrentLanguage;
			}
			set {
				// Setting the same value returns early. The setter does not write PlayerPrefs;
				// only SetLanguage does.
				if (_CurrentLanguage == value) {
					return;
				}
				_CurrentLanguage = value;
			}
		}
		
		/// <summary>
		/// A saved choice wins. Otherwise Traditional or Simplified Chinese on the device selects
		/// zhTW or zhCN, and every other system language falls back to EN. SetLanguage runs in
		/// every case, so the key is written on the first launch.
		/// </summary>
		public void InitLanguage() {
			if (!PlayerPrefs.HasKey("language")) {
				if (Application.systemLanguage == SystemLanguage.ChineseTraditional) {
					SetLanguage("zhTW");
				} else if (Application.systemLanguage == SystemLanguage.ChineseSimplified) {
					SetLanguage("zhCN");
				} else {
					SetLanguage("EN");
				}
			} else {
				string language = PlayerPrefs.GetString("language");
				SetLanguage(language);
			}
		}
		
		/// <summary>
		/// Persists the choice at once with PlayerPrefs.Save. Any string is accepted, but the text
		/// getters below only know EN, zhTW and zhCN and return an empty string for any other code.
		/// </summary>
		public void SetLanguage(string language) {
			CurrentLanguage = language;
			PlayerPrefs.SetString("language", CurrentLanguage);
			PlayerPrefs.Save();
		}
		
		// TowerText
		private List<TowerText> _TowerTextList;
		[Preload]
		public List<TowerText> TowerTextList {
			get {
				if (_TowerTextList == null) {
					_TowerTextList = TowerTextDao.GetAll().ToList();
				}
				return _TowerTextList;
			}
		}
		
		private TowerText _towerText;
		/// <summary>
		/// Takes the first row matching both type and tower, then picks the column for
		/// CurrentLanguage. A missing row and an unknown language code both end in string.Empty.
		/// </summary>
		public string GetTowerText(string towerTextType, int towerId) {
			_towerText = TowerTextList.Where(x => (x.TowerTextType == towerTextType) && (x.TowerId == towerId)).FirstOrDefault();
			if (_towerText != null) {
				switch (CurrentLanguage) {
				case "EN":
					return _towerText.TextEN;
					
				case "zhTW":
					return _towerText.TextZHTW;
					
				case "zhCN":
					return _towerText.TextZHCN;
				}
			}
			return string.Empty;
		}
		
		// EnemyText
		private List<EnemyText> _EnemyTextList;
		[Preload]
		public List<EnemyText> EnemyTextList {
			get {
				if (_EnemyTextList == null) {
					_EnemyTextList = EnemyTextDao.GetAll().ToList();
				}
				return _EnemyTextList;
			}
		}
		
		private EnemyText _enemyText;
		/// <summary>
		/// Same lookup as GetTowerText. enemyId defaults to 0, which selects rows stored with
		/// EnemyId 0.
		/// </summary>
		public string GetEnemyText(string enemyTextType, int enemyId = 0) {
			_enemyText = EnemyTextList.Where(x => (x.EnemyTextType == enemyTextType) && (x.EnemyId == enemyId)).FirstOrDefault();
			if (_enemyText != null) {
				switch (CurrentLanguage) {
				case "EN":
					return _enemyText.TextEN;
					
				case "zhTW":
					return _enemyText.TextZHTW;
					
				case "zhCN":
					return _enemyText.TextZHCN;
				}
			}
			return string.Empty;
		}
		
		// UIText
		private Dictionary<string, UIText> _UITextDict;
		[Preload]
		public Dictionary<string, UIText> UITextDict {
			get {
				if (_UITextDict == null) {
					// Keyed by UITextName, so names must be unique in the table or ToDictionary
					// throws.
					_UITextDict = UITextDao.GetAll().ToDictionary(x => x.UITextName);
				}
				return _UITextDict;
			}
		}
		
		public string GetUIText(string uiTextName) {
			// Reads the backing field, not the property, so UITextDict must already be loaded, for
			// example by PreloadAsync, before the first call; the lookups below go through the
			// property.
			if (_UITextDict.ContainsKey(uiTextName)) {
				switch (CurrentLanguage) {
				case "EN":
					return UITextDict[uiTextName].TextEN;
					
				case "zhTW":
					return UITextDict[uiTextName].TextZHTW;
					
				case "zhCN":
					return UITextDict[uiTextName].TextZHCN;
				}
			}
			
			return string.Empty;
		}
		
		// OtherText
		private List<OtherText> _OtherTextList;
		[Preload]
		public List<OtherText> OtherTextList {
			get {
				if (_OtherTextList == null) {
					_OtherTextList = OtherTextDao.GetAll().ToList();
				}
				return _OtherTextList;
			}
		}
		
		private OtherText _otherText;
		/// <summary>
		/// Matches text by type and reference id, then by language, with the same empty-string
		/// fallbacks as the other text getters.
		/// </summary>
		public string GetOtherText(string otherTextType, int referenceId) {
			_otherText = OtherTextList.Where(x => (x.OtherTextType == otherTextType) && (x.ReferenceId == referenceId)).FirstOrDefault();
			if (_otherText != null) {
				switch (CurrentLanguage) {
				case "EN":
					return _otherText.TextEN;
					
				case "zhTW":
					return _otherText.TextZHTW;
					
				case "zhCN":
					return _otherText.TextZHCN;
				}
			}
			return string.Empty;
		}
		
		// ScheduleNotification
		private List<ScheduleNotification> _ScheduleNotificationList;
		[Preload]
		public List<ScheduleNotification> ScheduleNotificationList {
			get {
				if (_ScheduleNotificationList == null) {
					_ScheduleNotificationList = ScheduleNotificationDao.GetAll().ToList();
				}
				return _ScheduleNotificationList;
			}
		}
		
		private ScheduleNotification _scheduleNotification;
		public string GetRandomScheduleNotification() {
			// Orders the whole list by a fresh random key for each element and takes the first,
			// which picks one notification at random. An empty table gives string.Empty.
			_scheduleNotification = ScheduleNotificationList.OrderBy(x => UnityEngine.Random.value).FirstOrDefault();
			if (_scheduleNotification != null) {
				switch (CurrentLanguage) {
				case "EN":
					return _scheduleNotification.TextEN;
					
				case "zhTW":
					return _scheduleNotification.TextZHTW;
					
				case "zhCN":
					return _scheduleNotification.TextZHCN;
				}
			}
			return string.Empty;
		}
		
		// Map
		private List<Map> _MapList;
		[Preload]
		public List<Map> MapList {
			get {
				if (_MapList == null) {
					_MapList = MapDao.GetAll().ToList();
				}
				return _MapList;
			}
		}
		
		public Map GetMap(int mapId) {
			return MapList.FirstOrDefault(x => x.MapId == mapId);
		}
		
		public List<Map> GetUnlockedMapList() {
			// A map is unlocked when it has no prerequisite (UnlockMapId 0) or when its
			// prerequisite map has been completed at least once. The prerequisite's UserMap row
			// must exist, which InitUserMap ensures, because the result of GetUserMap is
			// dereferenced.
			return MapList.Where(x => x.UnlockMapId == 0 || GetUserMap(x.UnlockMapId).CompleteCount > 0).ToList();
		}
		
		// UserMap
		private List<UserMap> _UserMapList;
		[Preload]
		public List<UserMap> UserMapList {
			get {
				if (_UserMapList == null) {
					_UserMapList = UserMapDao.GetAll().ToList();
					
					foreach (UserMap userMap in _UserMapList) {
						userMap.Map = GetMap(userMap.MapId);
					}
				}
				return _UserMapList;
			}
		}
		
		public UserMap GetUserMap(int mapId) {
			return UserMapList.FirstOrDefault(x => x.MapId == mapId);
		}
		
		/// <summary>
		/// Finds the player's hard-mode map whose unlock prerequisite is the given map. Every row
		/// needs a linked Map, since x.Map is read for each row.
		/// </summary>
		public UserMap GetHardModeUserMap(int unlockMapId) {
			return UserMapList.FirstOrDefault(x => x.Map.UnlockMapId == unlockMapId && x.Map.IsHardMode);
		}
		
		/// <summary>
		/// Adds a row with zero record and zero completions for each map that lacks one, creating
		/// it through the DAO before caching it.
		/// </summary>
		public void InitUserMap() {
			foreach (Map map in MapList) {
				UserMap userMap = GetUserMap(map.MapId);
				if (userMap == null) {
					userMap = new UserMap();
					userMap.MapId = map.MapId;
					userMap.WaveRecord = 0;
					userMap.CompleteCount = 0;
					
					UserMapDao.Create(userMap);
					userMap.Map = map;
					UserMapList.Add(userMap);
				}
			}
		}
		
		/// <summary>
		/// Keeps the best wave reached on the current map: with a record of 12, reaching wave 15
		/// saves 15, and reaching wave 10 changes nothing.
		/// </summary>
		public void CheckUpdateWaveRecord() {
			UserMap userMap = GetUserMap(UserData.CurrentMapId);
			if (UserData.CurrentWave > userMap.WaveRecord) {
				userMap.WaveRecord = UserData.CurrentWave;
				UserMapDao.Save(userMap);
			}
		}
		
		// Obstacle
		private List<Obstacle> _ObstacleList;
		[Preload]
		public List<Obstacle> ObstacleList {
			get {
				if (_ObstacleList == null) {
					_ObstacleList = ObstacleDao.GetAll().ToList();
				}
				return _ObstacleList;
			}
		}
		
		/// <summary>
		/// Static obstacles are matched by slot number, not by an id.
		/// </summary>
		public Obstacle GetObstacle(int slot) {
			return ObstacleList.FirstOrDefault(x => x.Slot == slot);
		}
		
		// UserObstacle
		private List<UserObstacle> _UserObstacleList;
		[Preload]
		public List<UserObstacle> UserObstacleList {
			get {
				if (_UserObstacleList == null) {
					_UserObstacleList = UserObstacleDao.GetAll().ToList();
					
					foreach (UserObstacle userObstacle in _UserObstacleList) {
						userObstacle.Obstacle = GetObstacle(userObstacle.Slot);
					}
				}
				return _UserObstacleList;
			}
		}
		
		public UserObstacle GetUserObstacle(int slot) {
			return UserObstacleList.FirstOrDefault(x => x.Slot == slot);
		}
		
		/// <summary>
		/// Each obstacle slot gets a row that starts at Health 0.
		/// </summary>
		public void InitUserObstacle() {
			foreach (Obstacle obstacle in ObstacleList) {
				UserObstacle userObstacle = GetUserObstacle(obstacle.Slot);
				if (userObstacle == null) {
					userObstacle = new UserObstacle();
					userObstacle.Slot = obstacle.Slot;
					userObstacle.Health = 0;
					
					UserObstacleDao.Create(userObstacle);
					UserObstacleList.Add(userObstacle);
					userObstacle.Obstacle = obstacle;
				}
			}
		}
		
		public void SetUserObstacleHealth(UserObstacle userObstacle, int health) {
			userObstacle.Health = health;
			UserObstacleDao.Save(userObstacle);
		}
		
		/// <summary>
		/// Has the same effect as SetUserObstacleHealth with 0. Health 0 is also what new rows and
		/// the tutorial reset use.
		/// </summary>
		public void RemoveUserObstacle(UserObstacle userObstacle) {
			userObstacle.Health = 0;
			UserObstacleDao.Save(userObstacle);
		}
		
		// non-player characters
		private object _npcLock = new object();
		
		// Bonus
		private List<Bonus> _BonusList;
		[Preload]
		public List<Bonus> BonusList {
			get {
				if (_BonusList == null) {
					_BonusList = BonusDao.GetAll().ToList();
				}
				return _BonusList;
			}
		}
		
		// UserBonusman
		private UserBonusman _UserBonusman;
		/// <summary>
		/// Unlike most sections, this NPC state never comes from a DAO. It is created in memory on
		/// first access in the Cooldown state, so every session starts with no bonusman visit.
		/// </summary>
		[Preload]
		public UserBonusman UserBonusman {
			get {
				if (_UserBonusman == null) {
					_UserBonusman = new UserBonusman();
					_UserBonusman.ActionType = "Cooldown";
				}
				return _UserBonusman;
			}
		}
		
		/// <summary>
		/// _lastBonusId holds the bonus picked by the previous visit so that the next Come leaves
		/// it out. It starts at 0 each session, which excludes nothing unless some bonus has id 0.
		/// </summary>
		private int _lastBonusId;
		/// <summary>
		/// Moves the bonusman to actionType and always returns true. Cooldown clears the offer,
		/// Leave and LeaveSadly resume the wave, and Come rolls a new offer; any other value only
		/// changes ActionType.
		/// </summary>
		public bool UpdateBonusmanAction(string actionType, bool noAds = false) {
			switch (actionType) {
			case "Cooldown":
				UserBonusman.Bonus = null;
				UserBonusman.Amount = 0;
				break;
				
			case "Leave":
			case "LeaveSadly":
				UpdateGameAction("WaveActive");
				break;
				
			case "Come":
				// Weighted pick over the bonuses other than the last one: each weight is
				// subtracted from the roll until the roll fits. Example with weights 2, 3 and 5:
				// the total is 10 and a roll of 0.45 × 10 gives 4.5; 4.5 > 2 leaves 2.5, and 2.5 ≤
				// 3 selects the second bonus.
				float totalWeight = BonusList.Where(x => x.BonusId != _lastBonusId).Sum(x => x.Weight);
				float random = UnityEngine.Random.value * totalWeight;
				foreach (Bonus bonus in BonusList.Where(x => x.BonusId != _lastBonusId)) {
					if (random <= bonus.Weight) {
						UserBonusman.Bonus = bonus;
						UserBonusman.AdsWatched = false;
						break;
					}
					random = random - bonus.Weight;
				}
				
				switch (UserBonusman.Bonus.BonusType) {
				case "Coin":
					// Coin offers grow linearly with the wave: BaseAmount 100 with Factor 0.1 at
					// wave 20 gives 100 × (1 + 2) = 300, truncated to a whole number. The other
					// listed types use BaseAmount unchanged, and an unlisted type leaves Amount as
					// it was.
					UserBonusman.Amount = (long)(UserBonusman.Bonus.BaseAmount * (1 + UserBonusman.Bonus.Factor * UserData.CurrentWave));
					break;
					
				case "Orb":
				case "Gem":
				case "DamageBuff":
				case "EarnCoinBuff":
					UserBonusman.Amount = UserBonusman.Bonus.BaseAmount;
					break;
				}
				
				_lastBonusId = UserBonusman.Bonus.BonusId;
				break;
			}
			
			UserBonusman.ActionType = actionType;
			return true;
		}
		
		/// <summary>
		/// Declining the offer goes back to Cooldown, which drops the offered bonus and its amount.
		/// _npcLock stops this from interleaving with WatchAdsUserBonusman.
		/// </summary>
		public void RejectUserBonusman() {
			lock (_npcLock) {
				UpdateBonusmanAction("Cooldown");
			}
		}
		
		/// <summary>
		/// Only records that the ad was watched; Come resets AdsWatched to false each time it picks
		/// a new bonus.
		/// </summary>
		public void WatchAdsUserBonusman() {
			lock (_npcLock) {
				UserBonusman.AdsWatched = true;
			}
		}
		
		// SalesmanOffer
		private List<SalesmanOffer> _SalesmanOfferList;
		[Preload]
		public List<SalesmanOffer> SalesmanOfferList {
			get {
				if (_SalesmanOfferList == null) {
					_SalesmanOfferList = SalesmanOfferDao.GetAll().ToList();
				}
				return _SalesmanOfferList;
			}
		}
		
		// UserSalesman
		private UserSalesman _UserSalesman;
		/// <summary>
		/// Follows the same pattern as UserBonusman: kept in memory only and starting in Cooldown.
		/// </summary>
		[Preload]
		public UserSalesman UserSalesman {
			get {
				if (_UserSalesman == null) {
					_UserSalesman = new UserSalesman();
					_UserSalesman.ActionType = "Cooldown";
				}
				return _UserSalesman;
			}
		}
		
		/// <summary>
		/// Come rolls an offer by weight in the same way as the bonusman, without excluding the
		/// previous offer, and then prices it from the player's coins. Only Come can return false.
		/// Leave and LeaveSadly resume the wave.
		/// </summary>
		public bool UpdateSalesmanAction(string actionType) {
			switch (actionType) {
			case "Come":
				float totalWeight = SalesmanOfferList.Sum(x => x.Weight);
				float random = UnityEngine.Random.value * totalWeight;
				foreach (SalesmanOffer salesmanOffer in SalesmanOfferList) {
					if (random <= salesmanOffer.Weight) {
						UserSalesman.SalesmanOffer = salesmanOffer;
						break;
					}
					random = random - salesmanOffer.Weight;
				}
				
				// With too few coins for the rolled offer, this returns false before ActionType
				// changes, so CompleteWave treats the visit as not started and play continues.
				if (UserData.UserCoin < UserSalesman.SalesmanOffer.MinCoinCost) {
					return false;
				}
				
				// Cost is capped at MaxCoinCost. Below the cap, the player's coins are divided by
				// the rate and multiplied back, which with integer types rounds down to whole
				// units. Example: 1234 coins, a cap of 5000 and a rate of 100 give a cost of 1200
				// and a receive amount of 12.
				UserSalesman.CostAmount = UserData.UserCoin > UserSalesman.SalesmanOffer.MaxCoinCost ?
										  UserSalesman.SalesmanOffer.MaxCoinCost : UserData.UserCoin / UserSalesman.SalesmanOffer.CoinConversionRate * UserSalesman.SalesmanOffer.CoinConversionRate;
				UserSalesman.ReceiveAmount = UserSalesman.CostAmount / UserSalesman.SalesmanOffer.CoinConversionRate;
				break;
				
			case "Leave":
			case "LeaveSadly":
				UpdateGameAction("WaveActive");
				break;
			}
			
			UserSalesman.ActionType = actionType;
			return true;
		}
		
		// PlayerSkill
		private List<PlayerSkill> _PlayerSkillList;
		[Preload]
		public List<PlayerSkill> PlayerSkillList {
			get {
				if (_PlayerSkillList == null) {
					_PlayerSkillList = PlayerSkillDao.GetAll().ToList();
				}
				return _PlayerSkillList;
			}
		}
		
		public PlayerSkill GetPlayerSkill(int playerSkillId) {
			return PlayerSkillList.FirstOrDefault(x => x.PlayerSkillId == playerSkillId);
		}
		
		// PlayerSkillUpgrade
		private List<PlayerSkillUpgrade> _PlayerSkillUpgradeList;
		[Preload]
		public List<PlayerSkillUpgrade> PlayerSkillUpgradeList {
			get {
				if (_PlayerSkillUpgradeList == null) {
					_PlayerSkillUpgradeList = PlayerSkillUpgradeDao.GetAll().ToList();
				}
				return _PlayerSkillUpgradeList;
			}
		}
		
		/// <summary>
		/// Looks up an upgrade row by skill and level; the result is null when the table has no row
		/// for that level.
		/// </summary>
		public PlayerSkillUpgrade GetPlayerSkillUpgrade(int skillId, int level) {
			return PlayerSkillUpgradeList.FirstOrDefault(x => x.PlayerSkillId == skillId && x.Level == level);
		}
		
		// UserPlayerSkill
		private List<UserPlayerSkill> _UserPlayerSkillList;
		[Preload]
		public List<UserPlayerSkill> UserPlayerSkillList {
			get {
				if (_UserPlayerSkillList == null) {
					// The first load links each row to its skill, fills in its current and next
					// upgrade rows and checks its unlock state again. That check may save and
					// commit skills that the current wave unlocks.
					_UserPlayerSkillList = UserPlayerSkillDao.GetAll().ToList();
					
					foreach (UserPlayerSkill userPlayerSkill in _UserPlayerSkillList) {
						userPlayerSkill.PlayerSkill = GetPlayerSkill(userPlayerSkill.PlayerSkillId);
						UpdatePlayerSkillInfo(userPlayerSkill);
						UpdatePlayerSkillLocked(userPlayerSkill);
					}
				}
				return _UserPlayerSkillList;
			}
		}
		
		public UserPlayerSkill GetUserPlayerSkill(int playerSkillId) {
			return UserPlayerSkillList.FirstOrDefault(x => x.PlayerSkillId == playerSkillId);
		}
		
		/// <summary>
		/// Finds a still-locked active skill that unlocks exactly at the next wave; for example,
		/// CurrentWave 4 matches UnlockWave 5. Returns null when there is none.
		/// </summary>
		public UserPlayerSkill GetNextWaveUnlockPlayerSkill() {
			return UserPlayerSkillList.FirstOrDefault(x => !x.IsUnlocked && x.PlayerSkill.PlayerSkillType == "Active" && x.PlayerSkill.UnlockWave == UserData.CurrentWave + 1);
		}
		
		/// <summary>
		/// The set of skills comes from the level-1 upgrade rows, and each such skill gets a row if
		/// it has none. A skill whose level 1 costs nothing starts at level 1; the others start at
		/// level 0 until bought. Every skill, old or new, is reset to Idle, so no Active or
		/// Cooldown state carries over from before the call.
		/// </summary>
		public void InitUserPlayerSkill() {
			foreach (PlayerSkillUpgrade playerSkillUpgrade in PlayerSkillUpgradeList.Where(x => x.Level == 1)) {
				UserPlayerSkill userPlayerSkill = GetUserPlayerSkill(playerSkillUpgrade.PlayerSkillId);
				if (userPlayerSkill == null) {
					userPlayerSkill = new UserPlayerSkill() {
						PlayerSkillId = playerSkillUpgrade.PlayerSkillId,
						Level = (playerSkillUpgrade.UpgradeCurrencyAmount == 0) ? 1 : 0
					};
					userPlayerSkill.PlayerSkill = GetPlayerSkill(playerSkillUpgrade.PlayerSkillId);
					UpdatePlayerSkillInfo(userPlayerSkill);
					UpdatePlayerSkillLocked(userPlayerSkill);
					
					UserPlayerSkillDao.Create(userPlayerSkill);
					UserPlayerSkillList.Add(userPlayerSkill);
				}
				userPlayerSkill.ActionType = "Idle";
			}
		}
		
		/// <summary>
		/// Does not check funds itself, and SpendCurrency only refuses negative amounts, so callers
		/// test CanSpendCurrency first; NextPlayerSkillUpgrade must be non-null. The info is
		/// refreshed with offset 1 before Level is incremented, so from level 2 Current becomes the
		/// level-3 row and Next the level-4 row.
		/// </summary>
		public void UpgradeUserPlayerSkill(UserPlayerSkill userPlayerSkill) {
			SpendCurrency(userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType, userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount);
			UpdatePlayerSkillInfo(userPlayerSkill, 1);
			
			userPlayerSkill.Level++;
			UserPlayerSkillDao.Save(userPlayerSkill);
			
			CheckFinishUpgradeSkillTutorial();
		}
		
		/// <summary>
		/// Current is the row at Level + offset. When that row is missing, for example for an
		/// unbought skill at level 0 with no level-0 row, it falls back to the next level's row.
		/// Example: Level 0 looks for row 0, falls back to row 1, and Next is also row 1. At the
		/// top level Next is null.
		/// </summary>
		private void UpdatePlayerSkillInfo(UserPlayerSkill userPlayerSkill, int levelOffset = 0) {
			userPlayerSkill.CurrentPlayerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + levelOffset);
			if (userPlayerSkill.CurrentPlayerSkillUpgrade == null) {
				userPlayerSkill.CurrentPlayerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + 1 + levelOffset);
			}
			userPlayerSkill.NextPlayerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, userPlayerSkill.Level + 1 + levelOffset);
		}
		
		/// <summary>
		/// Once unlocked, a skill never locks again. A positive UnlockWave unlocks the skill once
		/// CurrentWave reaches it, so UnlockWave 5 unlocks at wave 5 and later; 0 or less means
		/// unlocked from the start. Every check that gets past the early return saves the row, even
		/// when the skill stays locked.
		/// </summary>
		private void UpdatePlayerSkillLocked(UserPlayerSkill userPlayerSkill) {
			if (userPlayerSkill.IsUnlocked) {
				return;
			}
			
			if (userPlayerSkill.PlayerSkill.UnlockWave > 0) {
				userPlayerSkill.IsUnlocked = (UserData.CurrentWave >= userPlayerSkill.PlayerSkill.UnlockWave);
			} else {
				userPlayerSkill.IsUnlocked = true;
			}
			
			UserPlayerSkillDao.Save(userPlayerSkill);
			if (userPlayerSkill.IsUnlocked) {
				// Only a skill unlocked in this very call gets here, and it is committed to the
				// database at once.
				CommitUnitOfWork();
				CommitDatabase();
			}
		}
		
		/// <summary>
		/// A null skill is ignored. Skills 2, 3 and 16 switch to Cooldown as soon as they are
		/// activated; other skills keep their state, which UpdatePlayerSkill moves on. The
		/// selection is cleared in every case.
		/// </summary>
		public void ActivatePlayerSkill(UserPlayerSkill userPlayerSkill, int referenceId = 0) {
			if (userPlayerSkill == null) {
				return;
			}
			
			switch (userPlayerSkill.PlayerSkillId) {
			case 2: // 炸彈使用完才進入 Cooldown
			case 3: // 閃電使用完才進入 Cooldown
			case 16: // 削弱冰凍效果使用完才進入 Cooldown
				userPlayerSkill.ActionType = "Cooldown";
				break;
			}
			
			SelectUserPlayerSkill(null);
		}
		
		public void SelectUserPlayerSkill(UserPlayerSkill userPlayerSkill) {
			UserData.SelectedPlayerSkill = userPlayerSkill;
		}
		
		private object _playerSkillLock = new object();
		/// <summary>
		/// Advances one step of Active → Cooldown → Idle per call. Idle and any other state stay
		/// unchanged, so this never starts a skill.
		/// </summary>
		public void UpdatePlayerSkill(UserPlayerSkill userPlayerSkill) {
			lock (_playerSkillLock) {
				if (userPlayerSkill.ActionType == "Active") {
					userPlayerSkill.ActionType = "Cooldown";
				} else if (userPlayerSkill.ActionType == "Cooldown") {
					userPlayerSkill.ActionType = "Idle";
				}
			}
		}
		
		/// <summary>
		/// True when at least one unlocked skill has a next level paid in coins that the player can
		/// afford. Upgrades priced in gems never make this true.
		/// </summary>
		public bool CanUpgradeUnlockedPlayerSkill() {
			foreach (UserPlayerSkill userPlayerSkill in UserPlayerSkillList) {
				if (userPlayerSkill.IsUnlocked) {
					if (userPlayerSkill.NextPlayerSkillUpgrade != null &&
					    userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyType == "Coin" &&
					    CanSpendCurrency("Coin", userPlayerSkill.NextPlayerSkillUpgrade.UpgradeCurrencyAmount)) {
						return true;
					}
				}
			}
			return false;
		}
		
		// StoreProduct
		private List<StoreProduct> _StoreProductList;
		[Preload]
		public List<StoreProduct> StoreProductList {
			get {
				if (_StoreProductList == null) {
					_StoreProductList = StoreProductDao.GetAll().ToList();
				}
				return _StoreProductList;
			}
		}
		
		public StoreProduct GetStoreProduct(int storeProductId) {
			return StoreProductList.FirstOrDefault(x => x.StoreProductId == storeProductId);
		}
		
		public StoreProduct GetStoreProductBySku(string sku) {
			// Unlike the other lookups, this uses First, so an unknown SKU throws
			// InvalidOperationException instead of returning null.
			return StoreProductList.First(x => x.Sku == sku);
		}
		
		// StoreProductBundle
		private List<StoreProductBundle> _StoreProductBundleList;
		[Preload]
		public List<StoreProductBundle> StoreProductBundleList {
			get {
				if (_StoreProductBundleList == null) {
					_StoreProductBundleList = StoreProductBundleDao.GetAll().ToList();
				}
				return _StoreProductBundleList;
			}
		}
		
		public StoreProductBundle GetStoreProductBundle(int storeProductId) {
			return StoreProductBundleList.FirstOrDefault(x => x.StoreProductId == storeProductId);
		}
		
		// UserStoreProductBundle
		private List<UserStoreProductBundle> _UserStoreProductBundleList;
		[Preload]
		public List<UserStoreProductBundle> UserStoreProductBundleList {
			get {
				if (_UserStoreProductBundleList == null) {
					// Links each bundle to its product and clears ActiveCountdown, so no bundle
					// counts down until GetAvailableUserStoreProductBundle picks one.
					_UserStoreProductBundleList = UserStoreProductBundleDao.GetAll().ToList();
					
					foreach (UserStoreProductBundle userStoreProductBundle in _UserStoreProductBundleList) {
						userStoreProductBundle.StoreProduct = GetStoreProduct(userStoreProductBundle.StoreProductId);
						userStoreProductBundle.ActiveCountdown = false;
					}
				}
				return _UserStoreProductBundleList;
			}
		}
		
		/// <summary>
		/// Only products of type Bundle get a row. A new row starts unpurchased with the product's
		/// full BundleDuration, and the countdown flag of each bundle is cleared again.
		/// </summary>
		public void InitUserStoreProductBundle() {
			foreach (StoreProduct storeProduct in StoreProductList.Where(x => x.ProductType == "Bundle")) {
				UserStoreProductBundle userStoreProductBundle = UserStoreProductBundleList.FirstOrDefault(x => x.StoreProductId == storeProduct.StoreProductId);
				if (userStoreProductBundle == null) {
					userStoreProductBundle = new UserStoreProductBundle();
					userStoreProductBundle.StoreProductId = storeProduct.StoreProductId;
					userStoreProductBundle.Purchased = false;
					userStoreProductBundle.RemainTime = storeProduct.BundleDuration;
					
					UserStoreProductBundleDao.Create(userStoreProductBundle);
					UserStoreProductBundleList.Add(userStoreProductBundle);
					userStoreProductBundle.StoreProduct = GetStoreProduct(userStoreProductBundle.StoreProductId);
				}
				userStoreProductBundle.ActiveCountdown = false;
			}
		}
		
		private UserStoreProductBundle _activeUserStoreProductBundle;
		/// <summary>
		/// Returns the first bundle that has time left, is unpurchased and has a product. It marks
		/// that bundle as counting down and makes it the one bundle that
		/// UpdateStoreProductBundleRemainTime ticks. When none qualifies it returns null and the
		/// previous active bundle stays in place.
		/// </summary>
		public UserStoreProductBundle GetAvailableUserStoreProductBundle() {
			UserStoreProductBundle userStoreProductBundle = UserStoreProductBundleList.FirstOrDefault(x => x.RemainTime > 0 && !x.Purchased && x.StoreProduct != null);
			
			if (userStoreProductBundle != null) {
				userStoreProductBundle.ActiveCountdown = true;
				_activeUserStoreProductBundle = userStoreProductBundle;
			}
			return userStoreProductBundle;
		}
		
		public UserStoreProductBundle GetUserStoreProductBundle(int storeProductId) {
			return UserStoreProductBundleList.FirstOrDefault(x => x.StoreProductId == storeProductId);
		}
		
		/// <summary>
		/// Grants the bundle once: the Purchased flag makes a repeat call skip the rewards, but the
		/// commit below still runs. The product must have both a user bundle row and a
		/// StoreProductBundle row, since both are dereferenced.
		/// </summary>
		public void EarnUserStoreProductBundle(StoreProduct storeProduct) {
			UserStoreProductBundle userStoreProductBundle = GetUserStoreProductBundle(storeProduct.StoreProductId);
			if (!userStoreProductBundle.Purchased) {
				userStoreProductBundle.RemainTime = 0;
				userStoreProductBundle.Purchased = true;
				UserStoreProductBundleDao.Save(userStoreProductBundle);
				
				StoreProductBundle storeProductBundle = GetStoreProductBundle(storeProduct.StoreProductId);
				if (storeProductBundle.CoinAmount > 0) {
					EarnCoin(storeProductBundle.CoinAmount);
				}
				if (storeProductBundle.GemAmount > 0) {
					EarnGem(storeProductBundle.GemAmount);
				}
				if (storeProductBundle.TowerId > 0) {
					// Passing Coin with amount 0 skips spending and tracking in GachaTowerPiece,
					// and the tower id forces that tower. The bundle therefore adds one piece of
					// it, or gem compensation if the tower is at its top gacha level.
					GachaTowerPiece("Coin", 0, "Legendary", storeProductBundle.TowerId);
				}
			}
			
			// Commits whether or not rewards were granted, so a purchase reaches the database
			// straight away.
			CommitUnitOfWork();
			CommitDatabase();
		}
		
		// TowerSlot
		private List<TowerSlot> _TowerSlotList;
		[Preload]
		public List<TowerSlot> TowerSlotList {
			get {
				if (_TowerSlotList == null) {
					_TowerSlotList = TowerSlotDao.GetAll().ToList();
				}
				return _TowerSlotList;
			}
		}
		
		public TowerSlot GetTowerSlot(int slot) {
			return TowerSlotList.FirstOrDefault(x => x.Slot == slot);
		}
		
		// UserTowerSlot
		private List<UserTowerSlot> _UserTowerSlotList;
		[Preload]
		public List<UserTowerSlot> UserTowerSlotList {
			get {
				if (_UserTowerSlotList == null) {
					_UserTowerSlotList = UserTowerSlotDao.GetAll().ToList();
					
					foreach (UserTowerSlot userTowerSlot in _UserTowerSlotList) {
						userTowerSlot.TowerSlot = GetTowerSlot(userTowerSlot.Slot);
						// TowerId 0 marks an empty slot and GetUserTower(0) gives null, so an
						// empty slot has a null UserTower. BuffTowerList starts empty here and is
						// filled through AddToBuffTowerList.
						userTowerSlot.UserTower = GetUserTower(userTowerSlot.TowerId);
						userTowerSlot.BuffTowerList = new List<UserTower>();
					}
				}
				return _UserTowerSlotList;
			}
		}
		
		public UserTowerSlot GetUserTowerSlot(int slot) {
			return UserTowerSlotList.FirstOrDefault(x => x.Slot == slot);
		}
		
		/// <summary>
		/// Returns the slot holding this tower, or null when the tower is not placed; AssignTower
		/// uses the null to tell a fresh placement from a swap.
		/// </summary>
		public UserTowerSlot GetUserTowerSlot(UserTower userTower) {
			return UserTowerSlotList.FirstOrDefault(x => x.TowerId == userTower.TowerId);
		}
		
		public void InitUserTowerSlot() {
			foreach (TowerSlot towerSlot in TowerSlotList) {
				UserTowerSlot userTowerSlot = GetUserTowerSlot(towerSlot.Slot);
				if (userTowerSlot == null) {
					userTowerSlot = new UserTowerSlot();
					userTowerSlot.Slot = towerSlot.Slot;
					userTowerSlot.TowerId = 0;
					// Slots with UnlockOrder 0 are open from the start; all other slots begin
					// locked.
					userTowerSlot.Unlocked = (towerSlot.UnlockOrder == 0);
					
					UserTowerSlotDao.Create(userTowerSlot);
					UserTowerSlotList.Add(userTowerSlot);
					userTowerSlot.UserTower = GetUserTower(userTowerSlot.TowerId);
					userTowerSlot.TowerSlot = towerSlot;
					userTowerSlot.BuffTowerList = new List<UserTower>();
				}
			}
		}
		
		// Tower
		private Dictionary<int, Tower> _TowerDict;
		[Preload]
		public Dictionary<int, Tower> TowerDict {
			get {
				if (_TowerDict == null) {
					// Tower ids must be unique, or ToDictionary throws; the gacha and slot code
					// below uses this dictionary for direct lookups.
					_TowerDict = TowerDao.GetAll().ToDictionary(x => x.TowerId);
				}
				return _TowerDict;
			}
		}
		
		public Tower GetTower(int towerId) {
			if (TowerDict.ContainsKey(towerId)) {
				return TowerDict[towerId];
			}
			return null;
		}
		
		// TowerUpgrade
		private List<TowerUpgrade> _TowerUpgradeList;
		[Preload]
		public List<TowerUpgrade> TowerUpgradeList {
			get {
				if (_TowerUpgradeList == null) {
					_TowerUpgradeList = TowerUpgradeDao.GetAll().ToList();
				}
				return _TowerUpgradeList;
			}
		}
		
		public TowerUpgrade GetTowerUpgrade(string growthType, int level) {
			// Upgrade rows are shared by all towers with the same GrowthType, so towers on one
			// growth curve get the same stats at each level.
			return TowerUpgradeList.FirstOrDefault(x => x.GrowthType == growthType && x.Level == level);
		}
		
		// TowerSkill
		private Dictionary<int, TowerSkill> _TowerSkillDict;
		[Preload]
		public Dictionary<int, TowerSkill> TowerSkillDict {
			get {
				if (_TowerSkillDict == null) {
					// Keyed by TowerId, so a tower has at most one skill row and a repeated id
					// throws.
					_TowerSkillDict = TowerSkillDao.GetAll().ToDictionary(x => x.TowerId);
				}
				return _TowerSkillDict;
			}
		}
		
		public TowerSkill GetTowerSkill(UserTower userTower) {
			if (TowerSkillDict.ContainsKey(userTower.TowerId)) {
				return TowerSkillDict[userTower.TowerId];
			}
			return null;
		}
		
		// TowerGachaLevel
		private List<TowerGachaLevel> _TowerGachaLevelList;
		[Preload]
		public List<TowerGachaLevel> TowerGachaLevelList {
			get {
				if (_TowerGachaLevelList == null) {
					_TowerGachaLevelList = TowerGachaLevelDao.GetAll().ToList();
				}
				return _TowerGachaLevelList;
			}
		}
		
		public TowerGachaLevel GetTowerGachaLevel(UserTower userTower, int gachaLevel) {
			// Gacha level rows depend only on rarity and level, so all towers of one rarity share
			// the same thresholds and multipliers. userTower.Tower must be set.
			return TowerGachaLevelList.FirstOrDefault(x => x.Rarity == userTower.Tower.Rarity && x.Level == gachaLevel);
		}
		
		/// <summary>
		/// Uses the level-1 row when the tower has no current gacha row, as for a tower at gacha
		/// level 0 with no level-0 row. Buff and Special towers read their own column; all other
		/// types read the normal one.
		/// </summary>
		public float GetTowerGachaLevelMultiplier(UserTower userTower) {
			TowerGachaLevel towerGachaLevel = userTower.CurrentTowerGachaLevel;
			if (towerGachaLevel == null) {
				towerGachaLevel = GetTowerGachaLevel(userTower, 1);
			}
			
			switch (userTower.Tower.TowerType) {
			case "Buff":
				return towerGachaLevel.BuffMultiplier;
				
			case "Special":
				return towerGachaLevel.SpecialMultiplier;
				
			default:
				return towerGachaLevel.NormalMultiplier;
			}
		}
		
		// UserTower
		private ObservableDictionary<int, UserTower> _UserTowerDict;
		[Preload]
		public ObservableDictionary<int, UserTower> UserTowerDict {
			get {
				if (_UserTowerDict == null) {
					// Keyed by TowerId. The first load links each row to its tower and skill and
					// fills current and next rows for both the upgrade level and the gacha level,
					// which loads TowerDict, TowerSkillDict, TowerUpgradeList and
					// TowerGachaLevelList on demand.
					_UserTowerDict = new ObservableDictionary<int, UserTower>(UserTowerDao.GetAll().ToDictionary(x => x.TowerId));
					
					foreach (UserTower userTower in _UserTowerDict.Values) {
						userTower.Tower = GetTower(userTower.TowerId);
						userTower.TowerSkill = GetTowerSkill(userTower);
						UpdateTowerUpgradeInfo(userTower, userTower.Level);
						UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel);
					}
				}
				return _UserTowerDict;
			}
		}
		
		/// <summary>
		/// New towers start at upgrade level 1 but at gacha level 0. The rest of this class counts
		/// only GachaLevel &gt; 0 as owned, for example in GetPrevTower and CanAssignUserTower.
		/// </summary>
		public void InitUserTower() {
			foreach (Tower tower in TowerDict.Values) {
				UserTower userTower = GetUserTower(tower.TowerId);
				if (userTower == null) {
					userTower = new UserTower();
					userTower.TowerId = tower.TowerId;
					userTower.Level = 1; // init level
					userTower.GachaLevel = 0;
					userTower.PieceCount = 0;
					userTower.IsNew = false;
					
					UserTowerDao.Create(userTower);
					UserTowerDict.Add(tower.TowerId, userTower);
					userTower.Tower = tower;
					userTower.TowerSkill = GetTowerSkill(userTower);
					UpdateTowerUpgradeInfo(userTower, userTower.Level);
					UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel);
				}
			}
		}
		
		public UserTower GetUserTower(int towerId) {
			if (UserTowerDict.ContainsKey(towerId)) {
				return UserTowerDict[towerId];
			}
			return null;
		}
		
		private List<UserTower> _unlockedUserTowerList;
		public UserTower GetPrevTower(UserTower userTower) {
			// Owned towers sorted by rarity rank. OrderBy is stable, so towers of equal rank keep
			// dictionary order. Steps backward with wrap-around and, like GetPrevEnemy, needs the
			// tower to be in the list.
			_unlockedUserTowerList = UserTowerDict.Values.Where(x => x.GachaLevel > 0).OrderBy(x => CommonUIFunction.SortByRarity(x.Tower.Rarity)).ToList();
			if (userTower == _unlockedUserTowerList.First()) {
				return _unlockedUserTowerList.Last();
			}
			return _unlockedUserTowerList[_unlockedUserTowerList.IndexOf(userTower) - 1];
		}
		
		public UserTower GetNextTower(UserTower userTower) {
			// Forward counterpart of GetPrevTower; the last tower wraps round to the first.
			_unlockedUserTowerList = UserTowerDict.Values.Where(x => x.GachaLevel > 0).OrderBy(x => CommonUIFunction.SortByRarity(x.Tower.Rarity)).ToList();
			if (userTower == _unlockedUserTowerList.Last()) {
				return _unlockedUserTowerList.First();
			}
			return _unlockedUserTowerList[_unlockedUserTowerList.IndexOf(userTower) + 1];
		}
		
		/// <summary>
		/// NextTowerUpgrade must be non-null, meaning a level above the current one exists. After
		/// paying, the upgrade info moves up one level and Level is copied from the new current
		/// row, so the stored level matches a row in TowerUpgradeList.
		/// </summary>
		public void UpgradeTower(UserTower userTower) {
			if (!CanSpendCurrency(userTower.NextTowerUpgrade.UpgradeCurrencyType, userTower.NextTowerUpgrade.UpgradeCurrencyAmount)) {
				return;
			}
			SpendCurrency(userTower.NextTowerUpgrade.UpgradeCurrencyType, userTower.NextTowerUpgrade.UpgradeCurrencyAmount);
			UpdateTowerUpgradeInfo(userTower, userTower.Level + 1);
			
			userTower.Level = userTower.CurrentTowerUpgrade.Level;
			UserTowerDao.Save(userTower);
		}
		
		public void UpdateTowerUpgradeInfo(UserTower userTower, int level) {
			userTower.CurrentTowerUpgrade = GetTowerUpgrade(userTower.Tower.GrowthType, level);
			userTower.NextTowerUpgrade = GetTowerUpgrade(userTower.Tower.GrowthType, level + 1);
		}
		
		public void UpdateTowerGachaLevelInfo(UserTower userTower, int gachaLevel) {
			userTower.CurrentTowerGachaLevel = GetTowerGachaLevel(userTower, gachaLevel);
			userTower.NextTowerGachaLevel = GetTowerGachaLevel(userTower, gachaLevel + 1);
		}
		
		public void ReadTower(UserTower userTower) {
			if (userTower.IsNew) {
				userTower.IsNew = false;
				
				UserTowerDao.Save(userTower);
			}
		}
		
		// UserTowerSlot
		public bool CanAssignUserTower() {
			// True only when an empty slot exists and some owned tower is not in any slot; for
			// example, two empty slots with every owned tower already placed give false.
			return (UserTowerSlotList.Any(x => x.UserTower == null) && UserTowerDict.Values.Any(x => x.GachaLevel > 0 && GetUserTowerSlot(x) == null));
		}
		
		private object _towerLock = new object();
		/// <summary>
		/// When the tower already sits in another slot, the two slots swap contents, and the
		/// target's tower (possibly null, with TowerId 0) moves into the old slot. The buff links
		/// of each tower that moves are removed first and return only through AddToBuffTowerList.
		/// </summary>
		public void AssignTower(UserTower userTower, UserTowerSlot userTowerSlot) {
			lock (_towerLock) {
				UserTowerSlot originalTowerSlot = GetUserTowerSlot(userTower);
				if (originalTowerSlot != null) { // exchange tower
					RemoveFromBuffTowerList(originalTowerSlot.UserTower);
					RemoveFromBuffTowerList(userTowerSlot.UserTower);
					originalTowerSlot.UserTower = userTowerSlot.UserTower;
					originalTowerSlot.TowerId = userTowerSlot.TowerId;
					
					UserTowerSlotDao.Save(originalTowerSlot);
				} else {
					RemoveFromBuffTowerList(userTowerSlot.UserTower);
				}
				
				userTowerSlot.UserTower = userTower;
				userTowerSlot.TowerId = userTower.TowerId;
				UserTowerSlotDao.Save(userTowerSlot);
			}
		}
		
		public bool CanUpgradeAssignedTower() {
			foreach (UserTowerSlot userTowerSlot in UserTowerSlotList) {
				if (userTowerSlot.UserTower != null) {
					if (userTowerSlot.UserTower.NextTowerUpgrade != null &&
					    CanSpendCurrency(userTowerSlot.UserTower.NextTowerUpgrade.UpgradeCurrencyType, userTowerSlot.UserTower.NextTowerUpgrade.UpgradeCurrencyAmount)) {
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Empties the slot and drops the removed tower from every slot's buff list, so its buffs
		/// stop applying at once.
		/// </summary>
		public void RemoveTower(UserTowerSlot userTowerSlot) {
			RemoveFromBuffTowerList(userTowerSlot.UserTower);
			userTowerSlot.UserTower = null;
			userTowerSlot.TowerId = 0;
			
			UserTowerSlotDao.Save(userTowerSlot);
		}
		
		/// <summary>
		/// Empties all slots, saving only those that held a tower, and clears every slot's buff
		/// list, including slots that were already empty.
		/// </summary>
		public void RemoveAllTower() {
			foreach (UserTowerSlot userTowerSlot in UserTowerSlotList) {
				if (userTowerSlot.UserTower != null) {
					RemoveFromBuffTowerList(userTowerSlot.UserTower);
					userTowerSlot.UserTower = null;
					userTowerSlot.TowerId = 0;
					
					UserTowerSlotDao.Save(userTowerSlot);
				}
				userTowerSlot.BuffTowerList.Clear();
			}
		}
		
		/// <summary>
		/// Builds one additive multiplier starting at 1 from adjacent attack buffs, player skills 4
		/// and 12 (unlocked and above level 0), the damage bonus, and the gacha normal multiplier
		/// minus 1, then applies it to the current upgrade's attack. Example: attack 100, one buff
		/// adding 0.1, bonus 0.2 and normal multiplier 1.5 give 1.8, so 180; if skill 14 has a
		/// level, the result doubles to 360. The cast truncates.
		/// </summary>
		public int GetUserTowerAttack(UserTowerSlot userTowerSlot) {
			float addition = 1f;
			
			foreach (UserTower buffTower in userTowerSlot.BuffTowerList) {
				if (buffTower != null) {
					// A buff tower adds AttackMultiplier × its own attack × its gacha multiplier,
					// so the buff grows with the buff tower's own level.
					if (buffTower.TowerBuffActive && buffTower.TowerSkill.TowerSkillType == "AdjacentAttackBuff") {
						addition = addition + buffTower.TowerSkill.AttackMultiplier * buffTower.CurrentTowerUpgrade.Attack * GetTowerGachaLevelMultiplier(buffTower);
					}
				}
			}
			
			// player skill
			UserPlayerSkill userPlayerSkill = GetUserPlayerSkill(4);
			if (userPlayerSkill != null && userPlayerSkill.IsUnlocked && userPlayerSkill.Level > 0) {
				addition = addition + userPlayerSkill.CurrentPlayerSkillUpgrade.Amount;
			}
			userPlayerSkill = GetUserPlayerSkill(12);
			if (userPlayerSkill != null && userPlayerSkill.IsUnlocked && userPlayerSkill.Level > 0) {
				addition = addition + userPlayerSkill.CurrentPlayerSkillUpgrade.Amount;
			}
			
			// bonus
			addition = addition + UserBonusDamage;
			
			// gacha level diff
			addition = addition + (userTowerSlot.UserTower.CurrentTowerGachaLevel.NormalMultiplier - 1);
			
			// Skill 14 doubles the final value and is checked only for Level > 0, not for
			// IsUnlocked as skills 4 and 12 are above.
			userPlayerSkill = GetUserPlayerSkill(14);
			if (userPlayerSkill != null && userPlayerSkill.Level > 0) {
				return (int)(userTowerSlot.UserTower.CurrentTowerUpgrade.Attack * addition * 2);
			}
			return (int)(userTowerSlot.UserTower.CurrentTowerUpgrade.Attack * addition);
		}
		
		/// <summary>
		/// Returns only the added speed fraction from adjacent speed buffs, starting at 0;
		/// GetUserTowerSpeed applies the same sum as 1 + fraction. This reads BuffMultiplier
		/// straight from the buff tower's current gacha row, so that row must exist.
		/// </summary>
		public float GetTowerBuffSpeedBuff(UserTowerSlot userTowerSlot) {
			float addition = 0;
			
			foreach (UserTower buffTower in userTowerSlot.BuffTowerList) {
				if (buffTower != null) {
					if (buffTower.TowerBuffActive && buffTower.TowerSkill.TowerSkillType == "AdjacentSpeedBuff") {
						addition = addition + buffTower.TowerSkill.AttackMultiplier * buffTower.CurrentTowerUpgrade.Attack * buffTower.CurrentTowerGachaLevel.BuffMultiplier;
					}
				}
			}
			
			return addition;
		}
		
		/// <summary>
		/// Base speed times (1 + speed buffs); for example, speed 2 with buffs summing to 0.25
		/// gives 2.5.
		/// </summary>
		public float GetUserTowerSpeed(UserTowerSlot userTowerSlot) {
			float addition = 1f;
			
			foreach (UserTower buffTower in userTowerSlot.BuffTowerList) {
				if (buffTower != null) {
					if (buffTower.TowerBuffActive && buffTower.TowerSkill.TowerSkillType == "AdjacentSpeedBuff") {
						addition = addition + buffTower.TowerSkill.AttackMultiplier * buffTower.CurrentTowerUpgrade.Attack * buffTower.CurrentTowerGachaLevel.BuffMultiplier;
					}
				}
			}
			
			return userTowerSlot.UserTower.CurrentTowerUpgrade.Speed * addition;
		}
		
		/// <summary>
		/// Applies the same buff factor as GetUserTowerSpeed to the tower skill's Speed, so the
		/// placed tower must have a TowerSkill.
		/// </summary>
		public float GetUserTowerSkillSpeed(UserTowerSlot userTowerSlot) {
			float addition = 1f;
			
			foreach (UserTower buffTower in userTowerSlot.BuffTowerList) {
				if (buffTower != null) {
					if (buffTower.TowerBuffActive && buffTower.TowerSkill.TowerSkillType == "AdjacentSpeedBuff") {
						addition = addition + buffTower.TowerSkill.AttackMultiplier * buffTower.CurrentTowerUpgrade.Attack * buffTower.CurrentTowerGachaLevel.BuffMultiplier;
					}
				}
			}
			
			return userTowerSlot.UserTower.TowerSkill.Speed * addition;
		}
		
		/// <summary>
		/// Random.value lies in [0, 1], so a CriticalChance of 0.25 is true about a quarter of the
		/// time and a chance of 1 is always true.
		/// </summary>
		public bool IsCritical(UserTowerSlot userTowerSlot) {
			float random = UnityEngine.Random.value;
			return (random <= userTowerSlot.UserTower.CurrentTowerUpgrade.CriticalChance);
		}
		
		/// <summary>
		/// Adds the buff tower to each given slot at most once, so calling this again for the same
		/// neighbours does not double the buff.
		/// </summary>
		public void AddToBuffTowerList(UserTower buffTower, List<UserTowerSlot> userTowerSlotList) {
			foreach (UserTowerSlot userTowerSlot in userTowerSlotList) {
				if (!userTowerSlot.BuffTowerList.Contains(buffTower)) {
					userTowerSlot.BuffTowerList.Add(buffTower);
				}
			}
		}
		
		/// <summary>
		/// Scans every slot, so the tower is removed from every buff list it appears in.
		/// </summary>
		public void RemoveFromBuffTowerList(UserTower buffTower) {
			foreach (UserTowerSlot userTowerSlot in UserTowerSlotList) {
				if (userTowerSlot.BuffTowerList.Contains(buffTower)) {
					userTowerSlot.BuffTowerList.Remove(buffTower);
				}
			}
		}
		
		// TowerGachaSequence
		private List<TowerGachaSequence> _TowerGachaSequenceList;
		[Preload]
		public List<TowerGachaSequence> TowerGachaSequenceList {
			get {
				if (_TowerGachaSequenceList == null) {
					_TowerGachaSequenceList = TowerGachaSequenceDao.GetAll().ToList();
				}
				return _TowerGachaSequenceList;
			}
		}
		
		/// <summary>
		/// Sequence rows fix which tower a given Orb roll count yields; a count with no row gives
		/// null.
		/// </summary>
		public TowerGachaSequence GetTowerGachaSequence(int sequence) {
			return TowerGachaSequenceList.FirstOrDefault(x => x.Sequence == sequence);
		}
		
		/// <summary>
		/// Rolls one tower piece and returns a single-entry list that describes it. The currency is
		/// paid first. The tower is then chosen by a specific id if given, else by a sequence entry
		/// for common Orb rolls, else by a weighted draw from a filtered pool. A tower at its top
		/// gacha level turns the piece into gems; otherwise the piece may raise its gacha level.
		/// </summary>
		public List<GachaInfo> GachaTowerPiece(string currencyType, long currencyAmount, string rarity = "Common", int specificTowerId = 0) {
			// A zero amount, as bundle rewards use, skips both tracking and payment.
			// TapjoyTrackEvent increments the matching UserStats counter, so a paid roll's counter
			// already includes that roll when it is read below.
			if (currencyAmount > 0) {
				switch (currencyType) {
				case "Orb":
					if (rarity == "Common") {
						TapjoyTrackEvent("OrbGachaCount_");
					} else {
						TapjoyTrackEvent("OrbGachaRareCount_");
					}
					break;
					
				case "Gem":
					TapjoyTrackEvent("GemGachaEpicCount_");
					break;
				}
				SpendCurrency(currencyType, currencyAmount);
			}
			
			List<GachaInfo> gachaInfoList = new List<GachaInfo>();
			UserTower userTower = null;
			
			string rewardCurrencyType = string.Empty;
			long rewardCurrencyAmount = 0;
			
			TowerGachaSequence towerGachaSequence = null;
			
			// Example: on the first paid common Orb roll, OrbGachaCount goes from 0 to 1, so
			// sequence row 1, if present, decides the tower.
			towerGachaSequence = GetTowerGachaSequence(UserStats.OrbGachaCount);
			if (specificTowerId > 0) {
				userTower = GetUserTower(specificTowerId);
			} else if (towerGachaSequence != null && currencyType == "Orb" && rarity == "Common") {
				userTower = GetUserTower(towerGachaSequence.TowerId);
			} else {
				List<Tower> towerList = TowerDict.Values.ToList();
				
				// remove bundle tower
				foreach (UserStoreProductBundle userStoreProductBundle in UserStoreProductBundleList) {
					// Towers offered by a bundle that is unpurchased and still has time left are
					// kept out of random draws. For a bundle with no tower, GetTower gives null
					// and removing null changes nothing.
					if (!userStoreProductBundle.Purchased && userStoreProductBundle.RemainTime > 0) {
						towerList.Remove(GetTower(GetStoreProductBundle(userStoreProductBundle.StoreProductId).TowerId));
					}
				}
				
				if (rarity == "Common") {
					// Common draws are limited to unowned towers while the roll count beyond the
					// sequence table is within OrbGachaUniqueCount and unowned towers remain.
					// Example: with 3 sequence rows and a config value of 5, roll counts up to 8
					// qualify.
					if (GetGeneralConfig("OrbGachaUniqueCount") >= UserStats.OrbGachaCount - TowerGachaSequenceList.Count &&
					    towerList.Count(x => GetUserTower(x.TowerId).GachaLevel == 0) > 0) {
						towerList = towerList.Where(x => GetUserTower(x.TowerId).GachaLevel == 0).ToList();
					}
				} else if (rarity == "Rare") {
					// Rare draws accept Rare and above, with no preference for unowned towers. A
					// rarity string that matches none of these branches keeps the whole pool.
					towerList = towerList.Where(x => x.Rarity == "Rare" ||
					                             x.Rarity == "Epic" ||
					                             x.Rarity == "Legendary").ToList();
				} else if (rarity == "Epic") {
					// Epic draws prefer unowned Epic or Legendary towers while GemGachaEpicCount,
					// which already counts this roll when it was paid in gems, is within
					// GemGachaUniqueCount. Otherwise any Epic or Legendary tower can be drawn.
					if (GetGeneralConfig("GemGachaUniqueCount") >= UserStats.GemGachaEpicCount &&
					    towerList.Count(x => GetUserTower(x.TowerId).GachaLevel == 0 && (x.Rarity == "Epic" || x.Rarity == "Legendary")) > 0) {
						towerList = towerList.Where(x => GetUserTower(x.TowerId).GachaLevel == 0 && (x.Rarity == "Epic" || x.Rarity == "Legendary")).ToList();
					} else {
						towerList = towerList.Where(x => x.Rarity == "Epic" || x.Rarity == "Legendary").ToList();
					}
				}
				
				// Uses the same subtract-until-it-fits weighted pick as the NPC offers. The pool
				// must not be empty, since userTower is dereferenced below.
				float totalWeight = towerList.Sum(x => x.GachaWeight);
				float totalWeightRandom = UnityEngine.Random.value * totalWeight;
				foreach (Tower tower in towerList) {
					if (totalWeightRandom <= tower.GachaWeight) {
						userTower = GetUserTower(tower.TowerId);
						break;
					}
					totalWeightRandom = totalWeightRandom - tower.GachaWeight;
				}
			}
			
			// A missing next gacha row marks the top level, so the piece becomes the rarity's gem
			// compensation and the tower itself is left unchanged.
			if (userTower.NextTowerGachaLevel == null) { // max level
				GachaTowerCompensation(userTower.Tower.Rarity, ref rewardCurrencyType, ref rewardCurrencyAmount);
				EarnCurrency(rewardCurrencyType, rewardCurrencyAmount);
				
				gachaInfoList.Add(new GachaInfo() {
					  UserTower = userTower,
					  RewardCurrencyType = rewardCurrencyType,
					  RewardCurrencyAmount = rewardCurrencyAmount,
					  IsGachaLevelUp = false
				  });
				Debug.Log("tower " + userTower.TowerId + " , max level");
			} else {
				bool isGachaLevelUp = false;
				userTower.PieceCount++;
				// Pieces count up to the next level's requirement and then reset. Example: the
				// next level needs 3 and the tower holds 2; this roll makes 3, the info moves to
				// the next level, GachaLevel rises by one and pieces return to 0. The info update
				// comes first because it takes the target level as its argument.
				if (userTower.PieceCount == userTower.NextTowerGachaLevel.PieceCount) {
					// update gacha level
					UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel + 1);
					userTower.GachaLevel++;
					userTower.PieceCount = 0;
					// A tower just owned shows NEW in the collection until ReadTower.
					if (userTower.GachaLevel == 1) {
						userTower.IsNew = true;
					}
					isGachaLevelUp = true;
				}
				UserTowerDao.Save(userTower);
				
				// IsNewTower is true only when this roll brought the tower from gacha level 0 to
				// 1.
				gachaInfoList.Add(new GachaInfo() {
					  UserTower = userTower,
					  PieceCount = userTower.PieceCount,
					  RewardCurrencyType = string.Empty,
					  RewardCurrencyAmount = 0,
					  IsGachaLevelUp = isGachaLevelUp,
					  IsNewTower = isGachaLevelUp && userTower.GachaLevel == 1
				  });
				if (isGachaLevelUp) {
					if (userTower.GachaLevel == 1) {
						Debug.Log("tower " + userTower.TowerId + " , gacha level " + userTower.GachaLevel + " (new tower)");
					} else {
						Debug.Log("tower " + userTower.TowerId + " , gacha level " + userTower.GachaLevel + " (level up)");
					}
				} else {
					Debug.Log("tower " + userTower.TowerId + " , gacha level " + userTower.GachaLevel + " , piece " + userTower.PieceCount + "/" + userTower.NextTowerGachaLevel.PieceCount);
				}
			}
			
			// Counts one summon on every call, including free bundle rolls and compensated
			// duplicates.
			UpdateAchievementAmount("SummonCount");
			return gachaInfoList;
		}
		
		/// <summary>
		/// Each rarity maps to a gem amount from its own general config key. An unknown rarity
		/// leaves both ref values as the caller set them; from GachaTowerPiece that is an empty
		/// type and 0, so EarnCurrency then grants nothing.
		/// </summary>
		public void GachaTowerCompensation(string rarity, ref string currencyType, ref long currencyAmount) {
			switch (rarity) {
			case "Common":
				currencyType = "Gem";
				currencyAmount = (long)GetGeneralConfig("DuplicateOrbCommon");
				break;
				
			case "Rare":
				currencyType = "Gem";
				currencyAmount = (long)GetGeneralConfig("DuplicateOrbRare");
				break;
				
			case "Epic":
				currencyType = "Gem";
				currencyAmount = (long)GetGeneralConfig("DuplicateOrbEpic");
				break;
				
			case "Legendary":
				currencyType = "Gem";
				currencyAmount = (long)GetGeneralConfig("DuplicateOrbLegendary");
				break;
			}
		}
		
		// UserTutorial
		private Dictionary<string, UserTutorial> _UserTutorialDict;
		[Preload]
		public Dictionary<string, UserTutorial> UserTutorialDict {
			get {
				if (_UserTutorialDict == null) {
					// Keyed by tutorial name, so names must be unique in the table.
					_UserTutorialDict = UserTutorialDao.GetAll().ToDictionary(x => x.TutorialName);
				}
				return _UserTutorialDict;
			}
		}
		
		public UserTutorial GetUserTutorial(string tutorialName) {
			if (UserTutorialDict.ContainsKey(tutorialName)) {
				return UserTutorialDict[tutorialName];
			}
			return null;
		}
		
		/// <summary>
		/// Creates rows for the tutorial names held in Tutorial's public static fields, chaining
		/// each name to the one before it as its prerequisite, in the order GetFields returns them.
		/// Existing rows keep their stored prerequisite and state. Afterwards, depending on whether
		/// the main tutorial is finished, the player's progress is reset or a started upgrade-skill
		/// tutorial is closed.
		/// </summary>
		public void InitUserTutorial() {
			FieldInfo[] fieldInfos = typeof(Tutorial).GetFields(BindingFlags.Static | BindingFlags.Public);
			string requireTutorialName = string.Empty;
			foreach (FieldInfo info in fieldInfos) {
				// GetValue ignores the instance argument for static fields, and ToString turns the
				// field value into the stored name.
				string tutorialName = info.GetValue(this).ToString();
				UserTutorial userTutorial = GetUserTutorial(tutorialName);
				if (userTutorial == null) {
					userTutorial = new UserTutorial();
					userTutorial.TutorialName = tutorialName;
					userTutorial.RequireTutorialName = requireTutorialName;
					userTutorial.ActionType = "None";
					userTutorial.Recorded = false;
					
					UserTutorialDao.Create(userTutorial);
					UserTutorialDict.Add(tutorialName, userTutorial);
				}
				// Also set for existing rows, so a new name that follows an existing one still
				// links to it as its prerequisite.
				requireTutorialName = tutorialName;
			}
			
			// 如果教學還沒完成，但玩到更前面的wave，表示前面有工具評測人員用來測試的cheat玩法，需要全部還原設定
			if (!IsTutorialFinished()) {
				// The reset covers currencies, wave, game time, gacha counters, obstacles, owned
				// towers, slot assignments and tutorial states. It also refreshes the towers'
				// cached upgrade and gacha rows so the in-memory state matches the saved zeros.
				UserData.UserCoin = InitialConfig.InitialCoin;
				UserData.UserGem = InitialConfig.InitialGem;
				UserData.UserOrb = InitialConfig.InitialOrb;
				UserData.CurrentWave = 1;
				UserData.GameTime = 0;
				UserDataDao.Save(UserData);
				
				UserStats.OrbGachaCount = 0;
				UserStats.OrbGachaRareCount = 0;
				UserStats.GemGachaEpicCount = 0;
				UserStatsDao.Save(UserStats);
				
				foreach (UserObstacle userObstacle in UserObstacleList) {
					userObstacle.Health = 0;
					UserObstacleDao.Save(userObstacle);
				}
				
				foreach (UserTower userTower in UserTowerDict.Values.Where(x => x.GachaLevel > 0)) {
					userTower.Level = 1;
					userTower.GachaLevel = 0;
					userTower.PieceCount = 0;
					UserTowerDao.Save(userTower);
					UpdateTowerUpgradeInfo(userTower, userTower.Level);
					UpdateTowerGachaLevelInfo(userTower, userTower.GachaLevel);
				}
				
				foreach (UserTowerSlot userTowerSlot in UserTowerSlotList.Where(x => x.TowerId > 0)) {
					userTowerSlot.TowerId = 0;
					userTowerSlot.UserTower = null;
					UserTowerSlotDao.Save(userTowerSlot);
				}
				
				foreach (UserTutorial userTutorial in UserTutorialDict.Values.Where(x => x.ActionType != "None")) {
					userTutorial.ActionType = "None";
					UserTutorialDao.Save(userTutorial);
				}
			} else {
				// With the main tutorial finished, if any UpgradeSkill step is in the Started
				// state, every UpgradeSkill step is marked Finished, so that tutorial does not
				// resume.
				IEnumerable<UserTutorial> upgradeSkillUserTutorialIE = UserTutorialDict.Values.Where(x => x.TutorialName.Contains("UpgradeSkill"));
				if (upgradeSkillUserTutorialIE.Any(x => x.ActionType == "Started")) {
					foreach (UserTutorial userTutorial in upgradeSkillUserTutorialIE) {
						userTutorial.ActionType = "Finished";
						UserTutorialDao.Save(userTutorial);
					}
				}
			}
		}
		
		private object _tutorialLock = new object();
		/// <summary>
		/// Starts a tutorial only from None, and only when it has no prerequisite or its
		/// prerequisite is Finished; returns true when it started. The name must have a row because
		/// the lookup result is dereferenced, so InitUserTutorial has to run first.
		/// </summary>
		public bool CheckStartTutorial(string tutorialName) {
			lock (_tutorialLock) {
				UserTutorial userTutorial = GetUserTutorial(tutorialName);
				if (userTutorial.ActionType == "None") {
					if (string.IsNullOrEmpty(userTutorial.RequireTutorialName) || IsTutorialFinished(userTutorial.RequireTutorialName)) {
						userTutorial.ActionType = "Started";
						UserTutorialDao.Save(userTutorial);
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Marks a tutorial finished once, then either starts the next step of its chain or, for a
		/// LikeBubble step, resumes the wave. The nested CheckStartTutorial takes the same lock
		/// again on the same thread, which C# allows because Monitor locks are re-entrant.
		/// </summary>
		public void CheckFinishTutorial(string tutorialName) {
			lock (_tutorialLock) {
				UserTutorial userTutorial = GetUserTutorial(tutorialName);
				if (userTutorial.ActionType != "Finished") {
					// Each step is reported at most once. Recorded is set even when nothing was
					// sent because cheats were used, so that step is never sent afterwards.
					if (!userTutorial.Recorded && !UserStats.UsedCheat) {
						TapjoyService.TrackTutorialEvent("TutorialStep_", userTutorial.UserTutorialId, tutorialName);
					}
					userTutorial.Recorded = true;
					userTutorial.ActionType = "Finished";
					UserTutorialDao.Save(userTutorial);
					
					switch (tutorialName) {
						// Wave1
					case "Wave1Bubble":
						CheckStartTutorial("Wave1LightBulb");
						break;
					case "Wave1LightBulb":
						CheckStartTutorial("Wave1RestoreObstacle");
						break;
					case "Wave1OrbBubble":
						CheckStartTutorial("Wave1OrbButton");
						break;
					case "Wave1LikeBubble":
						UpdateGameAction("WaveActive");
						break;
						
						// Wave2
					case "Wave2Bubble":
						CheckStartTutorial("Wave2LightBulb");
						break;
					case "Wave2LightBulb":
						CheckStartTutorial("Wave2UpgradeBubble");
						break;
					case "Wave2UpgradeBubble":
						CheckStartTutorial("Wave2OpenEdit");
						break;
					case "Wave2LikeBubble":
						UpdateGameAction("WaveActive");
						break;
						
						// Wave2SkillBubble
					case "Wave2ExclamationBubble":
						CheckStartTutorial("Wave2SkillLightBulb");
						break;
					case "Wave2SkillLightBulb":
						CheckStartTutorial("Wave2SkillBubble");
						break;
					case "Wave2SkillBubble":
						CheckStartTutorial("Wave2SkillButton");
						break;
						
						// Wave3
					case "Wave3Bubble":
						CheckStartTutorial("Wave3LightBulb");
						break;
					case "Wave3LightBulb":
						CheckStartTutorial("Wave3OrbBubble");
						break;
					case "Wave3OrbBubble":
						CheckStartTutorial("Wave3OrbButton");
						break;
					case "Wave3LikeBubble": // finish tutorial and start wave
						UpdateGameAction("WaveActive");
						break;
						
						// Wave11
					case "UpgradeSkillCoinBubble":
						CheckStartTutorial("UpgradeSkillLightBulb");
						break;
					case "UpgradeSkillLightBulb":
						CheckStartTutorial("UpgradeSkillBubble");
						break;
					case "UpgradeSkillBubble":
						CheckStartTutorial("UpgradeSkillOpenMenu");
						break;
					case "UpgradeSkillLikeBubble":
						UpdateGameAction("WaveActive");
						break;
					}
				}
			}
		}
		
		private bool _finishUpgradeSkillTutorial = false;
		/// <summary>
		/// At wave 11 this returns without doing anything. At any other wave, the first call of the
		/// session marks every UpgradeSkill tutorial Finished and sets an in-memory flag, so later
		/// calls do nothing until the next launch. UpgradeUserPlayerSkill calls it after each
		/// upgrade.
		/// </summary>
		public void CheckFinishUpgradeSkillTutorial() {
			if (UserData.CurrentWave == 11) {
				return;
			}
			
			if (!_finishUpgradeSkillTutorial) {
				foreach (UserTutorial userTutorial in UserTutorialDict.Values.Where(x => x.TutorialName.Contains("UpgradeSkill"))) {
					if (userTutorial.ActionType != "Finished") {
						userTutorial.ActionType = "Finished";
						UserTutorialDao.Save(userTutorial);
					}
				}
				_finishUpgradeSkillTutorial = true;
			}
		}
		
		public bool IsTutorialStarted(string tutorialName) {
			return GetUserTutorial(tutorialName).ActionType == "Started";
		}
		
		/// <summary>
		/// With no argument this checks Wave3LikeBubble, which InitUserTutorial and CompleteWave
		/// use as the test for the main tutorial being done.
		/// </summary>
		public bool IsTutorialFinished(string tutorialName = "Wave3LikeBubble") {
			return GetUserTutorial(tutorialName).ActionType == "Finished";
		}
		
		// Game Progress
		private object gameProgressLock = new object();
		private float _currentGameTime = 0;
		/// <summary>
		/// Adds elapsed game seconds to a session clock and ticks the countdowns. Monitor.TryEnter
		/// does not wait: if another caller holds the lock, the whole call is skipped along with
		/// its time.
		/// </summary>
		public void UpdateGameProgress(float time) {
			if (Monitor.TryEnter(gameProgressLock)) {
				try {
					_currentGameTime = _currentGameTime + time;
					UpdateFreeRetryRemainTime();
					UpdateStoreProductBundleRemainTime();
				} finally {
					Monitor.Exit(gameProgressLock);
				}
			}
		}
		
		private void UpdateFreeRetryRemainTime() {
			if (UserData.FreeRetryRemainTime > 0) {
				// Counts down one second at a time. More than 1 second since the last tick gives
				// one decrement, and LastUpdateTime then moves by exactly 1, or jumps to now when
				// the gap is over 2, dropping the backlog. Example: last 10 and now 11.5 give last
				// 11; now 14 gives last 14 with still only one decrement. The row is saved only at
				// multiples of 5.
				if (_currentGameTime - UserData.LastUpdateTime > 1) {
					UserData.LastUpdateTime = (_currentGameTime - UserData.LastUpdateTime) > 2 ? _currentGameTime : UserData.LastUpdateTime + 1;
					UserData.FreeRetryRemainTime--;
					if ((UserData.FreeRetryRemainTime % 5) == 0) {
						UserDataDao.Save(UserData);
					}
				}
			}
		}
		
		/// <summary>
		/// Same stepping as the free retry timer, applied only to the bundle picked by
		/// GetAvailableUserStoreProductBundle, and saved when the remaining time is even.
		/// </summary>
		private void UpdateStoreProductBundleRemainTime() {
			if (_activeUserStoreProductBundle != null && _activeUserStoreProductBundle.RemainTime > 0) {
				if (_currentGameTime - _activeUserStoreProductBundle.LastUpdateTime > 1) {
					_activeUserStoreProductBundle.LastUpdateTime = (_currentGameTime - _activeUserStoreProductBundle.LastUpdateTime) > 2 ? _currentGameTime : _activeUserStoreProductBundle.LastUpdateTime + 1;
					_activeUserStoreProductBundle.RemainTime--;
					if ((_activeUserStoreProductBundle.RemainTime % 2) == 0) {
						UserStoreProductBundleDao.Save(_activeUserStoreProductBundle);
					}
				}
			}
		}
		
		/// <summary>
		/// Subtracts wall-clock time spent away from the free retry timer and from bundles whose
		/// remaining time differs from their full duration; a negative gap, as from a clock set
		/// back, counts as 0. Example: 300 s remaining and 120.7 s away leave (int)179.3 = 179.
		/// </summary>
		public void ResumeUpdateGameTime(DateTime signOut, DateTime now, bool fromPause) {
			float timeDiff = (float)(now - signOut).TotalSeconds;
			if (timeDiff < 0) {
				timeDiff = 0;
			}
			
			int remainTime = 0;
			
			// free retry
			remainTime = (int)(UserData.FreeRetryRemainTime - timeDiff);
			if (remainTime > 0) {
				UserData.FreeRetryRemainTime = remainTime;
			} else {
				UserData.FreeRetryRemainTime = 0;
			}
			
			// store product bundle
			foreach (UserStoreProductBundle userStoreProductBundle in UserStoreProductBundleList.Where(x => x.RemainTime > 0 && x.RemainTime != x.StoreProduct.BundleDuration)) {
				remainTime = (int)(userStoreProductBundle.RemainTime - timeDiff);
				if (remainTime > 0) {
					userStoreProductBundle.RemainTime = remainTime;
				} else {
					userStoreProductBundle.RemainTime = 0;
				}
				UserStoreProductBundleDao.Save(userStoreProductBundle);
			}
		}
		
		// WaveConfig
		private List<WaveConfig> _WaveConfigList;
		[Preload]
		public List<WaveConfig> WaveConfigList {
			get {
				if (_WaveConfigList == null) {
					_WaveConfigList = WaveConfigDao.GetAll().ToList();
				}
				return _WaveConfigList;
			}
		}
		
		public WaveConfig GetWaveConfig(int wave, int mapId) {
			return WaveConfigList.FirstOrDefault(x => x.Wave == wave && x.MapId == mapId);
		}
		
		// RetryConfig
		private List<RetryConfig> _RetryConfigList;
		[Preload]
		public List<RetryConfig> RetryConfigList {
			get {
				if (_RetryConfigList == null) {
					_RetryConfigList = RetryConfigDao.GetAll().ToList();
				}
				return _RetryConfigList;
			}
		}
		
		/// <summary>
		/// A free, ad-based retry is skipped when no ad is available or the ad service is missing,
		/// and jumps to the first retry that costs gems. Counts past the table use the last entry.
		/// </summary>
		public RetryConfig GetCurrentRetryConfig() {
			RetryConfig retryConfig = RetryConfigList.FirstOrDefault(x => x.RetryCount == UserData.RetryCount);
			if (retryConfig != null) {
				if (retryConfig.GemCost == 0) {
					if (AdsService == null || !AdsService.HasAds(VELTEVEXApplicationDetails.CurrentDetails.DefaultAdZoneKey)) {
						// First throws when no retry entry has a gem cost. RetryCount is moved
						// forward and saved, so later calls find the paid entry directly.
						retryConfig = RetryConfigList.First(x => x.GemCost > 0);
						UserData.RetryCount = retryConfig.RetryCount;
						UserDataDao.Save(UserData);
					}
				}
				return retryConfig;
			}
			return RetryConfigList.Last();
		}
		
		// EnemyWave
		private List<EnemyWave> _SmallEnemyWaveList; // Small
		[Preload]
		public List<EnemyWave> SmallEnemyWaveList {
			get {
				if (_SmallEnemyWaveList == null) {
					// Each enemy type keeps its own filtered list, and the first access to each
					// list runs its own GetAll over the whole EnemyWave table.
					_SmallEnemyWaveList = EnemyWaveDao.GetAll().Where(x => x.EnemyType == "Small").ToList();
				}
				return _SmallEnemyWaveList;
			}
		}
		private List<EnemyWave> _MiddleEnemyWaveList; // Middle
		[Preload]
		public List<EnemyWave> MiddleEnemyWaveList {
			get {
				if (_MiddleEnemyWaveList == null) {
					_MiddleEnemyWaveList = EnemyWaveDao.GetAll().Where(x => x.EnemyType == "Middle").ToList();
				}
				return _MiddleEnemyWaveList;
			}
		}
		private List<EnemyWave> _HeroEnemyWaveList; // Hero
		[Preload]
		public List<EnemyWave> HeroEnemyWaveList {
			get {
				if (_HeroEnemyWaveList == null) {
					_HeroEnemyWaveList = EnemyWaveDao.GetAll().Where(x => x.EnemyType == "Hero").ToList();
				}
				return _HeroEnemyWaveList;
			}
		}
		private List<EnemyWave> _SpecialEnemyWaveList; // Special
		[Preload]
		public List<EnemyWave> SpecialEnemyWaveList {
			get {
				if (_SpecialEnemyWaveList == null) {
					_SpecialEnemyWaveList = EnemyWaveDao.GetAll().Where(x => x.EnemyType == "Special").ToList();
				}
				return _SpecialEnemyWaveList;
			}
		}
		private List<EnemyWave> _StaticEnemyWaveList; // Static
		[Preload]
		public List<EnemyWave> StaticEnemyWaveList {
			get {
				if (_StaticEnemyWaveList == null) {
					_StaticEnemyWaveList = EnemyWaveDao.GetAll().Where(x => x.EnemyType == "Static").ToList();
				}
				return _StaticEnemyWaveList;
			}
		}
		
		/// <summary>
		/// Returns the rows for one type, map and wave. An unknown type string returns null rather
		/// than an empty list, so callers must pass one of the five types.
		/// </summary>
		public List<EnemyWave> GetEnemyWaveList(string enemyType, int mapId, int wave) {
			switch (enemyType) {
			case "Small":
				return SmallEnemyWaveList.Where(x => x.MapId == mapId && x.Wave == wave).ToList();
				
			case "Middle":
				return MiddleEnemyWaveList.Where(x => x.MapId == mapId && x.Wave == wave).ToList();
				
			case "Hero":
				return HeroEnemyWaveList.Where(x => x.MapId == mapId && x.Wave == wave).ToList();
				
			case "Special":
				return SpecialEnemyWaveList.Where(x => x.MapId == mapId && x.Wave == wave).ToList();
				
			case "Static":
				return StaticEnemyWaveList.Where(x => x.MapId == mapId && x.Wave == wave).ToList();
			}
			return null;
		}
		
		public EnemyWave GetEnemyWave(string enemyType, int mapId, int wave, int enemyId) {
			switch (enemyType) {
			case "Small":
				return SmallEnemyWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave && x.EnemyId == enemyId);
				
			case "Middle":
				return MiddleEnemyWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave && x.EnemyId == enemyId);
				
			case "Hero":
				return HeroEnemyWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave && x.EnemyId == enemyId);
				
			case "Special":
				return SpecialEnemyWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave && x.EnemyId == enemyId);
				
			case "Static":
				return StaticEnemyWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave && x.EnemyId == enemyId);
			}
			return null;
		}
		
		/// <summary>
		/// Collects the wave rows in the summoner's map and wave whose SummonerId equals the
		/// summoner's EnemyId, across all five types in the order Small, Middle, Hero, Special,
		/// Static; the list is empty when none match.
		/// </summary>
		public List<EnemyWave> GetSummonEnemyWaveList(EnemyWave summonerEnemyWave) {
			List<EnemyWave> summonEnemyWaveList = new List<EnemyWave>();
			foreach (EnemyWave summonEnemyWave in SmallEnemyWaveList.Where(x => x.MapId == summonerEnemyWave.MapId && x.Wave == summonerEnemyWave.Wave && x.SummonerId == summonerEnemyWave.EnemyId)) {
				summonEnemyWaveList.Add(summonEnemyWave);
			}
			foreach (EnemyWave summonEnemyWave in MiddleEnemyWaveList.Where(x => x.MapId == summonerEnemyWave.MapId && x.Wave == summonerEnemyWave.Wave && x.SummonerId == summonerEnemyWave.EnemyId)) {
				summonEnemyWaveList.Add(summonEnemyWave);
			}
			foreach (EnemyWave summonEnemyWave in HeroEnemyWaveList.Where(x => x.MapId == summonerEnemyWave.MapId && x.Wave == summonerEnemyWave.Wave && x.SummonerId == summonerEnemyWave.EnemyId)) {
				summonEnemyWaveList.Add(summonEnemyWave);
			}
			foreach (EnemyWave summonEnemyWave in SpecialEnemyWaveList.Where(x => x.MapId == summonerEnemyWave.MapId && x.Wave == summonerEnemyWave.Wave && x.SummonerId == summonerEnemyWave.EnemyId)) {
				summonEnemyWaveList.Add(summonEnemyWave);
			}
			foreach (EnemyWave summonEnemyWave in StaticEnemyWaveList.Where(x => x.MapId == summonerEnemyWave.MapId && x.Wave == summonerEnemyWave.Wave && x.SummonerId == summonerEnemyWave.EnemyId)) {
				summonEnemyWaveList.Add(summonEnemyWave);
			}
			return summonEnemyWaveList;
		}
		
		/// <summary>
		/// The counter row is chosen by UserData's current map and wave. SelectMap and Retry reset
		/// these counts.
		/// </summary>
		public void UpdateHeroEnemyCollectCount(EnemyWave enemyWave) {
			UserWave userWave = GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);
			userWave.HeroEnemyCollectCount++;
			UserWaveDao.Save(userWave);
		}
		
		public void UpdateSpecialEnemyCollectCount(EnemyWave enemyWave) {
			UserWave userWave = GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);
			userWave.SpecialEnemyCollectCount++;
			UserWaveDao.Save(userWave);
		}
		
		/// <summary>
		/// Coins are the drop amount times (1 + earn-coin bonus), doubled when player skill 15 has
		/// a level, then truncated. Example: 7 coins with a 0.5 bonus give 10.5 → 10, or 21 with
		/// the skill.
		/// </summary>
		public void EnemyEarnCoin(EnemyWave enemyWave) {
			float bonusAmount = 1 + UserBonusEarnCoin;
			int playerSkillAmount = 1;
			UserPlayerSkill userPlayerSkill = GetUserPlayerSkill(15);
			if (userPlayerSkill != null && userPlayerSkill.Level > 0) {
				playerSkillAmount = 2;
			}
			EarnCoin((int)(enemyWave.CoinDropAmount * bonusAmount * playerSkillAmount));
		}
		/// <summary>
		/// Returns the full OrbDropAmount with probability OrbDropChance and 0 otherwise; it only
		/// computes the drop and does not credit it.
		/// </summary>
		public int GetEnemyEarnOrb(EnemyWave enemyWave) {
			float random = UnityEngine.Random.value;
			if (random <= enemyWave.OrbDropChance) {
				return enemyWave.OrbDropAmount;
			}
			return 0;
		}
		/// <summary>
		/// With probability GemDropChance this yields 1 gem, or 2 with player skill 17; nothing is
		/// credited here.
		/// </summary>
		public int GetEnemyEarnGem(EnemyWave enemyWave) {
			float random = UnityEngine.Random.value;
			if (random <= enemyWave.GemDropChance) {
				int playerSkillAmount = 1;
				UserPlayerSkill userPlayerSkill = GetUserPlayerSkill(17);
				if (userPlayerSkill != null && userPlayerSkill.Level > 0) {
					playerSkillAmount = 2;
				}
				return playerSkillAmount;
			}
			return 0;
		}
		
		// UserWave
		private List<UserWave> _UserWaveList;
		[Preload]
		public List<UserWave> UserWaveList {
			get {
				if (_UserWaveList == null) {
					_UserWaveList = UserWaveDao.GetAll().ToList();
				}
				return _UserWaveList;
			}
		}
		
		public UserWave GetUserWave(int mapId, int wave) {
			return UserWaveList.FirstOrDefault(x => x.MapId == mapId && x.Wave == wave);
		}
		
		/// <summary>
		/// Creates one progress row for each wave config row, keyed by map and wave; missing rows
		/// start with zero counts.
		/// </summary>
		public void InitUserWave() {
			foreach (WaveConfig waveConfig in WaveConfigList) {
				UserWave userWave = GetUserWave(waveConfig.MapId, waveConfig.Wave);
				if (userWave == null) {
					userWave = new UserWave();
					userWave.Wave = waveConfig.Wave;
					userWave.MapId = waveConfig.MapId;
					userWave.CompleteCount = 0;
					userWave.HeroEnemyCollectCount = 0;
					userWave.SpecialEnemyCollectCount = 0;
					
					UserWaveDao.Create(userWave);
					UserWaveList.Add(userWave);
				}
			}
		}
		
		private object _waveLock = new object();
		/// <summary>
		/// Finishes the current wave under _waveLock. It records the clear, schedules the bonusman,
		/// starts an NPC visit if one is due, advances the wave or finishes the map, then starts a
		/// tutorial or resumes play, unlocks skills, ticks buffs down and counts the achievement.
		/// The order matters: the NPC and first-clear checks read the wave just played, while the
		/// skill unlock check runs after the wave has advanced.
		/// </summary>
		public void CompleteWave() {
			lock (_waveLock) {
				UserWave userWave = GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);
				userWave.CompleteCount++;
				UserWaveDao.Save(userWave);
				// Only the first clear of a given map and wave is tracked and submits the
				// leaderboard score.
				if (userWave.CompleteCount == 1) {
					TapjoyTrackEvent("HighestWaveCompleted_", UserData.CurrentWave);
					
					SubmitLeaderboardScore();
				}
				
				// On waves 1, 6, 11 and so on, the next bonusman wave is drawn 0 to 3 waves ahead,
				// since Random.Range with int bounds excludes the maximum; for example, wave 6
				// picks 6 to 9. Before the main tutorial ends it is set to 0, which CurrentWave,
				// starting at 1, never equals.
				if ((UserData.CurrentWave % 5) == 1) {
					if (!IsTutorialFinished()) {
						UserData.NextBonusmanWave = 0;
					} else {
						UserData.NextBonusmanWave = UserData.CurrentWave + UnityEngine.Random.Range(0, 4);
					}
				}
				
				WaveConfig waveConfig = GetWaveConfig(UserData.CurrentWave, UserData.CurrentMapId);
				bool npcVisitStarted = false;
				// A salesman wave takes priority over the bonusman unless the bonusman cheat is
				// set, and the bonusman also needs an ad to be available. UpdateSalesmanAction
				// returns false when the player is short of coins, and then play continues as if
				// no NPC had come.
				if ((waveConfig.SalesmanAppear || CheatForceSalesman) && !CheatForceBonusman) {
					UpdateGameAction("WaitForNpc");
					npcVisitStarted = UpdateSalesmanAction("Come");
				} else if ((UserData.NextBonusmanWave == UserData.CurrentWave && AdsService.HasAds(VELTEVEXApplicationDetails.CurrentDetails.DefaultAdZoneKey))
				           || CheatForceBonusman) {
					UpdateGameAction("WaitForNpc");
					npcVisitStarted = UpdateBonusmanAction("Come");
				}
				
				// The map ends when the next wave would pass the map's highest configured wave:
				// with 50 waves, wave 50 plus 1 finishes the map, and with the increment cheat at
				// 5, wave 47 plus 5 does too. Otherwise CurrentWave moves on by the increment.
				if ((UserData.CurrentWave + CheatWaveIncrement) > WaveConfigList.Where(x => x.MapId == UserData.CurrentMapId).Max(x => x.Wave)) {
					UserMap userMap = GetUserMap(UserData.CurrentMapId);
					userMap.CompleteCount++;
					UserMapDao.Save(userMap);
					
					UpdateGameAction("FinishMap");
				} else {
					UserData.CurrentWave = UserData.CurrentWave + CheatWaveIncrement;
				}
				UserData.RetryCount = 0;
				UserDataDao.Save(UserData);
				
				// With no NPC visit and the map not finished, a pending tutorial may start instead
				// of WaveActive. Wave2Bubble and Wave3Bubble start only once their prerequisites
				// are Finished, and the upgrade-skill tutorial is tried when the wave just reached
				// is 11.
				if (!npcVisitStarted && UserData.ActionType != "FinishMap") {
					bool isTutorialStarted = false;
					if (CheckStartTutorial("Wave2Bubble") || CheckStartTutorial("Wave3Bubble")) {
						isTutorialStarted = true;
					}
					
					if (!isTutorialStarted && UserData.CurrentWave == 11) {
						if (CheckStartTutorial("UpgradeSkillCoinBubble")) {
							isTutorialStarted = true;
						}
					}
					
					if (!isTutorialStarted) {
						UpdateGameAction("WaveActive");
					}
				}
				
				// check player skill unlocked
				foreach (UserPlayerSkill userPlayerSkill in UserPlayerSkillList.Where(x => x.PlayerSkill.UnlockWave > 0)) {
					// Runs after the wave has advanced, so a skill with UnlockWave 5 unlocks on
					// completing wave 4.
					UpdatePlayerSkillLocked(userPlayerSkill);
				}
				
				// check bonus remain time
				foreach (UserBonus userBonus in UserBonusList) {
					// Buffs with waves left lose one per completed wave. A buff that reaches 0 is
					// cleared through RemoveUserBonus, which also resets the cached bonus values.
					if (userBonus.RemainWave > 0) {
						userBonus.RemainWave--;
						if (userBonus.RemainWave == 0) {
							RemoveUserBonus(userBonus);
						}
					}
				}
				
				UpdateAchievementAmount("CompleteWave");
			}
		}
		
		/// <summary>
		/// Returns the first-clear orbs for the current wave, or 0 once the wave has been cleared.
		/// It reads the current wave and its CompleteCount, so it must be called before
		/// CompleteWave advances both for the wave just played.
		/// </summary>
		public long GetClearWaveEarnOrb() {
			UserWave userWave = GetUserWave(UserData.CurrentMapId, UserData.CurrentWave);
			if (userWave.CompleteCount == 0) {
				return GetWaveConfig(UserData.CurrentWave, UserData.CurrentMapId).FirstClearEarnOrb;
			}
			return 0;
		}
		
		public void SelectMap(int mapId) {
			// Clears the collect counters of the map being left, since CurrentMapId still holds
			// the old map at this point, then starts the new map at wave 1 in TowerSetup.
			foreach (UserWave userWave in UserWaveList.Where(x => x.MapId == UserData.CurrentMapId)) {
				userWave.HeroEnemyCollectCount = 0; // clean tmp enemy collect
				userWave.SpecialEnemyCollectCount = 0; // clean tmp enemy collect
				UserWaveDao.Save(userWave);
			}
			
			UserData.RetryCount = 0;
			UserData.CurrentMapId = mapId;
			UserData.CurrentWave = 1;
			UpdateGameAction("TowerSetup");
			UserDataDao.Save(UserData);
		}
		
		public void SubmitLeaderboardScore() {
			// Scores go to the leaderboard only when the social service is ready and no cheat has
			// been used; the score sent is the total enemy kill count.
			if (SocialService.Inited && !UserStats.UsedCheat) {
				SocialService.ReportLeaderBoardScore("LEADERBOARD_ID_PLACEHOLDER", UserStats.EnemyKillCount);
			}
		}
		
		// ads, iap
		private TapjoyService _TapjoyService;
		/// <summary>
		/// Collaborating services are resolved on first use and kept in their fields for the life
		/// of this service.
		/// </summary>
		protected TapjoyService TapjoyService {
			get {
				if (_TapjoyService == null) {
					_TapjoyService = SC.Resolve<TapjoyService>();
				}
				return _TapjoyService;
			}
		}
		
		private IAdsService _AdsService;
		protected IAdsService AdsService {
			get {
				if (_AdsService == null) {
					_AdsService = SC.Resolve<IAdsService>();
				}
				return _AdsService;
			}
		}
		
		private SocialService _SocialService;
		protected SocialService SocialService {
			get {
				if (_SocialService == null) {
					_SocialService = SC.Resolve<SocialService>();
				}
				return _SocialService;
			}
		}
		
		private VELTEVEX.Managers.SoundManager _SoundManager;
		protected VELTEVEX.Managers.SoundManager SoundManager {
			get {
				if (_SoundManager == null) {
					_SoundManager = SC.Resolve<SoundManager>();
				}
				return _SoundManager;
			}
		}
		
		// cheat
		#region Cheat
		private bool _CheatForceBonusman;
		public bool CheatForceBonusman {
			get {
				return _CheatForceBonusman;
			}
		}
		
		/// <summary>
		/// Forcing the bonusman clears a forced salesman, so at most one NPC cheat is on at a time;
		/// calling again turns it off.
		/// </summary>
		public void ToggleForceBonusmanNextWave() {
			if (!_CheatForceBonusman) {
				_CheatForceBonusman = true;
				_CheatForceSalesman = false;
			} else {
				_CheatForceBonusman = false;
			}
		}
		
		private bool _CheatForceSalesman;
		public bool CheatForceSalesman {
			get {
				return _CheatForceSalesman;
			}
		}
		
		public void ToggleForceSalesmanNextWave() {
			if (!_CheatForceSalesman) {
				_CheatForceSalesman = true;
				_CheatForceBonusman = false;
			} else {
				_CheatForceSalesman = false;
			}
		}
		
		private int _CheatWaveIncrement = 1;
		public int CheatWaveIncrement {
			get {
				return _CheatWaveIncrement;
			}
		}
		
		/// <summary>
		/// Each call moves the wave step through 1, 5, 10, 20 and back to 1; CompleteWave advances
		/// by this step.
		/// </summary>
		public void ToggleCheatWaveIncrement() {
			if (_CheatWaveIncrement == 1) {
				_CheatWaveIncrement = 5;
			} else if (_CheatWaveIncrement == 5) {
				_CheatWaveIncrement = 10;
			} else if (_CheatWaveIncrement == 10) {
				_CheatWaveIncrement = 20;
			} else {
				_CheatWaveIncrement = 1;
			}
		}
		
		private bool _CheatBuyIAP;
		public bool CheatBuyIAP {
			get {
				return _CheatBuyIAP;
			}
		}
		
		public void ToggleCheatBuyIAP() {
			_CheatBuyIAP = !_CheatBuyIAP;
		}
		
		#endregion
		
		// Melsatra
		#region Melsatra
		
		// Game Services
		private IUnitOfWork _UnitOfWork;
		protected IUnitOfWork UnitOfWork {
			get {
				if (_UnitOfWork == null) {
					_UnitOfWork = SC.Resolve<IUnitOfWork>();
				}
				
				return _UnitOfWork;
			}
		}
		
		private SQLite4Unity3d.SQLiteConnection _Connection;
		protected SQLite4Unity3d.SQLiteConnection Connection {
			get {
				if (_Connection == null) {
					_Connection = SC.Resolve<MTDSQLiteDatabaseService> ().Connection;
				}
				
				return _Connection;
			}
		}
		
		private object _dbLock = new object();
		/// <summary>
		/// Opens a transaction on the connection when none is open, then commits the unit of work,
		/// all under _dbLock. Each caller in this class follows it with CommitDatabase.
		/// </summary>
		public void CommitUnitOfWork() {
			lock (_dbLock) {
				if (Connection != null && !Connection.IsInTransaction) {
					Connection.BeginTransaction();
				}
				UnitOfWork.Commit();
			}
		}
		
		/// <summary>
		/// Commits the open transaction, first opening one if needed so that Commit has a
		/// transaction to close. On any exception it logs the error and rolls back.
		/// </summary>
		public void CommitDatabase() {
			lock (_dbLock) {
				try {
					if (Connection != null) {
						if (!Connection.IsInTransaction) {
							Connection.BeginTransaction();
						}
						Connection.Commit();
					}
				} catch (Exception e) {
					Debug.LogError("DB exception: " + e.Message);
					Connection.Rollback();
				}
			}
		}
		
		protected List<PropertyInfo> PreloadPropertyList {
			get {
				if (_PreloadPropertyList == null) {
					// Reflection over public and non-public instance properties, so protected ones
					// such as GeneralConfigDict are included. The list is sorted by name, so
					// loading is alphabetical, and a getter that needs another section loads it on
					// demand.
					_PreloadPropertyList = (from p in GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
					                        orderby p.Name
					                        where p.GetCustomAttributes(true).Any(attribute => attribute is PreloadAttribute)
					                        select p).ToList();
				}
				return _PreloadPropertyList;
			}
		}
		
		/// <summary>
		/// Calls each preload getter in turn, yielding progress before each step and 1 at the end.
		/// With four properties the yields are 0, 0.25, 0.5, 0.75 and 1; with none, only 1 is
		/// yielded. Each yield hands control back to the caller between loads.
		/// </summary>
		public IEnumerator PreloadAsync() {
			int i = 0;
			int total = PreloadPropertyList.Count;
			while (i < total) {
				PropertyInfo property = PreloadPropertyList[i];
				
				MethodInfo getMethod = property.GetGetMethod(true);
				getMethod.Invoke(this, null);
				
				yield return (float)i / total;
				
				i++;
			}
			
			yield return 1f;
		}
		
		// App Update
		public void AppUpdateHandle(IList<int> previousVersion, ref long refundCoin, ref long refundGem) {
			// Runs only when the previous version has exactly three parts, with major 1 and minor
			// at most 1. Skills 7, 5 and 13 are reset to level 0, and the player gets back what
			// each bought level cost. Example: level 2, with level 1 costing 100 coins and level 2
			// costing 5 gems, refunds 100 coins and 5 gems. The ref totals are zeroed first so
			// they report only this refund.
			if (previousVersion.Count == 3 && previousVersion[0] == 1 && previousVersion[1] <= 1) {
				refundCoin = 0;
				refundGem = 0;
				
				// revert slide cooldown 1
				UserPlayerSkill userPlayerSkill = GetUserPlayerSkill(7);
				if (userPlayerSkill.Level > 0) {
					// Levels with no upgrade row or a zero cost refund nothing, and currency types
					// other than Coin and Gem are not refunded.
					for (int i = 1; i <= userPlayerSkill.Level; i++) {
						PlayerSkillUpgrade playerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, i);
						if (playerSkillUpgrade != null && playerSkillUpgrade.UpgradeCurrencyAmount > 0) {
							switch (playerSkillUpgrade.UpgradeCurrencyType) {
							case "Coin":
								refundCoin += playerSkillUpgrade.UpgradeCurrencyAmount;
								break;
								
							case "Gem":
								refundGem += playerSkillUpgrade.UpgradeCurrencyAmount;
								break;
							}
						}
					}
					
					userPlayerSkill.Level = 0;
					UserPlayerSkillDao.Save(userPlayerSkill);
				}
				
				// revert heavy slide cooldown 1
				userPlayerSkill = GetUserPlayerSkill(5);
				if (userPlayerSkill.Level > 0) {
					for (int i = 1; i <= userPlayerSkill.Level; i++) {
						PlayerSkillUpgrade playerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, i);
						if (playerSkillUpgrade != null && playerSkillUpgrade.UpgradeCurrencyAmount > 0) {
							switch (playerSkillUpgrade.UpgradeCurrencyType) {
							case "Coin":
								refundCoin += playerSkillUpgrade.UpgradeCurrencyAmount;
								break;
								
							case "Gem":
								refundGem += playerSkillUpgrade.UpgradeCurrencyAmount;
								break;
							}
						}
					}
					
					userPlayerSkill.Level = 0;
					UserPlayerSkillDao.Save(userPlayerSkill);
				}
				
				// revert hide cooldown
				userPlayerSkill = GetUserPlayerSkill(13);
				if (userPlayerSkill.Level > 0) {
					for (int i = 1; i <= userPlayerSkill.Level; i++) {
						PlayerSkillUpgrade playerSkillUpgrade = GetPlayerSkillUpgrade(userPlayerSkill.PlayerSkillId, i);
						if (playerSkillUpgrade != null && playerSkillUpgrade.UpgradeCurrencyAmount > 0) {
							switch (playerSkillUpgrade.UpgradeCurrencyType) {
							case "Coin":
								refundCoin += playerSkillUpgrade.UpgradeCurrencyAmount;
								break;
								
							case "Gem":
								refundGem += playerSkillUpgrade.UpgradeCurrencyAmount;
								break;
							}
						}
					}
					
					userPlayerSkill.Level = 0;
					UserPlayerSkillDao.Save(userPlayerSkill);
				}
				
				// These calls run even when the refunds are 0; EarnCoin and EarnGem still save
				// UserData in that case.
				EarnCoin(refundCoin);
				EarnGem(refundGem);
			}
		}
		
		// user stats
		private List<PropertyInfo> _PreloadPropertyList;
		private UserStats _UserStats;
		
		[Preload]
		public UserStats UserStats {
			get {
				if (_UserStats == null) {
					// Only the first stats row is used. If the table is empty, a row is created
					// with every counter at zero.
					_UserStats = UserStatsDao.GetAll().ToList().FirstOrDefault();
					if (_UserStats == null) {
						_UserStats = new UserStats();
						_UserStats.UsedCheat = false;
						_UserStats.RetryCount = 0;
						_UserStats.OrbEarnCount = 0;
						_UserStats.OrbUseCount = 0;
						_UserStats.OrbGachaCount = 0;
						_UserStats.OrbGachaRareCount = 0;
						_UserStats.GemGachaEpicCount = 0;
						_UserStats.EnemyKillCount = 0;
						
						UserStatsDao.Create(_UserStats);
					}
				}
				return _UserStats;
			}
		}
		/// <summary>
		/// Once set, UsedCheat stays true, since nothing in this class clears it. It stops tracking
		/// events, tutorial step reports and leaderboard submissions.
		/// </summary>
		public void MarkUsedCheat() {
			if (!UserStats.UsedCheat) {
				UserStats.UsedCheat = true;
				UserStatsDao.Save(UserStats);
			}
		}
		
		public void EnableGameSpeed() {
			if (!UserStats.EnabledGameSpeed) {
				UserStats.EnabledGameSpeed = true;
				UserStatsDao.Save(UserStats);
			}
		}
		
		public void UpdateEnemyKillCount(int count) {
			UserStats.EnemyKillCount = UserStats.EnemyKillCount + count;
			UserStatsDao.Save(UserStats);
		}
		
		private object _statsLock = new object();
		/// <summary>
		/// Forwards an event to TapjoyService unless cheats were used. Counter events add value to
		/// the stored total and send the new total, so the counters keep growing even when nothing
		/// is sent. Video bonus events append type to the event name and send no value. UserStats
		/// is saved on every call, even for names not listed.
		/// </summary>
		public void TapjoyTrackEvent(string tapjoyEvent, int value = 1, string type = "") {
			lock (_statsLock) {
				switch (tapjoyEvent) {
				case "HighestWaveCompleted_":
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("HighestWaveCompleted_", value);
					}
					break;
					
				case "LoseWave_":
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("LoseWave_", value);
					}
					break;
					
				case "RetryWave_":
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("RetryWave_", value);
					}
					break;
					
				case "UnlockTower_":
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("UnlockTower_", value);
					}
					break;
					
				case "RetryCount_":
					UserStats.RetryCount += value;
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("RetryCount_", UserStats.RetryCount);
					}
					break;
					
				case "OrbGachaCount_":
					UserStats.OrbGachaCount += value;
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("OrbGachaCount_", UserStats.OrbGachaCount);
					}
					break;
					
				case "OrbGachaRareCount_":
					UserStats.OrbGachaRareCount += value;
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("OrbGachaRareCount_", UserStats.OrbGachaRareCount);
					}
					break;
					
				case "GemGachaEpicCount_":
					UserStats.GemGachaEpicCount += value;
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("GemGachaEpicCount_", UserStats.GemGachaEpicCount);
					}
					break;
					
				case "OrbEarnCount_":
					UserStats.OrbEarnCount += value;
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("OrbEarnCount_", UserStats.OrbEarnCount);
					}
					break;
					
				case "OrbUseCount_":
					UserStats.OrbUseCount += value;
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent("OrbUseCount_", UserStats.OrbUseCount);
					}
					break;
					
				case "VideoRetryPlay_":
				case "VideoRetryShow_":
					if (!UserStats.UsedCheat) {
						TapjoyService.TrackEvent(tapjoyEvent, value);
					}
					break;
					
				case "VideoBonusPlay_":
				case "VideoBonusShow_":
					if (!UserStats.UsedCheat) {
						string eventStr = string.Format("{0}{1}", tapjoyEvent, type);
						TapjoyService.TrackEvent(eventStr);
					}
					break;
				}
				UserStatsDao.Save(UserStats);
			}
		}
		
		// user data
		private UserData _UserData;
		private object _currencyLock = new object();
		
		[Preload]
		public UserData UserData {
			get {
				if (_UserData == null) {
					// Only the first UserData row is used. An empty table gets a new row with
					// starting currencies from InitialConfig and the WaitForStart state.
					_UserData = UserDataDao.GetAll().ToList().FirstOrDefault();
					if (_UserData == null) {
						_UserData = new UserData();
						_UserData.CurrentMapId = 1;
						_UserData.UserCoin = InitialConfig.InitialCoin;
						_UserData.UserGem = InitialConfig.InitialGem;
						_UserData.UserOrb = InitialConfig.InitialOrb;
						_UserData.CurrentWave = 1;
						_UserData.Inited = false;
						_UserData.GameTime = 0;
						_UserData.ActionType = "WaitForStart";
						_UserData.RetryCount = 0;
						_UserData.FreeRetryRemainTime = 0;
						
						UserDataDao.Create(_UserData);
					} else { // avoid catch exception during set wave config -> game start
						if (_UserData.ActionType == "WaveActive" || _UserData.ActionType == "WaitForNpc") {
							_UserData.ActionType = "WaitForStart";
						}
					}
				}
				return _UserData;
			}
		}
		
		/// <summary>
		/// True only on the first launch: it stamps the launch and sign-out times and the version,
		/// sets Inited, and turns music, sound and notifications on in PlayerPrefs.
		/// </summary>
		public bool CheckFirstLaunch() {
			if (!UserData.Inited) {
				UserData.LaunchTime = DateTime.Now;
				UserData.SignOutTime = DateTime.Now;
				UserData.LaunchVersion = ApplicationDetails.CurrentDetails.ApplicationVersion;
				UserData.Inited = true;
				UserDataDao.Save(UserData);
				
				PlayerPrefs.SetFloat("music_volume", 1);
				PlayerPrefs.SetFloat("sound_volume", 1);
				PlayerPrefs.SetFloat("notification_enabled", 1);
				PlayerPrefs.Save();
				
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Performs the same computation as UpdateHasAchievementReward.
		/// </summary>
		public void InitUserData() {
			UserData.HasAchievementReward = UserAchievementList.Any(x => x.Achievement != null && x.Amount >= x.Achievement.Amount);
		}
		
		public void UpdateSignOutTime() {
			UserData.SignOutTime = DateTime.Now;
			UserData.GameTime = GameTime.CurrentGameTime;
			UserDataDao.Save(UserData);
		}
		
		/// <summary>
		/// Returns false for an unknown currency type; SpendCurrency and EarnCurrency do nothing
		/// for such types.
		/// </summary>
		public bool CanSpendCurrency(string currencyType, long amount) {
			switch (currencyType) {
			case "Coin":
				return (UserData.UserCoin >= amount);
				
			case "Gem":
				return (UserData.UserGem >= amount);
				
			case "Orb":
				return (UserData.UserOrb >= amount);
			}
			return false;
		}
		
		public void SpendCurrency(string currencyType, long amount) {
			switch (currencyType) {
			case "Coin":
				SpendCoin(amount);
				break;
				
			case "Gem":
				SpendGem(amount);
				break;
				
			case "Orb":
				SpendOrb(amount);
				break;
			}
		}
		
		public void EarnCurrency(string currencyType, long amount) {
			switch (currencyType) {
			case "Coin":
				EarnCoin(amount);
				break;
				
			case "Gem":
				EarnGem(amount);
				break;
				
			case "Orb":
				EarnOrb(amount);
				break;
			}
		}
		
		public bool CanSpendCoin(long amount) {
			return (UserData.UserCoin >= amount);
		}
		
		/// <summary>
		/// Rejects only negative amounts and does not check the balance, so spending more than is
		/// held leaves a negative value; callers such as UpgradeTower test CanSpendCurrency first.
		/// The gem and orb methods below follow the same rule.
		/// </summary>
		public void SpendCoin(long amount) {
			lock (_currencyLock) {
				if (amount < 0) {
					Debug.LogWarning("spend coin negative amount: " + amount);
					return;
				}
				UserData.UserCoin = UserData.UserCoin - amount;
				
				UserDataDao.Save(UserData);
			}
		}
		
		public void EarnCoin(long amount) {
			lock (_currencyLock) {
				if (amount < 0) {
					Debug.LogWarning("earn coin negative amount: " + amount);
					return;
				}
				UserData.UserCoin = UserData.UserCoin + amount;
				
				UserDataDao.Save(UserData);
			}
		}
		
		public bool CanSpendGem(long amount) {
			return (UserData.UserGem >= amount);
		}
		
		public void SpendGem(long amount) {
			lock (_currencyLock) {
				if (amount < 0) {
					Debug.LogWarning("spend gem negative amount: " + amount);
					return;
				}
				UserData.UserGem = UserData.UserGem - amount;
				
				UserDataDao.Save(UserData);
			}
		}
		
		public void EarnGem(long amount) {
			lock (_currencyLock) {
				if (amount < 0) {
					Debug.LogWarning("earn gem negative amount: " + amount);
					return;
				}
				UserData.UserGem = UserData.UserGem + amount;
				
				UserDataDao.Save(UserData);
			}
		}
		
		public bool CanSpendOrb(long amount) {
			return (UserData.UserOrb >= amount);
		}
		
		public void SpendOrb(long amount) {
			lock (_currencyLock) {
				if (amount < 0) {
					Debug.LogWarning("spend orb negative amount: " + amount);
					return;
				}
				UserData.UserOrb = UserData.UserOrb - amount;
				
				UserDataDao.Save(UserData);
			}
		}
		
		public void EarnOrb(long amount) {
			lock (_currencyLock) {
				if (amount < 0) {
					Debug.LogWarning("earn orb negative amount: " + amount);
					return;
				}
				UserData.UserOrb = UserData.UserOrb + amount;
				
				UserDataDao.Save(UserData);
			}
		}
		
		/// <summary>
		/// Sets WaveLose, which commits the database, and clears every buff before tracking the
		/// loss, so buffs do not carry past a lost wave.
		/// </summary>
		public void LoseWave() {
			UpdateGameAction("WaveLose");
			
			// remove buff
			foreach (UserBonus userBonus in UserBonusList) {
				RemoveUserBonus(userBonus);
			}
			
			TapjoyTrackEvent("LoseWave_", UserData.CurrentWave);
		}
		
		/// <summary>
		/// Retrying the same wave raises RetryCount, which selects the next entry in
		/// GetCurrentRetryConfig. Retrying a different wave sets that wave, resets the count and
		/// clears the map's collect counters. All skills return to Idle either way.
		/// </summary>
		public void Retry(int retryWave, bool waveBonus = false) {
			TapjoyTrackEvent("RetryWave_", UserData.CurrentWave);
			TapjoyTrackEvent("RetryCount_");
			
			// cancel all skills
			foreach (UserPlayerSkill userPlayerSkill in UserPlayerSkillList) {
				userPlayerSkill.ActionType = "Idle";
			}
			
			if (UserData.CurrentWave == retryWave) {
				UserData.RetryCount++;
			} else {
				UserData.CurrentWave = retryWave;
				UserData.RetryCount = 0;
				foreach (UserWave userWave in UserWaveList.Where(x => x.MapId == UserData.CurrentMapId)) {
					userWave.HeroEnemyCollectCount = 0; // clean tmp enemy collect
					userWave.SpecialEnemyCollectCount = 0; // clean tmp enemy collect
					UserWaveDao.Save(userWave);
				}
			}
			
			// A wave bonus sets the damage buff from the RetryBonusAmount and RetryBonusWaveCount
			// configs, replacing any current buff, and refreshes the cached damage bonus.
			if (waveBonus) {
				UserBonus userBonus = UserBonusList.FirstOrDefault(x => x.BonusType == "DamageBuff");
				if (userBonus != null) {
					userBonus.Amount = GetGeneralConfig("RetryBonusAmount");
					userBonus.RemainWave = (int)GetGeneralConfig("RetryBonusWaveCount");
					UserBonusDamage = GetUserBonusAmount("DamageBuff");
					
					UserBonusDao.Save(userBonus);
				}
			}
			
			UpdateGameAction("TowerSetup");
			UserDataDao.Save(UserData);
		}
		
		/// <summary>
		/// Restarts the free retry countdown from the FreeRetryCooldown config;
		/// UpdateFreeRetryRemainTime and ResumeUpdateGameTime then count it down in seconds.
		/// </summary>
		public void RefreshFreeRetryCooldown() {
			UserData.FreeRetryRemainTime = (int)GetGeneralConfig("FreeRetryCooldown");
			UserDataDao.Save(UserData);
		}
		
		private object _gameActionLock = new object();
		/// <summary>
		/// Saves the new state under _gameActionLock. WaveActive and WaveLose are also committed to
		/// the database at once, after the lock is released.
		/// </summary>
		public void UpdateGameAction(string actionType) {
			lock (_gameActionLock) {
				UserData.ActionType = actionType;
				UserDataDao.Save(UserData);
			}
			
			if (actionType == "WaveActive" || actionType == "WaveLose") {
				CommitUnitOfWork();
				CommitDatabase();
			}
		}
		// GeneralConfig
		private Dictionary<string, GeneralConfig> _GeneralConfigDict;
		[Preload]
		protected Dictionary<string, GeneralConfig> GeneralConfigDict {
			get {
				if (_GeneralConfigDict == null) {
					_GeneralConfigDict = GeneralConfigDao.GetAll().ToDictionary(x => x.Key);
				}
				return _GeneralConfigDict;
			}
		}
		
		/// <summary>
		/// A missing key logs a message and returns 0, so an absent config gives zero amounts or
		/// counts instead of an error.
		/// </summary>
		public float GetGeneralConfig(string key) {
			if (GeneralConfigDict.ContainsKey(key)) {
				return GeneralConfigDict[key].Value;
			}
			Debug.Log("general config " + key + " not found!");
			return 0f;
		}
		
		// InitialConfig
		private InitialConfig _InitialConfig;
		[Preload]
		public InitialConfig InitialConfig {
			get {
				if (_InitialConfig == null) {
					// Uses First, so an empty InitialConfig table throws. UserData's defaults and
					// the tutorial reset both read this row.
					_InitialConfig = InitialConfigDao.GetAll().ToList().First();
				}
				return _InitialConfig;
			}
		}
		
		#endregion
	}
	// END of Services
}
