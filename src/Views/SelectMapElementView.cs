/*
 * One row of the map selection list, covering a base map with its normal and hard variants. It
 * shows the boss icon and name, a clear marker for each variant that has been completed, and for
 * each variant either a play button or a locked overlay. Init looks up both maps from the base id
 * and calls Resubscribe. Resubscribe recomputes the markers, buttons and overlays from completion
 * counts, and the panel calls it again on later openings. A button click closes the panels that
 * may be open, switches to the chosen map and enters tower setup mode.
 */
using VELTEVEX.Business;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
  public class SelectMapElementView : BaseElementView
  {
    public UserMap NormalMap;
    public UserMap HardMap;

    public Image BossEnemyIcon;
    public Text BossEnemyText;
    public Button NormalMapButton;
    public Text NormalMapClearText;
    public GameObject NormalMapLockedContainer;
    public Button HardMapButton;
    public Text HardMapClearText;
    public GameObject HardMapLockedContainer;

    public void Init(int baseMapId)
    {
      UpdateScrollRect();
      NormalMap = UserService.GetUserMap(baseMapId);
      HardMap = UserService.GetHardModeUserMap(baseMapId);
      // The sprite name is built from the boss id, for example "enemy_" + 7 gives "enemy_7".
      BossEnemyIcon.sprite = ViewManager.CharacterAtlas.GetSprite("enemy_" + NormalMap.Map.BossEnemyId.ToString());
      BossEnemyIcon.SetNativeSize();
      BossEnemyText.text = UserService.GetEnemyText("Name", NormalMap.Map.BossEnemyId);

      Resubscribe();
    }

    public void Resubscribe()
    {
      NormalMapClearText.gameObject.SetActive(NormalMap.CompleteCount > 0);
      HardMapClearText.gameObject.SetActive(HardMap.CompleteCount > 0);
      // A variant is playable when it has no unlock requirement (UnlockMapId 0) or the map it
      // names has been completed at least once. For example, a hard map with UnlockMapId 3 unlocks
      // after map 3 is cleared once.
      NormalMapButton.gameObject.SetActive(NormalMap.Map.UnlockMapId == 0 || UserService.GetUserMap(NormalMap.Map.UnlockMapId).CompleteCount > 0);
      HardMapButton.gameObject.SetActive(HardMap.Map.UnlockMapId == 0 || UserService.GetUserMap(HardMap.Map.UnlockMapId).CompleteCount > 0);
      // Each locked overlay is the opposite of its button's visibility, so exactly one of the two
      // shows for each variant.
      NormalMapLockedContainer.gameObject.SetActive(!NormalMapButton.gameObject.activeSelf);
      HardMapLockedContainer.gameObject.SetActive(!HardMapButton.gameObject.activeSelf);
    }

    public void OnNormalMapButtonClick()
    {
      SoundManager.PlayButtonGeneral();
      SelectMap(NormalMap.MapId);
    }

    public void OnHardMapButtonClick()
    {
      SoundManager.PlayButtonGeneral();
      SelectMap(HardMap.MapId);
    }

    /// <summary>
    /// The result, time-warp and map selection panels are closed before the map is selected. After
    /// the selection, obstacles, music, the blackout overlay and the map image are set up for the
    /// new map.
    /// </summary>
    public void SelectMap(int mapId)
    {
      ViewManager.FinishMapPanelView.Close();
      ViewManager.LoseWavePanelView.Close();
      ViewManager.TimeWarpPanelView.Close();
      ViewManager.SelectMapPanelView.Close();
      UserService.SelectMap(mapId);
      ViewManager.MapView.RestoreAllObstacleView(false, false);
      SoundManager.PlayMusic("background_music");
      ViewManager.TransitionOverlayView.ShowBlackOutOverlay();
      ViewManager.MapView.UpdateMapImage();
      ViewManager.MainMenuView.EnterTowerSetupMode();
    }

    public override void RefreshLanguage() {
      base.RefreshLanguage();
    }
  }
}
