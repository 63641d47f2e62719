/*
 * Signals that the API denied an operation and carries the permissions involved; a null list
 * becomes an empty array, so RequiredPermissions is never null.
 */
using System;
using System.Collections.Generic;

namespace ValleLin.Client;

public sealed class ApiPermissionDeniedException : InvalidOperationException
{
    public ApiPermissionDeniedException(string message, IReadOnlyCollection<string>? requiredPermissions = null)
        : base(message)
    {
        RequiredPermissions = requiredPermissions ?? Array.Empty<string>();
    }

    public IReadOnlyCollection<string> RequiredPermissions { get; }
}
