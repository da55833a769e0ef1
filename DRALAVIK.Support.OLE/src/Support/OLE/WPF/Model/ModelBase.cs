using System.Collections.Generic;
using System.ComponentModel;

namespace DRALAVIK.Support.OLE.WPF.Model
{
	/// <summary>
	/// Base class for bindable models. NotifyChange raises PropertyChanged and caches one
	/// PropertyChangedEventArgs per property name, so repeated notifications for a property reuse
	/// the same args object.
	/// </summary>
	public abstract class ModelBase : INotifyPropertyChanged
	{
		private readonly Dictionary<string, PropertyChangedEventArgs> _argsCache = new Dictionary<string, PropertyChangedEventArgs>();

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void NotifyChange(string propertyName)
		{
			if (_argsCache != null)
			{
				// The first notification for a name creates its args; later ones reuse them.
				if (!_argsCache.ContainsKey(propertyName)) _argsCache[propertyName] = new PropertyChangedEventArgs(propertyName);
				NotifyChange(_argsCache[propertyName]);
			}
		}
		private void NotifyChange(PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(this, e);
		}
	}
}
