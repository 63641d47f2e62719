/*
 * Maps the recurring consumption rule repository onto routes under api/recurring-rules over the
 * shared HttpClient. Lookups, save and delete go straight through the inherited helpers. GetDue
 * and UpdateRunTimestamps throw NotSupportedException on this client, so code holding the
 * interface through this class must not call them.
 */
using ValleLin.Core.Models;
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client
{
    public class RecurringRulesApiClient : ApiClientBase, IRecurringConsumptionRuleRepository
    {
        public RecurringRulesApiClient(HttpClient http) : base(http) { }

        public List<RecurringConsumptionRule> GetAll() => GetList<RecurringConsumptionRule>("api/recurring-rules");
        public List<RecurringConsumptionRule> GetActive() => GetList<RecurringConsumptionRule>("api/recurring-rules/active");
        public RecurringConsumptionRule GetById(int ruleId) => Get<RecurringConsumptionRule>($"api/recurring-rules/{ruleId}");
        public List<RecurringConsumptionRule> GetByItemId(int itemId) => GetList<RecurringConsumptionRule>($"api/recurring-rules/for-item/{itemId}");

        public List<RecurringConsumptionRule> GetDue(DateTime cutoffUtc)
            => throw new NotSupportedException("GetDue is called server-side only.");

        public void Save(RecurringConsumptionRule rule) => Post("api/recurring-rules", rule);

        public void UpdateRunTimestamps(int ruleId, DateTime lastRunUtc, DateTime nextRunUtc)
            => throw new NotSupportedException("UpdateRunTimestamps is called server-side only.");

        public void Delete(int ruleId) => Delete($"api/recurring-rules/{ruleId}");

        /// <summary>
        /// Starts a processing run by posting with no body, and returns the result object read from
        /// the response.
        /// </summary>
        public RecurringProcessResult Process() => PostReturn<object, RecurringProcessResult>("api/recurring-rules/process", null!);
    }
}
