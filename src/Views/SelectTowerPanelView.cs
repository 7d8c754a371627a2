/*
 * Fills a tower-picking panel with one element per owned tower, sorted by rarity, and assigns the
 * picked tower to a target slot. Init stores the slot first, because both creating and
 * re-initialising an element pass that slot's current tower to it. Existing element views are
 * matched by tower id and re-initialised rather than rebuilt. Sibling order is reset on every
 * opening so the grid follows the sort. Picking a tower assigns it, closes the panel, opens that
 * tower's info and moves the Wave1 or Wave3 tutorial from the assign step to the close-edit step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using Melsatra;
using VELTEVEX.Business;
using Melsatra.MailService;

namespace VELTEVEX.Views
{
    public class SelectTowerPanelView : BasePanelView
    {
        public LayoutGroup SelectTowerElementGrid;
        public GameObject SelectTowerElementPrefab;

        /// <summary>
        /// Element views built so far, kept across openings; Init looks entries up here by tower id
        /// and only adds to the list, never removing from it.
        /// </summary>
        public List<SelectTowerElementView> List = new List<SelectTowerElementView>();

        public UserTowerSlot TargetUserTowerSlot { get; set; }

        public void Init(UserTowerSlot targetUserTowerSlot)
        {
            TargetUserTowerSlot = targetUserTowerSlot;

            int index = 0;
            foreach (var userTower in UserService.UserTowerDict.Values.OrderBy(x => CommonUIFunction.SortByRarity(x.Tower.Rarity)))
            {

                var view = List.FirstOrDefault(x => x.UserTower.TowerId == userTower.TowerId);
                if(view == null)
                {
                    view = CreateElementView(userTower);
                    List.Add(view);
                }
                else
                {
                    view.Init(userTower, TargetUserTowerSlot.UserTower);
                }
                // Sibling index follows the loop counter, so a reused element moves to its sorted
                // position; e.g. the third tower in rarity order lands at index 2.
                view.transform.SetSiblingIndex(index);
                index++;
            }

            //scroll to top need to use this, not sure why
            RectTransform rectTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0);
            RefreshLanguage();
            // Only one tutorial advances per opening: if the Wave1 slot step is running it hands
            // over to Wave1AssignTower and the Wave3 branch is not checked.
            if(UserService.IsTutorialStarted("Wave1SelectTowerSlot"))
            {
                UserService.CheckFinishTutorial("Wave1SelectTowerSlot");
                UserService.CheckStartTutorial("Wave1AssignTower");
            }
            else if(UserService.IsTutorialStarted("Wave3SelectTowerSlot"))
            {
                UserService.CheckFinishTutorial("Wave3SelectTowerSlot");
                UserService.CheckStartTutorial("Wave3AssignTower");
            }

        }

        public SelectTowerElementView CreateElementView(UserTower userTower)
        {
            GameObject element = Instantiate(SelectTowerElementPrefab);
            // SetParent keeps the world transform, so the scale is set back to one afterwards to
            // undo any scaling picked up from the grid.
            element.transform.SetParent(SelectTowerElementGrid.transform);
            element.transform.localScale = Vector3.one;
            var view = element.GetComponent<SelectTowerElementView>();
            view.Init(userTower, TargetUserTowerSlot.UserTower);

            return view;
        }

        public override void Close ()
        {
            foreach (SelectTowerElementView view in List )
                view.ClearDisposables();

            base.Close ();
        }

        public void SelectUserTower(UserTower userTower)
        {
            UserService.AssignTower(userTower, TargetUserTowerSlot);

            Close();

            // First throws if no tower view holds this exact UserTower instance, so the tower list
            // must already contain a view for it.
            TowerView tower = ViewManager.TowerListView.TowerViewList.First(x => x.UserTower == userTower );

            tower.CheckOpenTowerInfo();

            if(UserService.IsTutorialStarted("Wave1AssignTower"))
            {
                UserService.CheckFinishTutorial("Wave1AssignTower");
                UserService.CheckStartTutorial("Wave1CloseEdit");
            }
            else if(UserService.IsTutorialStarted("Wave3AssignTower"))
            {
                UserService.CheckFinishTutorial("Wave3AssignTower");
                UserService.CheckStartTutorial("Wave3CloseEdit");
            }

            ViewManager.MainMenuView.UpdateEditModeText();
        }

        public override void RefreshLanguage()
        {
            foreach(var view in List)
            {
                view.RefreshLanguage();
            }
            base.RefreshLanguage();
        }
    }
}
