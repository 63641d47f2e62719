/*
 * Android launcher activity hosting the MAUI app. It first offers each back press to the back
 * navigation service and then lets the system handle it, and on every layout pass it tells the web
 * page how much of the WebView stays visible above the keyboard. OnCreate installs both hooks and
 * OnDestroy removes and disposes them. The handled configuration changes stop the activity from
 * being recreated on rotation, resize or density change, and AdjustResize lets the window shrink
 * when the keyboard opens.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Views;
using Microsoft.Maui.Authentication;
using AndroidX.Activity;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using ValleLin.Mobile.Services;
using Microsoft.Extensions.DependencyInjection;
using View = Android.Views.View;
using WebView = Android.Webkit.WebView;
using Rect = Android.Graphics.Rect;

namespace ValleLin.Mobile;

[Activity(
    Theme = "@style/Maui.SplashTheme",
    MainLauncher = true,
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode
        | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density,
    WindowSoftInputMode = SoftInput.AdjustResize)]
public class MainActivity : MauiAppCompatActivity
{
    private OnBackPressedCallback? _backPressedCallback;
    private View? _decorView;
    private KeyboardLayoutListener? _keyboardLayoutListener;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        _backPressedCallback = new StormBackPressedCallback(this);
        OnBackPressedDispatcher.AddCallback(this, _backPressedCallback);

        _decorView = Window?.DecorView;
        if (_decorView is not null)
        {
            _keyboardLayoutListener = new KeyboardLayoutListener(_decorView);
            _decorView.ViewTreeObserver?.AddOnGlobalLayoutListener(_keyboardLayoutListener);
        }
    }

    protected override void OnDestroy()
    {
        _backPressedCallback?.Remove();
        _backPressedCallback?.Dispose();
        _backPressedCallback = null;

        // Android throws when a listener is removed through an observer that is no longer alive,
        // so liveness is checked first.
        if (_decorView?.ViewTreeObserver?.IsAlive == true && _keyboardLayoutListener is not null)
        {
            _decorView.ViewTreeObserver.RemoveOnGlobalLayoutListener(_keyboardLayoutListener);
        }
        _keyboardLayoutListener?.Dispose();
        _keyboardLayoutListener = null;
        _decorView = null;

        base.OnDestroy();
    }

    private sealed class KeyboardLayoutListener(View root)
        : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        public void OnGlobalLayout()
        {
            // Report the visible part of the WebView to the page's keyboard handler.
            WebView? webView = FindWebView(root);
            if (webView is null || webView.Height <= 0)
            {
                return;
            }

            Rect visibleFrame = new();
            root.GetWindowVisibleDisplayFrame(visibleFrame);
            var locationOnScreen = new int[2];
            webView.GetLocationOnScreen(locationOnScreen);

            // The visible frame is converted to WebView-local pixels and clamped to the view.
            // Example: frame 0–1200, WebView at y=200 with height 1600 gives top max(0,-200)=0 and
            // bottom min(1600,1000)=1000.
            var top = Math.Max(0, visibleFrame.Top - locationOnScreen[1]);
            var bottom = Math.Min(webView.Height, visibleFrame.Bottom - locationOnScreen[1]);
            // No part of the WebView is visible, so nothing is reported.
            if (bottom <= top)
            {
                return;
            }

            // Physical pixels are divided by density to give CSS pixels. With density 2.5, the
            // example above yields a visible height of 400 and an offset of 0.
            var density = webView.Resources?.DisplayMetrics?.Density ?? 1f;
            var offsetTop = top / density;
            // The visible height is passed first, the offset from the top second.
            var visibleHeight = (bottom - top) / density;
            // Invariant formatting keeps a dot as the decimal separator in every culture, with at
            // most three decimals. The optional call does nothing if the page has not defined the
            // handler.
            var script = FormattableString.Invariant(
                $"window.stormMobileKeyboard?.setNativeViewport({visibleHeight:0.###}, {offsetTop:0.###});");
            webView.EvaluateJavascript(script, null);
        }

        /// <summary>
        /// Depth-first search that returns the first WebView in child order, or null.
        /// </summary>
        private static WebView? FindWebView(View view)
        {
            if (view is WebView webView)
            {
                return webView;
            }

            if (view is not ViewGroup group)
            {
                return null;
            }

            for (var i = 0; i < group.ChildCount; i++)
            {
                if (FindWebView(group.GetChildAt(i)) is { } childWebView)
                {
                    return childWebView;
                }
            }

            return null;
        }
    }

    private sealed class StormBackPressedCallback(MainActivity activity) : OnBackPressedCallback(true)
    {
        public override void HandleOnBackPressed()
        {
            // A missing service or a false result falls through to the default handling.
            if (IPlatformApplication.Current?.Services
                    .GetService<MobileBackNavigationService>()
                    ?.TryHandleBack() == true)
            {
                return;
            }

            // Disable this callback while dispatching so the same back press
            // follows Android's normal route.
            Enabled = false;

            try
            {
                activity.OnBackPressedDispatcher.OnBackPressed();
            }
            finally
            {
                // Re-enabling the callback unless the activity is closing lets the next back press
                // be intercepted again.
                if (!activity.IsFinishing)
                {
                    Enabled = true;
                }
            }
        }
    }
}
