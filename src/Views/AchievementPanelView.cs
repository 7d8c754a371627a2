/*
 * Lists the user's achievements and scrolls to the first one with a collectible reward. The first
 * Init builds one row for each achievement that has definition data. Later calls reuse the rows
 * and resubscribe them, since Close clears each row's subscriptions. Language refreshes cascade to
 * every row before the base panel refreshes.
 */
using VELTEVEX.Business;
using Melsatra;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class AchievementPanelView : BasePausePanelView
    {
        public LayoutGroup AchievementElementGrid;
        public GameObject AchievementElementPrefab;

        public List<AchievementElementView> List = new List<AchievementElementView>();

        private bool _inited = false;

        public void Init()
        {
            if (!_inited)
            {
                _inited = true;
                // Entries without Achievement data are dropped, so List can be shorter than the
                // user's achievement list.
                List = UserService.UserAchievementList.Where(x => x.Achievement != null)
                    .Select(x => CreateElementView(x)).ToList();
            }
            else
            {
                foreach (var element in List)
                {
                    element.Resubscribe();
                }
            }
            
            bool scrolledToElement = false;
            foreach (var element in List)
            {
                // Button visibility, set by each row's UpdateDisplay during Init or Resubscribe,
                // marks the first collectible reward in list order.
                if (element.RewardButton.gameObject.activeSelf)
                {
                    element.ScrollToPosition();
                    scrolledToElement = true;
                    break;
                }
            }

            if (!scrolledToElement)
            {
                // With nothing to collect, the list goes back to the top instead of keeping the
                // last scroll position.
                var content = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
            }

            RefreshLanguage();
		}
		
    	public AchievementElementView CreateElementView(UserAchievement userAchievement)
    	{			
			GameObject elementObject = Instantiate(AchievementElementPrefab);
			elementObject.transform.SetParent(AchievementElementGrid.transform);
            // Scale is reset after parenting so the row keeps unit scale under the grid's
            // transform.
            elementObject.transform.localScale = Vector3.one;
			var elementView = elementObject.GetComponent<AchievementElementView>();
			elementView.Init(userAchievement);
			return elementView;
    	}

        public override void Close()
        {
            foreach (var element in List)
            {
                element.ClearDisposables();
            }
            base.Close();
        }

        public override void RefreshLanguage()
        {
            foreach (var element in List)
            {
                element.RefreshLanguage();
            }
            base.RefreshLanguage();
        }
	}
}
