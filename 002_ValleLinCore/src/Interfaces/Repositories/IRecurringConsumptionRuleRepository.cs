/*
 * Declares storage for recurring consumption rules, read by id, by item, by active flag or by a
 * UTC due cutoff. A separate call writes a rule's last and next run times without saving the whole
 * rule.
 */
using System;
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IRecurringConsumptionRuleRepository
    {
        List<RecurringConsumptionRule> GetAll();
        List<RecurringConsumptionRule> GetActive();
        RecurringConsumptionRule GetById(int ruleId);
        List<RecurringConsumptionRule> GetByItemId(int itemId);
        /// <summary>
        /// The cutoff is named as UTC, so callers pass a UTC time, not local time.
        /// </summary>
        List<RecurringConsumptionRule> GetDue(DateTime cutoffUtc);
        void Save(RecurringConsumptionRule rule);
        void UpdateRunTimestamps(int ruleId, DateTime lastRunUtc, DateTime nextRunUtc);
        void Delete(int ruleId);
    }
}
