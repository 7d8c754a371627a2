/*
 * Runs the bottom menu bar as a small state machine over four modes kept in _currentMenuType.
 * Every mode change goes through ToggleMenuContainer, which swaps the visible container, refreshes
 * the HUD, map camera, obstacle transparency and tower popovers, and then pauses or resumes the
 * game. The menu, edit and tower-setup handlers call it first and then move the tutorial forward
 * by finishing the step that is running and starting the next one. Init must run before any button
 * is used: it builds the skill buttons, ties the notice dots to currency changes and applies the
 * tutorial-based button visibility.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Melsatra;
using VELTEVEX.Business;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Bottom menu: switches between the HUD, Menu, Edit and TowerSetup modes, opens the four menu
    /// tabs and holds the player-skill buttons. Time runs only in HUD mode.
    /// </summary>
    public class MainMenuView : BaseUIView
    {
        public GameObject HUDContainer;
        public GameObject MenuContainer;
        public GameObject EditContainer;
        public GameObject TowerSetupContainer;
        public CanvasGroup MenuButton;
        public GameObject MenuNotice;
        public CanvasGroup EditButton;
        public GameObject EditNotice;
        public CanvasGroup CloseEditButton;
        public Text EditModeText;
        public CanvasGroup SkillButtonContainer;
        public LayoutGroup SkillButtonGrid;
        public GameObject SkillButtonPrefab;
        public List<SkillButtonView> SkillButtonList = new List<SkillButtonView>();

        /// <summary>
        /// Starts in HUD mode, so the UpdateContainer call in Init shows only the HUD container
        /// until a button changes the mode.
        /// </summary>
        private string _currentMenuType = MenuType.HUD;

        public string CurrentMenuType
        {
            get { return _currentMenuType; }
        }

        public void Init()
        {
            // One button per active skill, locked ones included, so an unlock can point at its button.
            SkillButtonList = UserService.UserPlayerSkillList.Where(x => x.PlayerSkill.PlayerSkillType == "Active").OrderBy(x => x.PlayerSkill.Order).Select(x => CreateSkillButton(x)).ToList();

            // Each of the three currency changes reruns UpdateNotice, so the edit and menu dots
            // follow the balances without polling.
            UserData userData = UserService.UserData;
            AddDisposable(PropertyWeakSubscription.Subscribe(userData, () => userData.UserCoin, UpdateNotice));
            AddDisposable(PropertyWeakSubscription.Subscribe(userData, () => userData.UserGem, UpdateNotice));
            AddDisposable(PropertyWeakSubscription.Subscribe(userData, () => userData.UserOrb, UpdateNotice));

            // Containers are set first, then the tutorial fades (which also refresh the notices),
            // then the texts, including every skill button's.
            UpdateContainer();
            OnTutorialUpdate();
            RefreshLanguage();
        }

        public SkillButtonView CreateSkillButton(UserPlayerSkill userPlayerSkill)
        {
            var go = GameObject.Instantiate(SkillButtonPrefab);
            // SetParent keeps the world transform by default, so the local scale is reset to one
            // to match the grid's own scale.
            go.transform.SetParent(SkillButtonGrid.transform);
            go.transform.localScale = Vector3.one;
            var view = go.GetComponent<SkillButtonView>();
            view.Init(userPlayerSkill);
            return view;
        }

        /// <summary>
        /// Shows the container of the given mode and pauses the game outside HUD mode. Leaving
        /// the menu hides the top currency bar and ends the UpgradeSkillCloseMenu step.
        /// </summary>
        public void ToggleMenuContainer(string menuType)
        {
            // The previous mode is kept so that entering and leaving Menu can be told apart: HUD
            // to Menu shows the currency bar, Menu to HUD or Edit hides it, and Edit to HUD leaves
            // it alone.
            string previousMenuType = _currentMenuType;
            _currentMenuType = menuType;
            UpdateContainer();

            // Edit and TowerSetup both count as editing: obstacles drop to half alpha and the
            // tower popovers show.
            bool editing = menuType == MenuType.Edit || menuType == MenuType.TowerSetup;
            ViewManager.HUDView.UpdateUIContainer();
            ViewManager.MapView.UpdateMapCamera();
            ViewManager.MapView.SetObstacleAlpha(editing ? 0.5f : 1f);
            ViewManager.TowerListView.ShowTowerPopover(editing);

            if (menuType == MenuType.Menu && previousMenuType != MenuType.Menu)
            {
                ViewManager.ToggleTopCurrencyView(true);
            }
            else if (menuType != MenuType.Menu && previousMenuType == MenuType.Menu)
            {
                ViewManager.ToggleTopCurrencyView(false);

                // Every tutorial hand-off here follows one pattern: the step advances only if it
                // was started, so leaving the menu outside the tutorial does nothing extra.
                if (UserService.IsTutorialStarted("UpgradeSkillCloseMenu"))
                {
                    UserService.CheckFinishTutorial("UpgradeSkillCloseMenu");
                    UserService.CheckStartTutorial("UpgradeSkillLikeBubble");
                }
            }

            // HUD only asks for a resume through CheckResumeGame; every other mode, TowerSetup
            // included, pauses directly.
            if (menuType == MenuType.HUD)
            {
                ViewManager.CheckResumeGame();
            }
            else
            {
                ViewManager.PauseGame();
            }

            UpdateNotice();
        }

        void UpdateContainer()
        {
            HUDContainer.SetActive(_currentMenuType == MenuType.HUD);
            MenuContainer.SetActive(_currentMenuType == MenuType.Menu);
            EditContainer.SetActive(_currentMenuType == MenuType.Edit);
            TowerSetupContainer.SetActive(_currentMenuType == MenuType.TowerSetup);
        }

        #region Menu

        public void OnOpenMenuButtonClick()
        {
            // While the action type is "WaveLose" the menu cannot open; the edit button has the
            // same guard.
            if (UserService.UserData.ActionType == "WaveLose")
            {
                return;
            }

            SoundManager.PlayButtonGeneral();
            // The menu opens on the skill tab, where the UpgradeSkill steps continue.
            ToggleMenuContainer(MenuType.Menu);
            // ToggleShow returns false when the skill tab is already open, and then Init is
            // skipped so the tab is not filled twice.
            if (ViewManager.ToggleShow(ViewManager.PlayerSkillPanelView))
            {
                ViewManager.PlayerSkillPanelView.Init();
            }

            if (UserService.IsTutorialStarted("UpgradeSkillOpenMenu"))
            {
                UserService.CheckFinishTutorial("UpgradeSkillOpenMenu");
                UserService.CheckStartTutorial("UpgradeSkillButton");
            }
        }

        public void OnCloseMenuButtonClick()
        {
            SoundManager.PlayButtonClose();
            ViewManager.ToggleClose(null);
            ToggleMenuContainer(MenuType.HUD);
        }

        public void OnTowerCollectionButtonClick()
        {
            if (OpenTogglePanel(ViewManager.TowerCollectionPanelView))
            {
                ViewManager.TowerCollectionPanelView.Init();
            }
        }

        public void OnPlayerSkillButtonClick()
        {
            if (OpenTogglePanel(ViewManager.PlayerSkillPanelView))
            {
                ViewManager.PlayerSkillPanelView.Init();
            }
        }

        public void OnEnemyCollectionButtonClick()
        {
            if (OpenTogglePanel(ViewManager.EnemyCollectionPanelView))
            {
                ViewManager.EnemyCollectionPanelView.Init();
            }
        }

        public void OnStoreButtonClick()
        {
            if (OpenTogglePanel(ViewManager.StorePanelView))
            {
                ViewManager.StorePanelView.Init();
            }
        }

        /// <summary>
        /// False when the tab is already open, so it is not filled again.
        /// </summary>
        bool OpenTogglePanel(BaseTogglePanelView panel)
        {
            SoundManager.PlayButtonGeneral();
            return ViewManager.ToggleShow(panel);
        }

        #endregion

        #region Edit

        public void OnOpenEditButtonClick()
        {
            if (UserService.UserData.ActionType == "WaveLose")
            {
                return;
            }

            SoundManager.PlayButtonGeneral();
            ToggleMenuContainer(MenuType.Edit);
            UpdateEditModeText();

            // The else-if chain advances at most one wave step per click, checking Wave1, then
            // Wave2, then Wave3.
            if (UserService.IsTutorialStarted("Wave1OpenEdit"))
            {
                UserService.CheckFinishTutorial("Wave1OpenEdit");
                UserService.CheckStartTutorial("Wave1SelectTowerSlot");
            }
            else if (UserService.IsTutorialStarted("Wave2OpenEdit"))
            {
                UserService.CheckFinishTutorial("Wave2OpenEdit");
                UserService.CheckStartTutorial("Wave2UpgradeButton");
            }
            else if (UserService.IsTutorialStarted("Wave3OpenEdit"))
            {
                UserService.CheckFinishTutorial("Wave3OpenEdit");
                UserService.CheckStartTutorial("Wave3SelectTowerSlot");
            }
        }

        public void OnCloseEditButtonClick()
        {
            SoundManager.PlayButtonClose();
            // The tower info panel and the range overlay are cleared before returning to HUD, in
            // the same order as OnStartWaveButtonClick.
            ViewManager.CloseTowerInfoPanel();
            ViewManager.MapView.HideTowerRange();
            ToggleMenuContainer(MenuType.HUD);

            if (UserService.IsTutorialStarted("Wave1CloseEdit"))
            {
                UserService.CheckFinishTutorial("Wave1CloseEdit");
                UserService.CheckStartTutorial("Wave1LikeBubble");
            }
            else if (UserService.IsTutorialStarted("Wave2CloseEdit"))
            {
                UserService.CheckFinishTutorial("Wave2CloseEdit");
                UserService.CheckStartTutorial("Wave2LikeBubble");
            }
            else if (UserService.IsTutorialStarted("Wave3CloseEdit"))
            {
                UserService.CheckFinishTutorial("Wave3CloseEdit");
                UserService.CheckStartTutorial("Wave3LikeBubble");
            }
        }

        /// <summary>
        /// Placed towers out of unlocked slots, e.g. "3/8".
        /// </summary>
        public void UpdateEditModeText()
        {
            EditModeText.text = string.Format("{0}/{1}", UserService.UserTowerSlotList.Count(x => x.UserTower != null), UserService.UserTowerSlotList.Count(x => x.Unlocked));
            UpdateNotice();
        }

        #endregion

        #region TowerSetup

        /// <summary>
        /// Entered after a retry, a time warp or a map change (action "TowerSetup"); the wave
        /// starts only from OnStartWaveButtonClick.
        /// </summary>
        public void EnterTowerSetupMode()
        {
            // TowerSetup is not HUD, so ToggleMenuContainer pauses the game until the start-wave
            // button switches back.
            ToggleMenuContainer(MenuType.TowerSetup);
            UpdateEditModeText();
        }

        public void OnStartWaveButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.CloseTowerInfoPanel();
            ViewManager.MapView.HideTowerRange();
            // The return to HUD (and its resume check) happens before the game action becomes
            // "WaveActive".
            ToggleMenuContainer(MenuType.HUD);
            UserService.UpdateGameAction("WaveActive");
        }

        #endregion

        public void UpdateNotice()
        {
            // The edit dot lights when any assigned tower can be upgraded or any tower can be
            // assigned; the menu dot lights when an unlocked skill can be upgraded.
            EditNotice.SetActive(UserService.CanUpgradeAssignedTower() || UserService.CanAssignUserTower());
            MenuNotice.SetActive(UserService.CanUpgradeUnlockedPlayerSkill());
        }

        /// <summary>
        /// Sibling of HUDView.OnTutorialUpdate: buttons appear once the tutorial reaches them.
        /// </summary>
        public void OnTutorialUpdate()
        {
            // Once "Wave3LikeBubble" is finished, the edit, close-edit and menu buttons stay
            // visible for good.
            bool tutorialFinished = UserService.IsTutorialFinished("Wave3LikeBubble");

            // Before that, each edit button shows only while one of its wave's matching open or
            // close steps has started.
            FadeButton(EditButton, tutorialFinished || UserService.IsTutorialStarted("Wave1OpenEdit") || UserService.IsTutorialStarted("Wave2OpenEdit") || UserService.IsTutorialStarted("Wave3OpenEdit"));
            FadeButton(CloseEditButton, tutorialFinished || UserService.IsTutorialStarted("Wave1CloseEdit") || UserService.IsTutorialStarted("Wave2CloseEdit") || UserService.IsTutorialStarted("Wave3CloseEdit"));
            FadeButton(MenuButton, tutorialFinished);
            // The skill buttons show from the start of "Wave2SkillButton" onward, whether or not
            // the rest of the tutorial is done.
            FadeButton(SkillButtonContainer, UserService.IsTutorialStarted("Wave2SkillButton") || UserService.IsTutorialFinished("Wave2SkillButton"));

            UpdateNotice();
        }

        void FadeButton(CanvasGroup button, bool show)
        {
            if (show)
            {
                // SetUpdate(true) runs the 0.2 s fade on unscaled time, so it still plays while a
                // non-HUD mode has paused the game; hiding is instant.
                button.DOFade(1, 0.2f).SetUpdate(true);
            }
            else
            {
                button.alpha = 0;
            }
        }

        public override void RefreshLanguage()
        {
            foreach (var skillButton in SkillButtonList)
            {
                skillButton.RefreshLanguage();
            }

            base.RefreshLanguage();
        }
    }
}
