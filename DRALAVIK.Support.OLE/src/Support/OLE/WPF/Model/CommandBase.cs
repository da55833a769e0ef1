using System;
using System.Windows.Input;

namespace DRALAVIK.Support.OLE.WPF.Model
{
	/// <summary>
	/// Command that runs one handler; the handler gets the command parameter in CommandEventArgs.
	/// It can execute until IsExecutionPossible is set to false.
	/// </summary>
	public class CommandBase : ICommand
	{
		readonly EventHandler executed;
		bool isExecutionPossible = true;

		public CommandBase(EventHandler executed)
		{
			this.executed = executed;
		}

		public event EventHandler CanExecuteChanged;

		public bool IsExecutionPossible
		{
			get { return isExecutionPossible; }
			set
			{
				isExecutionPossible = value;
				CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool CanExecute(object parameter) => isExecutionPossible;

		public void Execute(object parameter)
		{
			executed?.Invoke(this, new CommandEventArgs(parameter));
		}
	}
}
