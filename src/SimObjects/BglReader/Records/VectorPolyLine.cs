/*
 * Decodes one polyline record from the BGL file's shared reader, starting at the stream's current
 * position. The record holds a point count, an altitude-mode byte, an encoding byte, the point
 * data in one of three encodings, and then any altitudes. Each encoding yields the same flat list
 * of unsigned integers, alternating x then y. convertToCoordinates scales that list into longitude
 * and latitude inside the cell bounds returned by Qmid, and widens Box as it goes. Qmid must
 * therefore be set before Read. Method 2 is fixed-width bit packing. Method 1 stores two absolute
 * points followed by second-order deltas that decodeMethod1_decompress rebuilds from a bit stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records
{
    /// <summary>
    /// Tree node for a single polyline; VectorShape creates one per polyline, sets its Qmid, calls
    /// Read and adds it as a child.
    /// </summary>
    public class VectorPolyLine : BglNode
    {
        /// <summary>
        /// Flag bits on decompressed entries: BIT30 marks an entry that has already been given a
        /// value, and BIT31 marks it negative. Both are stripped at the end of
        /// decodeMethod1_decompress.
        /// </summary>
        private const uint BIT30 = 0x40000000;
        private const uint BIT31 = 0x80000000;

        #region Properties

        /// <summary>
        /// Stays null if the altitude byte is unknown, if the encoding byte is not 0, 1 or 2, or if
        /// a method 1 or 2 decode returns an empty list.
        /// </summary>
        public List<Coordinates> Points;

        public long PolylineOffset { get; private set; }
        public Qmid Qmid { get; set; }
        /// <summary>
        /// Count read from the record header; it sizes the decode buffers and the number of
        /// per-point altitudes.
        /// </summary>
        public int NbPoints { get; private set; }

        public enum PointsAltitudeTypeEnum
        {
            None,
            DifferentAltitudes,
            SameAltitude
        }

        public PointsAltitudeTypeEnum PointsAltitudeType { get; private set; }
        public int MethodType { get; private set; }
        /// <summary>
        /// Empty for None, NbPoints floats for DifferentAltitudes, and exactly one float for
        /// SameAltitude.
        /// </summary>
        public List<double> Altitudes { get; private set; }
        /// <summary>
        /// Byte size of the encoded point block including its own header: packed bytes plus the
        /// width byte for method 2, compressed size plus the 20 header bytes for method 1. It is
        /// never set for method 0.
        /// </summary>
        public int DataSize { get; private set; }
        public VectorShape Parent { get; set; }
        public int UncompressedDataSize { get; private set; }
        public BoundBox Box { get; private set; }

        #endregion

        public VectorPolyLine(BglFile bglFile, BglNode parentNode) : base(bglFile)
        {
            ParentNode = parentNode;
            DisplayLabel = "PolyLine";
            Altitudes = new List<double>();

            // Starts inverted (left 180, right -180, lower 90, upper -90) so the first Min/Max
            // replaces each edge; with no points it stays inverted.
            Box = new BoundBox
            {
                LeftLongitude = 180,
                RightLongitude = -180,
                LowerLatitude = 90,
                UpperLatitude = -90
            };
        }

        public override void Read()
        {
            var fileReader = _bglFile.FileReader;
            // Remembers where this record begins before any header byte is consumed.
            FilePosition = fileReader.BaseStream.Position;

            // read Nb of points... Do we really need that?
            NbPoints = fileReader.ReadInt32();

            // 0: No point altitudes, 1:each point has an altitude, 2:all points have same altitude
            switch (fileReader.ReadByte())
            {
                case 0:
                    PointsAltitudeType = PointsAltitudeTypeEnum.None;
                    break;
                case 1:
                    PointsAltitudeType = PointsAltitudeTypeEnum.DifferentAltitudes;
                    break;
                case 2:
                    PointsAltitudeType = PointsAltitudeTypeEnum.SameAltitude;
                    break;
                default:
                    // An unknown altitude mode stops reading right after that byte: the encoding
                    // byte is left unread and Points stays null.
                    return;
            }

            // Any value other than 0, 1 or 2 decodes no points; reading then goes straight to the
            // altitude block.
            MethodType = fileReader.ReadByte(); // encoding method of the points: 0 = raw values, 1 and 2 = compressed

            // POINTS
            #region READING POINTS

            if (MethodType == 2)
            {
                // decode the whole data... ()
                var decompressedData = decodeMethod2(NbPoints, fileReader);

                // An empty list means the decoder rejected the header (too many points or not
                // enough bytes left), so Points stays null rather than becoming an empty list.
                if (decompressedData != null && decompressedData.Count > 0)
                {
                    Points = convertToCoordinates(decompressedData);
                }
            }
            else if (MethodType == 0)
            {
                // Raw encoding: two 32-bit words per point, x then y, already in the layout
                // convertToCoordinates expects.
                var pointData = new List<uint>();

                // Just read the values straight
                for (var i = 0; i < NbPoints; i++)
                {
                    pointData.Add(fileReader.ReadUInt32());
                    pointData.Add(fileReader.ReadUInt32());
                }

                Points = convertToCoordinates(pointData);
            }
            else if (MethodType == 1)
            {
                // decode the whole data... ()
                var decompressedData = decodeMethod1(NbPoints, fileReader);

                if (decompressedData != null && decompressedData.Count > 0)
                {
                    Points = convertToCoordinates(decompressedData);
                }
            }

            #endregion

            // ALTITUDES (for the point list)
            #region READING ALTITUDES

            if (PointsAltitudeType == PointsAltitudeTypeEnum.None)
                return;

            // Altitudes follow the point data, so they are read only after the point block has
            // been fully consumed.
            if (PointsAltitudeType == PointsAltitudeTypeEnum.DifferentAltitudes)
            {
                for (var i = 0; i < NbPoints; i++)
                {
                    Altitudes.Add(fileReader.ReadSingle());
                }

                return;
            }

            if (PointsAltitudeType == PointsAltitudeTypeEnum.SameAltitude)
            {
                // One float shared by all points.
                Altitudes.Add(fileReader.ReadSingle());
            }

            #endregion
        }

        #region Methods

        /// <summary>
        /// Unpacks 2*nbPoints values of w bits each, where w comes from a leading byte. Values are
        /// taken from the least significant bit upward within little-endian 32-bit words. A value
        /// that crosses a word boundary is split: its low part comes from the top of the old word
        /// and its high part from the bottom of the next word. For example, with w = 12, values sit
        /// at bits 0..11 and 12..23. The third value takes bits 24..31 as its low 8 bits and the
        /// low 4 bits of the next word as its high bits; the fourth value then starts at bit 4.
        /// </summary>
        private List<uint> decodeMethod2(int nbPoints, BinaryReader fileReader)
        {
            if (nbPoints > 0)
            {
                var currentPointCoordinateIndex = 0; // represents either x or y, so binary 0 or 1
                var pointIndex = 0;

                // Do all this conversion to figure out how many bytes to read exactly based on the nb of points and the
                // the number of bits used to code each point's coordinate
                var nbBitsUsedPerCoordinate = fileReader.ReadByte();
                // Computed as long so a large count times width cannot overflow. The width byte
                // has already been consumed when this check rejects a payload, which returns an
                // empty list.
                var totalNbBitsUsed = (long)nbBitsUsedPerCoordinate * nbPoints * 2;
                if (nbPoints > int.MaxValue / 2 ||
                    (totalNbBitsUsed + 7) / 8 > fileReader.BaseStream.Length - fileReader.BaseStream.Position)
                {
                    return new List<uint>();
                }

                // Bits are rounded up to whole bytes; for example, 3 points × 2 × 12 bits = 72
                // bits = 9 bytes.
                var totalNbBytesToRead = (int)((totalNbBitsUsed + 7) / 8);

                // ok, let's initialize the 'mask' to figure out how many bits to keep for each bytes read
                var andMask = (1 << nbBitsUsedPerCoordinate) - 1;

                var nbBitsRemainingToProcess = 0;

                // The extra byte accounts for the width byte read above.
                DataSize = totalNbBytesToRead + 1;
                // A width of 0 gives zero bytes and falls through to an empty list.
                if (totalNbBytesToRead > 0)
                {
                    var decompressedDataArray = new uint[nbPoints * 2];

                    // Read the first 32 bits or what's left of it
                    uint currentData;
                    // Despite its name, this holds the bytes still left to read after the current
                    // word. With 9 bytes it goes 5, then 1, and the final single byte is read
                    // through Utility.ReadToUint.
                    uint nbBytesReadSoFar;
                    if (totalNbBytesToRead >= 4)
                    {
                        currentData = fileReader.ReadUInt32();
                        nbBytesReadSoFar = (uint)totalNbBytesToRead - 4;
                    }
                    else
                    {
                        // A payload shorter than one word is read in a single call using only its
                        // actual byte count.
                        currentData = Utility.ReadToUint(fileReader, totalNbBytesToRead);
                        nbBytesReadSoFar = 0;
                    }

                    while (true)
                    {
                        // A negative offset means the previous word supplied only this value's low
                        // bits. The new word is shifted left by that many bits and added to the
                        // stored part.
                        if (nbBitsRemainingToProcess < 0)
                        {
                            var bits = (uint)((currentData << -nbBitsRemainingToProcess) & andMask) +
                                       decompressedDataArray[pointIndex * 2 + currentPointCoordinateIndex];
                            decompressedDataArray[pointIndex * 2 + currentPointCoordinateIndex] = bits;
                        }
                        else
                        {
                            // The value starts at bit offset nbBitsRemainingToProcess of the
                            // current word.
                            var bits = (uint)((currentData >> nbBitsRemainingToProcess) & andMask);
                            decompressedDataArray[pointIndex * 2 + currentPointCoordinateIndex] = bits;
                        }

                        // read more data if we have processed 32 bits or over
                        if (nbBitsUsedPerCoordinate + nbBitsRemainingToProcess >= 32)
                        {
                            // read more data if we have more to read
                            if (nbBytesReadSoFar >= 4)
                            {
                                currentData = fileReader.ReadUInt32();
                                nbBytesReadSoFar -= 4;
                            }
                            else
                            {
                                currentData = Utility.ReadToUint(fileReader, (int)nbBytesReadSoFar);
                                nbBytesReadSoFar = 0;
                            }

                            // The offset becomes negative (bits already taken from the old word).
                            // The coordinate index is not advanced, so the next pass fills the
                            // same value's high part from the new word.
                            nbBitsRemainingToProcess -= 32;
                        }
                        else
                        {
                            // The value ended inside the current word, so the offset moves past it
                            // and the next coordinate is filled.
                            nbBitsRemainingToProcess += nbBitsUsedPerCoordinate;
                            currentPointCoordinateIndex++;
                        }

                        // After the y value, move to the next point, and stop once all nbPoints
                        // are filled.
                        if (currentPointCoordinateIndex == 2)
                        {
                            pointIndex++;
                            if (nbPoints <= pointIndex)
                                break;

                            currentPointCoordinateIndex = 0;
                        }
                    }

                    // return a copy
                    return decompressedDataArray.ToList();
                }
            }

            return new List<uint>();
        }

        #region Other method type (works but seems too complicated)

        /// <summary>
        /// Method 1 header: the first point as absolute x and y, the delta to the second point, and
        /// the compressed size (20 bytes in all). Every later point adds the running delta, and the
        /// running delta itself grows by a decompressed value each step. Example: first (100,200)
        /// and delta (5,3) give a second point of (105,203). A decompressed pair (1,−1) gives a
        /// third point of (111,205) and a running delta of (6,2). Unsigned wraparound makes
        /// negative values subtract.
        /// </summary>
        private List<uint> decodeMethod1(int nbPoints, BinaryReader fileReader)
        {
            var firstPointX = fileReader.ReadUInt32();
            var firstPointY = fileReader.ReadUInt32();
            var secondPointDiffX = fileReader.ReadUInt32();
            var secondPointDiffY = fileReader.ReadUInt32();
            var compressedSize = fileReader.ReadInt32();

            // Set before validation, so it reflects the header even when decoding is rejected.
            DataSize = compressedSize + 20;

            // Fewer than two points, an oversized count, or a compressed block longer than the
            // remaining stream returns an empty list. The 20 header bytes are already consumed,
            // but the compressed bytes are not.
            if (nbPoints < 2 || nbPoints > int.MaxValue / 2 || compressedSize < 0 ||
                compressedSize > fileReader.BaseStream.Length - fileReader.BaseStream.Position)
            {
                return new List<uint>();
            }

            var compressedData = fileReader.ReadBytes(compressedSize);
            // Holds second differences only for the points after the first two.
            var decompressedDataArray = new uint[2 * (nbPoints - 2)];

            decodeMethod1_decompress(decompressedDataArray, compressedData);

            // load: $startPointX, $startPointY, $secondPointX, $secondPointY, 
            var pointData = new uint[2 * nbPoints];
            pointData[0] = firstPointX;
            pointData[1] = firstPointY;
            pointData[2] = pointData[0] + secondPointDiffX;
            pointData[3] = pointData[1] + secondPointDiffY;
            for (var i = 0; i < nbPoints - 2; i++)
            {
                pointData[2 * i + 4] = pointData[2 * i + 2] + secondPointDiffX + decompressedDataArray[2 * i];
                pointData[2 * i + 5] = pointData[2 * i + 3] + secondPointDiffY + decompressedDataArray[2 * i + 1];
                secondPointDiffY += decompressedDataArray[2 * i + 1];
                secondPointDiffX += decompressedDataArray[2 * i];
            }

            return pointData.ToList();
        }

        /// <summary>
        /// Same decode as decodeMethod1, but from an in-memory buffer with the same 20-byte header
        /// at offset 0. It neither touches DataSize nor reads the stream. BitConverter throws if
        /// the buffer is shorter than 20 bytes, before the size checks run.
        /// </summary>
        public static List<uint> decodeMethod1FromBytes(int nbPoints, byte[] listOfBytes)
        {
            var firstPointX = BitConverter.ToUInt32(listOfBytes, 0);
            var firstPointY = BitConverter.ToUInt32(listOfBytes, 4);
            var secondPointDiffX = BitConverter.ToUInt32(listOfBytes, 8);
            var secondPointDiffY = BitConverter.ToUInt32(listOfBytes, 12);
            var compressedSize = BitConverter.ToInt32(listOfBytes, 16);

            if (nbPoints < 2 || nbPoints > int.MaxValue / 2 || compressedSize < 0 ||
                compressedSize > listOfBytes.Length - 20)
            {
                return new List<uint>();
            }

            var compressedData = new byte[compressedSize];
            Array.Copy(listOfBytes, 20, compressedData, 0, compressedSize);
            var decompressedDataArray = new uint[2 * (nbPoints - 2)];

            decodeMethod1_decompress(decompressedDataArray, compressedData);

            // load: $startPointX, $startPointY, $secondPointX, $secondPointY, 
            var pointData = new uint[2 * nbPoints];
            pointData[0] = firstPointX;
            pointData[1] = firstPointY;
            pointData[2] = pointData[0] + secondPointDiffX;
            pointData[3] = pointData[1] + secondPointDiffY;
            for (var i = 0; i < nbPoints - 2; i++)
            {
                pointData[2 * i + 4] = pointData[2 * i + 2] + secondPointDiffX + decompressedDataArray[2 * i];
                pointData[2 * i + 5] = pointData[2 * i + 3] + secondPointDiffY + decompressedDataArray[2 * i + 1];
                secondPointDiffY += decompressedDataArray[2 * i + 1];
                secondPointDiffX += decompressedDataArray[2 * i];
            }

            return pointData.ToList();
        }

        /// <summary>
        /// Run-length state used by decodeMethod1_decompress. Value0 counts unassigned entries
        /// still to skip; Value1 is the number of unassigned entries one zero bit passes over.
        /// Value2 is an adaptive parameter whose eighth gives the bit width of skip counts; it is
        /// clamped between 0 and 96.
        /// </summary>
        private struct Method1InternalStruct
        {
            public uint Value0;
            public uint Value1;
            public uint Value2; // a shift value
        }

        /// <summary>
        /// Decodes bit planes from most significant to least. Byte 0's top six bits give the number
        /// of planes, and its low two bits select a preamble. Each plane first reads one refinement
        /// bit for every entry already flagged BIT30. It then walks the unflagged entries using
        /// adaptive run-length coding: a zero bit skips a run of unflagged entries, while a one bit
        /// reads a sign bit and a skip count and flags the next unflagged entry. Finally, sign and
        /// magnitude are turned into two's complement.
        /// </summary>
        private static void decodeMethod1_decompress(uint[] outputBuffer, byte[] inputBuffer)
        {
            // [0, 1, 3, 7, 15, 31, 63, 127]
            var andMasks = new uint[]
                { 0x00, 0x01, 0x03, 0x07, 0x0F, 0x1F, 0x3F, 0x7F };

            var state = new Method1InternalStruct();

            var nbBytesReadSoFar = (uint)inputBuffer.Length;
            var outputBufferSize = (uint)outputBuffer.Length;

            if (inputBuffer.Length > 0)
            {
                // The output is cleared because planes only OR bits into it.
                Array.Clear(outputBuffer, 0, outputBuffer.Length);

                // Counts bytes consumed, starting at 1 for the header byte. It advances in step
                // with inputIndex everywhere and is compared against the buffer length to detect
                // exhausted input.
                uint nbBytesReadPlusOne = 1;
                // Number of planes, 0 to 63. For example, 3 planes set bits 4, 2 and then 1.
                var firstValue = inputBuffer[0] >> 2;

                var inputIndex = 1u;
                var nbBitsRemaining = 0;

                var headerBits = (uint)(inputBuffer[0] & 0x3);
                var inputData = 0u;
                var valueToAdd = 0u;
                // The preamble consumes bytes here. Only inputIndex and nbBytesReadPlusOne carry
                // over, because bit state is reset at the end of this block, so plane decoding
                // starts byte-aligned.
                if (headerBits != 0)
                {
                    uint nbBitsToSkip;

                    if (nbBytesReadPlusOne >= nbBytesReadSoFar)
                    {
                        nbBytesReadSoFar = uint.MaxValue;
                        nbBitsToSkip = nbBytesReadSoFar;
                    }
                    else
                    {
                        valueToAdd = (headerBits << 8) | inputBuffer[inputIndex];
                        nbBitsRemaining += 8;
                        inputIndex++;
                        nbBytesReadPlusOne++;
                        nbBitsToSkip = nbBytesReadPlusOne;
                    }

                    if (nbBitsRemaining >= 4)
                    {
                        nbBitsRemaining -= 4;
                        var offset = valueToAdd >> nbBitsRemaining;

                        inputData = valueToAdd & andMasks[nbBitsRemaining];
                        nbBitsToSkip = offset;
                        nbBytesReadSoFar = offset;
                    }

                    if (headerBits < BIT31)
                    {
                        var nbSkipRounds = headerBits + 1;

                        for (var k = 0; k < nbSkipRounds; k++)
                        {
                            var nbBitsLeft = nbBitsToSkip;
                            if (nbBitsToSkip >= 8)
                            {
                                var nbWholeBytes = nbBitsToSkip / 8;
                                nbBitsLeft = nbBitsToSkip % 8;
                                do
                                {
                                    if (nbBytesReadPlusOne < inputBuffer.Length)
                                    {
                                        inputData = inputBuffer[inputIndex] &
                                                      andMasks[nbBitsRemaining];
                                        inputIndex++;
                                        nbBitsToSkip = nbBytesReadSoFar;
                                        nbBytesReadPlusOne++;
                                    }
                                } while (--nbWholeBytes != 0);
                            }

                            if (nbBitsLeft != 0)
                            {
                                if (nbBitsRemaining < nbBitsLeft && nbBytesReadPlusOne < inputBuffer.Length)
                                {
                                    inputData = (inputData << 8) | inputBuffer[inputIndex];
                                    inputIndex++;
                                    nbBytesReadPlusOne++;
                                    nbBitsRemaining += 8;
                                }

                                if (nbBitsRemaining >= nbBitsLeft)
                                {
                                    nbBitsRemaining -= (int)nbBitsLeft;
                                    inputData &= andMasks[nbBitsRemaining];
                                }
                            }
                        }
                    }

                    nbBitsRemaining = 0;
                    inputData = 0;
                }

                if (firstValue > 0)
                {
                    for (var l = 0; l < firstValue; l++)
                    {
                        var bitToSet = (uint)(1 << (firstValue - 1 - l));
                        uint outputIndex = 0;
                        // Skipped on the first plane, because no entry has been flagged yet.
                        if (l > 0 && outputBufferSize > 0)
                        {
                            while (outputIndex < outputBufferSize)
                            {
                                if ((outputBuffer[outputIndex] & BIT30) != 0)
                                {
                                    var inputExhausted = false;
                                    if (nbBitsRemaining == 0)
                                    {
                                        nbBitsRemaining = 8;
                                        if (nbBytesReadPlusOne >= inputBuffer.Length)
                                        {
                                            // When input runs out here, the plane bit is set
                                            // rather than left clear.
                                            outputBuffer[outputIndex] = outputBuffer[outputIndex] | bitToSet;
                                            inputExhausted = true;
                                        }
                                        else
                                        {
                                            inputData = inputBuffer[inputIndex];
                                            inputIndex++;
                                            nbBytesReadPlusOne++;
                                        }
                                    }

                                    if (!inputExhausted)
                                    {
                                        nbBitsRemaining--;
                                        var bit = inputData >> nbBitsRemaining;
                                        inputData &= andMasks[nbBitsRemaining];
                                        if (bit != 0)
                                        {
                                            outputBuffer[outputIndex] |= bitToSet;
                                        }
                                    }
                                }

                                outputIndex++;
                            }
                        }

                        // Each plane restarts with Value2 = 8, so zero bits first skip runs of two
                        // entries (nbBitsNeeded 1, Value1 2).
                        outputIndex = 0;
                        state.Value0 = 0;
                        state.Value2 = 8;
                        while (outputIndex < outputBufferSize)
                        {
                            if ((outputBuffer[outputIndex] & BIT30) == 0)
                            {
                                // Below 8, Value2 gives a width of zero, and entries are coded one
                                // bit each through writeOutputWithoutSkip instead of by runs.
                                var nbBitsNeeded = (int)state.Value2 / 8;
                                if (nbBitsNeeded == 0)
                                {
                                    if (writeOutputWithoutSkip(ref nbBitsRemaining, ref nbBytesReadPlusOne,
                                        ref inputData, inputBuffer, ref inputIndex, andMasks, ref state,
                                        outputBuffer, outputIndex, ref bitToSet))
                                    {
                                        // A zero bit leaves the entry alone and raises Value2 by
                                        // 4. Starting from 0, two zeros reach 8 and switch back to
                                        // run skipping.
                                        state.Value2 += 4;
                                        if (state.Value2 > 96u)
                                        {
                                            state.Value2 = 96;
                                        }
                                    }
                                }
                                else
                                {
                                    // One zero bit passes over 2^nbBitsNeeded unflagged entries;
                                    // flagged entries are stepped over without counting.
                                    state.Value1 = 1u << (nbBitsNeeded & ushort.MaxValue);
                                    var readByteOk = true;
                                    if (nbBitsRemaining == 0)
                                    {
                                        nbBitsRemaining = 8;
                                        if (nbBytesReadPlusOne >= inputBuffer.Length)
                                        {
                                            readByteOk = false;
                                            if (writeOutputWithSkip(ref nbBitsRemaining, ref nbBytesReadPlusOne,
                                                    ref inputData, ref inputIndex, inputBuffer, andMasks,
                                                    nbBitsNeeded, outputBufferSize, ref state, ref outputIndex,
                                                    outputBuffer, bitToSet))
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            inputData = inputBuffer[inputIndex];
                                            inputIndex++;
                                            nbBytesReadPlusOne++;
                                        }
                                    }

                                    if (readByteOk)
                                    {
                                        nbBitsRemaining--;
                                        var bit = inputData >> nbBitsRemaining;
                                        inputData &= andMasks[nbBitsRemaining];
                                        if (bit != 0)
                                        {
                                            if (writeOutputWithSkip(ref nbBitsRemaining, ref nbBytesReadPlusOne,
                                                ref inputData, ref inputIndex, inputBuffer, andMasks, nbBitsNeeded,
                                                outputBufferSize, ref state, ref outputIndex, outputBuffer, bitToSet))
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (state.Value1 > 0)
                                            {
                                                while (outputIndex < outputBufferSize && state.Value1 > 0)
                                                {
                                                    if ((outputBuffer[outputIndex] & BIT30) == 0)
                                                    {
                                                        state.Value1--;
                                                    }

                                                    outputIndex++;
                                                }
                                            }

                                            // Cancels the loop's own increment, so the next
                                            // examined entry is the one right after the skipped
                                            // run.
                                            outputIndex--;
                                            // Growth from 8 to 13 keeps a width of 1; 18 makes it
                                            // 2, so runs become four entries long.
                                            state.Value2 += 5;
                                            if (state.Value2 > 96)
                                            {
                                                state.Value2 = 96;
                                            }
                                        }
                                    }
                                }
                            }

                            outputIndex++;
                        }

                        nbBitsRemaining = 0;
                        inputData = 0;
                    }
                }

                // Entries carrying BIT31 are negative. Both flags are stripped and the magnitude
                // is negated, so magnitude 3 becomes 0xFFFFFFFD and decodeMethod1's unsigned
                // addition subtracts 3.
                for (var m = 0; m < outputBuffer.Length; m++)
                {
                    if (outputBuffer[m] != 0)
                    {
                        // 2's complement
                        var isNegative = outputBuffer[m] > 0x7FFFFFFF;
                        outputBuffer[m] &= ~(BIT30 | BIT31);
                        if (isNegative)
                        {
                            outputBuffer[m] = (~outputBuffer[m] + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a sign bit, then an nbBitsNeeded-bit count of unflagged entries to pass over, then
        /// flags the next unflagged entry with the sign and the current plane bit. Returns true
        /// when the skip runs past the end of the buffer, which makes the caller end the plane.
        /// nbBitsNeeded is at most 12 because Value2 is capped at 96, so the count is at most one
        /// whole byte plus up to 4 bits.
        /// </summary>
        private static bool writeOutputWithSkip(ref int nbBitsRemainingToProcess, ref uint nbBytesReadSoFar,
            ref uint inputData, ref uint inputIndex, byte[] inputBuffer, IList<uint> andMask, int nbBitsNeeded,
            uint outputBufferSize, ref Method1InternalStruct state, ref uint outputIndex, uint[] outputBuffer,
            uint valueToAdd)
        {
            var bitRead = 0U;

            // get a single bit from input buffer into input data...
            if (nbBitsRemainingToProcess == 0)
            {
                nbBitsRemainingToProcess = 8;
                if (nbBytesReadSoFar < inputBuffer.Length)
                {
                    inputData = inputBuffer[inputIndex];
                    inputIndex++;
                    nbBytesReadSoFar++;
                }
                else
                {
                    bitRead = uint.MaxValue;
                }
            }

            if (bitRead != uint.MaxValue)
            {
                nbBitsRemainingToProcess--;
                bitRead = inputData >> nbBitsRemainingToProcess;
                inputData &= andMask[nbBitsRemainingToProcess];
            }

            // read the number of output entries to skip
            var nbEntriesToSkip = 0u;
            var nbBitsLeft = nbBitsNeeded;
            if (nbBitsNeeded >= 8)
            {
                var nbWholeBytes = nbBitsNeeded / 8;
                nbBitsLeft = nbBitsNeeded - 8 * nbWholeBytes;
                var dataReadNow = uint.MaxValue;
                if (nbBytesReadSoFar < inputBuffer.Length)
                {
                    var nextByte = inputBuffer[inputIndex];
                    nbBytesReadSoFar++;
                    inputIndex++;
                    // Joins the bits left in inputData with the top of the next byte to form eight
                    // count bits; the low bits of that byte stay in inputData.
                    dataReadNow = (inputData << (8 - nbBitsRemainingToProcess)) + ((uint)nextByte >> nbBitsRemainingToProcess);
                    inputData = nextByte & andMask[nbBitsRemainingToProcess];
                }

                nbEntriesToSkip = dataReadNow;
            }

            if (nbBitsLeft != 0)
            {
                if (nbBitsRemainingToProcess < nbBitsLeft && nbBytesReadSoFar >= inputBuffer.Length)
                {
                    // With input exhausted, the count becomes uint.MaxValue, so the skip loop
                    // reaches the buffer end and returns true.
                    nbEntriesToSkip = uint.MaxValue;
                }
                else
                {
                    if (nbBitsRemainingToProcess < nbBitsLeft && nbBytesReadSoFar < inputBuffer.Length)
                    {
                        inputData = (inputData << 8) | inputBuffer[inputIndex];
                        inputIndex++;
                        nbBitsRemainingToProcess += 8;
                        nbBytesReadSoFar++;
                    }

                    nbBitsRemainingToProcess -= nbBitsLeft;
                    nbEntriesToSkip = (nbEntriesToSkip << (nbBitsLeft & 65535)) +
                                    (inputData >> nbBitsRemainingToProcess);
                    inputData &= andMask[nbBitsRemainingToProcess];
                }
            }

            state.Value0 = nbEntriesToSkip;
            // Only unflagged entries count toward the skip.
            while (state.Value0 > 0U)
            {
                if (outputIndex >= outputBufferSize)
                {
                    return true;
                }

                if ((outputBuffer[outputIndex] & BIT30) == 0u)
                {
                    state.Value0--;
                }

                outputIndex++;
            }

            if (outputIndex >= outputBufferSize)
            {
                return true;
            }

            while ((outputBuffer[outputIndex] & BIT30) != 0u)
            {
                outputIndex++;
            }

            // ok, let's output this at the appropriate bit location
            setOutputValue(outputBuffer, (int)outputIndex, valueToAdd, bitRead != 0, ref state, 6);

            return false;
        }

        /// <summary>
        /// Codes one entry with a single bit. Zero returns true and leaves the entry untouched. One
        /// reads a sign bit, flags the entry with the plane bit, lowers Value2 by 3 and returns
        /// false.
        /// </summary>
        private static bool writeOutputWithoutSkip(ref int nbBitsRemainingToProcess, ref uint nbBytesReadSoFar,
            ref uint inputData, IList<byte> inputBuffer, ref uint inputIndex, IList<uint> andMask,
            ref Method1InternalStruct state, IList<uint> outputBuffer, uint outputIndex, ref uint valueToAdd)
        {
            var bitRead = 0u;
            var readByteOk = true;

            // if we need to read one more byte
            if (nbBitsRemainingToProcess == 0)
            {
                bitRead = nbBytesReadSoFar;
                nbBitsRemainingToProcess = 8;
                if (nbBytesReadSoFar < inputBuffer.Count)
                {
                    inputData = inputBuffer[(int)inputIndex];
                    inputIndex++;
                    nbBytesReadSoFar++;
                }
                else
                {
                    // can't read more bytes
                    readByteOk = false;
                }
            }

            if (readByteOk)
            {
                nbBitsRemainingToProcess--;

                // this = a single bit
                // get very last bit... 
                bitRead = (inputData >> nbBitsRemainingToProcess);

                // remove at the beginning that bit we just read...
                inputData &= andMask[nbBitsRemainingToProcess];

                if (bitRead == 0)
                    return true;
            }

            if (nbBitsRemainingToProcess == 0)
            {
                // we have read all the bits of the current byte read, we need to advance to the next byte...
                nbBitsRemainingToProcess = 8;
                if (nbBytesReadSoFar < inputBuffer.Count)
                {
                    // advance the data to the next byte we haven't read yet...
                    inputData = inputBuffer[(int)inputIndex];
                    nbBytesReadSoFar++;
                    inputIndex++;
                    bitRead = nbBytesReadSoFar;
                }
                else
                {
                    bitRead = uint.MaxValue;
                }
            }

            if (nbBitsRemainingToProcess < 8 || bitRead != uint.MaxValue)
            {
                nbBitsRemainingToProcess--;
                bitRead = inputData >> nbBitsRemainingToProcess;
                inputData &= andMask[nbBitsRemainingToProcess];
            }

            setOutputValue(outputBuffer, (int)outputIndex, valueToAdd, (bitRead & 65535U) != 0, ref state, 3);

            return false;
        }

        /// <summary>
        /// Flags the entry as assigned, adds the sign flag if requested, and ORs in the plane bit.
        /// It then lowers Value2, and an unsigned wrap below zero shows up in the top bit and is
        /// clamped to 0. Example: 4 − 6 wraps to 0xFFFFFFFE, so Value2 becomes 0.
        /// </summary>
        private static void setOutputValue(IList<uint> outputBuffer, int outputIndex, uint valueToAdd, bool setBit31,
            ref Method1InternalStruct state, int value2Decrement)
        {
            uint temp;

            temp = outputBuffer[outputIndex];
            temp |= BIT30;
            if (setBit31)
            {
                temp |= BIT31;
            }

            temp |= valueToAdd;
            outputBuffer[outputIndex] = temp;

            state.Value2 -= (uint)value2Decrement;
            if (state.Value2 <= 0x7FFFFFFF) return;

            state.Value2 = 0;
        }

        #endregion


        /// <summary>
        /// Scales each pair into degrees within the Qmid cell, which is split into 0x8000 steps per
        /// axis. Even indices are longitudes and odd indices are latitudes. Example: a cell from
        /// −90 to 0 longitude has a step of 90/32768, so x = 16384 gives −45. A trailing unpaired
        /// value is never added.
        /// </summary>
        private List<Coordinates> convertToCoordinates(IReadOnlyList<uint> data)
        {
            var coordinates = new List<Coordinates>();
            var latLngBoundingBox = Qmid.GetBoundingCoordinates();
            var longitudeStep = (latLngBoundingBox.RightLongitude - latLngBoundingBox.LeftLongitude) / 0x8000;
            var latitudeStep = (latLngBoundingBox.UpperLatitude - latLngBoundingBox.LowerLatitude) / 0x8000;
            Coordinates coordinate = null;
            for (var i = 0; i < data.Count; i++)
            {
                if (i % 2 == 0)
                {
                    coordinate = new Coordinates
                    {
                        LongitudeDeg = latLngBoundingBox.LeftLongitude + data[i] * longitudeStep
                    };

                    Box.LeftLongitude = Math.Min(Box.LeftLongitude, coordinate.LongitudeDeg);
                    Box.RightLongitude = Math.Max(Box.RightLongitude, coordinate.LongitudeDeg);
                }
                else
                {
                    coordinate.LatitudeDeg = latLngBoundingBox.LowerLatitude + data[i] * latitudeStep;

                    Box.LowerLatitude = Math.Min(Box.LowerLatitude, coordinate.LatitudeDeg);
                    Box.UpperLatitude = Math.Max(Box.UpperLatitude, coordinate.LatitudeDeg);

                    // A coordinate is added only once its latitude is set.
                    coordinates.Add(coordinate);
                    coordinate = null;
                }
            }

            return coordinates;
        }

        #endregion
    }
}
