using ValleLin.Mobile.Pages;

namespace ValleLin.Mobile;

public partial class App : Application
{
    private readonly MainPage _mainPage;

    public App(MainPage mainPage)
    {
        InitializeComponent();
        _mainPage = mainPage;
    }

    /// <summary>
    /// The main page is a DI singleton, so every window created here shows the same page instance.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState)
        => new(_mainPage);
}
