using System;
using DG.Tweening;
using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// A panel's opening transition: the object grows from 80 % to full size with a slight
    /// overshoot, on unscaled time so it also plays while the game is paused.
    /// </summary>
    public class UIAnimation : MonoBehaviour
    {
        public void Play(Action onComplete)
        {
            transform.localScale = Vector3.one * 0.8f;
            transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
            {
                if (onComplete != null) onComplete();
            });
        }
    }
}
