/*
 * Keeps a stack of back handlers that components register and dispose. On a back press it asks
 * them newest first until one reports it handled the press. The lock guards only the list, and
 * handlers run outside it.
 */
using Microsoft.AspNetCore.Components.WebView.Maui;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Centralizes Android back-gesture handling so the WebView can individually
/// defer modal, form, or stacked-dialog dismissal before the shell process exits.
/// </summary>
public sealed class MobileBackNavigationService
{
    private readonly object _gate = new();
    private readonly List<BackHandlerRegistration> _handlers = new();

    public IDisposable Register(Func<bool> handler)
    {
        ArgumentNullException.ThrowIfNull(handler);
        var registration = new BackHandlerRegistration(this, handler);
        lock (_gate)
        {
            _handlers.Add(registration);
        }

        return registration;
    }

    public bool TryHandleBack()
    {
        BackHandlerRegistration[] snapshot;
        lock (_gate)
        {
            // Copying lets handlers register or dispose during the walk without holding the lock
            // or changing the list being iterated.
            snapshot = _handlers.ToArray();
        }

        // Newest first: if a dialog registered after a form returns false, the form's handler is
        // asked next; a true ends the walk.
        for (int index = snapshot.Length - 1; index >= 0; index--)
        {
            // Registrations disposed after the snapshot was taken are skipped.
            if (!snapshot[index].IsDisposed && snapshot[index].Handler())
            {
                return true;
            }
        }

        return false;
    }

    private void Unregister(BackHandlerRegistration registration)
    {
        lock (_gate)
        {
            _handlers.Remove(registration);
        }
    }

    private sealed class BackHandlerRegistration : IDisposable
    {
        private MobileBackNavigationService? _owner;

        public BackHandlerRegistration(
            MobileBackNavigationService owner,
            Func<bool> handler)
        {
            _owner = owner;
            Handler = handler;
        }

        public Func<bool> Handler { get; }

        public bool IsDisposed => _owner is null;

        public void Dispose()
        {
            // The exchange makes only the first Dispose unregister; later calls see null and do
            // nothing.
            var owner = Interlocked.Exchange(ref _owner, null);
            owner?.Unregister(this);
        }
    }
}
