using Android.App;
using Android.Runtime;

namespace ValleLin.Mobile;

/// <summary>
/// Android's application object; it starts MAUI through the shared bootstrap before MainActivity
/// is created.
/// </summary>
[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
