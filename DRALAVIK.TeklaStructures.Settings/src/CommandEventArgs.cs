/*
 * Event arguments that carry one arbitrary command parameter, fixed at construction.
 */
using System;

namespace DRALAVIK.TeklaStructures.Settings
{
	public class CommandEventArgs : EventArgs
	{
		public object Parameter { get; }

		public CommandEventArgs(object parameter)
		{
			Parameter = parameter;
		}
	}
}
