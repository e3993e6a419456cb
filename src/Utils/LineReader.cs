/*
 * Wraps a file StreamReader so that the most recently read line can be returned again once.
 * Rewinding before any read returns an empty string.
 */
using System.IO;

namespace AcarsLib.Utils
{
    /**
     * A StreamReader that allows rewinding lines
     */
    public class LineReader : StreamReader
    {
        private string _previousLine = "";
        private bool _readPreviousLine;

        public LineReader(string path) : base(path)
        {
        }

        public override string? ReadLine()
        {
            if (_readPreviousLine)
            {
                _readPreviousLine = false;
                return _previousLine;
            }

            var line = base.ReadLine();
            _previousLine = line;
            return line;
        }

        public void RewindLine()
        {
            // Only one line is kept, so calling this repeatedly still replays that single line
            // just once.
            _readPreviousLine = true;
        }
    }
}
