/*
 * Main window that, once loaded, hands itself to its view model to set up window notifications.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Markdowser.ViewModels;

namespace Markdowser.Views;

public partial class MainWindow : Window
{
	public MainWindow()
	{
		InitializeComponent();
	}

	private void Window_Loaded(object? sender, RoutedEventArgs e)
	{
		// Does nothing if DataContext is not a MainWindowViewModel.
		if (DataContext is MainWindowViewModel viewModel)
		{
			viewModel.InitializeWindowNotificationManager(this);
		}
	}
}
