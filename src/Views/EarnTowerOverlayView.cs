/*
 * Plays a reveal sequence over the tower gacha panel for each result in a list, then shows a
 * confirm button that closes the overlay. Init dims the screen, hides every animated element and
 * starts GlowAnimation. GlowAnimation walks the results in order and, for each one, waits for
 * either the new-tower sequence or the piece-count sequence, chosen by IsNewTower. Both sequences
 * read the current result and tower from fields that GlowAnimation sets just before each step, so
 * they depend on that order. Every tween uses SetUpdate(true) and every wait is
 * WaitForSecondsRealtime, so the sequence runs on unscaled time and keeps going when
 * Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using VELTEVEX.Services;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using VELTEVEX.Business;

namespace VELTEVEX.Views
{
    public class EarnTowerOverlayView : BasePanelView
    {
        #region Variables
        /// <summary>
        /// Results passed to Init, consumed in list order by GlowAnimation.
        /// </summary>
        List<GachaInfo> _gachaInfoList;
        /// <summary>
        /// Current result and its tower, reassigned at the start of each loop step and read by the
        /// sequence coroutines and by their tween callbacks.
        /// </summary>
        GachaInfo _currentGachaInfo;
        UserTower _currentUserTower;

        #region UI
        public List<Image> MarkList;
        public Image Swirl;
        public UnscaledTimeParticleSystem ExplosionEffect;
        public UnscaledTimeParticleSystem LegendaryExplosionEffect;
        public UnscaledTimeParticleSystem RiseDotEffect;

        public CanvasGroup TowerContainer;
        public Image RarityBackground;
        public Image RotateBg;
        public Image TowerIcon;
        public Image TowerRarityFrame;

        public CanvasGroup NewPieceContainer;
        public Image NewPieceSprite;
        public Image NewPieceRarityFrame;

        public CanvasGroup TargetPieceContainer;
        public Image TargetPieceRarityBackground;
        public Image TargetPieceTowerIcon;
        public Image TargetPieceGlow;

        public CanvasGroup BannerContainer;
        public Image TowerRarityBanner;
        public Text BannerText;
        public Text TowerNameText;

        public Image GachaLevelBanner;
        public GameObject StarContainer;
        public Text GachaLevelText;
        public Image TowerPieceIcon;
        public Image GachaLevelProgress;
        public List<Image> GachaLevelStarList;

        public CanvasGroup GachaLevelUpContainer;
        public Text GachaLevelUpText;

        public CanvasGroup RewardCurrencyContainer;
        public Image RewardCurrencyIcon;
        public Text RewardCurrencyText;

        public Image BlackOverlay;
        public Image WhiteOverlay;
        public CanvasGroup ConfirmButton;
        #endregion

        #region Animation Values
        static Dictionary<string, int> _firstRarityAnimationValues;
        static Dictionary<string, int> _secondRarityAnimationValues;
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Entry point for the overlay. Music stops here and resumes only in OnConfirmButtonClick.
        /// The black overlay starts fully transparent and fades to half opacity over 0.4s. The
        /// confirm button is hidden so it cannot be pressed before the whole sequence ends.
        /// </summary>
        public void Init(List<GachaInfo> gachaInfoList)
        {
            SoundManager.StopMusic();
            BlackOverlay.color = new Color(0f, 0f, 0f, 0f);
            BlackOverlay.DOFade(0.5f, 0.4f).SetEase(Ease.OutQuad).SetUpdate(true);
            ConfirmButton.gameObject.SetActive(false);
            ViewManager.TowerGachaPanelView.OnGachaAnimation(true);

            // The list must be stored before the coroutine starts, because GlowAnimation iterates
            // it. An empty list skips every reveal and goes straight to showing the confirm
            // button.
            _gachaInfoList = gachaInfoList;
            ResetAnimationObject();
            StartCoroutine(GlowAnimation());
            // By this point GlowAnimation has already run up to its first wait, because
            // StartCoroutine executes a coroutine synchronously until its first yield, so the
            // first tower's name text is already assigned.
            RefreshLanguage();
        }
        #endregion

        #region Helper
        /// <summary>
        /// Zeroes the alpha of the marks, the swirl and every container so nothing from the
        /// previous result stays visible. Positions and scales are not reset here; each sequence
        /// sets its own starting transform before it tweens.
        /// </summary>
        void ResetAnimationObject()
        {
            foreach (var mark in MarkList)
            {
                mark.color = new Color(1f, 1f, 1f, 0f);
            }

            Swirl.color = new Color(1f, 1f, 1f, 0f);
            Swirl.gameObject.SetActive(false);

            TowerContainer.alpha = 0f;
            TargetPieceContainer.alpha = 0f;
            NewPieceContainer.alpha = 0f;
            BannerContainer.alpha = 0f;
            RewardCurrencyContainer.alpha = 0f;
            GachaLevelUpContainer.alpha = 0f;
        }

        /// <summary>
        /// Runs one reveal per result. Each nested coroutine is awaited through yield return, so
        /// Unity finishes it before the 0.3s gap and the next reset. After the last result, the
        /// overlay fades out, the gacha panel is told the animation is over, and the confirm button
        /// slides from y -400 to -455 while fading in over 0.4s.
        /// </summary>
        IEnumerator GlowAnimation()
        {
            foreach (var gachaInfo in _gachaInfoList)
            {
                ResetAnimationObject();
                _currentGachaInfo = gachaInfo;
                _currentUserTower = gachaInfo.UserTower;
                // Both the tower icon and the target piece icon get the same tower sprite, so the
                // piece and the full tower show the same image during the hand-off.
                TargetPieceTowerIcon.sprite = TowerIcon.sprite = ViewManager.GetTowerSprite(_currentUserTower);
                TowerNameText.text = UserService.GetTowerText("Name", _currentUserTower.TowerId);
                Swirl.gameObject.SetActive(true);
                yield return new WaitForSecondsRealtime(0.2f);

                if (_currentGachaInfo.IsNewTower)
                {
                    yield return UnlockNewTowerAnimation();
                }
                else
                {
                    yield return TowerPieceCountAnimation();
                }
                yield return new WaitForSecondsRealtime(0.3f);
            }

            BlackOverlay.DOFade(0f, 0.2f).SetUpdate(true);
            Swirl.gameObject.SetActive(false);
            ViewManager.TowerGachaPanelView.OnGachaAnimation(false);

            // Show Confirm button
            ConfirmButton.gameObject.SetActive(true);
            // OnConfirmButtonClick ignores taps until this alpha reaches 0.8, so the fade-in also
            // acts as a short input delay.
            ConfirmButton.alpha = 0f;
            ConfirmButton.transform.localPosition = new Vector3(0f, -400f, 0f);
            ConfirmButton.transform.DOLocalMoveY(-455f, 0.4f).SetEase(Ease.OutQuad).SetUpdate(true);
            ConfirmButton.DOFade(1f, 0.4f).SetUpdate(true);

            HomeView.IsPanelShown = true;
        }

        /// <summary>
        /// Colours the background and picks the banner sprite by the lowercased rarity, for example
        /// "Legendary" gives banner_tower_legendary_large. Calling SetAsLastSibling on RotateBg and
        /// then TowerIcon puts the icon last, so UGUI draws it above the rotating background. The
        /// gacha level banner is hidden because a newly unlocked tower shows no level progress.
        /// </summary>
        IEnumerator UnlockNewTowerAnimation()
        {
            RarityBackground.color = ViewManager.GetRarityColor(_currentUserTower.Tower.Rarity);
            TowerRarityBanner.sprite = ViewManager.UIAtlas.GetSprite($"banner_tower_{_currentUserTower.Tower.Rarity.ToLower()}_large");
            RotateBg.GetComponent<RectTransform>().SetAsLastSibling();
            TowerIcon.GetComponent<RectTransform>().SetAsLastSibling();
            GachaLevelBanner.gameObject.SetActive(false);

            // Show New Piece container
            NewPieceContainer.alpha = 1f;
            // The piece pops from 0.1 to full scale in 0.2s while a white flash fades from opaque
            // to clear over 1s.
            NewPieceContainer.transform.localScale = Vector3.one * 0.1f;
            NewPieceContainer.transform.DOScale(1f, 0.2f).SetUpdate(true);
            NewPieceRarityFrame.gameObject.SetActive(true);

            BlackOverlay.DOFade(0.3f, 0.2f).SetUpdate(true);
            WhiteOverlay.gameObject.SetActive(true);
            WhiteOverlay.color = new Color(1f, 1f, 1f, 1f);
            WhiteOverlay.DOFade(0f, 1f).SetEase(Ease.OutQuad).SetUpdate(true);

            yield return new WaitForSecondsRealtime(1f);


            // Set unlock tower animation
            NewPieceContainer.transform.DOScaleX(0.1f, 0.1f).SetEase(Ease.OutQuad).SetUpdate(true);
            NewPieceContainer.DOFade(0f, 0.1f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.08f);

            // The rotating background is made transparent before the tower appears. The container
            // then rises from -280 to -240 in 0.15s, plays the sound at the top and drops back in
            // 0.15s, a 0.3s bounce inside the 0.4s fade-in.
            RotateBg.color = new Color(1f, 1f, 1f, 0f);
            TowerContainer.transform.localPosition = new Vector3(0f, -280f, 0f);
            TowerContainer.transform.DOLocalMoveY(-240f, 0.15f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
            {
                SoundManager.Play("sfx_gacha_common_tower");
                TowerContainer.transform.DOLocalMoveY(-280f, 0.15f).SetEase(Ease.InQuad).SetUpdate(true);
            });
            TowerContainer.DOFade(1f, 0.4f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.4f);

            RotateBg.DOFade(1f, 0.15f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.8f);


            // Show Banner
            BannerContainer.transform.localPosition = new Vector3(0f, -490f, 0f);
            BannerContainer.transform.DOLocalMoveY(-505f, 0.2f).SetEase(Ease.OutQuad).SetUpdate(true);
            BannerContainer.DOFade(1f, 0.2f).SetUpdate(true);

            SoundManager.Play("sfx_general_ui_1");
        }

        /// <summary>
        /// Works like the new-tower path, but the piece grows only to half size and has no rarity
        /// frame. The piece then turns into the target piece, drops onto the tower, and shows gacha
        /// level progress. If the result grants currency instead, the progress animation is
        /// replaced by a currency row.
        /// </summary>
        IEnumerator TowerPieceCountAnimation()
        {
            GachaLevelBanner.gameObject.SetActive(false);
            RarityBackground.color = ViewManager.GetRarityColor(_currentUserTower.Tower.Rarity);
            TargetPieceRarityBackground.color = ViewManager.GetRarityColor(_currentUserTower.Tower.Rarity);
            TargetPieceGlow.color = new Color(1f, 1f, 1f, 0f);
            TowerRarityBanner.sprite = ViewManager.UIAtlas.GetSprite($"banner_tower_{_currentUserTower.Tower.Rarity.ToLower()}_large");

            // Show New Piece container
            NewPieceContainer.alpha = 1f;
            NewPieceContainer.transform.localScale = Vector3.one * 0.1f;
            NewPieceContainer.transform.DOScale(0.5f, 0.2f).SetUpdate(true);
            NewPieceRarityFrame.gameObject.SetActive(false);

            BlackOverlay.DOFade(0.3f, 0.2f).SetUpdate(true);
            WhiteOverlay.gameObject.SetActive(true);
            WhiteOverlay.color = new Color(1f, 1f, 1f, 1f);
            WhiteOverlay.DOFade(0f, 1f).SetEase(Ease.OutQuad).SetUpdate(true);

            yield return new WaitForSecondsRealtime(1f);


            // Setting up position and scale
            NewPieceContainer.transform.DOScaleX(0.1f, 0.1f).SetEase(Ease.OutQuad).SetUpdate(true);
            NewPieceContainer.DOFade(0f, 0.1f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.08f);

            // The target piece starts squashed to 0.1 width at y -280 and widens in 0.1s, picking
            // up where the new piece's squash left off.
            TargetPieceContainer.transform.localScale = new Vector3(0.1f, 1f, 1f);
            TargetPieceContainer.transform.localPosition = new Vector3(0f, -280f, 0f);
            TargetPieceContainer.transform.DOScaleX(1f, 0.1f).SetEase(Ease.InQuad).SetUpdate(true);
            TargetPieceContainer.DOFade(1f, 0.4f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.8f);


            // Here the background turns opaque at once instead of fading in. The sibling order
            // puts the frame first, then the background, then the icon, so the icon draws on top.
            RotateBg.color = new Color(1f, 1f, 1f, 1f);
            TowerRarityFrame.GetComponent<RectTransform>().SetAsLastSibling();
            RotateBg.GetComponent<RectTransform>().SetAsLastSibling();
            TowerIcon.GetComponent<RectTransform>().SetAsLastSibling();

            // The piece doubles in size over 0.3s while it rises to y -60 in 0.15s and then drops
            // to 276 below the background's y, for example -276 when the background sits at 0. The
            // 0.31s wait covers both tweens.
            TargetPieceContainer.transform.DOScale(Vector3.one * 2f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
            TargetPieceContainer.transform.DOLocalMoveY(-60f, 0.15f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
            {
                SoundManager.Play("sfx_gacha_common_tower");
                TargetPieceContainer.transform.DOLocalMoveY(RotateBg.transform.localPosition.y - 276, 0.15f).SetEase(Ease.InQuad).SetUpdate(true);
            });
            yield return new WaitForSecondsRealtime(0.31f);


            // When this result levels the tower up to gacha level 1, the background is reset to
            // unit scale at the origin and the piece fades out, so the full tower replaces it.
            if (_currentGachaInfo.IsGachaLevelUp && _currentUserTower.GachaLevel == 1)
            {
                TowerRarityFrame.GetComponent<RectTransform>().SetAsLastSibling();
                RotateBg.GetComponent<RectTransform>().SetAsLastSibling();
                RotateBg.transform.localScale = Vector3.one;
                RotateBg.transform.localPosition = Vector3.zero;
                TowerIcon.GetComponent<RectTransform>().SetAsLastSibling();
                TargetPieceContainer.DOFade(0f, 0.2f).SetUpdate(true);
            }
            // The tower fades in quickly, the piece glow lights up and a second white flash plays.
            TowerContainer.DOFade(1f, 0.1f).SetUpdate(true);
            TargetPieceGlow.DOFade(1f, 0.1f).SetUpdate(true);
            WhiteOverlay.gameObject.SetActive(true);
            WhiteOverlay.color = new Color(1f, 1f, 1f, 1f);
            WhiteOverlay.DOFade(0f, 1f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.8f);

            // Show Gacha Level
            GachaLevelBanner.sprite = ViewManager.UIAtlas.GetSprite($"frame_tower_{_currentUserTower.Tower.Rarity.ToLower()}_banner");
            GachaLevelBanner.gameObject.SetActive(true);
            // The comparison is case-sensitive against "Legendary", unlike the sprite names, which
            // use the lowercased rarity.
            if (_currentUserTower.Tower.Rarity == "Legendary")
            {
                TowerPieceIcon.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_unknown_rare_s");
            }
            else
            {
                TowerPieceIcon.sprite = ViewManager.UIAtlas.GetSprite("frame_tower_unknown_s");
            }

            // The starting state shows the count before this piece. On a level-up where the
            // current level needs 10, this gives "9/10" and a fill of 0.9, and the stars are drawn
            // for the previous level so the gain can be animated later. Without a level-up, 4
            // pieces toward a next level of 10 gives "3/10" and 0.3. The float cast stops integer
            // division from rounding the fill to 0.
            if (_currentGachaInfo.IsGachaLevelUp)
            {
                GachaLevelText.text = $"{_currentUserTower.CurrentTowerGachaLevel.PieceCount - 1}/{_currentUserTower.CurrentTowerGachaLevel.PieceCount}";
                GachaLevelProgress.fillAmount = (float)(_currentUserTower.CurrentTowerGachaLevel.PieceCount - 1) / _currentUserTower.CurrentTowerGachaLevel.PieceCount;

                ViewManager.UpdateGachaLevelStarList(_currentGachaInfo.UserTower.GachaLevel - 1, GachaLevelStarList);
            }
            else
            {
                if (_currentUserTower.NextTowerGachaLevel == null)
                {
                    GachaLevelText.text = GachaLevelText.text = UserService.GetUIText("GachaMaxText");
                    GachaLevelProgress.fillAmount = 0f;
                }
                else
                {
                    GachaLevelText.text = $"{_currentUserTower.PieceCount - 1}/{_currentUserTower.NextTowerGachaLevel.PieceCount}";
                    GachaLevelProgress.fillAmount = (float)(_currentUserTower.PieceCount - 1) / _currentUserTower.NextTowerGachaLevel.PieceCount;
                    GachaLevelProgress.gameObject.SetActive(true);
                }
                ViewManager.UpdateGachaLevelStarList(_currentGachaInfo.UserTower.GachaLevel, GachaLevelStarList);
            }

            // The banner slides in the same way as in the new-tower path.
            BannerContainer.transform.localPosition = new Vector3(0f, -490f, 0f);
            BannerContainer.transform.DOLocalMoveY(-505f, 0.2f).SetEase(Ease.OutQuad).SetUpdate(true);
            BannerContainer.DOFade(1f, 0.2f).SetUpdate(true);
            SoundManager.Play("sfx_general_ui_1");

            // Reward Currency Plus
            if (_currentGachaInfo.RewardCurrencyAmount > 0)
            {
                yield return new WaitForSecondsRealtime(0.5f);
                TargetPieceContainer.DOFade(0f, 0.2f).SetUpdate(true);
                RotateBg.DOFade(0f, 0.2f).SetUpdate(true);
                yield return new WaitForSecondsRealtime(0.3f);

                RewardCurrencyContainer.transform.localPosition = new Vector3(0f, -370f, 0f);
                RewardCurrencyContainer.transform.DOLocalMoveY(-350f, 0.2f).SetEase(Ease.OutQuad).SetUpdate(true);
                RewardCurrencyContainer.DOFade(1f, 0.2f).SetUpdate(true);

                RewardCurrencyIcon.sprite = ViewManager.UIAtlas.GetSprite($"icon_{_currentGachaInfo.RewardCurrencyType.ToLower()}");
                RewardCurrencyText.text = "+" + Converters.ShortenNumberText(_currentGachaInfo.RewardCurrencyAmount);
                RewardCurrencyText.color = ViewManager.GetCurrencyColor(_currentGachaInfo.RewardCurrencyType);
            }
            else
            {
                // GachaLevel Plus
                yield return new WaitForSecondsRealtime(0.5f);
                if (_currentGachaInfo.IsGachaLevelUp)
                {
                    // The bar fills to 1 over 0.3s, then the text jumps to a full count such as
                    // "10/10" and shrinks back from 1.8 scale. After 1s the stars are redrawn at
                    // the new level and the star container swells to 1.5x. The bar then empties,
                    // and the text shows either the max text or "0/" plus the next level's
                    // requirement.
                    GachaLevelProgress.DOFillAmount(1f, 0.3f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
                    {
                        GachaLevelText.text = $"{_currentUserTower.CurrentTowerGachaLevel.PieceCount}/{_currentUserTower.CurrentTowerGachaLevel.PieceCount}";
                        GachaLevelText.transform.localScale = Vector3.one * 1.8f;
                        GachaLevelText.transform.DOScale(1f, 0.3f).SetUpdate(true);
                    });
                    yield return new WaitForSecondsRealtime(1f);

                    ViewManager.UpdateGachaLevelStarList(_currentGachaInfo.UserTower.GachaLevel, GachaLevelStarList);
                    StarContainer.transform.DOScale(1.5f, 0.15f).SetUpdate(true);
                    if (_currentUserTower.NextTowerGachaLevel == null)
                    {
                        GachaLevelText.text = UserService.GetUIText("GachaMaxText");
                        GachaLevelProgress.DOFillAmount(0f, 0.3f).SetEase(Ease.OutQuad).SetUpdate(true);
                    }
                    else
                    {
                        GachaLevelText.text = $"{0}/{_currentUserTower.NextTowerGachaLevel.PieceCount}";
                        GachaLevelProgress.DOFillAmount(0f, 0.3f).SetEase(Ease.OutQuad).SetUpdate(true);
                    }
                    yield return new WaitForSecondsRealtime(0.15f);

                    // Description
                    if (_currentUserTower.NextTowerGachaLevel == null)
                    {
                        GachaLevelText.transform.DOScale(1f, 0.15f).SetUpdate(true);
                        // The text key depends on the bonus type and on whether this was the last
                        // level. The percentage is (multiplier - 1) * 100, so a multiplier of 1.25
                        // shows 25. "Skill" and "SkillDuration" share a key, and any other bonus
                        // type leaves the previous result's text in place.
                        switch (_currentUserTower.Tower.GachaLevelBonusType)
                        {
                            case "Attack":
                                var atkMultiplierMax = UserService.GetTowerGachaLevelMultiplier(_currentUserTower);
                                GachaLevelUpText.text = string.Format(UserService.GetUIText("EarnTowerOverlayText5"), ((atkMultiplierMax - 1) * 100).FloatText());
                                break;
                            case "Skill":
                            case "SkillDuration":
                                var skillMultiplierMax = UserService.GetTowerGachaLevelMultiplier(_currentUserTower);
                                GachaLevelUpText.text = string.Format(UserService.GetUIText("EarnTowerOverlayText7"), ((skillMultiplierMax - 1) * 100).FloatText());
                                break;
                            case "Speed":
                                var speedMultiplierMax = UserService.GetTowerGachaLevelMultiplier(_currentUserTower);
                                GachaLevelUpText.text = string.Format(UserService.GetUIText("EarnTowerOverlayText9"), ((speedMultiplierMax - 1) * 100).FloatText());
                                break;
                        }
                    }
                    else
                    {
                        switch (_currentUserTower.Tower.GachaLevelBonusType)
                        {
                            case "Attack":
                                var atkMultiplierIncrease = UserService.GetTowerGachaLevelMultiplier(_currentUserTower);
                                GachaLevelUpText.text = string.Format(UserService.GetUIText("EarnTowerOverlayText4"), ((atkMultiplierIncrease - 1) * 100).FloatText());
                                break;
                            case "Skill":
                            case "SkillDuration":
                                var skillMultiplierIncrease = UserService.GetTowerGachaLevelMultiplier(_currentUserTower);
                                GachaLevelUpText.text = string.Format(UserService.GetUIText("EarnTowerOverlayText6"), ((skillMultiplierIncrease - 1) * 100).FloatText());
                                break;
                            case "Speed":
                                var speedMultiplierIncrease = UserService.GetTowerGachaLevelMultiplier(_currentUserTower);
                                GachaLevelUpText.text = string.Format(UserService.GetUIText("EarnTowerOverlayText8"), ((speedMultiplierIncrease - 1) * 100).FloatText());
                                break;
                        }
                    }
                    // The stars return to normal size. After 0.8s the level-up description rises
                    // from -370 to -350 and fades in, then stays for 1s.
                    StarContainer.transform.DOScale(1f, 0.15f).SetUpdate(true);
                    yield return new WaitForSecondsRealtime(0.8f);

                    GachaLevelUpContainer.transform.localPosition = new Vector3(0f, -370f, 0f);
                    GachaLevelUpContainer.transform.DOLocalMoveY(-350f, 0.2f).SetEase(Ease.OutQuad).SetUpdate(true);
                    GachaLevelUpContainer.DOFade(1f, 0.2f).SetUpdate(true);
                    yield return new WaitForSecondsRealtime(1f);
                }
                else
                {
                    // This branch is reached only when there is no level-up, and it reads
                    // NextTowerGachaLevel.PieceCount without a null check. The starting state
                    // above handles a null next level, but this tween does not.
                    GachaLevelProgress.DOFillAmount((float)_currentUserTower.PieceCount / _currentUserTower.NextTowerGachaLevel.PieceCount, 0.3f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
                    {
                        GachaLevelText.text = $"{_currentUserTower.PieceCount}/{_currentUserTower.NextTowerGachaLevel.PieceCount}";
                        GachaLevelText.transform.localScale = Vector3.one * 1.8f;
                        GachaLevelText.transform.DOScale(1f, 0.3f).SetUpdate(true);
                    });
                    // The 0.8s wait covers the 0.3s fill and the 0.3s text pop started in its
                    // callback.
                    yield return new WaitForSecondsRealtime(0.8f);
                }

                // Both level paths finish by clearing the piece and the background, as the
                // currency path already did before showing its row.
                TargetPieceContainer.DOFade(0f, 0.2f).SetUpdate(true);
                RotateBg.DOFade(0f, 0.2f).SetUpdate(true);
                yield return new WaitForSecondsRealtime(0.3f);
            }
        }

        /// <summary>
        /// The background turns 0.6 degrees and the swirl 4 degrees each rendered frame, not each
        /// second, so the spin speed follows the frame rate. Each object spins only while its
        /// GameObject is active.
        /// </summary>
        public void Update()
        {
            if (RotateBg.gameObject.activeSelf)
            {
                RotateBg.transform.localEulerAngles = new Vector3(0f, 0f, RotateBg.transform.localEulerAngles.z - 0.6f);
            }
            if (Swirl.gameObject.activeSelf)
            {
                Swirl.transform.localEulerAngles = new Vector3(0f, 0f, Swirl.transform.localEulerAngles.z - 4f);
            }
        }
        #endregion

        #region UI Events
        public void OnConfirmButtonClick()
        {
            // Taps are ignored while the button is hidden or still mostly transparent during its
            // fade-in.
            if (!ConfirmButton.gameObject.activeSelf || ConfirmButton.alpha < 0.8f) return;
            BlackOverlay.DOFade(0f, 0.2f).SetUpdate(true);

            ViewManager.TowerGachaPanelView.OnGachaAnimation(false);
            SoundManager.PlayButtonGeneral();
            Close();
            // If either tutorial check passes, the underlying gacha panel is closed as well; both
            // branches do the same thing.
            if (UserService.CheckStartTutorial("Wave1OpenEdit"))
            {
                ViewManager.TowerGachaPanelView.Close();
            }
            else if (UserService.CheckStartTutorial("Wave3OpenEdit"))
            {
                ViewManager.TowerGachaPanelView.Close();
            }
            // Resumes the music that Init stopped, so the two calls pair up only when the overlay
            // is closed through this button.
            SoundManager.ResumeMusic();
        }
        #endregion
    }
}
