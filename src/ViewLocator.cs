using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Markdowser.ViewModels;

namespace Markdowser;

/// <summary>
/// Shows a view model in the view of the same name: FooViewModel in FooView.
/// </summary>
public class ViewLocator : IDataTemplate
{
	public Control? Build(object? data)
	{
		var name = data!.GetType().Name.Replace("ViewModel", "View");
		return (Control?)Activator.CreateInstance(typeof(App).Assembly.GetTypes().First(type => type.Name == name));
	}

	public bool Match(object? data) => data is ViewModelBase or ContentViewModelBase;
}
