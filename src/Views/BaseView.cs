/*
 * Root for every view: a MonoBehaviour that fetches shared services and managers on first property
 * access and caches them. It also keeps a list of disposables that is disposed and emptied when
 * the view is disposed or destroyed. ViewManager, PopoverManager and EffectManager use Resolve.
 * UserService, SoundManager and UpdateManager use TryResolve, so those three may be null and are
 * looked up again on each access until found. Disposal also clears any update job registered for
 * this GameObject.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using VELTEVEX.Services;
using VELTEVEX.Managers;

namespace VELTEVEX.Views
{
	public abstract class BaseView : MonoBehaviour, IDisposable
	{
		#region Private Members

		IUserService _UserService;

		ViewManager _ViewManager;

		PopoverManager _PopoverManager;

		EffectManager _EffectManager;

		SoundManager _SoundManager;

		UpdateManager _UpdateManager;

		protected List<IDisposable> _disposables = new List<IDisposable>();

		#endregion

		#region Public Properties

		public IUserService UserService
		{
			get
			{
				if(_UserService == null) Melsatra.SC.TryResolve<IUserService>(out _UserService);
				return _UserService;
			}
		}

		public ViewManager ViewManager
		{
			get
			{
				if(_ViewManager == null) _ViewManager = Melsatra.SC.Resolve<ViewManager>();
				return _ViewManager;
			}
		}

		public PopoverManager PopoverManager
		{
			get
			{
				if(_PopoverManager == null) _PopoverManager = Melsatra.SC.Resolve<PopoverManager>();
				return _PopoverManager;
			}
		}

		public EffectManager EffectManager
		{
			get
			{
				if(_EffectManager == null) _EffectManager = Melsatra.SC.Resolve<EffectManager>();
				return _EffectManager;
			}
		}

		public SoundManager SoundManager
		{
			get
			{
				if(_SoundManager == null) Melsatra.SC.TryResolve<SoundManager>(out _SoundManager);
				return _SoundManager;
			}
		}

		public UpdateManager UpdateManager
		{
			get
			{
				if(_UpdateManager == null) Melsatra.SC.TryResolve<UpdateManager>(out _UpdateManager);
				return _UpdateManager;
			}
		}
		#endregion

		#region Public Functions

		public void InvokeCommitDatabase()
		{
			// Defers the commit by 0.1 seconds through Unity's Invoke, which finds the private
			// CommitDatabase by its name; renaming that method breaks the call without a compile
			// error.
			Invoke("CommitDatabase", .1f);
		}

		void CommitDatabase()
		{
			UserService.CommitDatabase();
		}

		#endregion

		#region Unity Event Handler

		void OnDestroy()
		{
			Dispose();
		}

		#endregion

		#region IDisposable

		protected void AddDisposable(IDisposable disposable)
		{
			_disposables.Add(disposable);
		}

		/// <summary>
		/// Disposes before removing, so the caller hands over ownership; the item is disposed even
		/// if it was never added.
		/// </summary>
		protected void RemoveDisposable(IDisposable disposable)
		{
			disposable.Dispose();
			_disposables.Remove(disposable);
		}

		public virtual void ClearDisposables()
		{
			foreach (var disposable in _disposables) disposable.Dispose();
			_disposables.Clear();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (disposing)
			{
				if(UpdateManager != null) UpdateManager.ClearUpdateJob(gameObject);
				foreach (var disposable in _disposables) disposable.Dispose();
				_disposables.Clear ();
			}
		}

		#endregion
	}
}
