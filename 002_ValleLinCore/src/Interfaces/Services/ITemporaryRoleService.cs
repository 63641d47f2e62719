/*
 * Declares temporary role handling for the current user. A user can view their overview, request a
 * role and cancel a request. An approver can read the queue and decide requests, and an assignment
 * can be revoked. Requests and assignments are keyed by long ids.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface ITemporaryRoleService
    {
        TemporaryRoleOverview GetMyOverview();
        TemporaryRoleRequestRecord Request(TemporaryRoleRequestCommand command);
        TemporaryRoleRequestRecord Cancel(long requestId, TemporaryRoleCancelCommand command);
        List<TemporaryRoleRequestRecord> GetApprovalQueue();
        TemporaryRoleRequestRecord Decide(long requestId, TemporaryRoleDecisionCommand command);
        TemporaryRoleAssignmentRecord Revoke(long assignmentId, TemporaryRoleRevokeCommand command);
    }
}
