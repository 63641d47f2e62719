/*
 * Declares the three production-run commands as cancellable async calls that return the server's
 * result; the tests use InventoryWorkflowApiClient as the implementation.
 */
using ValleLin.Core.Models;

namespace ValleLin.Client.Workflows;

/// <summary>
/// The async production-run commands the shop-floor screens send.
/// </summary>
public interface IProductionWorkflowApiClient
{
    /// <summary>
    /// The tests read WasReplay and IdempotencyKey from the returned result.
    /// </summary>
    Task<ProductionRunTransitionResult> StartProductionRunAsync(StartProductionRunCommand command, CancellationToken cancellationToken = default);
    Task<ProductionRunTransitionResult> UndoProductionRunStartAsync(UndoProductionRunStartCommand command, CancellationToken cancellationToken = default);
    Task<ProductionCompletionResult> CompleteProductionAsync(ProductionCompletionCommand command, CancellationToken cancellationToken = default);
}
