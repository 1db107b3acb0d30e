using CommunityToolkit.Mvvm.ComponentModel;

namespace Markdowser.ViewModels;

public partial class SettingsViewModel : ViewModelBase
{
    /// <summary>
    /// The address that a search loads, with the escaped search text in place of {0}.
    /// </summary>
    [ObservableProperty]
    private string _searchAddress = "https://html.duckduckgo.com/html/?q={0}";
}
