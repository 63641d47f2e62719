/*
 * Classifies each TransactionReason as stock-increasing, stock-decreasing or neither, and maps it
 * to a UI label. The two direction checks are separate hard-coded lists that share no member, so a
 * reason can fail both and callers needing a sign must handle that third case. The label switch
 * covers every member except Unknown and AutoConsume, which fall back to the enum name. All three
 * methods are pure and keep no state.
 */
using System;

namespace ValleLin.Core.Enums
{
    /// <summary>
    /// Extension methods for TransactionReason enum.
    /// Provides helper methods for working with transaction reasons.
    /// </summary>
    public static class TransactionReasonExtensions
    {
        /// <summary>
        /// Determines if this reason increases inventory (inbound transaction).
        /// Inbound reasons: Purchase, Production, Return, CountOverage, InitialStock, Gift, TransferIn, etc.
        /// </summary>
        public static bool IsInbound(this TransactionReason reason)
        {
            // True for exactly ten reasons. Split and merge count only their In legs here, and
            // QuarantineRelease counts as inbound, so a Quarantine followed by its release is one
            // outbound and one inbound movement.
            return reason == TransactionReason.Purchase
                || reason == TransactionReason.Production
                || reason == TransactionReason.Return
                || reason == TransactionReason.CountOverage
                || reason == TransactionReason.InitialStock
                || reason == TransactionReason.Gift
                || reason == TransactionReason.TransferIn
                || reason == TransactionReason.LotSplitIn
                || reason == TransactionReason.LotMergeIn
                || reason == TransactionReason.QuarantineRelease;
        }

        /// <summary>
        /// Determines if this reason decreases inventory (outbound transaction).
        /// Outbound reasons: Consume, Sale, GiveAway, Waste, Damaged, TransferOut, ProductionIssue, etc.
        /// </summary>
        public static bool IsOutbound(this TransactionReason reason)
        {
            // True for exactly twelve reasons, none shared with IsInbound. The other ten members
            // (Unknown, Move, Adjustment, CycleCount, UomConversion, ErrorCorrection,
            // BestByChange, Reversal, Void and AutoConsume) return false from both methods, so
            // false here does not mean the reason adds stock.
            return reason == TransactionReason.Consume
                || reason == TransactionReason.Sale
                || reason == TransactionReason.GiveAway
                || reason == TransactionReason.Waste
                || reason == TransactionReason.CountShortage
                || reason == TransactionReason.Damaged
                || reason == TransactionReason.Sample
                || reason == TransactionReason.TransferOut
                || reason == TransactionReason.LotSplitOut
                || reason == TransactionReason.LotMergeOut
                || reason == TransactionReason.ProductionIssue
                || reason == TransactionReason.Quarantine;
        }

        /// <summary>
        /// Gets the display string for this transaction reason.
        /// Provides user-friendly names for UI display.
        /// </summary>
        public static string ToDisplayString(this TransactionReason reason)
        {
            // Labels are fixed English strings. The default branch returns the member name, so
            // Unknown shows as "Unknown"; a value cast from an undefined number, such as
            // (TransactionReason)999, shows as "999".
            switch (reason)
            {
                case TransactionReason.Purchase:              return "Purchase";
                case TransactionReason.Consume:               return "Consumed";
                case TransactionReason.Adjustment:            return "Adjustment";
                // Move gets a plain "Transfer" label with no direction, unlike the "Transfer (In)"
                // and "Transfer (Out)" labels below.
                case TransactionReason.Move:                  return "Transfer";
                case TransactionReason.TransferIn:            return "Transfer (In)";
                case TransactionReason.TransferOut:           return "Transfer (Out)";
                case TransactionReason.Waste:                 return "Waste/Spoilage";
                case TransactionReason.Production:            return "Production Output";
                case TransactionReason.ProductionIssue:       return "Issued to Production";
                case TransactionReason.Return:                return "Return to Stock";
                case TransactionReason.CountOverage:          return "Count Overage";
                case TransactionReason.CountShortage:         return "Count Shortage";
                case TransactionReason.InitialStock:          return "Initial Stock";
                case TransactionReason.Gift:                  return "Gift Received";
                case TransactionReason.Sale:                  return "Sale";
                case TransactionReason.GiveAway:              return "Given Away";
                case TransactionReason.Damaged:               return "Damaged";
                case TransactionReason.Sample:                return "Sample";
                case TransactionReason.Quarantine:            return "Quarantined";
                case TransactionReason.QuarantineRelease:     return "Released from Quarantine";
                case TransactionReason.CycleCount:            return "Cycle Count";
                case TransactionReason.UomConversion:         return "UoM Conversion";
                case TransactionReason.ErrorCorrection:       return "Error Correction";
                case TransactionReason.LotSplitOut:           return "Lot Split (Out)";
                case TransactionReason.LotSplitIn:            return "Lot Split (In)";
                case TransactionReason.LotMergeOut:           return "Lot Merge (Out)";
                case TransactionReason.LotMergeIn:            return "Lot Merge (In)";
                case TransactionReason.BestByChange:          return "Best-By Changed";
                case TransactionReason.Reversal:              return "Reversal";
                case TransactionReason.Void:                  return "Voided";
                default:                                       return reason.ToString();
            }
        }
    }
}
