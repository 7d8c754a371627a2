/*
 * Shows one server mail entry, with its title, its message and an icon for its first reward. The
 * collect button is forwarded to the mail panel, which removes the mail and pools this element.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melsatra;
using Melsatra.MailService;
using VELTEVEX.Business;

namespace VELTEVEX.Views {
	public class ServerMailElementView : BaseElementView {
        public Text MailMessageText;
        public Text MailTitleText;
        public Image MailCurrencyIcon;

        public MailInfo MailInfo { get; set; }

        public void Init(MailInfo mailInfo)
        {
            MailInfo = mailInfo;

            MailTitleText.text = MailInfo.Title;
            MailMessageText.text = MailInfo.Message;

            // With an empty reward list the icon is hidden, also when a pooled element is reused.
            if (MailInfo.RewardList.Count > 0)
            {
                // Only the first reward sets the icon: coin, gem and learning map to the coin, gem
                // and orb sprites, and any other type hides the icon.
                MailRewardInfo mailRewardInfo = MailInfo.RewardList[0];
                switch(mailRewardInfo.RewardType)
                {
                    case "coin":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_coin");
                        // SetNativeSize resizes the image to the pixel size of the sprite just
                        // assigned.
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    case "gem":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_gem");
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    case "learning":
                        MailCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite("icon_orb");
                        MailCurrencyIcon.SetNativeSize();
                        MailCurrencyIcon.gameObject.SetActive(true);
                        break;
                    default:
                        MailCurrencyIcon.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                MailCurrencyIcon.gameObject.SetActive(false);
            }

            UpdateScrollRect();
        }

        public void OnRewardButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The panel owns the server call and the element list, so this view passes itself
            // rather than its MailInfo.
            ViewManager.ServerMailPanelView.CollectMail(this);
        }
	}
}
