/*
 * Owns the tower views placed on the map's tower slots and forwards bulk actions to each of them.
 * UpdateTowerViewList builds one view per UserService tower slot, optionally destroying the
 * existing views and removing all towers first. It then refreshes buffs and resubscribes to coin
 * changes. Coin changes update the upgrade buttons only while the view manager is in edit mode.
 */
using System.Collections.Generic;
using VELTEVEX.Business;
using Melsatra;
using UnityEngine;

namespace VELTEVEX.Views
{
    public class TowerListView : BaseView
    {
        public GameObject TowerViewPrefab;
        public List<TowerView> TowerViewList = new List<TowerView>();

        public void Init()
        {
            UpdateTowerViewList(false);
        }

        public void UpdateTowerViewList(bool clearTower)
        {
            if (clearTower)
            {
                // With clearTower false, the existing views are kept and the new ones are appended
                // to the list.
                foreach (var towerView in TowerViewList)
                {
                    GameObject.Destroy(towerView.gameObject);
                }

                TowerViewList.Clear();
                UserService.RemoveAllTower();
            }

            var i = 0;
            foreach (var userTowerSlot in UserService.UserTowerSlotList)
            {
                // The i-th user slot is placed on the map's i-th slot transform, so the map needs
                // at least as many slots as the user data has.
                CreateTowerView(userTowerSlot, ViewManager.MapView.TowerSlotList[i]);
                i++;
            }

            foreach (var towerView in TowerViewList)
            {
                // Each tower updates its own buff state first, and RefreshTowerBuff runs only
                // after every view in the list exists.
                towerView.UpdateBuffTower();
            }

            RefreshTowerBuff();
            Resubscribe();
        }

        public void Resubscribe()
        {
            ClearDisposables();
            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserData, () => UserService.UserData.UserCoin, OnUserCoinChanged));
            // Called once directly, so the buttons reflect the current coins without waiting for a
            // change.
            OnUserCoinChanged();
        }

        public void OnUserCoinChanged()
        {
            if (ViewManager.IsEditMode)
            {
                foreach (var towerView in TowerViewList)
                {
                    towerView.UpdateUpgradeButton();
                }
            }
        }

        public TowerView CreateTowerView(UserTowerSlot userTowerSlot, Transform parent)
        {
            var towerObject = GameObject.Instantiate(TowerViewPrefab);
            // Zero local position and unit scale place the tower exactly on its slot transform.
            towerObject.transform.SetParent(parent);
            towerObject.transform.localPosition = Vector3.zero;
            towerObject.transform.localScale = Vector3.one;
            var towerView = towerObject.GetComponent<TowerView>();
            towerView.Init(userTowerSlot);
            TowerViewList.Add(towerView);
            return towerView;
        }

        public void ShowTowerPopover(bool show)
        {
            foreach (var towerView in TowerViewList)
            {
                towerView.ShowTowerPopover(show);
            }
        }

        public void UpdateBuffFrame(UserTower buffTower)
        {
            foreach (var tower in TowerViewList)
            {
                tower.UpdateBuffFrame(buffTower);
            }
        }

        public void TowerClearTargetAndDebuff()
        {
            foreach (var towerView in TowerViewList)
            {
                towerView.ClearTarget();
                towerView.ClearDebuff();
            }
        }

        public void TakeEnemySkillAllTower(EnemySkill enemySkill)
        {
            foreach (var towerView in TowerViewList)
            {
                // Slots without a placed tower are skipped.
                if (towerView.UserTower != null)
                {
                    towerView.TakeEnemySkill(enemySkill);
                }
            }
        }

        public void RefreshTowerBuff()
        {
            foreach (var towerView in TowerViewList)
            {
                towerView.RefreshTowerBuff();
            }
        }
    }
}
