/*
 * Keeps the coin, gem and orb labels in sync with UserService.UserData. Init subscribes each
 * label's handler to its counter, then calls each handler once so the labels are filled before the
 * first change. Every handler formats its value with ShortenNumberText.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VELTEVEX.Views
{
    public class TopCurrencyView : BasePanelView
    {
        public Text CoinText;
        public Text GemText;
        public Text OrbText;
        /// <summary>
        /// Captured in Init and read by the handlers. If UserService.UserData is later replaced,
        /// the labels keep following this object until Init runs again.
        /// </summary>
        public Business.UserData UserData { get; set; }

        public void Init()
        {
            UserData = UserService.UserData;
            AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe<Business.UserData, long>(UserData, () => UserData.UserCoin, OnUserCoinChanged));
            AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe<Business.UserData, long>(UserData, () => UserData.UserGem, OnUserGemChanged));
            AddDisposable(Melsatra.PropertyWeakSubscription.Subscribe<Business.UserData, long>(UserData, () => UserData.UserOrb, OnUserOrbChanged));
            OnUserCoinChanged();
            OnUserGemChanged();
            OnUserOrbChanged();
        }

        public void OnUserCoinChanged()
        {
            CoinText.text = Converters.ShortenNumberText(UserData.UserCoin);
        }

        public void OnUserGemChanged()
        {
            GemText.text = Converters.ShortenNumberText(UserData.UserGem);
        }

        public void OnUserOrbChanged()
        {
            OrbText.text = Converters.ShortenNumberText(UserData.UserOrb);
        }
    }
}
