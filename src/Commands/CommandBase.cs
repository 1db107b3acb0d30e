using System;
using System.Windows.Input;

namespace Markdowser.Commands;

/// <summary>
/// A command that can always run.
/// </summary>
public abstract class CommandBase : ICommand
{
	public event EventHandler? CanExecuteChanged { add { } remove { } }

	public bool CanExecute(object? parameter) => true;

	public abstract void Execute(object? parameter);
}
