/*
 * Implements ITemporaryRoleService over HTTP for requesting, cancelling, approving and revoking
 * temporary roles. Reads go through GetStrict and GetListStrict. Each action posts its command
 * with PostReturn and returns the record from the server's response, so callers get the resulting
 * state directly.
 */
using System.Collections.Generic;
using System.Net.Http;
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client
{
    public sealed class TemporaryRoleApiClient : ApiClientBase, ITemporaryRoleService
    {
        public TemporaryRoleApiClient(HttpClient http) : base(http)
        {
        }

        public TemporaryRoleOverview GetMyOverview() => GetStrict<TemporaryRoleOverview>("api/temporary-roles/mine");

        public TemporaryRoleRequestRecord Request(TemporaryRoleRequestCommand command) =>
            PostReturn<TemporaryRoleRequestCommand, TemporaryRoleRequestRecord>("api/temporary-roles/requests", command);

        /// <summary>
        /// The id in the route names the request, and the command is sent as the body.
        /// </summary>
        public TemporaryRoleRequestRecord Cancel(long id, TemporaryRoleCancelCommand command) =>
            PostReturn<TemporaryRoleCancelCommand, TemporaryRoleRequestRecord>($"api/temporary-roles/requests/{id}/cancel", command);

        public List<TemporaryRoleRequestRecord> GetApprovalQueue() =>
            GetListStrict<TemporaryRoleRequestRecord>("api/temporary-roles/approvals");

        public TemporaryRoleRequestRecord Decide(long id, TemporaryRoleDecisionCommand command) =>
            PostReturn<TemporaryRoleDecisionCommand, TemporaryRoleRequestRecord>($"api/temporary-roles/requests/{id}/decision", command);

        /// <summary>
        /// Revoke takes an assignment id, not a request id, and returns the assignment record.
        /// </summary>
        public TemporaryRoleAssignmentRecord Revoke(long id, TemporaryRoleRevokeCommand command) =>
            PostReturn<TemporaryRoleRevokeCommand, TemporaryRoleAssignmentRecord>($"api/temporary-roles/assignments/{id}/revoke", command);
    }
}
