/*
 * Round-trips a ParamStruct through a temporary file and reads it back with XmlUtils.LoadXml,
 * which checks it against the embedded schema. xUnit creates a new instance for each test, so each
 * test gets its own path from GetTempFileName, and Dispose deletes that file. The file is written
 * either compressed by WriteCompressedXmlToFile or plain by XmlSerializer. The tests expect equal
 * values after the round trip, a plain file that loads too, and null rather than an exception when
 * the file breaks the schema.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Pelleren.Support;
using Xunit;

namespace Pelleren.Tests
{
    /// <summary>
    /// Save and Load parameters: the file that Inverter.SaveParam writes and that Main's Load
    /// parameters reads back through the embedded schema.
    /// </summary>
    public class ParamFileTests : IDisposable
    {
        /// <summary>
        /// The namespace that the loaded document must carry. The hand-written file in the schema
        /// test declares this same value as its xmlns.
        /// </summary>
        private const string SchemaNamespace = "ParamStruct.xsd";
        /// <summary>
        /// Manifest resource name of the schema, the same name that XmlFileTests reads the schema
        /// from.
        /// </summary>
        private const string SchemaResource = "Pelleren.Support.ParamStruct.xsd";

        /// <summary>
        /// GetTempFileName creates an empty file at once, and each test overwrites it before
        /// loading.
        /// </summary>
        private readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(this.path);
        }

        /// <summary>
        /// The second item stores 65535 and 65436 with isSign set. ParamPropertyTests shows these
        /// raw 16-bit words read as -1 and -100 when signed. It also has an empty units string.
        /// </summary>
        private static ParamStruct CreateParamStruct()
        {
            ParamStruct ps = new ParamStruct();
            ps.SaveParameterList = new InverterSaveProperty();
            ps.SaveParameterList.InverterFamily = 900;
            ps.SaveParameterList.InverterCode = 9;
            ps.SaveParameterList.InverterVersion = 288;
            ps.SaveParameterList.InverterName = "V900";
            ps.SaveParameterList.Items = new ParamSaveProperty[]
            {
                new ParamSaveProperty { groupNum = "F0", paramNum = 3, currentValue = 5000, defValue = 4000, maxValue = 6000, minValue = 0, units = "Hz", decimalPlace = 2, isSign = false },
                new ParamSaveProperty { groupNum = "F1", paramNum = 12, currentValue = 65535, defValue = 0, maxValue = 100, minValue = 65436, units = "", decimalPlace = 1, isSign = true },
            };
            return ps;
        }

        private object Load()
        {
            // LoadXml takes the path, the expected namespace, the schema resource name and the
            // target type. It returns an object, which the tests cast and which is null when
            // loading fails.
            return new XmlUtils().LoadXml(this.path, SchemaNamespace, SchemaResource, typeof(ParamStruct));
        }

        [Fact]
        public void SavedFileLoadsBackWithEqualValues()
        {
            ParamStruct saved = CreateParamStruct();
            new XmlUtils().WriteCompressedXmlToFile(saved, typeof(ParamStruct), this.path);

            ParamStruct loaded = this.Load() as ParamStruct;

            Assert.NotNull(loaded);
            InverterSaveProperty expected = saved.SaveParameterList;
            InverterSaveProperty actual = loaded.SaveParameterList;
            // The four header fields are compared as one array, so a single failure reports all of
            // them.
            Assert.Equal(new object[] { 900, 9, 288, "V900" },
                new object[] { actual.InverterFamily, actual.InverterCode, actual.InverterVersion, actual.InverterName });
            Assert.Equal(expected.Items.Length, actual.Items.Length);
            for (int i = 0; i < expected.Items.Length; i++)
            {
                ParamSaveProperty e = expected.Items[i];
                ParamSaveProperty a = actual.Items[i];
                // All nine fields of each item are compared in the same order, including the
                // signed flag and the decimal places.
                Assert.Equal(new object[] { e.groupNum, e.paramNum, e.currentValue, e.defValue, e.maxValue, e.minValue, e.units, e.decimalPlace, e.isSign },
                    new object[] { a.groupNum, a.paramNum, a.currentValue, a.defValue, a.maxValue, a.minValue, a.units, a.decimalPlace, a.isSign });
            }
        }

        [Fact]
        public void UncompressedFileLoads()
        {
            // The file is written uncompressed, so LoadXml must accept plain XML as well as the
            // compressed form.
            using (FileStream stream = new FileStream(this.path, FileMode.Create))
            {
                new XmlSerializer(typeof(ParamStruct)).Serialize(stream, CreateParamStruct());
            }

            ParamStruct loaded = this.Load() as ParamStruct;

            Assert.NotNull(loaded);
            Assert.Equal("F1", loaded.SaveParameterList.Items[1].groupNum);
        }

        [Fact]
        public void FileThatBreaksTheSchemaGivesNull()
        {
            // InverterCode is missing, which the serializer alone would accept.
            File.WriteAllText(this.path,
                "<ParamStruct xmlns=\"ParamStruct.xsd\"><SaveParameterList>"
                + "<InverterFamily>900</InverterFamily><InverterVersion>288</InverterVersion>"
                + "<InverterFileVersion>0</InverterFileVersion></SaveParameterList></ParamStruct>");

            // The schema failure is reported by a null result, not by an exception.
            Assert.Null(this.Load());
        }
    }
}
