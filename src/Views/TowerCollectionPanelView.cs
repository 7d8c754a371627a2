/*
 * Builds the tower collection grid once, with one element per entry of UserService.UserTowerDict
 * sorted by rarity, and reuses those elements on later opens. Close drops each element's
 * subscriptions and Init restores them, so Close and Init stay paired. Each Init also recounts
 * owned towers (gacha level above zero) against all towers, sets the new-tower dot and scrolls the
 * list back to the top.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Menu tab listing every tower, owned or not, in rarity order, with the owned/total count.
    /// </summary>
    public class TowerCollectionPanelView : BaseTogglePanelView
    {
        public Text UnlockText;
        public LayoutGroup TowerCollectionElementGrid;
        public GameObject TowerCollectionElementPrefab;
        public GameObject GlowDot;

        public List<TowerCollectionElementView> List = new List<TowerCollectionElementView>();

        bool _inited = false;

        public void Init()
        {
            // Cells are built once; later opens rebind the subscriptions Close dropped.
            if (!_inited)
            {
                _inited = true;
                List = UserService.UserTowerDict.Values.OrderBy(x => CommonUIFunction.SortByRarity(x.Tower.Rarity)).Select(x => CreateElementView(x)).ToList();
            }
            else
            {
                foreach (var element in List)
                {
                    element.Resubscribe();
                }
            }

            // Owned means gacha level above zero; with 5 owned out of 20 listed, the
            // "UnlockedText" format gets 5 and 20.
            UnlockText.text = string.Format(UserService.GetUIText("UnlockedText"), List.Count(x => x.UserTower.GachaLevel > 0), List.Count);
            // The dot shows only for towers that are both owned and still marked new; unowned new
            // towers do not count.
            ToggleGlowDot(List.Any(x => x.UserTower.GachaLevel > 0 && x.UserTower.IsNew));

            // Setting the y of the first vertical layout's anchored position to zero scrolls the
            // list back to its top on every open.
            var rt = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0);

            RefreshLanguage();
        }

        public TowerCollectionElementView CreateElementView(VELTEVEX.Business.UserTower userTower)
        {
            var go = GameObject.Instantiate(TowerCollectionElementPrefab);
            go.transform.SetParent(TowerCollectionElementGrid.transform);
            go.transform.localScale = Vector3.one;
            var view = go.GetComponent<TowerCollectionElementView>();
            view.Init(userTower);
            return view;
        }

        /// <summary>
        /// The "new tower" dot; opening a tower's detail clears it.
        /// </summary>
        public void ToggleGlowDot(bool show)
        {
            GlowDot.SetActive(show);
        }

        public override void Close()
        {
            // Subscriptions are cleared here but the elements are kept, which is why later Init
            // calls resubscribe instead of rebuilding.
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
