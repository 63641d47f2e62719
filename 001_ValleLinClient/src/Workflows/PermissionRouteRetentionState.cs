/*
 * Decides whether a route may still render after its permission is withdrawn. The route already
 * active keeps rendering while it has a dirty draft, because it is recorded as the retained route.
 * Moving to a different route, regaining permission, or a clean draft clears that retention.
 */
namespace ValleLin.Client.Workflows;

public sealed class PermissionRouteRetentionState
{
    private string? _activeRouteKey;
    private string? _retainedRouteKey;

    public string? ActiveRouteKey => _activeRouteKey;
    public string? RetainedRouteKey => _retainedRouteKey;

    public bool ReconcileAuthority(bool isAllowed, bool hasDirtyDraft)
    {
        if (_activeRouteKey is null)
        {
            _retainedRouteKey = null;
            return false;
        }

        if (!isAllowed && hasDirtyDraft)
        {
            // Returns true only when the retained key actually changes, so repeated calls for the
            // same route report false.
            var changed = !SameRoute(_retainedRouteKey, _activeRouteKey);
            _retainedRouteKey = _activeRouteKey;
            return changed;
        }

        _retainedRouteKey = null;
        return false;
    }

    public bool CanRender(string routeKey, bool isAllowed, bool hasDirtyDraft)
    {
        if (string.IsNullOrWhiteSpace(routeKey))
            throw new ArgumentException("Route key is required.", nameof(routeKey));

        var normalized = routeKey.Trim();
        var routeChanged = !SameRoute(_activeRouteKey, normalized);
        if (routeChanged)
        {
            _activeRouteKey = normalized;
            _retainedRouteKey = null;
        }

        if (isAllowed)
        {
            _retainedRouteKey = null;
            return true;
        }

        // A route reached without permission is never retained, because the route change above
        // already cleared retention; only the route already shown keeps rendering.
        if (!routeChanged && hasDirtyDraft)
            _retainedRouteKey = normalized;

        return hasDirtyDraft && SameRoute(_retainedRouteKey, normalized);
    }

    public void ReconcileDraft(bool hasDirtyDraft)
    {
        if (!hasDirtyDraft)
            _retainedRouteKey = null;
    }

    private static bool SameRoute(string? left, string? right) =>
        string.Equals(left, right, StringComparison.Ordinal);
}
