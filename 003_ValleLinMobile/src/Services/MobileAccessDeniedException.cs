using System;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Signals that the server refused the signed-in user (403), as distinct from a missing or expired
/// session.
/// </summary>
public sealed class MobileAccessDeniedException : Exception
{
    public MobileAccessDeniedException(string message)
        : base(message)
    {
    }
}
