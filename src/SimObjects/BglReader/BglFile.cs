using System;
using System.IO;

namespace AcarsLib.SimObjects.BglReader
{
    /// <summary>
    /// An open .bgl scenery file, whose records read themselves from FileReader.
    /// </summary>
    public class BglFile : IDisposable
    {
        public BglFile(string path)
        {
            FileReader = new BinaryReader(File.OpenRead(path));
        }

        public BinaryReader FileReader { get; }

        public void Dispose()
        {
            FileReader.Dispose();
        }
    }
}
