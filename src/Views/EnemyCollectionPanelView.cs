/*
 * Lists every user enemy in three grids and shows how many are unlocked. The first Init creates
 * one element view per enemy through CreateElementView. Later calls reuse those views and call
 * Resubscribe on each, because Close cleared their subscriptions. Each Init then recounts, writes
 * the totals, scrolls back to the top and refreshes language, which is passed on to every element.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class EnemyCollectionPanelView : BaseTogglePanelView
    {
		public Text UnlockText;

        public List<EnemyCollectionElementView> CommonEnemyList = new List<EnemyCollectionElementView>();
        public Text CommonUnlockText;
        public LayoutGroup CommonEnemyGrid;

        public List<EnemyCollectionElementView> HeroEnemyList = new List<EnemyCollectionElementView>();
        public Text HeroUnlockText;
        public LayoutGroup HeroEnemyGrid;

        public List<EnemyCollectionElementView> SpecialEnemyList = new List<EnemyCollectionElementView>();
        public Text SpecialUnlockText;
        public LayoutGroup SpecialEnemyGrid;

        public GameObject EnemyCollectionElementPrefab;

        /// <summary>
        /// Set on the first Init and never reset, so the lists are never rebuilt and enemies added
        /// to UserEnemyDict later get no view.
        /// </summary>
        bool _inited = false;

        #region Events

		public void Init()
		{
			if (!_inited)
			{
				_inited = true;
				// Small and Middle both go to the common grid, and an enemy of any type other than
				// Small, Middle, Hero or Special gets no view. Each list is sorted by Enemy.Order,
				// and creation order sets the child order in the grid.
				CommonEnemyList = UserService.UserEnemyDict.Values.Where(x => x.Enemy.EnemyType == "Small" || x.Enemy.EnemyType == "Middle").OrderBy(x => x.Enemy.Order).Select(x => CreateElementView(x, CommonEnemyGrid.transform)).ToList();
				HeroEnemyList = UserService.UserEnemyDict.Values.Where(x => x.Enemy.EnemyType == "Hero").OrderBy(x => x.Enemy.Order).Select(x => CreateElementView(x, HeroEnemyGrid.transform)).ToList();
				SpecialEnemyList = UserService.UserEnemyDict.Values.Where(x => x.Enemy.EnemyType == "Special").OrderBy(x => x.Enemy.Order).Select(x => CreateElementView(x, SpecialEnemyGrid.transform)).ToList();
			}
			else
			{
				foreach (var cev in CommonEnemyList)
				{
					cev.Resubscribe();
				}

				foreach (var cev in HeroEnemyList)
				{
					cev.Resubscribe();
				}

				foreach (var cev in SpecialEnemyList)
				{
					cev.Resubscribe();
				}
			}

			// Example: 3 of 10 common, 1 of 4 hero and 0 of 2 special unlocked gives UnlockText
			// with 4 and 16, and the section texts 3/10, 1/4 and 0/2.
			int commonUnlocked = CommonEnemyList.Count(x => x.UserEnemy.IsUnlocked);
			int heroUnlocked = HeroEnemyList.Count(x => x.UserEnemy.IsUnlocked);
			int specialUnlocked = SpecialEnemyList.Count(x => x.UserEnemy.IsUnlocked);
			int commonTotal = CommonEnemyList.Count;
			int heroTotal = HeroEnemyList.Count;
			int specialTotal = SpecialEnemyList.Count;

			UnlockText.text = string.Format(UserService.GetUIText("UnlockedText"), commonUnlocked + heroUnlocked + specialUnlocked, commonTotal + heroTotal + specialTotal);
			CommonUnlockText.text = string.Format("{0}/{1}", commonUnlocked, commonTotal);
			HeroUnlockText.text = string.Format("{0}/{1}", heroUnlocked, heroTotal);
			SpecialUnlockText.text = string.Format("{0}/{1}", specialUnlocked, specialTotal);

			// Takes the first VerticalLayoutGroup on this object or its children and sets its y to
			// 0, so the list reopens at the top.
			var rt = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0);

            RefreshLanguage();
        }

        public EnemyCollectionElementView CreateElementView(VELTEVEX.Business.UserEnemy userEnemy, Transform parent)
        {
            var go = GameObject.Instantiate(EnemyCollectionElementPrefab);
            go.transform.SetParent(parent);
            // SetParent keeps world scale by default, so the scale is reset to one after
            // parenting.
            go.transform.localScale = Vector3.one;
            var view = go.GetComponent<EnemyCollectionElementView>();
            view.Init(userEnemy);
            return view;
        }

        public override void Close()
        {
            // Drops each element's subscriptions before closing; the next Init restores them
            // through Resubscribe.
            foreach (var cev in CommonEnemyList)
            {
                cev.ClearDisposables();
            }

            foreach (var cev in HeroEnemyList)
            {
                cev.ClearDisposables();
            }

            foreach (var cev in SpecialEnemyList)
            {
                cev.ClearDisposables();
            }

			base.Close();
        }

        public override void RefreshLanguage()
        {
            foreach (var cev in CommonEnemyList)
			{
                cev.RefreshLanguage();
            }

            foreach (var cev in HeroEnemyList)
            {
                cev.RefreshLanguage();
            }

            foreach (var cev in SpecialEnemyList)
            {
                cev.RefreshLanguage();
            }

            base.RefreshLanguage();
        }

        #endregion
    }
}
