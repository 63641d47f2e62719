using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Creates short-lived client instances from the current authenticated session.
/// Callers own and must dispose the returned client; the factory never stores
/// client, credential, or full endpoint state in preferences.
/// </summary>
public sealed class MobileAuthenticatedHttpClientFactory
{
    private readonly MobileSession _session;

    public MobileAuthenticatedHttpClientFactory(MobileSession session)
    {
        _session = session;
    }

    public HttpClient CreateClient()
    {
        // All three checks are needed before building the client; an empty URL would make the Uri
        // constructor throw a less useful error, and an empty token would send an unusable bearer
        // header.
        if (!_session.IsAuthenticated
            || string.IsNullOrWhiteSpace(_session.ServerUrl)
            || string.IsNullOrWhiteSpace(_session.AccessToken))
        {
            throw new UnauthorizedAccessException("Sign in to STORM before loading server data.");
        }

        // The trailing slash matters: without it, relative request paths would replace the last
        // segment of the base path instead of appending to it.
        return new HttpClient
        {
            BaseAddress = new Uri(_session.ServerUrl.TrimEnd('/') + "/"),
            Timeout = TimeSpan.FromSeconds(30),
            DefaultRequestHeaders =
            {
                Authorization = new AuthenticationHeaderValue("Bearer", _session.AccessToken)
            }
        };
    }
}
