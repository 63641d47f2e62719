// Stands in for MAUI's platform DeviceInfo, which knows nothing on plain net10.0: it reports a
// physical (not emulated) device, the one thing the app asks.
using Microsoft.Maui.Devices;

namespace MauiDevice;

public sealed class PhysicalDeviceInfo : IDeviceInfo
{
    public DeviceType DeviceType => DeviceType.Physical;

    public string Model => throw new NotSupportedException();
    public string Manufacturer => throw new NotSupportedException();
    public string Name => throw new NotSupportedException();
    public string VersionString => throw new NotSupportedException();
    public Version Version => throw new NotSupportedException();
    public DevicePlatform Platform => throw new NotSupportedException();
    public DeviceIdiom Idiom => throw new NotSupportedException();
}
