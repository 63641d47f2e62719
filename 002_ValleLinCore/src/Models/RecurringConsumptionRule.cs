/*
 * Defines a rule for a fixed quantity of an item per repeating interval, and the summary returned
 * after rules are processed. IntervalType and IntervalValue feed both the readable description and
 * the next-run calculation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValleLin.Core.Models;

public class RecurringConsumptionRule
{
    public int RuleId { get; set; }

    [Range(1, int.MaxValue, ErrorMessage = "ItemId must be a positive integer.")]
    public int ItemId { get; set; }

    public string? ItemCode { get; set; }

    public int? LocationId { get; set; }

    [Range(0.0001, (double)decimal.MaxValue, ErrorMessage = "QtyPerInterval must be greater than zero.")]
    public decimal QtyPerInterval { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "UomCode is required.")]
    public string UomCode { get; set; }

    public string IntervalType { get; set; } = "Daily";

    public int IntervalValue { get; set; } = 1;

    public DateTime StartDate { get; set; } = DateTime.Today;

    public DateTime? LastRunUtc { get; set; }

    public DateTime? NextRunUtc { get; set; }

    public bool IsActive { get; set; } = true;

    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;

    public DateTime UpdatedUtc { get; set; } = DateTime.UtcNow;

    public string? Notes { get; set; }

    public string IntervalDescription
    {
        get
        {
            // IntervalType is trimmed and lower-cased. Anything other than weekly or monthly, null
            // included, means days. Weekly with IntervalValue 2 reads "Every 2 Weeks", while a
            // value of 1 drops the plural and gives "Every 1 Day".
            var unit = (IntervalType ?? "Daily").Trim().ToLowerInvariant() switch
            {
                "weekly"  => "Week",
                "monthly" => "Month",
                _         => "Day",
            };
            return $"Every {IntervalValue} {unit}{(IntervalValue != 1 ? "s" : "")}";
        }
    }

    /// <summary>
    /// Matches the type the same way as IntervalDescription. Weekly adds 7 × IntervalValue days.
    /// Monthly uses AddMonths, which clamps to the month's last day, so day 31 plus one month into
    /// a 30-day month lands on day 30. An IntervalValue of 0 returns the reference unchanged.
    /// </summary>
    public DateTime ComputeNextRunFrom(DateTime referenceUtc)
    {
        return (IntervalType ?? "Daily").Trim().ToLowerInvariant() switch
        {
            "weekly"  => referenceUtc.AddDays(7 * IntervalValue),
            "monthly" => referenceUtc.AddMonths(IntervalValue),
            _         => referenceUtc.AddDays(IntervalValue),
        };
    }
}

public class RecurringProcessResult
{
    public int RulesProcessed { get; set; }

    public int TransactionsPosted { get; set; }

    public List<string> Errors { get; set; } = new();

    public string? Message { get; set; }
}
