/*
 * List of map selection rows, one for each map that isn't a hard-mode map; each row looks up its
 * own hard variant. The rows are built on the first Init, and later Init calls make the existing
 * rows recompute their lock and clear state. Init also scrolls the list to the top and refreshes
 * the texts. Close clears the rows' disposables, and RefreshLanguage passes on to every row.
 */
using System.Collections.Generic;
using System.Linq;
using VELTEVEX.Business;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
  public class SelectMapPanelView : BasePanelView
  {
    public LayoutGroup SelectMapElementGrid;
    public GameObject SelectMapElementPrefab;
    private bool _inited = false;

    public List<SelectMapElementView> List = new List<SelectMapElementView>();

    public void Init() {
      if (!_inited) {
        _inited = true;
        // The grid order follows MapList order after the hard-mode maps are filtered out.
        List = UserService.MapList.Where(x => !x.IsHardMode).Select(x => CreateElementView(x)).ToList();
      } else {
        foreach(var element in List) {
          element.Resubscribe();
        }
      }
      // Sets the list's vertical layout back to y = 0 so that each opening starts at the top.
      var rectTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
      rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0);
      RefreshLanguage();
    }
    
    public SelectMapElementView CreateElementView(Map map)
    {
      var selectMapElement = GameObject.Instantiate(SelectMapElementPrefab);
      selectMapElement.transform.SetParent(SelectMapElementGrid.transform);
      selectMapElement.transform.localScale = Vector3.one;

      var selectMapElementView = selectMapElement.GetComponent<SelectMapElementView>();
      selectMapElementView.Init(map.MapId);
      return selectMapElementView;
    }

    public override void Close()
    {
      foreach (var element in List) {
        element.ClearDisposables();
      }

      base.Close();
    }

    public override void RefreshLanguage()
    {
      foreach (var element in List) {
        element.RefreshLanguage();
      }

      base.RefreshLanguage();
    }
  }
}
