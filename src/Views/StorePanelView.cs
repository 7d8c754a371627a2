/*
 * Lists every non-bundle store product as a StoreElementView tile. The tiles are built on the
 * first Init and only resubscribed on later opens. The panel also owns IsPurchasing, which the
 * tiles and the bundle panel read to avoid overlapping IAP requests. Close releases every tile's
 * subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class StorePanelView : BaseTogglePanelView
    {
        public LayoutGroup StoreElementGrid;
        public GameObject StoreElementPrefab;

        /// <summary>
        /// Tiles in display order. The first Init replaces this list entirely.
        /// </summary>
        public List<StoreElementView> List = new List<StoreElementView>();

        public void Init()
        {
            // The first call builds the tiles. Later calls reuse them and only resubscribe,
            // because Close cleared their subscriptions.
            if(!_inited)
            {
                IsPurchasing = false;
                _inited = true;
                // Excludes bundles and sorts the rest by ascending Order.
                var storeProductList = UserService.StoreProductList.Where(x => x.ProductType != "Bundle").OrderBy(x => x.Order);
                // ToList runs the lazy Select once, so each tile is created exactly here.
                List = storeProductList.Select(x => CreateElementView(x)).ToList();
            }
            else
            {
                foreach(var element in List)
                {
                    element.Resubscribe();
                }
            }
            // Resets the scroll content to the top on every Init by zeroing its y position.
            var contentRectTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, 0);
            RefreshLanguage();
        }

        private bool _inited;
        public bool IsPurchasing { get; set; }

        public StoreElementView CreateElementView(Business.StoreProduct storeProduct)
        {
            var obj = Instantiate<GameObject>(StoreElementPrefab);
            // SetParent keeps the world position by default, which can alter local scale, so the
            // scale is reset to one on the next line.
            obj.transform.SetParent(StoreElementGrid.transform);
            obj.transform.localScale = Vector3.one;
            StoreElementView view = obj.GetComponent<StoreElementView>();
            view.Init(storeProduct);
            return view;
        }

        public override void Close()
        {
            foreach(var element in List)
            {
                element.ClearDisposables();
            }
            base.Close();
        }

        public override void RefreshLanguage()
        {
            foreach(var element in List)
            {
                element.RefreshLanguage();
            }
            base.RefreshLanguage();
        }
    }
}
