// Stands in for the phone platform's start-up, which hands MAUI its Preferences, SecureStorage and
// DeviceInfo; on plain net10.0 nothing does, so the mobile host and tests call Install() first.
using System.Reflection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace MauiDevice;

public static class DeviceStandIns
{
    /// <summary>Installs fresh in-memory stand-ins through MAUI's internal static setters.</summary>
    public static void Install()
    {
        SetInternal(typeof(Preferences), "SetDefault", new InMemoryPreferences());
        SetInternal(typeof(SecureStorage), "SetDefault", new InMemorySecureStorage());
        SetInternal(typeof(DeviceInfo), "SetCurrent", new PhysicalDeviceInfo());
    }

    private static void SetInternal(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);
}
