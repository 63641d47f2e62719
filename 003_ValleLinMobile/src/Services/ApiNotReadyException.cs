/*
 * Exception raised when sign-in finds no reachable server address.
 */
using System;

namespace ValleLin.Mobile.Services;

public sealed class ApiNotReadyException : Exception
{
    public ApiNotReadyException(string message)
        : base(message)
    {
    }
}
