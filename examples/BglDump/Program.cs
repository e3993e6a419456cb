// Reads a .bgl scenery file with AcarsLib's BglFile and prints what its readers give.
using AcarsLib.SimObjects.BglReader;
using AcarsLib.SimObjects.BglReader.Records;
using AcarsLib.SimObjects.BglReader.Utils;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: BglDump <file.bgl>");
    return 2;
}

using var bglFile = Open(args[0]);
if (bglFile == null)
    return 1;

foreach (var node in bglFile.Nodes)
{
    switch (node)
    {
        case AirportRecord airport:
            Console.WriteLine($"Airport {airport.Icao} \"{airport.AirportName}\" at {airport.Latitude:F6}, {airport.Longitude:F6}, fuel: {string.Join(", ", airport.Fuel)}");
            foreach (var child in airport.ChildNodes.SelectMany(c => c is AirportTaxiWayParkings ? c.ChildNodes : new List<BglNode> { c })
                         .Where(c => c is AirportRunway or AirportRwyStart or AirportParkingSpot or AirportJetway))
                Console.WriteLine($"  {child.DisplayLabel}");
            break;
        case AirportSummary summary:
            Console.WriteLine($"Summary {summary.Icao} at {summary.Latitude:F6}, {summary.Longitude:F6}, longest runway {summary.MaxRunwayLength} m, fuel: {string.Join(", ", summary.FuelAvailability.Select(f => $"{f.Key} {f.Value}"))}");
            break;
        case ISubSection subSection:
            foreach (var record in subSection.Records.OfType<LibraryObjectRecord>())
                Console.WriteLine($"{record.Name} at {record.Latitude:F6}, {record.Longitude:F6}");
            break;
        case VectorAttributes attributes:
            foreach (var shape in attributes.ChildNodes.OfType<VectorShape>())
                Console.WriteLine($"Vector shape{shape.DisplayLabel}: {shape.VectorType}, {shape.ChildNodes.OfType<VectorPolyLine>().Sum(p => p.NbPoints)} points");
            break;
    }
}

return 0;

static BglFile Open(string path)
{
    try
    {
        var bglFile = new BglFile(path);
        bglFile.Read();
        return bglFile;
    }
    catch (Exception e)
    {
        Console.Error.WriteLine($"Cannot read {path}: {e.Message}");
        return null;
    }
}
