using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VELTEVEX.Views;

namespace VELTEVEX.Managers
{
    /// <summary>
    /// Spawns pooled UI objects on the UI canvas (this object's children): the popovers that follow
    /// towers, the player and enemies, damage numbers, and orbs and gems that fly to the currency bar
    /// before their callback credits them.
    /// </summary>
    public class PopoverManager : MonoBehaviour
    {
        const float FlyDuration = 0.8f;

        public GameObject TowerPopoverPrefab;
        public GameObject PlayerPopoverPrefab;
        public GameObject EnemyPopoverPrefab;
        public GameObject DamageTextPrefab;
        public GameObject OrbEffectPrefab;
        public GameObject GemEffectPrefab;
        public GameObject TowerLevelUpEffectPrefab;

        readonly GameObjectPool _pool = new GameObjectPool();
        Camera _UICamera;
        ViewManager _ViewManager;

        Camera UICamera
        {
            get
            {
                if (_UICamera == null)
                {
                    _UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
                }
                return _UICamera;
            }
        }

        ViewManager ViewManager
        {
            get
            {
                if (_ViewManager == null) _ViewManager = Melsatra.SC.Resolve<ViewManager>();
                return _ViewManager;
            }
        }

        public TowerPopover SpawnTowerPopover()
        {
            return Spawn(TowerPopoverPrefab, transform).GetComponent<TowerPopover>();
        }

        public PlayerPopover SpawnPlayerPopover()
        {
            return Spawn(PlayerPopoverPrefab, transform).GetComponent<PlayerPopover>();
        }

        public EnemyPopover SpawnEnemyPopover()
        {
            return Spawn(EnemyPopoverPrefab, transform).GetComponent<EnemyPopover>();
        }

        public void Despawn(GameObject popover)
        {
            _pool.Despawn(popover, transform);
        }

        /// <summary>
        /// Damage number over an enemy: 0 shows a blocked hit, a critical one is drawn larger. It
        /// rises on game time and is despawned at the end.
        /// </summary>
        public void DamageEffect(Vector3 worldPosition, Vector3 offset, int damage, bool isCritical = false)
        {
            FloatingText(damage.ToString(), ToUIPosition(worldPosition) + offset, transform, isCritical ? 1.5f : 1f);
        }

        public void EarnOrbEffect(Vector3 worldPosition, Action onArrive)
        {
            var orb = Spawn(OrbEffectPrefab, transform);
            orb.transform.position = ToUIPosition(worldPosition);
            FlyTo(orb, ViewManager.TopCurrencyView.OrbText.transform.position, 0f, onArrive);
        }

        public void EarnGemEffect(Vector3 worldPosition, float delay, Action onArrive)
        {
            var gem = Spawn(GemEffectPrefab, transform);
            gem.transform.position = ToUIPosition(worldPosition);
            FlyTo(gem, ViewManager.TopCurrencyView.GemText.transform.position, delay, onArrive);
        }

        /// <summary>
        /// Visual only (the caller credits the gems): "+amount" rises at uiPosition and a gem flies
        /// from there to the gem counter.
        /// </summary>
        public void UIEarnGemEffect(Vector3 uiPosition, int amount, Transform parent)
        {
            FloatingText("+" + amount, uiPosition, parent, 1f);
            var gem = Spawn(GemEffectPrefab, parent);
            gem.transform.position = uiPosition;
            FlyTo(gem, ViewManager.TopCurrencyView.GemText.transform.position, 0f, null);
        }

        public void SpawnTowerLevelUpEffect(Transform popoverTransform)
        {
            var effect = Spawn(TowerLevelUpEffectPrefab, popoverTransform);
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one * 0.5f;
            effect.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() => Despawn(effect));
        }

        GameObject Spawn(GameObject prefab, Transform parent)
        {
            var instance = _pool.Take(prefab, parent);
            instance.SetActive(true);
            return instance;
        }

        void FloatingText(string text, Vector3 uiPosition, Transform parent, float scale)
        {
            var floatingText = Spawn(DamageTextPrefab, parent);
            floatingText.transform.position = uiPosition;
            floatingText.transform.localScale = Vector3.one * scale;
            floatingText.transform.GetComponentInChildren<Text>().text = text;
            floatingText.transform.DOLocalMoveY(floatingText.transform.localPosition.y + 40f, 0.6f).SetEase(Ease.OutQuad).OnComplete(() => Despawn(floatingText));
        }

        /// <summary>
        /// Unscaled, so the credit arrives even while the game is paused.
        /// </summary>
        void FlyTo(GameObject icon, Vector3 target, float delay, Action onArrive)
        {
            icon.transform.localScale = Vector3.one;
            icon.transform.DOMoveX(target.x, FlyDuration).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(true);
            icon.transform.DOMoveY(target.y, FlyDuration).SetDelay(delay).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
            {
                Despawn(icon);
                if (onArrive != null) onArrive();
            });
        }

        /// <summary>
        /// Same mapping as EnemyPopover: main-camera viewport point to the UI camera's world point.
        /// </summary>
        Vector3 ToUIPosition(Vector3 worldPosition)
        {
            return UICamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(worldPosition));
        }
    }
}
