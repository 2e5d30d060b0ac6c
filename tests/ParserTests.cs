using System;
using System.IO;
using ExcelCommunicator;
using Xunit;

namespace ExcelCommunicator.Tests
{
    /// <summary>
    /// Runs the model workbook (model/Model.xlsx) through Parser and the Excel stand-in.
    /// </summary>
    public class ParserTests
    {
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
            _folder = Path.Combine(Path.GetTempPath(), "ExcelCommunicator" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            _workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model.xlsx");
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
        public void InputsReachTheFormulas()
        {
            Parser parser = new Parser();
            parser.GetExcelOutputs(ConfigurationFile(), new object[] { 3, "4" });

            Assert.Equal(7.0, parser[2]);
            object[,] model = (object[,])parser[0];
            Assert.Equal(12.0, model[4, 2]);
        }

        [Fact]
        public void GetTableRefusesAOneCellOutput()
        {
            Parser parser = new Parser();
            parser.GetExcelOutputs(ConfigurationFile(), new object[] { 3, 4 });

            ArrayTypeMismatchException e = Assert.Throws<ArrayTypeMismatchException>(() => parser.GetTable(2));
            Assert.Equal("The output for the index 2 is not a range.", e.Message);
        }
    }
}
