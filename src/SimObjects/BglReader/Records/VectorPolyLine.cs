using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class VectorPolyLine : BglNode
    {
        private const uint BIT30 = 0x40000000;
        private const uint BIT31 = 0x80000000;

        #region Properties

        public List<Coordinates> Points;

        public long PolylineOffset { get; private set; }
        public Qmid Qmid { get; set; }
        public int NbPoints { get; private set; }

        public enum PointsAltitudeTypeEnum
        {
            None,
            DifferentAltitudes,
            SameAltitude
        }

        public PointsAltitudeTypeEnum PointsAltitudeType { get; private set; }
        public int MethodType { get; private set; }
        public List<double> Altitudes { get; private set; }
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
                    return;
            }

            MethodType = fileReader.ReadByte(); // encoding method of the points: 0 = raw values, 1 and 2 = compressed

            // POINTS
            #region READING POINTS

            if (MethodType == 2)
            {
                // decode the whole data... ()
                var decompressedData = decodeMethod2(NbPoints, fileReader);

                if (decompressedData != null && decompressedData.Count > 0)
                {
                    Points = convertToCoordinates(decompressedData);
                }
            }
            else if (MethodType == 0)
            {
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
                Altitudes.Add(fileReader.ReadSingle());
            }

            #endregion
        }

        #region Methods

        private List<uint> decodeMethod2(int nbPoints, BinaryReader fileReader)
        {
            if (nbPoints > 0)
            {
                var currentPointCoordinateIndex = 0; // represents either x or y, so binary 0 or 1
                var pointIndex = 0;

                // Do all this conversion to figure out how many bytes to read exactly based on the nb of points and the
                // the number of bits used to code each point's coordinate
                var nbBitsUsedPerCoordinate = fileReader.ReadByte();
                var totalNbBitsUsed = (long)nbBitsUsedPerCoordinate * nbPoints * 2;
                if (nbPoints > int.MaxValue / 2 ||
                    (totalNbBitsUsed + 7) / 8 > fileReader.BaseStream.Length - fileReader.BaseStream.Position)
                {
                    return new List<uint>();
                }

                var totalNbBytesToRead = (int)((totalNbBitsUsed + 7) / 8);

                // ok, let's initialize the 'mask' to figure out how many bits to keep for each bytes read
                var andMask = (1 << nbBitsUsedPerCoordinate) - 1;

                var nbBitsRemainingToProcess = 0;

                DataSize = totalNbBytesToRead + 1;
                if (totalNbBytesToRead > 0)
                {
                    var decompressedDataArray = new uint[nbPoints * 2];

                    // Read the first 32 bits or what's left of it
                    uint currentData;
                    uint nbBytesReadSoFar;
                    if (totalNbBytesToRead >= 4)
                    {
                        currentData = fileReader.ReadUInt32();
                        nbBytesReadSoFar = (uint)totalNbBytesToRead - 4;
                    }
                    else
                    {
                        currentData = Utility.ReadToUint(fileReader, totalNbBytesToRead);
                        nbBytesReadSoFar = 0;
                    }

                    while (true)
                    {
                        if (nbBitsRemainingToProcess < 0)
                        {
                            var bits = (uint)((currentData << -nbBitsRemainingToProcess) & andMask) +
                                       decompressedDataArray[pointIndex * 2 + currentPointCoordinateIndex];
                            decompressedDataArray[pointIndex * 2 + currentPointCoordinateIndex] = bits;
                        }
                        else
                        {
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

                            nbBitsRemainingToProcess -= 32;
                        }
                        else
                        {
                            nbBitsRemainingToProcess += nbBitsUsedPerCoordinate;
                            currentPointCoordinateIndex++;
                        }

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

        private List<uint> decodeMethod1(int nbPoints, BinaryReader fileReader)
        {
            var firstPointX = fileReader.ReadUInt32();
            var firstPointY = fileReader.ReadUInt32();
            var secondPointDiffX = fileReader.ReadUInt32();
            var secondPointDiffY = fileReader.ReadUInt32();
            var nbInt = fileReader.ReadInt32();

            DataSize = nbInt + 20;

            if (nbPoints < 2 || nbPoints > int.MaxValue / 2 || nbInt < 0 ||
                nbInt > fileReader.BaseStream.Length - fileReader.BaseStream.Position)
            {
                return new List<uint>();
            }

            var inIntArray = fileReader.ReadBytes(nbInt);
            var decompressedDataArray = new uint[2 * (nbPoints - 2)];

            decodeMethod1_decompress(decompressedDataArray, inIntArray);

            // load: $startPointX, $startPointY, $secondPointX, $secondPointY, 
            var out2 = new uint[2 * nbPoints];
            out2[0] = firstPointX;
            out2[1] = firstPointY;
            out2[2] = out2[0] + secondPointDiffX;
            out2[3] = out2[1] + secondPointDiffY;
            for (var i = 0; i < nbPoints - 2; i++)
            {
                out2[2 * i + 4] = out2[2 * i + 2] + secondPointDiffX + decompressedDataArray[2 * i];
                out2[2 * i + 5] = out2[2 * i + 3] + secondPointDiffY + decompressedDataArray[2 * i + 1];
                secondPointDiffY += decompressedDataArray[2 * i + 1];
                secondPointDiffX += decompressedDataArray[2 * i];
            }

            return out2.ToList();
        }

        public static List<uint> decodeMethod1FromBytes(int nbPoints, byte[] listOfBytes)
        {
            var firstPointX = BitConverter.ToUInt32(listOfBytes, 0);
            var firstPointY = BitConverter.ToUInt32(listOfBytes, 4);
            var secondPointDiffX = BitConverter.ToUInt32(listOfBytes, 8);
            var secondPointDiffY = BitConverter.ToUInt32(listOfBytes, 12);
            var nbInt = BitConverter.ToInt32(listOfBytes, 16);

            if (nbPoints < 2 || nbPoints > int.MaxValue / 2 || nbInt < 0 || nbInt > listOfBytes.Length - 20)
            {
                return new List<uint>();
            }

            var inIntArray = new byte[nbInt];
            Array.Copy(listOfBytes, 20, inIntArray, 0, nbInt);
            var decompressedDataArray = new uint[2 * (nbPoints - 2)];

            decodeMethod1_decompress(decompressedDataArray, inIntArray);

            // load: $startPointX, $startPointY, $secondPointX, $secondPointY, 
            var out2 = new uint[2 * nbPoints];
            out2[0] = firstPointX;
            out2[1] = firstPointY;
            out2[2] = out2[0] + secondPointDiffX;
            out2[3] = out2[1] + secondPointDiffY;
            for (var i = 0; i < nbPoints - 2; i++)
            {
                out2[2 * i + 4] = out2[2 * i + 2] + secondPointDiffX + decompressedDataArray[2 * i];
                out2[2 * i + 5] = out2[2 * i + 3] + secondPointDiffY + decompressedDataArray[2 * i + 1];
                secondPointDiffY += decompressedDataArray[2 * i + 1];
                secondPointDiffX += decompressedDataArray[2 * i];
            }

            return out2.ToList();
        }

        private struct Method1InternalStruct
        {
            public uint Value0;
            public uint Value1;
            public uint Value2; // a shift value
        }

        private static void decodeMethod1_decompress(uint[] outputBuffer, byte[] inputBuffer)
        {
            // [0, 1, 3, 7, 15, 31, 63, 127]
            var andMasks = new uint[]
                { 0x00, 0x01, 0x03, 0x07, 0x0F, 0x1F, 0x3F, 0x7F };

            var struct1 = new Method1InternalStruct();

            var nbBytesReadSoFar = (uint)inputBuffer.Length;
            var outputBufferSize = (uint)outputBuffer.Length;

            if (inputBuffer.Length > 0)
            {
                Array.Clear(outputBuffer, 0, outputBuffer.Length);

                // initialized on the first move
                var inputIndex = 0;
                uint nbBytesReadPlusOne = 1;
                var firstValue = inputBuffer[0] >> 2;

                var nbBytesReadSoFar2 = (uint)(inputIndex + 1);
                var nbBitsRemaining = 0;

                var inputData = (uint)(inputBuffer[0] & 0x3);
                var inputIndex2 = 0u;
                var valueToAdd = 0u;
                if (inputData != 0)
                {
                    uint nbBytesReadPlusOne2;

                    if (nbBytesReadPlusOne >= nbBytesReadSoFar)
                    {
                        nbBytesReadSoFar = uint.MaxValue;
                        nbBytesReadPlusOne2 = nbBytesReadSoFar;
                    }
                    else
                    {
                        valueToAdd = (inputData << 8) | inputBuffer[nbBytesReadSoFar2];
                        nbBitsRemaining += 8;
                        nbBytesReadSoFar2++;
                        nbBytesReadPlusOne++;
                        nbBytesReadPlusOne2 = nbBytesReadPlusOne;
                    }

                    if (nbBitsRemaining >= 4)
                    {
                        nbBitsRemaining -= 4;
                        var offset = valueToAdd >> nbBitsRemaining;

                        inputIndex2 = valueToAdd & andMasks[nbBitsRemaining];
                        nbBytesReadPlusOne2 = offset;
                        nbBytesReadSoFar = offset;
                    }

                    if (inputData < BIT31)
                    {
                        var flag = inputData + 1;

                        for (var k = 0; k < flag; k++)
                        {
                            var flag2 = nbBytesReadPlusOne2;
                            if (nbBytesReadPlusOne2 >= 8)
                            {
                                var num7 = nbBytesReadPlusOne2 / 8;
                                flag2 = nbBytesReadPlusOne2 % 8;
                                do
                                {
                                    if (nbBytesReadPlusOne < inputBuffer.Length)
                                    {
                                        inputIndex2 = inputBuffer[nbBytesReadSoFar2] &
                                                      andMasks[nbBitsRemaining];
                                        nbBytesReadSoFar2++;
                                        nbBytesReadPlusOne2 = nbBytesReadSoFar;
                                        nbBytesReadPlusOne++;
                                    }
                                } while (--num7 != 0);
                            }

                            if (flag2 != 0)
                            {
                                if (nbBitsRemaining < flag2 && nbBytesReadPlusOne < inputBuffer.Length)
                                {
                                    inputIndex2 = (inputIndex2 << 8) | inputBuffer[nbBytesReadSoFar2];
                                    nbBytesReadSoFar2++;
                                    nbBytesReadPlusOne++;
                                    nbBitsRemaining += 8;
                                }

                                if (nbBitsRemaining >= flag2)
                                {
                                    nbBitsRemaining -= (int)flag2;
                                    inputIndex2 &= andMasks[nbBitsRemaining];
                                }
                            }
                        }
                    }

                    nbBitsRemaining = 0;
                    inputIndex2 = 0;
                }

                if (firstValue > 0)
                {
                    for (var l = 0; l < firstValue; l++)
                    {
                        var flag3 = (uint)(1 << (firstValue - 1 - l));
                        uint flag4 = 0;
                        if (l > 0 && outputBufferSize > 0)
                        {
                            while (flag4 < outputBufferSize)
                            {
                                if ((outputBuffer[flag4] & BIT30) != 0)
                                {
                                    var flag5 = false;
                                    if (nbBitsRemaining == 0)
                                    {
                                        nbBitsRemaining = 8;
                                        if (nbBytesReadPlusOne >= inputBuffer.Length)
                                        {
                                            outputBuffer[flag4] = outputBuffer[flag4] | flag3;
                                            flag5 = true;
                                        }
                                        else
                                        {
                                            inputIndex2 = inputBuffer[nbBytesReadSoFar2];
                                            nbBytesReadSoFar2++;
                                            nbBytesReadPlusOne++;
                                        }
                                    }

                                    if (!flag5)
                                    {
                                        nbBitsRemaining--;
                                        var num9 = (int)(inputIndex2 >> nbBitsRemaining);
                                        inputIndex2 &= andMasks[nbBitsRemaining];
                                        if (num9 != 0)
                                        {
                                            outputBuffer[flag4] |= flag3;
                                        }
                                    }
                                }

                                flag4++;
                            }
                        }

                        flag4 = 0;
                        struct1.Value0 = 0;
                        struct1.Value2 = 8;
                        while (flag4 < outputBufferSize)
                        {
                            if ((outputBuffer[flag4] & BIT30) == 0)
                            {
                                var num10 = (int)struct1.Value2 / 8;
                                if (num10 == 0)
                                {
                                    if (writeOutputWithoutSkip(ref nbBitsRemaining, ref nbBytesReadPlusOne,
                                        ref inputIndex2, inputBuffer, ref nbBytesReadSoFar2, andMasks, ref struct1,
                                        outputBuffer, flag4, ref flag3))
                                    {
                                        struct1.Value2 += 4;
                                        if (struct1.Value2 > 96u)
                                        {
                                            struct1.Value2 = 96;
                                        }
                                    }
                                }
                                else
                                {
                                    struct1.Value1 = 1u << (num10 & ushort.MaxValue);
                                    var flag6 = true;
                                    if (nbBitsRemaining == 0)
                                    {
                                        nbBitsRemaining = 8;
                                        if (nbBytesReadPlusOne >= inputBuffer.Length)
                                        {
                                            flag6 = false;
                                            if (writeOutputWithSkip(ref nbBitsRemaining, ref nbBytesReadPlusOne,
                                                    ref inputIndex2, ref nbBytesReadSoFar2, inputBuffer, andMasks,
                                                    num10, outputBufferSize, ref struct1, ref flag4, outputBuffer,
                                                    flag3))
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            inputIndex2 = inputBuffer[nbBytesReadSoFar2];
                                            nbBytesReadSoFar2++;
                                            nbBytesReadPlusOne++;
                                        }
                                    }

                                    if (flag6)
                                    {
                                        nbBitsRemaining--;
                                        var num11 = (int)(inputIndex2 >> nbBitsRemaining);
                                        inputIndex2 &= andMasks[nbBitsRemaining];
                                        if (num11 != 0)
                                        {
                                            if (writeOutputWithSkip(ref nbBitsRemaining, ref nbBytesReadPlusOne,
                                                ref inputIndex2, ref nbBytesReadSoFar2, inputBuffer, andMasks, num10,
                                                outputBufferSize, ref struct1, ref flag4, outputBuffer, flag3))
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (struct1.Value1 > 0)
                                            {
                                                while (flag4 < outputBufferSize && struct1.Value1 > 0)
                                                {
                                                    if ((outputBuffer[flag4] & BIT30) == 0)
                                                    {
                                                        struct1.Value1--;
                                                    }

                                                    flag4++;
                                                }
                                            }

                                            flag4--;
                                            struct1.Value2 += 5;
                                            if (struct1.Value2 > 96)
                                            {
                                                struct1.Value2 = 96;
                                            }
                                        }
                                    }
                                }
                            }

                            flag4++;
                        }

                        nbBitsRemaining = 0;
                        inputIndex2 = 0;
                    }
                }

                for (var m = 0; m < outputBuffer.Length; m++)
                {
                    if (outputBuffer[m] != 0)
                    {
                        // 2's complement
                        var flag7 = ((outputBuffer[m] > 0x7FFFFFFF) ? 1 : 0) != 0;
                        outputBuffer[m] &= ~(BIT30 | BIT31);
                        if (flag7)
                        {
                            outputBuffer[m] = (~outputBuffer[m] + 1);
                        }
                    }
                }
            }
        }

        private static bool writeOutputWithSkip(ref int nbBitsRemainingToProcess, ref uint nbBytesReadSoFar,
            ref uint inputData, ref uint inputIndex, byte[] inputBuffer, IList<uint> andMask, int nbBitsNeeded,
            uint outputBufferSize, ref Method1InternalStruct struct1, ref uint outputIndex, uint[] outputBuffer,
            uint valueToAdd)
        {
            var localDataRead1 = 0U;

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
                    localDataRead1 = uint.MaxValue;
                }
            }

            if (localDataRead1 != uint.MaxValue)
            {
                nbBitsRemainingToProcess--;
                localDataRead1 = inputData >> nbBitsRemainingToProcess;
                inputData &= andMask[nbBitsRemainingToProcess];
            }

            // read the number of output entries to skip
            var localDataRead = 0u;
            var localDataRead2 = nbBitsNeeded;
            if (nbBitsNeeded >= 8)
            {
                var num3 = nbBitsNeeded / 8;
                localDataRead2 = nbBitsNeeded - 8 * num3;
                var dataReadNow = uint.MaxValue;
                if (nbBytesReadSoFar < inputBuffer.Length)
                {
                    var flag = inputBuffer[(int)inputIndex];
                    nbBytesReadSoFar++;
                    inputIndex++;
                    dataReadNow = (inputData << (8 - nbBitsRemainingToProcess)) + ((uint)flag >> nbBitsRemainingToProcess);
                    inputData = flag & andMask[nbBitsRemainingToProcess];
                }

                localDataRead = dataReadNow;
            }

            if (localDataRead2 != 0)
            {
                if (nbBitsRemainingToProcess < localDataRead2 && nbBytesReadSoFar >= inputBuffer.Length)
                {
                    localDataRead = uint.MaxValue;
                }
                else
                {
                    if (nbBitsRemainingToProcess < localDataRead2 && nbBytesReadSoFar < inputBuffer.Length)
                    {
                        inputData = (inputData << 8) | inputBuffer[(int)inputIndex];
                        inputIndex++;
                        nbBitsRemainingToProcess += 8;
                        nbBytesReadSoFar++;
                    }

                    nbBitsRemainingToProcess -= localDataRead2;
                    localDataRead = (localDataRead << (localDataRead2 & 65535)) +
                                    (inputData >> nbBitsRemainingToProcess);
                    inputData &= andMask[nbBitsRemainingToProcess];
                }
            }

            struct1.Value0 = localDataRead;
            while (struct1.Value0 > 0U)
            {
                if (outputIndex >= outputBufferSize)
                {
                    return true;
                }

                if ((outputBuffer[(int)outputIndex] & BIT30) == 0u)
                {
                    struct1.Value0--;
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
            setOutputValue(outputBuffer, (int)outputIndex, valueToAdd, localDataRead1 != 0, ref struct1, 6);

            return false;
        }

        private static bool writeOutputWithoutSkip(ref int nbBitsRemainingToProcess, ref uint nbBytesReadSoFar,
            ref uint inputData, IList<byte> inputBuffer, ref uint inputIndex, IList<uint> andMask,
            ref Method1InternalStruct struct1, IList<uint> outputBuffer, uint outputIndex, ref uint valueToAdd)
        {
            var localDataRead1 = 0u;
            var readByteOk = true;

            // if we need to read one more byte
            if (nbBitsRemainingToProcess == 0)
            {
                localDataRead1 = nbBytesReadSoFar;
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
                localDataRead1 = (inputData >> nbBitsRemainingToProcess);

                // remove at the beginning that bit we just read...
                inputData &= andMask[nbBitsRemainingToProcess];

                if (localDataRead1 == 0)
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
                    localDataRead1 = nbBytesReadSoFar;
                }
                else
                {
                    localDataRead1 = uint.MaxValue;
                }
            }

            if (nbBitsRemainingToProcess < 8 || localDataRead1 != uint.MaxValue)
            {
                nbBitsRemainingToProcess--;
                localDataRead1 = inputData >> nbBitsRemainingToProcess;
                inputData &= andMask[nbBitsRemainingToProcess];
            }

            setOutputValue(outputBuffer, (int)outputIndex, valueToAdd, (localDataRead1 & 65535U) != 0, ref struct1, 3);

            return false;
        }

        private static void setOutputValue(IList<uint> outputBuffer, int outputIndex, uint valueToAdd, bool setBit31,
            ref Method1InternalStruct struct1, int value2Decrement)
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

            struct1.Value2 -= (uint)value2Decrement;
            if (struct1.Value2 <= 0x7FFFFFFF) return;

            struct1.Value2 = 0;
        }

        #endregion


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

                    coordinates.Add(coordinate);
                    coordinate = null;
                }
            }

            return coordinates;
        }

        #endregion
    }
}
