/*
 * Holds the main window's tabs and routes each toolbar command to the current tab. Every tab
 * created here is subscribed, so its property changes refresh CurrentAddress and the busy flag
 * only while it is current. Its load failures become error notifications once
 * InitializeWindowNotificationManager has run. Setting CurrentTab also sets
 * GlobalState.CurrentTabState, which the link command and the image resolver read.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Platform;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Markdowser.Models;
using Markdowser.Utilities;

namespace Markdowser.ViewModels;

public partial class MainWindowViewModel : ViewModelBase
{
    private WindowNotificationManager? _notificationManager;

    [ObservableProperty] private TabState _currentTab = null!;
    [ObservableProperty] private string? _currentAddress;
    [ObservableProperty] private bool _isSplitViewVisible;
    [ObservableProperty] private WindowState _windowState;

    public MainWindowViewModel()
    {
        // A theme change re-raises Icon, whose getter loads the icon for the new variant.
        GlobalState.ThemeChanged += (_, _) => OnPropertyChanged(nameof(Icon));
        // Sets CurrentTab before any binding can read it.
        CreateNewTab();
    }

    public string Title => "Markdowser";

    public WindowIcon Icon => new(AssetLoader.Open(new Uri(
        $"avares://Markdowser/Assets/icon-{(Application.Current?.ActualThemeVariant == ThemeVariant.Dark ? "dark" : "light")}.png")));

    public string ProgressTextFormat => "{0:0} of {3:0} bytes";

    public ObservableCollection<TabState> Tabs { get; } = [];

    public SettingsViewModel MarkdownSettings { get; } = new();

    /// <summary>
    /// True while the current tab loads a page: the window is busy.
    /// </summary>
    public bool IsHomePageVisible => CurrentTab.IsLoading;

    public void InitializeWindowNotificationManager(Window window)
    {
        _notificationManager = new WindowNotificationManager(window);
    }

    partial void OnCurrentTabChanged(TabState value)
    {
        GlobalState.CurrentTabState = value;
        // A null property name makes OnTabChanged copy the new tab's address and busy state at
        // once.
        OnTabChanged(value, new PropertyChangedEventArgs(null));
    }

    private void OnTabChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Changes in background tabs are ignored; their state is read when they become current.
        if (sender == CurrentTab)
        {
            CurrentAddress = CurrentTab.Address;
            OnPropertyChanged(nameof(IsHomePageVisible));
        }
    }

    /// <summary>
    /// Blank text opens the start page, an http or https address opens as it is, and anything else
    /// is searched: "two words" fills the search address with "two%20words".
    /// </summary>
    [RelayCommand]
    private Task Navigate() => CurrentTab.NavigateAsync(string.IsNullOrWhiteSpace(CurrentAddress) ? string.Empty
        : TabState.IsWebAddress(CurrentAddress) ? CurrentAddress
        : string.Format(MarkdownSettings.SearchAddress, Uri.EscapeDataString(CurrentAddress)));

    [RelayCommand]
    private Task Reload() => CurrentTab.ReloadAsync();

    [RelayCommand]
    private Task Back() => CurrentTab.BackAsync();

    [RelayCommand]
    private Task Forward() => CurrentTab.ForwardAsync();

    [RelayCommand]
    private void CreateNewTab()
    {
        var tab = new TabState();
        tab.PropertyChanged += OnTabChanged;
        // Before the notification manager exists, failures are only logged and shown as error
        // pages.
        tab.LoadFailed += (_, message) => _notificationManager?.Show(new Notification("Error", message, NotificationType.Error));
        Tabs.Add(tab);
        CurrentTab = tab;
    }

    [RelayCommand]
    private void CloseTab()
    {
        // The last tab cannot be closed. The left neighbour, or the second tab when the first
        // closes, becomes current before the removal, so CurrentTab never points at a removed tab.
        if (Tabs.Count > 1)
        {
            var closed = CurrentTab;
            var index = Tabs.IndexOf(closed);
            CurrentTab = Tabs[index == 0 ? 1 : index - 1];
            Tabs.Remove(closed);
        }
    }

    [RelayCommand]
    private void OpenSplitView() => IsSplitViewVisible = !IsSplitViewVisible;

    [RelayCommand]
    private void ToggleWindowState() =>
        WindowState = WindowState == WindowState.FullScreen ? WindowState.Normal : WindowState.FullScreen;
}
