/*
 * Declares trip cost calculation from one-way miles, with settings for fuel price, miles per
 * gallon and hourly rate that can be saved and reloaded.
 */
namespace ValleLin.Core.Interfaces.Services
{
    public interface ITripCostService
    {
        void ReloadSettings();
        decimal CalculateRoundTripCost(decimal oneWayMiles);
        void SaveSettings(decimal gasPricePerGallon, decimal milesPerGallon, decimal hourlyRate);
    }
}
