using System;

namespace DRALAVIK.Support.OLE.WPF.Model
{
	/// <summary>
	/// Event arguments that carry one object parameter, set at construction and read-only
	/// afterwards.
	/// </summary>
	public class CommandEventArgs : EventArgs
	{
		readonly object parameter;

		public CommandEventArgs(object parameter)
		{
			this.parameter = parameter;
		}

		public object Parameter
		{
			get { return parameter; }
		}
	}
}
