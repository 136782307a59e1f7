/*
 * Base for view models that raise PropertyChanged through SetValue. SetValue stores a new value
 * and notifies with the calling property's name only when the value differs by default equality.
 * IsBusy uses it to flag running work.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Flex.Client.ViewModels
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		private bool _isBusy;

		public bool IsBusy
		{
			get => _isBusy;
			set => SetValue(ref _isBusy, value);
		}

		public event PropertyChangedEventHandler? PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void SetValue<T>(ref T backingFiled, T value, [CallerMemberName] string? propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(backingFiled, value))
			{
				return;
			}

			backingFiled = value;
			OnPropertyChanged(propertyName);
		}
	}
}
