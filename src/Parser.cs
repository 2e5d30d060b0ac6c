using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Web;

using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelCommunicator
{
    /// <summary>
    /// A class that handles the comunication between Excel and any .Net object.
    /// </summary>
    public class Parser : System.Collections.IEnumerable
    {
        /// <summary>
        /// Maps each output's FullName to its Value2 array or its chart bytes; rebuilt on every
        /// GetExcelOutputs call.
        /// </summary>
        private Hashtable Output;

        private Configuration Configuration;

        public Parser()
        {
        }

        public void GetExcelOutputs(string configurationpath, object[] inputs)
        {
            GetExcelOutputs(ExcelCommunicator.Configuration.Read(configurationpath), inputs);
        }

        /// <summary>
        /// Makes the comunincation with excel
        /// </summary>
        /// <param name="configuration">A configuration object</param>
        /// <param name="inputs">The collection of objects to be passed to the inputs</param>
        public void GetExcelOutputs(Configuration configuration, object[] inputs)
        {
            this.Configuration = configuration;
            this.Output = new Hashtable(this.Configuration.Outputs.Length);
            // Fixing the culture keeps number formatting consistent when values pass between .NET
            // and Excel.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            Excel.Application xlApp = null;
            Excel.Workbook xlWorkBook = null;
            Excel.Worksheet xlWorkSheet = null;
            Excel.Range xlRange = null;
            Excel.ChartObject xlChart = null;

            // Outputs must not be null, because Length is read on the line above, even before this
            // check runs.
            if (this.Configuration.Outputs.Length <= 0)
            {
                throw new ConfigurationOutputException("The configuration file doesn't have any output to get from excel");
            }

            try
            {
                // create the instance of excel
                xlApp = new Excel.ApplicationClass();

                // open the excel wookbook
                string filePath = this.Configuration.ExcelFilePath;

                // Inside a web request the workbook path is treated as virtual and mapped to a
                // physical path; outside one it is used as given.
                if (HttpContext.Current != null)
                {
                    filePath = HttpContext.Current.Server.MapPath(filePath);
                }

                xlWorkBook = xlApp.Workbooks.Open(filePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                
                // add the input values if any
                if ((inputs == null && this.Configuration.Inputs != null) || (inputs != null && this.Configuration.Inputs == null) || (inputs != null && this.Configuration.Inputs != null && inputs.Length != this.Configuration.Inputs.Length))
                {
                    throw new System.IndexOutOfRangeException("Input lenght is different from configuration.");
                }
                else if (this.Configuration.Inputs != null)
                {
                    for (int j = 0; j < this.Configuration.Inputs.Length; j++)
                    {
                        object data = inputs[j];
                        Input input = this.Configuration.Inputs[j];
                        xlWorkSheet = (Worksheet)xlWorkBook.Worksheets[input.SheetIndex];
                        xlRange = xlWorkSheet.get_Range(input.Cell, input.Cell);                        // A1 representa la posición X,Y donde va a Meter el Valor
                        xlRange.set_Value(Missing.Value, data);                                         // Seteamos la propiedad VALUE del Objeto RANGE                        
                        // Every range and sheet is released inside the loop, so only the last
                        // reference can still be open when the finally block runs.
                        ReleaseComObject(xlRange);
                        ReleaseComObject(xlWorkSheet);
                    }
                }

                // get each of the outputs from the configuration
                foreach (Output output in this.Configuration.Outputs)
                {
                    // get the sheet from the configuration file
                    xlWorkSheet = (Worksheet)xlWorkBook.Worksheets[output.SheetIndex];
                    if (output.DataType == OutputDataType.Values)
                    {
                        // create the range from the configuration file
                        xlRange = xlWorkSheet.get_Range(output.Start, output.End);
                        // comunicate with excel and get the output values
                        this.Output.Add(output.FullName, xlRange.Value2);
                        // release the excel object
                        ReleaseComObject(xlRange);
                    }
                    else if (output.DataType == OutputDataType.Chart)
                    {
                        ChartObjects charts = (ChartObjects)xlWorkSheet.ChartObjects(Missing.Value);
                        string fileName = this.GetFileName();
                        // The chart is written to a temporary GIF and read back, because Export
                        // writes only to a file.
                        xlChart = (ChartObject)charts.Item(output.ChartIndex);
                        xlChart.Chart.Export(fileName, "GIF", false);
                        this.AddChart(output, fileName);
                        ReleaseComObject(xlChart);
                        ReleaseComObject(charts);
                    }

                    // release the excel object
                    ReleaseComObject(xlWorkSheet);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Release runs from the innermost object outward, then the workbook closes without
                // saving, so the written inputs never change the model file.
                ReleaseComObject(xlRange); xlRange = null;
                ReleaseComObject(xlWorkSheet); xlWorkSheet = null;

                try
                {
                    if (xlWorkBook != null)
                    {
                        xlWorkBook.Close(false, Missing.Value, Missing.Value);
                    }
                }
                catch {}

                ReleaseComObject(xlWorkBook); xlWorkBook = null;

                try
                {
                    if (xlApp != null)
                    {
                        xlApp.Quit();
                    }

                }
                catch {}

                ReleaseComObject(xlApp);

                xlApp = null;
                
                // The collect and wait let finalizers release any COM wrappers still left, so the
                // Excel process can exit.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        private void AddChart(Output output, string tempFileName)
        {
            // The temporary file is deleted once it has been read, so only the bytes remain.
            FileStream fs = new FileStream(tempFileName, FileMode.Open);
            byte[] chart = new byte[fs.Length];
            fs.Read(chart, 0, chart.Length);
            fs.Close();
            FileInfo fi = new FileInfo(tempFileName);
            fi.Delete();
            this.Output.Add(output.FullName, chart);
        }

        private string GetFileName()
        {
            // A random number below 1000000 keeps file names from clashing, for example
            // Chart48213.gif; each call seeds its own Random, so calls in the same tick differ.
            string fileName = "Chart" + Convert.ToString(new Random(Guid.NewGuid().GetHashCode()).Next(1000000)) + ".gif";
            string tempFolder = this.Configuration.TemporaryFolder;
            if (HttpContext.Current != null)
            {
                // Web paths use "/" and MapPath; a null folder maps to the file name alone.
                if (tempFolder != null && !tempFolder.EndsWith("/"))
                {
                    tempFolder += "/";
                }
                fileName = HttpContext.Current.Server.MapPath(tempFolder + fileName);
            }
            else
            {
                if (tempFolder == null)
                {
                    throw new Exception("You must specify the temporary folder in the configuration.");
                }
                if (!tempFolder.EndsWith(@"\"))
                {
                    tempFolder += @"\";
                }
                fileName = tempFolder + fileName;
            }
            return fileName;
        }

        public void GetExcelOutputs(string configurationFilePath)
        {
            this.GetExcelOutputs(configurationFilePath, null);
        }

        /// <summary>
        /// Makes the comunincation with excel
        /// </summary>
        /// <param name="configuration">A configuration object</param>
        public void GetExcelOutputs(Configuration configuration)
        {
            this.GetExcelOutputs(configuration, null);
        }

        /// <summary>
        /// Gets the value of the corrsponding output
        /// </summary>
        public object this[int index]
        {
            get
            {
                // The index follows the configuration order, not the order the Hashtable keeps.
                return this.Output[this.Configuration.Outputs[index].FullName];
            }
        }

        /// <summary>
        /// Releases the COM object. This is neccesary to avoid memory leakeage.
        /// </summary>
        /// <param name="o">The COM object that has to be released</param>
        private void ReleaseComObject(object o)
        {
            try
            {
                if (o != null)
                {
                    int count = 0; 
                    // Release is repeated until the reference count reaches zero, stopping after
                    // 100 tries.
                    while (System.Runtime.InteropServices.Marshal.ReleaseComObject(o) > 0 && count < 100) 
                    {
                        count += 1; 
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Gets a table from the cell range. IMPORTANT: All cells must contain data or else the table creation will fail.
        /// </summary>
        /// <param name="index">The index of the output you want to fetch</param>
        /// <returns>A simple table</returns>
        public System.Data.DataTable GetTable(int index)
        {
            // Excel error cells read through Value2 come back as this number; they become DBNull
            // like empty cells.
            string ERROREX = "-2146826246";

            System.Data.DataTable table = new System.Data.DataTable("OUTPUT");
            if (!(this.Output[this.Configuration.Outputs[index].FullName] is object[,]))
            {
                throw new ArrayTypeMismatchException("The output for the index " + index + " is not a range.");
            }

            object[,] matrix = (object[,])this.Output[this.Configuration.Outputs[index].FullName];
            
            // get the dimensions of the matrix
            int rows = matrix.GetUpperBound(0);
            int columns = matrix.GetUpperBound(1);

            // create the table columns
            for (int j = 1; j <= columns; j++)
            {
                DataColumn column = new DataColumn();
                column.ColumnName = "ColumnName" + j.ToString();
                // Every column is a string column, so cell values are stored as strings.
                column.DataType = System.Type.GetType("System.String");
                table.Columns.Add(column);
            }

            if (table.Columns.Count > 0)
            {
                // add all rows to the table
                for (int i = 1; i <= rows; i++)
                {
                    DataRow row = table.NewRow();
                    for (int j = 1; j <= columns; j++)
                    {
                        if (!(matrix[i,j] == null || matrix[i,j].ToString() == ERROREX))
                        {
                            row[j-1] = matrix[i,j];
                        }
                        else
                        {
                            row[j-1] = System.DBNull.Value;
                        }
                    }
                    table.Rows.Add(row);
                }
            }
            else
            {
                throw new DataTableCreationException("The DataColumns where not created correctly");
            }

            return table;
        }

        /// <summary>
        /// Gets a chart from the output
        /// </summary>
        /// <param name="index">The index of the output you want to get</param>
        /// <returns>A byte array of the chart</returns>
        public byte[] GetChart(int index)
        {
            return (byte[])this.Output[this.Configuration.Outputs[index].FullName];
        }

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Values come out in hash order, not configuration order.
            return this.Output.Values.GetEnumerator();
        }

        #endregion
    }
}
