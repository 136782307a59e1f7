using System.ComponentModel;

namespace Flex.Xml;

/// <summary>
/// Component that reports changes of its properties through INotifyPropertyChanged.
/// </summary>
public class BaseComponent : Component, INotifyPropertyChanged
{
	public BaseComponent()
	{
	}

	public BaseComponent(IContainer aContainer)
	{
		aContainer.Add(this);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
