/*
 * Confirmation panel whose yes button plays a click sound and quits the application.
 */
using UnityEngine;

namespace VELTEVEX.Views
{
  public class QuitGamePanelView : BasePausePanelView
  {
    public void Init()
    {
      RefreshLanguage();
    }

    public void OnYesButtonClick()
    {
      SoundManager.PlayButtonGeneral();
      Application.Quit();
    }
  }
}
