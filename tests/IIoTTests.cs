/*
 * Runs the IIoT library's JSON blocks and cloud certificate blocks the way the PLC runtime does.
 * Every variable a block sees comes from Plc.Variable, is wrapped with Plc.AnyOf wherever the
 * block takes an ANY, and is prepared in place with Init or ctor. The parser and writer work over
 * several cycles, so Cycle repeats __Process until their done or error flags rise. The coder,
 * decoder and certificate blocks answer within the call. Certificate blocks have their STRING
 * pointers bound by reflection, and file-based cases use this instance's temporary folder.
 */
using System;
using System.IO;
using System.Iec61131Lib;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using IIoT_Library_5;
using IIoT_Library_5.CertFunctionBlocks;
using IIoT_Library_5.JsonFunctionBlocks;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using JSON;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 010 IIoT library: the JSON blocks and the cloud certificate blocks, run as the runtime runs
    /// them (__Init once, __Process per cycle, the user methods), their variables in memory that
    /// does not move
    /// </summary>
    public unsafe class IIoTTests
    {
        /// <summary>
        /// A nested structure whose field names are the keys the JSON blocks read and write.
        /// </summary>
        [Structure]
        public struct TEST_UDT_POINT
        {
            public int diX;
            public double lrY;
        }

        /// <summary>
        /// Three 2-byte INT elements fill the 6 bytes. Only the first is declared as a field; the
        /// tests reach the others by pointer arithmetic from it.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 6)]
        [Array(1)]
        [ArrayDimension(0, 0, 2)]
        [DataType("INT")]
        public struct TEST_ARR_INT_0_2
        {
            [FieldOffset(0)]
            public short Anchor;
        }

        /// <summary>
        /// Holds one member of each kind the JSON tests cover: bool, int, double, IecString80, a
        /// nested structure and an INT array. JSON keys match these names exactly.
        /// </summary>
        [Structure]
        public struct TEST_UDT
        {
            public bool xOn;
            public int diCount;
            public double lrValue;
            public IecString80 strName;
            public TEST_UDT_POINT udtPoint;
            public TEST_ARR_INT_0_2 arrValues;
        }

        /// <summary>
        /// Each test instance gets its own temporary folder for the files the coder, decoder and
        /// certificate tests write.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// A STRING[200] variable holding the text
        /// </summary>
        private static IIoTLibraryString200* Text(string text)
        {
            IIoTLibraryString200* variable = Plc.Variable<IIoTLibraryString200>();
            variable->Init();
            variable->s.Init(text);
            return variable;
        }

        private static TEST_UDT* Udt()
        {
            TEST_UDT* udt = Plc.Variable<TEST_UDT>();
            // The string member is constructed in place. The other members start at zero, which
            // the writer test relies on for its two unset array elements.
            udt->strName.ctor();
            return udt;
        }

        /// <summary>
        /// Runs cycles until the block's worker has reported
        /// </summary>
        private static void Cycle(Action process, Func<bool> reported)
        {
            // Each spin is one cycle, __Process first and then the check; the assertion fails if
            // 10 s pass without a report.
            Assert.True(SpinWait.SpinUntil(() => { process(); return reported(); }, 10000));
        }

        // ---- IIoT_JSON_Parser_2 / IIoT_JSON_Writer_2 -------------------------------------------

        [Fact]
        public void ParserFillsStructFromJson()
        {
            TEST_UDT* udt = Udt();
            IIoT_JSON_Parser_2 parser = new IIoT_JSON_Parser_2();
            parser.__Init();
            // The trailing "extra" key has no member in TEST_UDT, yet the parse still ends in
            // xDone, so unknown keys are skipped.
            parser.anyJsonString = Plc.AnyOf(Text("{\"xOn\":true,\"diCount\":-7,\"lrValue\":2.5,\"strName\":\"pump\",\"udtPoint\":{\"diX\":3,\"lrY\":0.5},\"arrValues\":[1,2,3],\"extra\":0}"));
            parser.anyResult = Plc.AnyOf(udt);
            parser.xProcess = true;
            Cycle(parser.__Process, () => parser.xDone || parser.xError);

            Assert.True(parser.xDone);
            Assert.True(udt->xOn);
            Assert.Equal(-7, udt->diCount);
            Assert.Equal(2.5, udt->lrValue);
            Assert.Equal("pump", udt->strName.ToString());
            Assert.Equal(3, udt->udtPoint.diX);
            Assert.Equal(0.5, udt->udtPoint.lrY);
            // The three INT elements are read as a span that starts at the declared first element.
            Assert.Equal(new short[] { 1, 2, 3 }, new ReadOnlySpan<short>(&udt->arrValues, 3).ToArray());
        }

        [Fact]
        public void ParserReportsEmptyInputAndSyntaxError()
        {
            IIoT_JSON_Parser_2 parser = new IIoT_JSON_Parser_2();
            parser.__Init();
            parser.anyResult = Plc.AnyOf(Udt());
            parser.xProcess = true;
            // No anyJsonString is bound, so the parser has no input. This case and the writer's
            // missing structure both report 258.
            Cycle(parser.__Process, () => parser.wErrorCode != 0);
            Assert.True(parser.xError);
            Assert.Equal(258, parser.wErrorCode);

            // xProcess is dropped for one cycle before the next request. Because Cycle stops on
            // any nonzero wErrorCode, the 512 check also proves the earlier 258 was not left
            // standing.
            parser.xProcess = false;
            parser.__Process();
            // The text stops right after a key's colon, which makes it a syntax error.
            parser.anyJsonString = Plc.AnyOf(Text("{\"xOn\":"));
            parser.xProcess = true;
            Cycle(parser.__Process, () => parser.wErrorCode != 0);
            Assert.Equal(512, parser.wErrorCode);
        }

        [Fact]
        public void WriterPrintsStructAsStrings()
        {
            TEST_UDT* udt = Udt();
            // Every member is set except the first two array elements, which stay 0 and come out
            // as "0".
            udt->xOn = true;
            udt->diCount = -7;
            udt->lrValue = 2.5;
            udt->strName.s.Init("pump");
            udt->udtPoint.diX = 3;
            udt->udtPoint.lrY = 0.5;
            ((short*)&udt->arrValues)[2] = 3;
            IIoTLibraryString200* result = Text("");
            // xValueAsString quotes every number and xBoolAsNum writes TRUE as 1; together they
            // give "1" for xOn.
            IIoT_JSON_Writer_2 writer = new IIoT_JSON_Writer_2 { xValueAsString = true, xBoolAsNum = true };
            writer.__Init();
            writer.anyStruct = Plc.AnyOf(udt);
            writer.anyResult = Plc.AnyOf(result);
            writer.xProcess = true;
            Cycle(writer.__Process, () => writer.xDone || writer.xError);

            const string expected = "{\"xOn\":\"1\",\"diCount\":\"-7\",\"lrValue\":\"2.5\",\"strName\":\"pump\",\"udtPoint\":{\"diX\":\"3\",\"lrY\":\"0.5\"},\"arrValues\":[\"0\",\"0\",\"3\"]}";
            Assert.True(writer.xDone);
            Assert.Equal(expected, result->s.ToString());
            // udSize reports the text's length, which equals its character count here because the
            // text is all ASCII.
            Assert.Equal((uint)expected.Length, writer.udSize);
        }

        [Fact]
        public void WriterReportsEmptyStruct()
        {
            IIoT_JSON_Writer_2 writer = new IIoT_JSON_Writer_2();
            writer.__Init();
            writer.anyResult = Plc.AnyOf(Text(""));
            writer.xProcess = true;
            // anyStruct is never bound, so the writer has nothing to print.
            Cycle(writer.__Process, () => writer.wErrorCode != 0);
            Assert.True(writer.xError);
            Assert.Equal(258, writer.wErrorCode);
        }

        // ---- IIoT_JSON_Coder_2 / IIoT_JSON_Decoder_2 -------------------------------------------

        [Fact]
        public void CoderBuildsAndPrintsDocument()
        {
            // With EN on, one __Init and one __Process set the block up. The methods called
            // afterwards with TRUE as their first argument return their result at once.
            IIoT_JSON_Coder_2 coder = new IIoT_JSON_Coder_2 { EN = true };
            coder.__Init();
            coder.__Process();
            JSON_UDT_STATUS status = default;
            status.Init();
            // An int variable holding 42, passed through an Any like every value the methods take.
            int* count = Plc.Variable<int>();
            *count = 42;
            Any value = Plc.AnyOf(count);
            // Each key is a new STRING[200] variable made on the spot. The keys appear in the
            // printed document in the order they were added.
            Assert.True(coder.Add_element(true, ref Text("count")->s, ref value, ref status));
            value = Plc.AnyOf(Text("pump"));
            Assert.True(coder.Add_element(true, ref Text("name")->s, ref value, ref status));
            TEST_ARR_INT_0_2* values = Plc.Variable<TEST_ARR_INT_0_2>();
            ((short*)values)[0] = 7;
            value = Plc.AnyOf(values);
            // Add_array takes the whole three-element array. Only element 0 is set, so the
            // document holds [7,0,0].
            Assert.True(coder.Add_array(true, ref Text("values")->s, ref value, ref status));

            Any buffer = Plc.AnyOf(Text(""));
            uint* length = Plc.Variable<uint>();
            Any bufferCount = Plc.AnyOf(length);
            // bufferCount points at the uint that receives the printed length, and the text goes
            // into the STRING[200] behind buffer.
            Assert.True(coder.Print_to_buf(true, ref buffer, ref bufferCount, ref status));
            string path = Path.Combine(folder, "coder.json");
            Assert.True(coder.Print_to_file(true, ref Text(path)->s, ref status));

            const string expected = "{\"count\":42,\"name\":\"pump\",\"values\":[7,0,0]}";
            Assert.True(coder.ENO);
            // buffer.pValue still points at the variable Plc.AnyOf wrapped, so the result is read
            // back through it.
            Assert.Equal(expected, ((IIoTLibraryString200*)buffer.pValue)->s.ToString());
            Assert.Equal((uint)expected.Length, *length);
            // Print_to_file writes the same text as Print_to_buf, to the path given as a STRING.
            Assert.Equal(expected, File.ReadAllText(path));
        }

        [Fact]
        public void CoderRejectsStructAsElement()
        {
            IIoT_JSON_Coder_2 coder = new IIoT_JSON_Coder_2 { EN = true };
            coder.__Init();
            coder.__Process();
            JSON_UDT_STATUS status = default;
            status.Init();
            Any value = Plc.AnyOf(Udt());
            // Add_element takes only elementary values. A structure is refused with FALSE and a
            // filled-in status rather than an exception.
            Assert.False(coder.Add_element(true, ref Text("udt")->s, ref value, ref status));
            Assert.True(status.xError);
            Assert.Equal(10, status.wDiagCode); // TypeIsNotElementary
            Assert.Equal("TypeIsNotElementary", status.strDiagMsg.ToString());
        }

        [Fact]
        public void DecoderReadsValuesAndPrintsDocument()
        {
            IIoT_JSON_Decoder_2 decoder = new IIoT_JSON_Decoder_2 { EN = true };
            decoder.__Init();
            // Without x_IsPath, the bound text is the JSON itself, and __Process parses it once
            // before the methods are called.
            decoder.anyJsonData = Plc.AnyOf(Text("{\"name\":\"pump\",\"count\":42,\"pos\":{\"x\":1.5}}"));
            decoder.__Process();
            JSON_UDT_STATUS status = default;
            status.Init();
            JSON_UDT_VALUE value = default;
            value.Init();
            Any key = Plc.AnyOf(Text("count"));
            Assert.True(decoder.Get_value(true, ref key, ref value, ref status));
            Assert.Equal(JSON_EN_DATA_TYPE.LINT_VALUE, value.enType);
            // Integer values come back typed LINT, in the liValue member.
            Assert.Equal(42, value.liValue);
            key = Plc.AnyOf(Text("pos"));
            IIoTLibraryString200* pos = Text("");
            // For a key that holds an object, Get_any_string gives that object's JSON text
            // unchanged.
            Assert.True(decoder.Get_any_string(true, ref key, ref pos->s, ref status));
            Assert.Equal("{\"x\":1.5}", pos->s.ToString());

            Any buffer = Plc.AnyOf(Text(""));
            // Here the length lands in a ushort, where the coder test used a uint; the ANY accepts
            // either.
            Any bufferCount = Plc.AnyOf(Plc.Variable<ushort>());
            Assert.True(decoder.Print_to_buf(true, ref buffer, ref bufferCount, ref status));
            // The printout reproduces the input exactly, including the key order.
            Assert.Equal("{\"name\":\"pump\",\"count\":42,\"pos\":{\"x\":1.5}}", ((IIoTLibraryString200*)buffer.pValue)->s.ToString());
            string path = Path.Combine(folder, "decoder.json");
            Assert.True(decoder.Print_to_file(true, ref Text(path)->s, ref status));

            // The printed file, read back by path, with a key through the tree
            IIoT_JSON_Decoder_2 fromFile = new IIoT_JSON_Decoder_2 { EN = true, x_IsPath = true, x_GetTree = true };
            fromFile.__Init();
            fromFile.anyJsonData = Plc.AnyOf(Text(path));
            fromFile.__Process();
            key = Plc.AnyOf(Text("pos.x"));
            Assert.True(fromFile.Get_value(true, ref key, ref value, ref status));
            Assert.True(fromFile.ENO);
            Assert.Equal(JSON_EN_DATA_TYPE.LREAL_VALUE, value.enType);
            Assert.Equal(1.5, value.lrValue);
        }

        [Fact]
        public void DecoderReportsUnknownKey()
        {
            IIoT_JSON_Decoder_2 decoder = new IIoT_JSON_Decoder_2 { EN = true };
            decoder.__Init();
            decoder.anyJsonData = Plc.AnyOf(Text("{\"count\":42}"));
            decoder.__Process();
            JSON_UDT_STATUS status = default;
            status.Init();
            JSON_UDT_VALUE value = default;
            value.Init();
            Any key = Plc.AnyOf(Text("cnt"));
            // A misspelled key fails the call, marks the value ERR_KEY_VALUE and sets the status
            // code.
            Assert.False(decoder.Get_value(true, ref key, ref value, ref status));
            Assert.Equal(JSON_EN_DATA_TYPE.ERR_KEY_VALUE, value.enType);
            Assert.Equal(8, status.wDiagCode); // Invalid_Key
        }

        // ---- Certificate blocks -----------------------------------------------------------------

        /// <summary>
        /// Binds every STRING InOut of an AWS or Azure block to a STRING[200] variable: the inputs
        /// to the given texts, the outputs empty
        /// </summary>
        private static void BindStrings(object block, string host, string device, string ca, string cert, string key, string user)
        {
            // Field names and their texts alternate, so the text for a name is the entry right
            // after it.
            string[] inputs = { "strHostName", host, "strDeviceID", device, "strCAPath", ca, "strCertPath", cert, "strKeyPath", key, "strUserStr", user };
            foreach (FieldInfo field in block.GetType().GetFields())
            {
                // Only STRING pointer fields are touched. Each one gets a new STRING[200]
                // variable, empty when its name is not listed, so the outputs have somewhere to
                // write.
                if (field.FieldType == typeof(IecStringEx*))
                {
                    int input = Array.IndexOf(inputs, field.Name);
                    // FieldInfo.SetValue takes an object, so the pointer is boxed with Pointer.Box
                    // under its pointer type.
                    field.SetValue(block, Pointer.Box(&Text(input >= 0 ? inputs[input + 1] : "")->s, typeof(IecStringEx*)));
                }
            }
        }

        private string[] CertificateFiles()
        {
            string[] files = { Path.Combine(folder, "ca.pem"), Path.Combine(folder, "cert.pem"), Path.Combine(folder, "key.pem") };
            foreach (string file in files)
            {
                // All three files get the same short text. These tests only need the files to
                // exist, and a missing path is what the AWS error test checks.
                File.WriteAllText(file, "-----BEGIN-----");
            }
            return files;
        }

        [Fact]
        public void AwsCertificateInfoSetsMqttSettings()
        {
            string[] files = CertificateFiles();
            IIoT_AwsCertificateInfo_2 aws = new IIoT_AwsCertificateInfo_2();
            BindStrings(aws, "a1.iot.eu-central-1.amazonaws.com", "dev1", files[0], files[1], files[2], "");
            aws.__Init();
            aws.xEnable = true;
            // One __Process with xEnable TRUE is enough for the settings to be ready.
            aws.__Process();

            Assert.True(aws.xValid);
            // The host name becomes an ssl URI on port 8883, the device ID serves as the MQTT
            // client ID, and the key path is passed through unchanged.
            Assert.Equal("ssl://a1.iot.eu-central-1.amazonaws.com:8883", aws.strMqttHostName->ToString());
            Assert.Equal("dev1", aws.strMqttClientID->ToString());
            Assert.Equal(files[2], aws.strMqttKey->ToString());
        }

        [Fact]
        public void AwsCertificateInfoReportsMissingFile()
        {
            string[] files = CertificateFiles();
            IIoT_AwsCertificateInfo_2 aws = new IIoT_AwsCertificateInfo_2();
            // Only the certificate path points to a missing file; that gives diagnostic 2 and no
            // valid settings.
            BindStrings(aws, "a1.iot.eu-central-1.amazonaws.com", "dev1", files[0], Path.Combine(folder, "missing.pem"), files[2], "");
            aws.__Init();
            aws.xEnable = true;
            aws.__Process();

            Assert.False(aws.xValid);
            Assert.True(aws.xError);
            Assert.Equal(2, aws.wDiag);
        }

        [Fact]
        public void AzureCertificateInfoSetsMqttSettings()
        {
            string[] files = CertificateFiles();
            IIoT_AzureCertificateInfo_2 azure = new IIoT_AzureCertificateInfo_2();
            BindStrings(azure, "hub1.azure-devices.net", "dev1", files[0], files[1], files[2], "");
            azure.__Init();
            azure.xEnable = true;
            azure.__Process();

            Assert.True(azure.xValid);
            // The user name joins the host, the device ID and an api-version query; the
            // certificate path is passed through unchanged.
            Assert.Equal("hub1.azure-devices.net/dev1/?api-version=2018-06-30", azure.strMqttUserName->ToString());
            Assert.Equal("ssl://hub1.azure-devices.net:8883", azure.strMqttHostName->ToString());
            Assert.Equal(files[1], azure.strMqttCert->ToString());
        }

        [Fact]
        public void AzureCertificateInfoReportsEmptyHost()
        {
            string[] files = CertificateFiles();
            IIoT_AzureCertificateInfo_2 azure = new IIoT_AzureCertificateInfo_2();
            // An empty host name gives diagnostic 1.
            BindStrings(azure, "", "dev1", files[0], files[1], files[2], "");
            azure.__Init();
            azure.xEnable = true;
            azure.__Process();

            Assert.True(azure.xError);
            Assert.Equal(1, azure.wDiag);
        }

        [Fact]
        public void AliCertificateInfoSignsDeviceTriple()
        {
            IIoT_AliCertificateInfo_2 ali = new IIoT_AliCertificateInfo_2 { xEnable = true };
            // The three inputs are STRING members held by the block itself and filled in place.
            // The three outputs are pointers, bound here to new STRING[200] variables.
            ali.strProductKey.Init("a1B2c3");
            ali.strDeviceName.Init("dev1");
            ali.strDeviceSecret.Init("secret");
            ali.strClientId = &Text("")->s;
            ali.strUserName = &Text("")->s;
            ali.strPassWord = &Text("")->s;
            ali.__Init();
            ali.__Process();

            Assert.True(ali.xValid);
            // The client ID is the product key and device name joined by a dot, followed by a
            // fixed securemode and signmethod part between bars. The user name is the device name,
            // an ampersand and the product key.
            Assert.Equal("a1B2c3.dev1|securemode=3,signmethod=hmacsha1|", ali.strClientId->ToString());
            Assert.Equal("dev1&a1B2c3", ali.strUserName->ToString());
            // HMAC-SHA1("secret", "clientIda1B2c3.dev1deviceNamedev1productKeya1B2c3")
            Assert.Equal("9229A20FF9D85D22856BB0106EB8D0BF4A0F2262", ali.strPassWord->ToString());
        }

        [Fact]
        public void AliCertificateInfoReportsEmptySecret()
        {
            IIoT_AliCertificateInfo_2 ali = new IIoT_AliCertificateInfo_2 { xEnable = true };
            ali.strProductKey.Init("a1B2c3");
            ali.strDeviceName.Init("dev1");
            // ctor leaves the secret empty, which gives diagnostic 1 and no valid settings.
            ali.strDeviceSecret.ctor();
            ali.__Init();
            ali.__Process();

            Assert.False(ali.xValid);
            Assert.True(ali.xError);
            Assert.Equal(1, ali.wDiag);
        }
    }
}
