namespace AcarsLib.SimObjects.BglReader.Types
{
    /// <summary>
    /// Section types of a .bgl file that the readers take.
    /// </summary>
    public enum SectionType : uint
    {
        Airport = 0x03,
        SceneryObject = 0x25,
        AirportSummary = 0x2C,
        TerrainVector = 0x65
    }
}
