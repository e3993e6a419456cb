/*
 * Peeks at the next record's two-byte id without keeping it, restores the stream position, and
 * returns no node.
 */
namespace AcarsLib.SimObjects.BglReader.Records;


public class SceneryObjectRecord
{
    public enum ImageComplexityEnum
    {
        Very_Sparse,
        Sparse,
        Normal,
        Dense,
        Very_Dense,
        /// <summary>
        /// Takes the implicit value 5, one past the five levels LibraryObjectRecord defines.
        /// </summary>
        Extremely_Dense
    }

    public static BglNode GetRecord(BglFile bglFile, BglNode parentNode)
    {
        var bglReader = bglFile.FileReader;

        bglReader.ReadUInt16();
        bglReader.BaseStream.Position -= 2; //Step back to reload id when reading record header

        return null;
    }
}
