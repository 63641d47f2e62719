using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Pages;

/// <summary>
/// Hosts the securely authenticated Blazor surface and exposes native Android
/// back-gesture dispatch through a service the nested components can register with.
/// </summary>
public partial class MainPage : ContentPage
{
    private readonly MobileBackNavigationService _backNavigation;

    public MainPage(MobileBackNavigationService backNavigation)
    {
        _backNavigation = backNavigation;
        InitializeComponent();
    }

    /// <summary>
    /// When no handler claims the gesture, the default page behaviour applies, which can leave the
    /// app.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        // Browser history alone cannot dismiss modal components; registered
        // handlers must win first.
        return _backNavigation.TryHandleBack() || base.OnBackButtonPressed();
    }
}
