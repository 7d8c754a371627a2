using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Tower summon panel with three draws: common for orbs, rare for three times the orbs and epic
    /// for gems. A draw the player cannot pay for opens the currency store instead.
    /// </summary>
    public class TowerGachaPanelView : BasePausePanelView
    {
        public GameObject GachaButtonContainer;
        public Text OrbGachaCostText;
        public Text OrbGachaRareCostText;
        public Text GemGachaEpicCostText;

        public void Init()
        {
            OrbGachaCostText.text = Converters.ShortenNumberText(GachaOrb);
            OrbGachaRareCostText.text = Converters.ShortenNumberText(GachaOrb * 3);
            GemGachaEpicCostText.text = Converters.ShortenNumberText(GachaGem);
            OnGachaAnimation(false);
            RefreshLanguage();
        }

        long GachaOrb
        {
            get { return (long)UserService.GetGeneralConfig("GachaOrb"); }
        }

        long GachaGem
        {
            get { return (long)UserService.GetGeneralConfig("GachaGem"); }
        }

        /// <summary>
        /// The draw buttons are hidden while EarnTowerOverlayView reveals a draw.
        /// </summary>
        public void OnGachaAnimation(bool animating)
        {
            GachaButtonContainer.SetActive(!animating);
        }

        public void OnOrbGachaButtonClick()
        {
            Gacha("OrbGacha", "Orb", GachaOrb);
        }

        public void OnOrbGachaRareButtonClick()
        {
            Gacha("OrbGachaRare", "Orb", GachaOrb * 3);
        }

        public void OnGemGachaEpicButtonClick()
        {
            Gacha("GemGachaEpic", "Gem", GachaGem);
        }

        /// <summary>
        /// A draw ends the Wave1OrbButton / Wave3OrbButton step; the overlay's confirm then starts
        /// the matching OpenEdit step and closes this panel.
        /// </summary>
        void Gacha(string gachaType, string currencyType, long cost)
        {
            SoundManager.PlayButtonGeneral();

            if (ViewManager.GachaTowerPiece(gachaType))
            {
                if (UserService.IsTutorialStarted("Wave1OrbButton"))
                {
                    UserService.CheckFinishTutorial("Wave1OrbButton");
                }
                else if (UserService.IsTutorialStarted("Wave3OrbButton"))
                {
                    UserService.CheckFinishTutorial("Wave3OrbButton");
                }
            }
            else
            {
                ViewManager.CurrencyStorePanelView.Show();
                ViewManager.CurrencyStorePanelView.Init(currencyType, cost);
            }
        }
    }
}
