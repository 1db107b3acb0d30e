/*
 * Observable base of the main window and settings view models.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Markdowser.ViewModels;

public abstract class ViewModelBase : ObservableObject;
