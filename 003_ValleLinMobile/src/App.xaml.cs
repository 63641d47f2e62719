using ValleLin.Mobile.Pages;

namespace ValleLin.Mobile;

public partial class App : Application
{
    private readonly IServiceProvider _services;

    public App(IServiceProvider services)
    {
        InitializeComponent();
        _services = services;
    }

    /// <summary>
    /// A page belongs to one window, so every window created here gets its own main page; the
    /// services behind it are singletons, so each window shows the same session.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState)
        => new(_services.GetRequiredService<MainPage>());
}
