// Example for the ValleLin libraries: signs in to the server (here its stand-in, stubs/Server),
// saves two items and a location through the ServiceContainer it gets back, reads them back
// and prints them.
// Run: dotnet run --project examples/ClientExample -- http://127.0.0.1:5215 admin <password>
using ValleLin.Client;
using ValleLin.Core.Models;

if (args.Length != 3)
{
    Console.Error.WriteLine("Usage: ClientExample <server-url> <username> <password>");
    return 2;
}

ApiBootstrapResult session;
try
{
    session = ApiHandshake.LoginAndCreate(args[0], args[1], args[2]);
}
catch (Exception ex)
{
    // The client's own message, e.g. "Invalid username or password." for a wrong password.
    Console.Error.WriteLine(ex.Message);
    return 1;
}

var user = session.SessionUser;
Console.WriteLine($"Signed in as {user.Username} (user {user.UserId}, role {user.Role}); permissions: {string.Join(", ", session.Permissions)}");

var services = session.ServiceContainer;
services.Items!.Save(new Item { ItemCode = "FLOUR-25", Name = "Wheat flour 25 kg", Category = "Baking", DefaultUomCode = "BAG" });
services.Items.Save(new Item { ItemCode = "MILK-1", Name = "Whole milk 1 l", Category = "Dairy", DefaultUomCode = "EA", IsPerishable = true });

// Save copies the id the server gave the location back onto it.
var cooler = new Location { Name = "Cooler 1", OperationalRole = "Storage", TargetTempF = 38, TempToleranceF = 2 };
services.Locations!.Save(cooler);

foreach (var item in services.Items.GetAllActive())
    Console.WriteLine($"Item {item.ItemId}: {item.ItemCode} {item.Name} ({item.Category}, {item.DefaultUomCode})");

var location = services.Locations.GetById(cooler.LocationId);
Console.WriteLine($"Location {location.LocationId}: {location.Name} ({location.OperationalRole}, {location.TargetTempF} °F ± {location.TempToleranceF})");
return 0;
