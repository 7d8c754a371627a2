/*
 * Lists mails fetched from a server service in a scrolling grid and lets the player collect each
 * one. Element views come from a small pool: GetCacheElement dequeues a parked view or
 * instantiates the prefab, and CacheElement parks a view under CacheElementObject for reuse. Init
 * appends one view per fetched mail, and Close parks every listed view and clears List, so each
 * opening starts from an empty list. Collecting asks the mail service to remove the mail. On a
 * non-null reply it shows the first reward, pools the view and updates the count label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using Melsatra;
using VELTEVEX.Business;
using VELTEVEX.Services;
using Melsatra.MailService;

namespace VELTEVEX.Views
{
    public class ServerMailPanelView : BasePanelView
    {
        /// <summary>
        /// Only feeds the count label's denominator in this class; nothing here caps how many mails
        /// are added.
        /// </summary>
        public const int MAX_MAIL_COUNT = 30;
        /// <summary>
        /// Resolved from the service container on first use and cached afterwards.
        /// </summary>
        ServerMailService _ServerMailService;
        public ServerMailService ServerMailService
        {
            get
            {
                if(_ServerMailService == null)
                {
                    _ServerMailService = SC.Resolve<ServerMailService>();
                }
                return _ServerMailService;
            }
        }
        public Text MailCountText;
        public LayoutGroup ServerMailElementGrid;
        public GameObject ServerMailElementPrefab;

        public List<ServerMailElementView> List = new List<ServerMailElementView>();

        public RectTransform CacheElementObject;
        public Queue<ServerMailElementView> CacheQueue = new Queue<ServerMailElementView>();

        public void Init()
        {
            ViewManager.ShowLoadingText(true);
            // The list arrives through this callback, so views are added and the loading text
            // cleared only inside it; the lines after this call do not wait for it.
            ServerMailService.GetMailList(mailInfoList => {
                for (int i = 0; i < mailInfoList.Count; i++)
                {
                    ServerMailElementView view = GetCacheElement();
                    view.transform.SetParent(ServerMailElementGrid.transform);
                    view.transform.localScale = Vector3.one;
                    view.Init(mailInfoList[i]);
                    List.Add(view);
                }

                UpdateMailCount();
                ViewManager.ShowLoadingText(false);
                RefreshLanguage();

            }, false);
            //scroll to top need to use this, not sure why
            RectTransform rectTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0);
            RefreshLanguage();
        }

        void UpdateMailCount()
        {
            // Shows the listed count against the fixed maximum, e.g. 12 listed views give "12 /
            // 30".
            MailCountText.text = string.Format("{0} / {1}", List.Count, MAX_MAIL_COUNT);
        }

        void CacheElement(ServerMailElementView view)
        {
            view.transform.SetParent(CacheElementObject.transform);
            CacheQueue.Enqueue(view);
        }

        ServerMailElementView GetCacheElement()
        {
            if (CacheQueue.Count > 0)
            {
                var mailElementView = CacheQueue.Dequeue();
                // Detaching from the cache parent leaves the caller free to place the view in the
                // grid.
                mailElementView.transform.SetParent(null);
                return mailElementView;
            }
            else
            {
                GameObject element = Instantiate(ServerMailElementPrefab);
                element.transform.localScale = Vector3.one;
                return element.GetComponent<ServerMailElementView>();
            }
        }

        public void CollectMail(ServerMailElementView view)
        {
            ViewManager.ShowLoadingText(true);
            MailService.Instance.RemoveMail(view.MailInfo.MailId, mailInfo =>{
                // A null reply leaves the view and the count unchanged and only logs; the loading
                // text is hidden either way.
                if(mailInfo != null)
                {
                    MailRewardInfo mailRewardInfo = null;
                    if (mailInfo.RewardList.Count > 0)
                    {
                        mailRewardInfo = mailInfo.RewardList[0];
                        CollectMailReward(mailRewardInfo);
                    }
                    // The reward shown comes from the first entry of the returned mail, not from
                    // the MailInfo held by the view; the view is then parked and dropped from
                    // List.
                    CacheElement(view);
                    List.Remove(view);
                    UpdateMailCount();
                }
                else
                {
                    Debug.Log("mail info is null maybe server problem");
                }
                ViewManager.ShowLoadingText(false);
            });
        }

        void CollectMailReward(MailRewardInfo mailRewardInfo)
        {
            if (mailRewardInfo == null) return;

            switch (mailRewardInfo.RewardType)
            {
                case "coin":
                    ViewManager.EarnPanelView.Show();
                    ViewManager.EarnPanelView.Init("Coin", mailRewardInfo.RewardValue);
                    break;

                case "learning":
                    ViewManager.EarnPanelView.Show();
                    ViewManager.EarnPanelView.Init("Orb", mailRewardInfo.RewardValue);
                    break;

                case "gem":
                    ViewManager.EarnPanelView.Show();
                    ViewManager.EarnPanelView.Init("Gem", mailRewardInfo.RewardValue);
                    break;

                // gem_no_ads is shown under the same Gem label as gem; unknown reward types show
                // nothing.
                case "gem_no_ads":
                    ViewManager.EarnPanelView.Show();
                    ViewManager.EarnPanelView.Init("Gem", mailRewardInfo.RewardValue);
                    break;
            }
        }

        public override void Close ()
        {
            // Every listed view goes back to the pool before List is cleared, so the next Init's
            // count starts at zero.
            for (int i = 0; i < List.Count; i++)
                CacheElement(List[i]);

            List.Clear();

            base.Close ();
        }

        public override void RefreshLanguage()
        {
            foreach(var view in List)
            {
                view.RefreshLanguage();
            }
            base.RefreshLanguage();
        }
    }
}
