/*
 * Lists the reason codes attached to inventory transactions. Values are explicit and not ordered
 * by group, so direction has to be read through IsInbound and IsOutbound rather than from numeric
 * ranges.
 */
namespace ValleLin.Core.Enums
{
    /// <summary>Reason codes for inventory transactions.</summary>
    public enum TransactionReason
    {
        /// <summary>
        /// Zero is the enum's default, so an unset reason is Unknown, which counts as neither
        /// inbound nor outbound.
        /// </summary>
        Unknown = 0,

        // Inbound
        Purchase = 1,
        Production = 10,
        Return = 11,
        CountOverage = 12,
        InitialStock = 13,
        Gift = 14,
        TransferIn = 401,

        // Outbound
        Consume = 2,
        Waste = 5,
        ProductionIssue = 20,
        Sale = 21,
        GiveAway = 22,
        CountShortage = 23,
        Damaged = 24,
        Sample = 25,
        TransferOut = 402,

        // Movement / status
        Move = 4,
        Quarantine = 30,
        QuarantineRelease = 31,

        // Adjustments and corrections
        Adjustment = 3,
        CycleCount = 40,
        UomConversion = 41,
        ErrorCorrection = 42,
        LotSplitOut = 43,
        LotSplitIn = 44,
        LotMergeOut = 45,
        LotMergeIn = 46,
        BestByChange = 47,
        Reversal = 50,
        Void = 60,
        AutoConsume = 70
    }
}
