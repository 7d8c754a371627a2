/*
 * Drives one tower slot on the battle map. It keeps the slot's popover current, and for a placed
 * tower it follows targets, cooldowns and enemy debuffs, playing animations and spawning attack
 * and skill effects. Init binds a slot, then calls Resubscribe, which runs again whenever the
 * slot's tower changes: it rebuilds subscriptions, restarts the targeting coroutine and resets
 * cooldowns and debuffs. Every 0.1 seconds a coroutine picks targets for an idle tower. Update
 * counts down timers and starts attack animations, whose events call UseTowerAttack or
 * UseTowerSkill to fire effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Melsatra;
using VELTEVEX.Business;
using DG.Tweening;
using VELTEVEX.Services;

namespace VELTEVEX.Views 
{
	/// <summary>
	/// View for one map slot; UserTower is null while the slot is empty, and most methods check for
	/// that before touching tower data.
	/// </summary>
	public class TowerView : BaseView 
	{
		#region Fields

        /// <summary>
        /// Slot model bound in Init; its UserTower, TowerId and Unlocked values decide what this
        /// view shows.
        /// </summary>
        public UserTowerSlot UserTowerSlot;
        /// <summary>
        /// Cached copy of UserTowerSlot.UserTower, reassigned in Init and OnTowerIdChanged; null
        /// means an empty slot.
        /// </summary>
        public UserTower UserTower;
		/// <summary>
		/// Popover spawned once in Init and kept for the view's lifetime; it holds the level text,
		/// upgrade, remove and lock widgets.
		/// </summary>
		TowerPopover _towerPopover;
        public TowerAnimator TowerAnimator;
        public TowerBuffAnimator TowerBuffAnimator;
        public BuffAnimator SlowAnimator;
		/// <summary>
		/// Renderer of the tower animator, set in Resubscribe only when a tower is placed; its
		/// sortingOrder is the base for layering spawned effects.
		/// </summary>
		Renderer _towerRenderer;
        public Transform FirePoint;

        /// <summary>
        /// True while the back-facing idle pose is used because the target lies above the tower; it
        /// selects the Back animation variants and puts effects one sorting order below the tower.
        /// </summary>
        bool _facingBack = false;
        /// <summary>
        /// Mirrors the last FlipAnimation call and is passed to spawned effects so they match the
        /// tower's horizontal facing.
        /// </summary>
        bool _facingRight = false;

		/// <summary>
		/// Current normal-attack target; the position below is captured when the target is chosen
		/// or an attack starts, and that stored position is what the projectile receives.
		/// </summary>
		EnemyView _attackTarget = null;
        Vector3 _attackTargetPosition;
		/// <summary>
		/// Seconds until the next normal attack may start; it keeps falling below zero while no
		/// target is ready, and ResetAttackCooldown replaces it rather than adding to it.
		/// </summary>
		float _attackCooldown = 0;

		/// <summary>
		/// Skill targeting is kept apart from attack targeting because the skill has its own range
		/// and speed.
		/// </summary>
		EnemyView _skillTarget = null;
        Vector3 _skillTargetPosition;
		float _skillCooldown = 0;
        /// <summary>
        /// Remaining time of a Buff tower's looping skill animation; when Update brings it to zero
        /// the buff stops.
        /// </summary>
        float _skillDuration = 0;

        /// <summary>
        /// Guards DebuffList across AddToDebuffList, RefreshDebuff and the countdown in Update.
        /// </summary>
        object _debuffLock = new object();
        /// <summary>
        /// Holds every debuff added since the last ClearDebuff; expired entries stay with Duration
        /// at or below zero and are skipped by the Duration &gt; 0 filters.
        /// </summary>
        public List<Debuff> DebuffList = new List<Debuff>();
		#endregion

		#region View Methods

        /// <summary>
        /// Fractional speed bonus from nearby buff towers, read from UserService in Resubscribe and
        /// RefreshTowerBuff and added to the animation time scale.
        /// </summary>
        public float SpeedBuff { get; set; }
        public bool Stunned { get; set; }
        public bool Frozen { get; set; }
        /// <summary>
        /// Strongest active slow amount, 0 when none; it lowers both the animation time scale and
        /// the cooldown rates.
        /// </summary>
        public float SpeedDebuff { get; set; }

        /// <summary>
        /// Each call appends a new entry, so repeated freezes or slows coexist rather than extend
        /// one another; the flags are recomputed straight away.
        /// </summary>
        void AddToDebuffList(string debuffType, float duration, float amount)
        {
            lock (_debuffLock)
            {
                DebuffList.Add(new Debuff()
                {
                    DebuffType = debuffType,
                    Duration = duration,
                    Amount = amount,
                });
            }
            RefreshDebuff();
        }

        /// <summary>
        /// Recomputes the three debuff flags from entries with time left and plays the matching
        /// recovery animations. Example: two running slows of 0.3 and 0.5 give SpeedDebuff 0.5,
        /// since the largest amount wins rather than a sum.
        /// </summary>
        void RefreshDebuff()
        {
            lock (_debuffLock)
            {
                var debuffList = DebuffList.Where(x => x.DebuffType == "Freeze" && x.Duration > 0);
                Frozen = debuffList.Count() > 0;

                // Animation if no longer frozen
                if (!Frozen && TowerAnimator.SkeletonAnimation != null)
                {
                    // Only a tower still showing a freeze pose gets FrozenEnd followed by a
                    // looping Idle, so a tower that has already recovered is not restarted.
                    if (TowerAnimator.CurrentAnimation == "FrozenStart" || TowerAnimator.CurrentAnimation == "FrozenLoop")
                    {
                        TowerAnimator.StopAnimation();
                        TowerAnimator.PlayAnimation("FrozenEnd");
                        TowerAnimator.AppendAnimation("Idle", true);
                    }
                }

                debuffList = DebuffList.Where(x => x.DebuffType == "Stun" && x.Duration > 0);
                Stunned = debuffList.Count() > 0;

                // Animation if no longer stunned
                if (!Stunned && TowerAnimator.SkeletonAnimation != null)
                {
                    if (TowerAnimator.CurrentAnimation == "Stunned")
                    {
                        TowerAnimator.StopAnimation();
                        // A Buff tower recovering from a stun resumes its looping buff animation
                        // instead of idling.
                        if (UserTower != null && UserTower.Tower.TowerType == "Buff") {
                            StartTowerBuff();
                        } else {
                            TowerAnimator.PlayAnimation("Idle", true);
                        }
                    }
                }

                debuffList = DebuffList.Where(x => x.DebuffType == "Speed" && x.Duration > 0);
                SpeedDebuff = debuffList.Count() > 0 ? debuffList.Max(x => x.Amount) : 0;

                // The slow marker starts only from its ended or empty state and ends only from its
                // started or looping state, so repeated refreshes do not restart it.
                if (SpeedDebuff > 0 && SlowAnimator.SkeletonAnimation != null) {
                    if (SlowAnimator.CurrentAnimation == "BuffEnd" || SlowAnimator.CurrentAnimation == "BuffNone") {
                        SlowAnimator.StartBuff();
                    }
                } else if (SpeedDebuff == 0 && SlowAnimator.SkeletonAnimation != null) {
                    if (SlowAnimator.CurrentAnimation == "BuffStart" || SlowAnimator.CurrentAnimation == "BuffLoop") {
                        SlowAnimator.EndBuff();
                    }
                }


                // A Buff tower's effect counts as active only while it is neither frozen nor
                // stunned; the tower list refreshes only when that state flips, so neighbours can
                // update their buff markers.
                if (UserTower != null && UserTower.Tower.TowerType == "Buff") {
                    bool buffWasActive = UserTower.TowerBuffActive;
                    UserTower.TowerBuffActive = !Frozen && !Stunned;

                    if (buffWasActive != UserTower.TowerBuffActive) {
                        ViewManager.TowerListView.RefreshTowerBuff();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every debuff, active ones included, and returns a placed tower to its idle or
        /// buff loop if it shows any other animation. Resubscribe calls this last, so a newly
        /// placed tower starts clean.
        /// </summary>
        public void ClearDebuff()
        {
            DebuffList.Clear();
            RefreshDebuff();

            if (UserTower != null && !Frozen && !Stunned && TowerAnimator.CurrentAnimation != "Idle" && TowerAnimator.CurrentAnimation != "IdleBack") {
                TowerAnimator.StopAnimation();

                if (UserTower.Tower.TowerType == "Buff") {
                    StartTowerBuff();
                } else {
                    TowerAnimator.PlayAnimation("Idle", true);
                }
            }
        }

        /// <summary>
        /// Must run once before other calls: it binds the slot, spawns and hides the popover,
        /// routes animator events to OnTowerAnimatorEvent, then builds the live state through
        /// Resubscribe.
        /// </summary>
        public void Init(UserTowerSlot userTowerSlot)
        {
            UserTowerSlot = userTowerSlot;
            UserTower = UserTowerSlot.UserTower;

            _towerPopover = PopoverManager.SpawnTowerPopover();
            _towerPopover.AssignTowerView(this);
            ShowTowerPopover(false);
                
            TowerAnimator.SetEventCallback(OnTowerAnimatorEvent);
            TowerBuffAnimator.Init();
            SlowAnimator.Init();

            Resubscribe();
        }

		// Resubscribe whenever a tower object is refreshed
		public void Resubscribe()
		{
            // Stopping coroutines and clearing old subscriptions first keeps repeated calls from
            // leaving two targeting loops or duplicate handlers behind.
            StopAllCoroutines();
            ClearDisposables();

            // A TowerId change reruns this whole setup through OnTowerIdChanged.
            AddDisposable(PropertyWeakSubscription.Subscribe(UserTowerSlot, () => UserTowerSlot.TowerId, OnTowerIdChanged));
            AddDisposable(PropertyWeakSubscription.Subscribe(UserTowerSlot, () => UserTowerSlot.Unlocked, OnUnlockedChanged));

            // Called directly so the tower sprite and popover match the current unlock state
            // before any change arrives.
            OnUnlockedChanged();

            // Scale 0 hides the buff and slow markers on an empty slot without deactivating their
            // objects.
            TowerBuffAnimator.transform.localScale = Vector3.one * (UserTower != null ? 1 : 0);
            SlowAnimator.transform.localScale = Vector3.one * (UserTower != null ? 1 : 0);

            if (UserTower != null) {
                if (UserTower.CurrentTowerUpgrade.Speed <= 0 && UserTower.Tower.TowerType == "Normal") {
                    Debug.LogWarning("Tower " + UserTower.TowerId + " has zero attack speed and is normal type, need to check");
                }

                // Level changes from the model pass true so the popover plays its level-up pulse;
                // the direct call below passes false and only sets the text.
                AddDisposable(PropertyWeakSubscription.Subscribe(UserTower, () => UserTower.Level, OnLevelChanged, true));
                OnLevelChanged(false);

                TowerAnimator.Init(UserTower.TowerId, "Idle");
                _towerPopover.InitTowerIdleAnimator(UserTower);

                _towerRenderer = TowerAnimator.GetComponent<Renderer>();
                // Integer division groups slots in threes, and each group is drawn 10 orders
                // higher. Example: slot 7 gives 7 / 3 = 2, so 500 + 20 = 520, and effects later
                // sit at 519 or 521.
                _towerRenderer.sortingOrder = 500 + UserTowerSlot.Slot / 3 * 10;

                // Gives a newly set-up tower a one-second delay before its first attack or skill,
                // counted only while a wave is active.
                _skillCooldown = 1;
                _attackCooldown = 1;

                // Started only for a placed tower, so after the StopAllCoroutines above an empty
                // slot has no targeting loop.
                StartCoroutine(UpdateTargetCoroutine());
                
                SpeedBuff = UserService.GetTowerBuffSpeedBuff(UserTowerSlot);
            }
            else
            {
                _towerRenderer = null;
            }
            ClearDebuff();
        }

        /// <summary>
        /// The slot now holds a different tower or none, so the cached UserTower is refreshed
        /// before Resubscribe and the popover parts are redrawn.
        /// </summary>
        public void OnTowerIdChanged()
        {
            UserTower = UserTowerSlot.UserTower;
            Resubscribe();
            UpdatePopoverText();
            UpdateTowerIdleAnimator();
            UpdateUpgradeButton();
            UpdateRemoveButton();
            // Re-scans the neighbourhood when the new tower is a Buff tower.
            UpdateBuffTower();
        }

        public void OnUnlockedChanged()
        {
            // The tower sprite shows only for a placed tower in an unlocked slot.
            TowerAnimator.gameObject.SetActive(UserTower != null && UserTowerSlot.Unlocked);
            
            UpdatePopoverText();
            UpdateUpgradeButton();
            UpdateLockedIcon();
            UpdateEmptySlotFrame();
        }

        /// <summary>
        /// The parameter is an object because the property subscription delivers it; it must hold a
        /// bool, and true adds a text pulse and a level-up effect.
        /// </summary>
        public void OnLevelChanged(object playAnimation)
        {
            if (UserTower != null)
            {
                _towerPopover.TowerLevelText.text = UserService.GetUIText("LevelText") + " " + UserTower.Level;

                if ((bool)playAnimation) {
                    // Two 0.05-second tweens scale the text to 1.2 and back; SetUpdate(true) lets
                    // them run even when game time is paused.
                    _towerPopover.TowerLevelText.transform.DOScale(Vector3.one * 1.2f, 0.05f).OnComplete(() => {
                        _towerPopover.TowerLevelText.transform.DOScale(Vector3.one, 0.05f).SetUpdate(true);
                    }).SetUpdate(true);

                    PopoverManager.SpawnTowerLevelUpEffect(_towerPopover.transform);
                }

                UpdateUpgradeButton();
            }
        }
        
        /// <summary>
        /// Showing the popover redraws every part, because the model may have changed while it was
        /// hidden.
        /// </summary>
        public void ShowTowerPopover(bool show)
        {
            _towerPopover.gameObject.SetActive(show);

            if (show)
            {
                UpdatePopoverText();
                UpdateTowerIdleAnimator();
                UpdateUpgradeButton();
                UpdateRemoveButton();
                UpdateLockedIcon();
                UpdateEmptySlotFrame();

                // Passing null clears both buff markers in the popover.
                UpdateBuffFrame(null);

                OnLevelChanged(false);
            }
        }

        public void UpdateRemoveButton()
        {
            _towerPopover.UpdateRemoveButton(ViewManager.IsTowerSetupMode && UserTower != null);
        }
        
        public void UpdatePopoverText()
        {
            _towerPopover.TowerLevelText.gameObject.SetActive(UserTower != null);
            _towerPopover.LevelMaxText.text = UserService.GetUIText("LevelMaxText");
            _towerPopover.RemoveText.text = UserService.GetUIText("RemoveText");
        }

        public void UpdateTowerIdleAnimator()
        {
            _towerPopover.TowerIdleAnimator.gameObject.SetActive(UserTower != null);
        }

        /// <summary>
        /// The button is green only when a next upgrade exists and its currency can be spent, grey
        /// otherwise. Example: a tower at max level gets grey, its button is hidden and the max
        /// container shows, outside setup mode.
        /// </summary>
        public void UpdateUpgradeButton()
        {
            if (UserTower != null)
            {
                bool canSpend = UserTower.NextTowerUpgrade != null && UserService.CanSpendCurrency(UserTower.NextTowerUpgrade.UpgradeCurrencyType, UserTower.NextTowerUpgrade.UpgradeCurrencyAmount);
                _towerPopover.UpgradeBackground.sprite = canSpend ? ViewManager.UIAtlas.GetSprite("button_green") : ViewManager.UIAtlas.GetSprite("button_grey");
                _towerPopover.UpgradeCostText.GetComponent<Outline>().effectColor = canSpend ? GameColor.GreenOutline : GameColor.GreyOutline;

                if (UserTower.NextTowerUpgrade != null)
                {
                    // The currency type is lower-cased to build an atlas sprite name.
                    _towerPopover.UpgradeCostIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_" + UserTower.NextTowerUpgrade.UpgradeCurrencyType.ToLower());
                    _towerPopover.UpgradeCostIcon.SetNativeSize();
                    _towerPopover.UpgradeCostText.text = Converters.ShortenNumberText(UserTower.NextTowerUpgrade.UpgradeCurrencyAmount);
                }
            }

            // In setup mode neither the upgrade button nor the max marker is shown.
            _towerPopover.UpgradeButton.gameObject.SetActive(UserTower != null && UserTower.NextTowerUpgrade != null && !ViewManager.IsTowerSetupMode);
            _towerPopover.MaxContainer.SetActive(UserTower != null && UserTower.NextTowerUpgrade == null && !ViewManager.IsTowerSetupMode);
        }

        public void UpdateLockedIcon()
        {
            _towerPopover.LockedSprite.gameObject.SetActive(!UserTowerSlot.Unlocked);
        }

        /// <summary>
        /// The empty-slot frame appears on an empty slot when in setup mode or when the player can
        /// still assign a tower.
        /// </summary>
        public void UpdateEmptySlotFrame()
        {
            _towerPopover.EmptySlotFrame.gameObject.SetActive(
                (ViewManager.IsTowerSetupMode || UserService.CanAssignUserTower()) 
                && UserTower == null
            );
        }

        /// <summary>
        /// Clears both popover buff markers, then shows the one matching buffTower if it is a
        /// different tower that the slot lists as buffing it; a null argument leaves both cleared.
        /// </summary>
        public void UpdateBuffFrame(UserTower buffTower)
        {
            _towerPopover.TowerBuffAnimator.transform.localScale = Vector3.one * 0.66f;

            _towerPopover.TowerBuffAnimator.CheckRemoveBuff("Attack");
            _towerPopover.TowerBuffAnimator.CheckRemoveBuff("Speed");

            if (UserTower != buffTower && UserTowerSlot.BuffTowerList.Contains(buffTower)) {
    
                switch (buffTower.TowerSkill.TowerSkillType)
                {
                    case "AdjacentAttackBuff":
                        _towerPopover.TowerBuffAnimator.CheckAddBuff("Attack");
                        break;
                    case "AdjacentSpeedBuff":
                        _towerPopover.TowerBuffAnimator.CheckAddBuff("Speed");
                        break;
                }

            }
        }

		public void OnUpgradeButtonClick()
		{
            // Affordability is checked again here, since the grey button can still be clicked.
            if (UserTower.NextTowerUpgrade != null && UserService.CanSpendCurrency(UserTower.NextTowerUpgrade.UpgradeCurrencyType, UserTower.NextTowerUpgrade.UpgradeCurrencyAmount))
            {
                SoundManager.PlayButtonUpgrade();
                UserService.UpgradeTower(UserTower);
                
                // During this tutorial step, once the player cannot afford another upgrade, the
                // tutorial moves on to closing edit mode; so it does at the top level, where no
                // upgrade is left. The check reads the upgrade after UpgradeTower has run.
                if(UserService.IsTutorialStarted("Wave2UpgradeButton") && (UserTower.NextTowerUpgrade == null || !UserService.CanSpendCurrency(UserTower.NextTowerUpgrade.UpgradeCurrencyType, UserTower.NextTowerUpgrade.UpgradeCurrencyAmount))){
                    UserService.CheckFinishTutorial("Wave2UpgradeButton");
                    UserService.CheckStartTutorial("Wave2CloseEdit");
                }
            }
		}

        /// <summary>
        /// For a Buff tower the tower list's buff frames are cleared before removal, while the slot
        /// still holds the tower.
        /// </summary>
        public void OnRemoveButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (UserTowerSlot.UserTower.Tower.TowerType == "Buff") {
                ViewManager.TowerListView.UpdateBuffFrame(null);
            }
            UserService.RemoveTower(UserTowerSlot);
            ViewManager.MapView.HideTowerRange();
            ViewManager.MainMenuView.UpdateEditModeText();
        }

        /// <summary>
        /// For a Buff tower, collects the slots within its scaled skill range and hands them to
        /// UserService as the buffed set. Slots holding a tower with the same TowerId, this one
        /// included, are left out; empty slots are kept.
        /// </summary>
        public void UpdateBuffTower()
        {
            if (UserTower == null) return;

            if (UserTower.Tower.TowerType == "Buff") {
                // The skill range is multiplied by a fixed factor before being used as the radius
                // of the physics query.
                Collider[] hitColliders = Physics.OverlapSphere(transform.position, UserTower.TowerSkill.Range * 66.5f);

                List<UserTowerSlot> buffUserTowerSlotList = new List<UserTowerSlot>();
                for (int i = 0; i < hitColliders.Length; i++) {
                    if (hitColliders[i].tag == "Tower") {
                        TowerView hitTower = hitColliders[i].GetComponent<TowerView>();
                        if (hitTower.UserTower == null || hitTower.UserTower.TowerId != UserTower.TowerId) {
                            buffUserTowerSlotList.Add(hitTower.UserTowerSlot);
                        }
                    }
                }
                UserService.AddToBuffTowerList(UserTower, buffUserTowerSlotList);
            }
        }
        /// <summary>
        /// Sets this slot's speed and attack markers from whether any active buff tower of each
        /// kind covers it, then reads the resulting speed bonus.
        /// </summary>
        public void RefreshTowerBuff()
        {
            bool speedBuff = false, attackBuff = false;
            foreach (UserTower userTower in UserTowerSlot.BuffTowerList)
            {
                if (userTower.TowerSkill.TowerSkillType == "AdjacentSpeedBuff" && userTower.TowerBuffActive)
                {
                    speedBuff = true;
                }
                if (userTower.TowerSkill.TowerSkillType == "AdjacentAttackBuff" && userTower.TowerBuffActive)
                {
                    attackBuff = true;
                }
            }
            if (speedBuff)
            {
                TowerBuffAnimator.CheckAddBuff("Speed");
            }
            else
            {
                TowerBuffAnimator.CheckRemoveBuff("Speed");
            }

            if (attackBuff)
            {
                TowerBuffAnimator.CheckAddBuff("Attack");
            }
            else
            {
                TowerBuffAnimator.CheckRemoveBuff("Attack");
            }

            SpeedBuff = UserService.GetTowerBuffSpeedBuff(UserTowerSlot);
        }

        /// <summary>
        /// Tapping an unlocked slot with a tower opens tower info and range once, and does nothing
        /// if this view is already shown. An empty slot opens the tower picker when a tower can be
        /// placed, and a locked slot only closes the info panel.
        /// </summary>
        public void CheckOpenTowerInfo()
        {
            if (UserTowerSlot.Unlocked)
            {
                if (UserTower != null)
                {
                    if (ViewManager.TowerInfoView.CurrentTowerView != this) {
                        ViewManager.TowerInfoView.Show();
                        ViewManager.TowerInfoView.Init(this);

                        if (UserTower.Tower.TowerType == "Buff") {
                            // Buff towers show no range circle, Special towers only their skill
                            // range, and other towers each range whose speed is above zero.
                            ViewManager.MapView.DisplayTowerRange(this.transform.position, 0, 0);
                        } else if (UserTower.Tower.TowerType == "Special") {
                            ViewManager.MapView.DisplayTowerRange(this.transform.position, UserTower.TowerSkill.Range, 0);
                        } else {
                            ViewManager.MapView.DisplayTowerRange(this.transform.position, UserTower.CurrentTowerUpgrade.Speed > 0 ? UserTower.CurrentTowerUpgrade.Range : 0, UserTower.TowerSkill.Speed > 0 ? UserTower.TowerSkill.Range : 0);
                        }
                    }
                }
                else
                {
                    // Close tower info and range
                    ViewManager.CloseTowerInfoPanel();
                    ViewManager.MapView.HideTowerRange();
                    
                    // Move to tower list
                    if (UserService.CanAssignUserTower() || ViewManager.IsTowerSetupMode)
                    {
                        ViewManager.SelectTowerPanelView.Show();
                        ViewManager.SelectTowerPanelView.Init(UserTowerSlot);
                    }
                }
            }
            else
            {
                ViewManager.CloseTowerInfoPanel();
            }
        }

        /// <summary>
        /// Retargets every 0.1 seconds instead of every frame, and only while an idle animation
        /// plays, so targets do not change mid-attack.
        /// </summary>
        public IEnumerator UpdateTargetCoroutine() // This is to reduce lag on android a bit when targeting
        {
            while(true) {

                if (TowerAnimator.CurrentAnimation.Contains("Idle")) {
                    if (UserTower.Tower.TowerType == "Normal") {
                        UpdateTowerAttackTarget();
                    }
                    UpdateTowerSkillTarget();
                }


                yield return new WaitForSeconds(0.1f);
            }
        }

		/// <summary>
		/// Keeps the current target while it can be targeted and is in range; otherwise picks the
		/// nearest targetable enemy and accepts it only within CurrentTowerUpgrade.Range. Example:
		/// with range 3 and the nearest enemy at 3.5 there is no target. A tower with zero attack
		/// speed never targets.
		/// </summary>
		public void UpdateTowerAttackTarget()
		{
            if (UserTower.CurrentTowerUpgrade.Speed > 0)
            {
                // Distances compare the parent's local position with the enemy's local position.
                if (_attackTarget == null || !_attackTarget.CanTarget() || Vector3.Distance(transform.parent.localPosition, _attackTarget.transform.localPosition) > UserTower.CurrentTowerUpgrade.Range)
                {
                    float shortestDistance = Mathf.Infinity;
                    EnemyView targetEnemy = null;

                    foreach (EnemyView enemyView in ViewManager.MapView.EnemyViewList)
                    {
                        if (enemyView == null || enemyView.gameObject == null || !enemyView.CanTarget())
                        {
                            continue;
                        }

                        float distanceToEnemy = Vector3.Distance(transform.parent.localPosition, enemyView.transform.localPosition);
                        if (distanceToEnemy < shortestDistance)
                        {
                            shortestDistance = distanceToEnemy;
                            targetEnemy = enemyView;
                        }
                    }

                    if (targetEnemy != null && shortestDistance <= UserTower.CurrentTowerUpgrade.Range)
                    {
                        _attackTarget = targetEnemy;
                        _attackTargetPosition = targetEnemy.GetPosition();
                    }
                    else
                    {
                        _attackTarget = null;
                    }
                }
            }
		}

        /// <summary>
        /// Uses the same nearest-enemy rule as UpdateTowerAttackTarget but with the skill's own
        /// range and speed, so a tower can attack one enemy and aim its skill at another.
        /// </summary>
        public void UpdateTowerSkillTarget()
        {
            if (UserTower.TowerSkill.Speed > 0)
            {
                if (_skillTarget == null || !_skillTarget.CanTarget() || Vector3.Distance(transform.parent.localPosition, _skillTarget.transform.localPosition) > UserTower.TowerSkill.Range)
                {
                    float shortestDistance = Mathf.Infinity;
                    EnemyView targetEnemy = null;

                    foreach (EnemyView enemyView in ViewManager.MapView.EnemyViewList)
                    {
                        if (enemyView == null || enemyView.gameObject == null || !enemyView.CanTarget())
                        {
                            continue;
                        }

                        float distanceToEnemy = Vector3.Distance(transform.parent.localPosition, enemyView.transform.localPosition);
                        if (distanceToEnemy < shortestDistance)
                        {
                            shortestDistance = distanceToEnemy;
                            targetEnemy = enemyView;
                        }
                    }

                    if (targetEnemy != null && shortestDistance <= UserTower.TowerSkill.Range)
                    {
                        _skillTarget = targetEnemy;
                        _skillTargetPosition = _skillTarget.GetPosition();
                    }
                    else
                    {
                        _skillTarget = null;
                    }
                    
                }
            }
        }
        
        public void OnDestroy()
		{
			StopAllCoroutines();
		}
		#endregion

        /// <summary>
        /// Per-frame driver, active only during a wave outside edit and setup modes. It counts down
        /// debuffs, then, unless the tower is stunned or frozen, runs skill and attack cooldowns
        /// and starts their animations; damage comes later from animation events.
        /// </summary>
        void Update()
        {
            if (UserService.UserData.ActionType != "WaveActive") return;
            if (UserTower == null || ViewManager.IsEditMode || ViewManager.IsTowerSetupMode) return;

            bool refreshDebuff = false;
            lock (_debuffLock) 
            {
                foreach (Debuff debuff in DebuffList) {
                    if (debuff.Duration > 0) {
                        // Any entry crossing zero this frame triggers one refresh after the lock
                        // is released.
                        debuff.Duration -= Time.deltaTime;
                        if (debuff.Duration <= 0) {
                            refreshDebuff = true;
                        }
                    }
                }
            }
            if (refreshDebuff) {
                RefreshDebuff();
            }

            // Stunned or frozen towers skip the rest, so their cooldowns and skill duration pause.
            if (Stunned || Frozen) return;

            // Example: SpeedBuff 0.2 and SpeedDebuff 0.3 give a time scale of 0.9.
            TowerAnimator.SkeletonAnimation.timeScale = (1f + SpeedBuff) - SpeedDebuff;

            bool forceUpdateLookTarget = false;

            if (UserTower.TowerSkill.Speed > 0)
            {
                if (_skillDuration > 0)
                {
                    _skillDuration -= Time.deltaTime;
                    if (_skillDuration <= 0) {
                        StopTowerBuff();
                    }
                }

                if (_skillCooldown <= 0)
                {
                    // Buff towers need no target; they loop their buff animation for the skill
                    // Duration and restart it once the cooldown runs out again.
                    if (UserTower.Tower.TowerType == "Buff" && TowerAnimator.CurrentAnimation.Contains("Idle")) {
                        StartTowerBuff();
                        ResetSkillCooldown();
                    } else {

                        // If no longer in tower range, look for a new target
                        if (_skillTarget != null && Vector3.Distance(transform.parent.localPosition, _skillTarget.transform.localPosition) > UserTower.TowerSkill.Range)
                        {
                            UpdateTowerSkillTarget();
                        }

                        // The skill starts only from an idle pose; its effect is spawned when the
                        // animation raises its skill event.
                        if (_skillTarget != null && _skillTarget.CanTarget() && TowerAnimator.CurrentAnimation.Contains("Idle"))
                        {   
                            UpdateLookTarget(_skillTarget);
                            // Stops the fallback look update at the end of Update from overriding
                            // the facing just set toward the target.
                            forceUpdateLookTarget = true;
                            TowerAnimator.PlayAnimation(_facingBack ? "SkillAttackBack" : "SkillAttack");
                            TowerAnimator.AppendAnimation(_facingBack ? "IdleBack" : "Idle", true);
                            // The target position is captured at animation start and handed to the
                            // effect when the event fires.
                            _skillTargetPosition = _skillTarget.GetPosition();
                            ResetSkillCooldown();
                        }
                    }
                }
                _skillCooldown -= Time.deltaTime;

                // While the skill animation runs the tower keeps turning toward the skill target.
                if (TowerAnimator.CurrentAnimation == "SkillAttack" || TowerAnimator.CurrentAnimation == "SkillAttackBack") {
                    UpdateLookTarget(_skillTarget);
                }
            }

            // Only Normal towers have a basic attack.
            if (UserTower.Tower.TowerType == "Normal")
            {
                if (_attackCooldown <= 0)
                {
                    if (_attackTarget != null && Vector3.Distance(transform.parent.localPosition, _attackTarget.transform.localPosition) > UserTower.CurrentTowerUpgrade.Range)
                    {
                        UpdateTowerAttackTarget();
                    }

                    if (_attackTarget != null && _attackTarget.CanTarget() && TowerAnimator.CurrentAnimation.Contains("Idle"))
                    {   
                        UpdateLookTarget(_attackTarget);
                        forceUpdateLookTarget = true;

                        TowerAnimator.PlayAnimation(_facingBack ? "AttackBack" : "Attack");
                        TowerAnimator.AppendAnimation(_facingBack ? "IdleBack" : "Idle", true);
                        
                        _attackTargetPosition = _attackTarget.GetPosition();
                        ResetAttackCooldown();
                    }
                }
                _attackCooldown -= Time.deltaTime;

                if (TowerAnimator.CurrentAnimation == "Attack" || TowerAnimator.CurrentAnimation == "AttackBack") {
                    UpdateLookTarget(_attackTarget);
                }
            }

            // With no forced target the tower faces its attack target, else its skill target, and
            // only in an idle pose.
            if (!forceUpdateLookTarget) {
                UpdateLookTarget(null);
            }
        }

        /// <summary>
        /// The cooldown is one over the effective rate. Example: skill speed 2 with SpeedDebuff 0.5
        /// gives 1 / (2 × 0.5) = 1 second; with the Speed gacha bonus, a multiplier of 1.5 and no
        /// slow, 1 / (2 × 1.5) ≈ 0.33 seconds.
        /// </summary>
        public void ResetSkillCooldown()
        {
            if (UserTower.Tower.GachaLevelBonusType == "Speed") {
                _skillCooldown = 1f / (UserService.GetUserTowerSkillSpeed(UserTowerSlot) * (1 + (UserService.GetTowerGachaLevelMultiplier(UserTower) - 1) - SpeedDebuff));
            } else {
                _skillCooldown = 1f / (UserService.GetUserTowerSkillSpeed(UserTowerSlot) * (1 - SpeedDebuff));
            }
        }

        public void ResetAttackCooldown()
        {
            // Example: attack speed 1.5 with no slow gives about 0.67 seconds, and a slow of 0.25
            // raises it to about 0.89.
            _attackCooldown = 1f / (UserService.GetUserTowerSpeed(UserTowerSlot) * (1 - SpeedDebuff));
        }

        /// <summary>
        /// Sets the front or back pose and the horizontal flip toward a target; Buff towers never
        /// turn.
        /// </summary>
        public void UpdateLookTarget(EnemyView forceTarget = null)
        {
            Transform target = null;
            if (forceTarget != null) {
                target = forceTarget.transform;
            } else if (TowerAnimator.CurrentAnimation.Contains("Idle")) {
                target = _attackTarget != null ? _attackTarget.transform : (_skillTarget != null ? _skillTarget.transform : null);
            }

            if (target != null && UserTower.Tower.TowerType != "Buff") {
                
                if (TowerAnimator.CurrentAnimation.Contains("Idle")) {
                    Vector3 targetDirection = target.position - transform.position;
                    Quaternion model2DRotation = Quaternion.LookRotation (targetDirection);

                    // The pitch from LookRotation lies in [180, 360) when the direction points
                    // upward, so a target above the tower switches to IdleBack. The pose changes
                    // only when the side changes, so the idle loop is not restarted every frame.
                    if (model2DRotation.eulerAngles.x >= 180f && model2DRotation.eulerAngles.x < 360f) {
                        if (!_facingBack) {
                            TowerAnimator.PlayAnimation("IdleBack", true);
                            _facingBack = true;
                        }
                    } else {
                        if (_facingBack) {
                            TowerAnimator.PlayAnimation("Idle", true);
                            _facingBack = false;
                        }
                    }
                }

                // A target level with the tower counts as right-facing.
                if (target.position.x >= TowerAnimator.transform.position.x) {
                    TowerAnimator.FlipAnimation(true);
                    _facingRight = true;
                } else {
                    TowerAnimator.FlipAnimation(false);
                    _facingRight = false;
                }
            }

        }

        #region Attacking

        /// <summary>
        /// Callback registered in Init; animation event names map to the attack or to a skill
        /// effect, and a suffix selects a variant effect.
        /// </summary>
        public void OnTowerAnimatorEvent(string eventName) {

            switch (eventName) {
                case "attack":
                    UseTowerAttack();
                    break;
                case "skill_attack":
                    UseTowerSkill();
                    break;
                case "skill_attack_2":
                    UseTowerSkill("2");
                    break;
                case "skill_attack_3":
                    UseTowerSkill("3");
                    break;
            }
        }

        /// <summary>
        /// Fires only if the attack target is still targetable when the event arrives; the effect
        /// is named after the tower id and given the attack value, impact radius, a critical roll
        /// and a sorting order one behind or in front of the tower.
        /// </summary>
        public void UseTowerAttack() {
            if (_towerRenderer != null && _attackTarget != null && _attackTarget.CanTarget()) {
                
                SoundManager.PlayTowerAttackSound(UserTower);

                TowerAttack towerAttack = EffectManager.SpawnTowerAttack("Tower" + UserTower.TowerId + "Attack", FirePoint, _facingRight, _facingBack);

                towerAttack.Seek(_attackTarget, _attackTargetPosition, UserTower, UserService.GetUserTowerAttack(UserTowerSlot), UserTower.CurrentTowerUpgrade.ImpactRadius, _facingBack ? _towerRenderer.sortingOrder - 1 : _towerRenderer.sortingOrder + 1, UserService.IsCritical(UserTowerSlot));
            }
        }

        public void UseTowerSkill(string suffix = "") {
            // Area skills spawn even with no live target, using the stored skill position; other
            // skills need a targetable skill target.
            if (
                UserTower.TowerSkill.AOEType == "SurroundCircle" 
                || UserTower.TowerSkill.AOEType == "ForwardLine" 
                || UserTower.TowerSkill.AOEType == "ForwardSquare"
                || UserTower.TowerSkill.ImpactRadius > 0
            ) {
                SoundManager.PlayTowerSkillSound(UserTower);
                TowerSkillEffect towerSkillEffect = EffectManager.SpawnTowerSkill("Tower" + UserTower.TowerId + "Skill" + suffix, FirePoint, _facingRight, _facingBack);
                towerSkillEffect.Seek(_skillTarget, _skillTargetPosition, UserTower, _facingBack ? _towerRenderer.sortingOrder - 1 : _towerRenderer.sortingOrder + 1);
            }
            else if (_towerRenderer != null && _skillTarget != null && _skillTarget.CanTarget()) {
                SoundManager.PlayTowerSkillSound(UserTower);
                TowerSkillEffect towerSkillEffect = EffectManager.SpawnTowerSkill("Tower" + UserTower.TowerId + "Skill" + suffix, FirePoint, _facingRight, _facingBack);
                towerSkillEffect.Seek(_skillTarget, _skillTargetPosition, UserTower, _facingBack ? _towerRenderer.sortingOrder - 1 : _towerRenderer.sortingOrder + 1);
            }
        }
        #endregion

        /// <summary>
        /// Drops both targets so the next targeting pass chooses afresh.
        /// </summary>
        public void ClearTarget() {
            _attackTarget = null;
            _skillTarget = null;
        }

        /// <summary>
        /// Loops SkillAttack for the skill's Duration; Update counts it down and then calls
        /// StopTowerBuff.
        /// </summary>
        public void StartTowerBuff() {
            TowerAnimator.StopAnimation();
            TowerAnimator.PlayAnimation("SkillAttack", true);
            _skillDuration = UserTower.TowerSkill.Duration;
        }
        /// <summary>
        /// Returns to Idle only if the buff loop is still playing, so a freeze or stun pose set
        /// just before is kept.
        /// </summary>
        public void StopTowerBuff() {
            if (TowerAnimator.CurrentAnimation == "SkillAttack") {
                TowerAnimator.StopAnimation();
                TowerAnimator.PlayAnimation("Idle", true);
            } 
            _skillDuration = 0;
        }

        #region Tower Take Damage

        /// <summary>
        /// Ignores an empty slot and skills with no duration. Freeze and stun play their pose
        /// before StopTowerBuff, so ending the buff loop does not replace that pose with Idle;
        /// RefreshDebuff plays the recovery animations once the entries expire.
        /// </summary>
        public void TakeEnemySkill(EnemySkill enemySkill) {
            if (UserTower == null || enemySkill.Duration <= 0) return;

            switch (enemySkill.EnemySkillType) {
                case "FreezeTower":
                case "AOEFreezeTower":
                    TowerAnimator.PlayAnimation("FrozenStart");
                    TowerAnimator.AppendAnimation("FrozenLoop", true);
                    StopTowerBuff();
                    AddToDebuffList("Freeze", enemySkill.Duration, 0);
                    SoundManager.Play("sfx_freeze");
                    break;
                
                case "StunTower":
                case "AOEStunTower":
                case "AttackAndStunAdjacentTower":
                    TowerAnimator.PlayAnimation("Stunned", true);
                    StopTowerBuff();
                    AddToDebuffList("Stun", enemySkill.Duration, 0);
                    break;
                
                case "SlowTower":
                case "SlowAllTower":
                    // Slow is the only debuff with an amount, the fraction later taken off the
                    // tower's speed.
                    AddToDebuffList("Speed", enemySkill.Duration, enemySkill.Amount);
                    break;
            }
        }
        
        #endregion
    }
}
