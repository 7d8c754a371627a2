using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VELTEVEX.Business
{
	/// <summary>
	/// Base of the business classes whose properties views observe: SetProperty raises PropertyChanged
	/// with the property name, only when the value changes.
	/// </summary>
	public abstract class PropertyNotifier : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged(propertyName);
		}

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
