using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using Xunit;

namespace ExcelCommunicator.Tests
{
    /// <summary>
    /// Runs the model workbook (model/Model.xlsx) through Parser and the Excel stand-in.
    /// </summary>
    public class ParserTests : IDisposable
    {
        /// <summary>
        /// {0} takes the workbook path and {1} the temporary folder. The outputs are, by index, 0
        /// the range A1:B6, 1 the sheet's first chart and 2 the single cell B3. The two inputs, B1
        /// then B2, mean a run needs exactly two values in that order.
        /// </summary>
        private const string ConfigurationXml =
            @"<Configuration>
                <TemporaryFolder>{1}</TemporaryFolder>
                <ExcelFilePath>{0}</ExcelFilePath>
                <Outputs>
                  <Output><Start>A1</Start><End>B6</End><SheetIndex>1</SheetIndex><DataType>Values</DataType><FullName>Model</FullName></Output>
                  <Output><SheetIndex>1</SheetIndex><DataType>Chart</DataType><ChartIndex>1</ChartIndex><FullName>Chart</FullName></Output>
                  <Output><Start>B3</Start><End>B3</End><SheetIndex>1</SheetIndex><DataType>Values</DataType><FullName>Sum</FullName></Output>
                </Outputs>
                <Inputs>
                  <Input><Cell>B1</Cell><SheetIndex>1</SheetIndex></Input>
                  <Input><Cell>B2</Cell><SheetIndex>1</SheetIndex></Input>
                </Inputs>
              </Configuration>";

        private readonly string _folder;
        private readonly string _workbook;

        public ParserTests()
        {
            // The "N" format gives a GUID without dashes, so each test instance gets a folder name
            // no other instance uses.
            _folder = Path.Combine(Path.GetTempPath(), "ExcelCommunicator" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // The model workbook is looked for in the test assembly's base directory, so it must
            // be copied to the build output.
            _workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model.xlsx");
        }

        public void Dispose()
        {
            // The recursive delete also removes the configuration file and anything a test left in
            // the folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes the model's configuration into the test's folder and gives its path.
        /// </summary>
        private string ConfigurationFile()
        {
            string path = Path.Combine(_folder, "configuration.xml");
            File.WriteAllText(path, string.Format(ConfigurationXml, _workbook, _folder));
            return path;
        }

        [Fact]
        public void ReadGivesTheConfigurationAndRefusesADtd()
        {
            Configuration configuration = Configuration.Read(ConfigurationFile());

            Assert.Equal(_folder, configuration.TemporaryFolder);
            Assert.Equal(_workbook, configuration.ExcelFilePath);
            Assert.Equal(3, configuration.Outputs.Length);
            Output range = configuration.Outputs[0];
            Assert.Equal(new object[] { "A1", "B6", 1, OutputDataType.Values, "Model" },
                new object[] { range.Start, range.End, range.SheetIndex, range.DataType, range.FullName });
            Assert.Equal(OutputDataType.Chart, configuration.Outputs[1].DataType);
            Assert.Equal(1, configuration.Outputs[1].ChartIndex);
            Assert.Equal("B2", configuration.Inputs[1].Cell);
            Assert.Equal(1, configuration.Inputs[1].SheetIndex);

            string path = Path.Combine(_folder, "dtd.xml");
            // The document declares an internal entity in a DTD. Read must refuse it, and the test
            // expects the XmlException wrapped in an InvalidOperationException.
            File.WriteAllText(path, "<!DOCTYPE Configuration [<!ENTITY folder \"x\">]><Configuration><TemporaryFolder>&folder;</TemporaryFolder></Configuration>");
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => Configuration.Read(path));
            Assert.IsType<XmlException>(e.InnerException);
        }

        [Fact]
        public void InputsReachTheFormulas()
        {
            byte[] model = File.ReadAllBytes(_workbook);
            Parser parser = new Parser();
            parser.GetExcelOutputs(ConfigurationFile(), new object[] { 3, "4" });

            Assert.Equal(7.0, parser[2]);
            // A range output comes back as an object[,] with lower bounds 1, so [4, 2] is cell B4
            // of A1:B6.
            Assert.Equal(12.0, ((object[,])parser[0])[4, 2]);
            Assert.IsType<byte[]>(parser[1]);
            // Enumerating the parser must give exactly the three outputs that the indexer gives.
            object[] all = parser.Cast<object>().ToArray();
            Assert.Equal(3, all.Length);
            Assert.All(new[] { parser[0], parser[1], parser[2] }, o => Assert.Contains(o, all));
            Assert.Equal(model, File.ReadAllBytes(_workbook));
        }

        [Fact]
        public void ChartComesBackAsGifThroughTheTemporaryFolder()
        {
            Parser parser = new Parser();
            parser.GetExcelOutputs(ConfigurationFile(), new object[] { 3, 4 });

            Assert.Equal("GIF", Encoding.ASCII.GetString(parser.GetChart(1), 0, 3));
            // The exported image must not stay behind in the temporary folder or its subfolders
            // once it has been read back.
            Assert.Empty(Directory.GetFiles(_folder, "*.gif", SearchOption.AllDirectories));

            Configuration configuration = Configuration.Read(ConfigurationFile());
            configuration.TemporaryFolder = null;
            // Without a temporary folder the run fails with a plain Exception carrying this exact
            // message.
            Exception e = Assert.Throws<Exception>(() => parser.GetExcelOutputs(configuration, new object[] { 3, 4 }));
            Assert.Equal("You must specify the temporary folder in the configuration.", e.Message);
        }

        [Fact]
        public void GetTableGivesStringColumnsWithBlankAndErrorCellsAsDBNull()
        {
            Parser parser = new Parser();
            parser.GetExcelOutputs(ConfigurationFile(), new object[] { 3, 4 });

            DataTable table = parser.GetTable(0);
            // Columns are named ColumnName1, ColumnName2 and so on, and every column is typed
            // string, whatever the cell types are.
            Assert.Equal(new[] { "ColumnName1", "ColumnName2" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.All(table.Columns.Cast<DataColumn>(), c => Assert.Equal(typeof(string), c.DataType));
            Assert.Equal(6, table.Rows.Count);
            // Row 2 is sheet row 3, where the number 7.0 becomes the string "7".
            Assert.Equal(new object[] { "Sum", "7" }, table.Rows[2].ItemArray);
            Assert.Equal(new object[] { "Blank", DBNull.Value }, table.Rows[4].ItemArray);
            Assert.Equal(new object[] { "Not available", DBNull.Value }, table.Rows[5].ItemArray);
        }

        [Fact]
        public void GetTableRefusesAOneCellOrChartOutput()
        {
            Parser parser = new Parser();
            parser.GetExcelOutputs(ConfigurationFile(), new object[] { 3, 4 });

            // Only a multi-cell range converts to a table. The single cell B3 and the chart both
            // throw ArrayTypeMismatchException.
            ArrayTypeMismatchException e = Assert.Throws<ArrayTypeMismatchException>(() => parser.GetTable(2));
            Assert.Equal("The output for the index 2 is not a range.", e.Message);
            Assert.Throws<ArrayTypeMismatchException>(() => parser.GetTable(1));
        }

        [Fact]
        public void OutputsAndInputsMustMatchTheConfiguration()
        {
            Parser parser = new Parser();
            Configuration configuration = Configuration.Read(ConfigurationFile());
            configuration.Outputs = new Output[0];
            // An empty Outputs array is refused with ConfigurationOutputException.
            Assert.Throws<ConfigurationOutputException>(() => parser.GetExcelOutputs(configuration, new object[] { 3, 4 }));

            configuration = Configuration.Read(ConfigurationFile());
            // Giving no values, one value, or two values with Inputs null all mismatch the
            // configuration and throw IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => parser.GetExcelOutputs(configuration));
            Assert.Throws<IndexOutOfRangeException>(() => parser.GetExcelOutputs(configuration, new object[] { 3 }));
            configuration.Inputs = null;
            Assert.Throws<IndexOutOfRangeException>(() => parser.GetExcelOutputs(configuration, new object[] { 3, 4 }));
        }

        [Fact]
        public void InsideAWebRequestPathsAreMappedUnderTheApplication()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "charts"));
            // The "~/" paths below only resolve if the workbook and the charts folder exist under
            // the folder posing as the application root.
            File.Copy(_workbook, Path.Combine(_folder, "Model.xlsx"));
            Configuration configuration = Configuration.Read(ConfigurationFile());
            configuration.ExcelFilePath = "~/Model.xlsx";
            configuration.TemporaryFolder = "~/charts";

            // What an ASP.NET host gives the AppDomain and the request, and no more.
            AppDomain.CurrentDomain.SetData(".appPath", _folder + Path.DirectorySeparatorChar);
            // With the virtual root "/" and the physical root in .appPath, "~/Model.xlsx" maps to
            // the copy in the test folder.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // A request must be current, since the test expects the "~/" mapping only inside a web
            // request.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
            try
            {
                Parser parser = new Parser();
                parser.GetExcelOutputs(configuration, new object[] { 3, 4 });

                Assert.Equal(7.0, parser[2]);
                Assert.Equal("GIF", Encoding.ASCII.GetString(parser.GetChart(1), 0, 3));
            }
            finally
            {
                // Clearing the current request keeps later tests running outside a web request.
                HttpContext.Current = null;
            }
        }
    }
}
