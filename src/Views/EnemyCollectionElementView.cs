/*
 * Shows one enemy in the collection grid: Init sets the sprite, then Resubscribe sets the lock
 * state and the new marker. Resubscribe can be called again when the view is reused. Its IsNew
 * subscription is stored with AddDisposable, and the panel's Close calls ClearDisposables on each
 * element.
 */
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
    public class EnemyCollectionElementView : BaseElementView
    {
        public Button EnemyButton;
        public Image EnemyIcon;
        public Image LockedIcon;
        public GameObject NewIcon;

        public VELTEVEX.Business.UserEnemy UserEnemy { get; set; }

        public void Init(VELTEVEX.Business.UserEnemy userEnemy)
        {
            UpdateScrollRect();
            UserEnemy = userEnemy;

            EnemyIcon.sprite = ViewManager.GetEnemySprite(UserEnemy);
            EnemyIcon.SetNativeSize();
            Resubscribe();
        }

        public void Resubscribe()
        {
            // Lock state is read once here, not subscribed, so it only changes on the next
            // Resubscribe.
            EnemyButton.gameObject.SetActive(UserEnemy.IsUnlocked);
            LockedIcon.gameObject.SetActive(!UserEnemy.IsUnlocked);

            AddDisposable(PropertyWeakSubscription.Subscribe<VELTEVEX.Business.UserEnemy, bool>(UserEnemy, () => UserEnemy.IsNew, OnIsNewChanged));
            // Runs once by hand so the marker matches the current value before any change arrives.
            OnIsNewChanged();
        }

        public void OnIsNewChanged()
        {
            NewIcon.SetActive(UserEnemy.IsNew);
        }

        #region Events

        public void OnEnemyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.EnemyDetailPanelView.Show();
            ViewManager.EnemyDetailPanelView.Init(UserEnemy);
        }

        #endregion
    }
}
