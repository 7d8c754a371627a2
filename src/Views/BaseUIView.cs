/*
 * Adds language refresh to views: each listed Text is rewritten with the localized string looked
 * up by its GameObject name.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace VELTEVEX.Views
{
	public abstract class BaseUIView : BaseView
	{
		public List<Text> UITextList = new List<Text>();

		protected BaseUIView()
		{	
		}

		public virtual void RefreshLanguage()
		{
			foreach(var uiText in UITextList) uiText.text = UserService.GetUIText(uiText.name);
		}
	}
}
