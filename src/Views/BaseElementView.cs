/*
 * Shows or hides a scroll list entry's first child depending on how far the entry sits from its
 * enclosing ScrollRect, so off-screen entries skip drawing their content. UpdateScrollRect must
 * run first to cache the components. Until it finds a ScrollRect, the polling coroutine started in
 * OnEnable does nothing, and OnDisable stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace VELTEVEX.Views
{
	public class BaseElementView : BaseUIView
	{
		ScrollRect _scrollRect;
		RectTransform _selfRectTransform;
		RectTransform _scrollRectTransform;
		GameObject _firstChild;

		bool _shouldShow;

		public BaseElementView()
		{
		}

		/// <summary>
		/// Looks up components only while no ScrollRect is cached, so repeated calls are cheap once
		/// one is found. With no ScrollRect parent, the next call searches again.
		/// </summary>
		public void UpdateScrollRect()
		{
			if(_scrollRect == null)
			{
				_selfRectTransform = (RectTransform)GetComponent(typeof(RectTransform));
				_scrollRect = (ScrollRect)gameObject.GetComponentInParent(typeof(ScrollRect));
				if(_scrollRect != null)
				{
					_scrollRectTransform = (RectTransform)_scrollRect.GetComponent(typeof(RectTransform));
					// Assumes at least one child exists; that child is the content whose
					// visibility is toggled.
					_firstChild = transform.GetChild(0).gameObject;
				}
			}
		}

		public void OnEnable()
		{
			StartCoroutine(UpdateShowElement());
		}

		public void OnDisable()
		{
			StopAllCoroutines();
		}

		IEnumerator UpdateShowElement()
		{
			while(true)
			{
				if(_scrollRect != null && _firstChild != null)
				{
					// Converts the element's world position into the ScrollRect's local space and
					// compares the vertical distance with the viewport height. With a height of
					// 800, an element at y -900 is hidden and one at y -500 is shown.
					_shouldShow = Mathf.Abs(_scrollRect.transform.InverseTransformPoint(_selfRectTransform.position).y) < _scrollRectTransform.rect.height;
					if(_shouldShow != _firstChild.activeSelf)
					{
						_firstChild.SetActive(_shouldShow);
					}
				}
				// Waiting in real time keeps the check running while the game is paused with a
				// zero time scale.
				yield return new WaitForSecondsRealtime(.1f);
			}
		}

		public override void ClearDisposables()
		{
			UpdateManager.ClearUpdateJob(gameObject);
			foreach (var disposable in _disposables) disposable.Dispose();
			_disposables.Clear();
		}
	}
}
