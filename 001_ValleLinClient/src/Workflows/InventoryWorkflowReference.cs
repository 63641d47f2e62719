/*
 * Turns an idempotent command into a workflow reference string: the runtime type name without its
 * trailing "Command", a colon, then the trimmed idempotency key.
 */
using ValleLin.Core.Models;

namespace ValleLin.Client.Workflows;

public static class InventoryWorkflowReference
{
    public static string Create(InventoryIdempotentCommand command)
    {
        ArgumentNullException.ThrowIfNull(command);
        if (string.IsNullOrWhiteSpace(command.IdempotencyKey))
            throw new ArgumentException(
                "The workflow command requires an idempotency key.",
                nameof(command));

        // GetType gives the runtime type, so a derived command class contributes its own name.
        var commandType = command.GetType().Name;
        if (!commandType.EndsWith("Command", StringComparison.Ordinal))
            throw new ArgumentException(
                $"Workflow command type '{commandType}' does not end in 'Command'.",
                nameof(command));

        // Example: a FooCommand with key " A1 " yields "Foo:A1".
        return commandType.Substring(0, commandType.Length - "Command".Length)
               + ":" + command.IdempotencyKey.Trim();
    }
}
