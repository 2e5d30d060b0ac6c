/*
 * Runs the configuration file named by the first argument through Parser, passing any further
 * arguments as inputs, then prints each configured output's name followed by either its chart's
 * size in bytes or its table rows. Any exception, including a missing first argument, prints only
 * its message and makes the exit code 1.
 */
using System;
using System.Data;

namespace ExcelCommunicator.Example
{
    /// <summary>
    /// Runs a configuration and prints its outputs: Example.exe configuration.xml [input ...]
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                // With no arguments this indexing throws IndexOutOfRangeException, which the catch
                // below turns into exit code 1.
                string path = args[0];
                Parser parser = new Parser();
                if (args.Length > 1)
                {
                    object[] inputs = new object[args.Length - 1];
                    // Inputs stay strings, so "Example.exe c.xml 3 4" passes { "3", "4" }, in
                    // command-line order.
                    Array.Copy(args, 1, inputs, 0, inputs.Length);
                    parser.GetExcelOutputs(path, inputs);
                }
                else
                {
                    parser.GetExcelOutputs(path);
                }

                // The parser keeps its configuration to itself, so it is read again for the names.
                Output[] outputs = Configuration.Read(path).Outputs;
                // The loop index doubles as the output index that GetChart and GetTable take, so
                // it must follow the configuration's own order.
                for (int i = 0; i < outputs.Length; i++)
                {
                    Console.WriteLine(outputs[i].FullName);
                    if (outputs[i].DataType == OutputDataType.Chart)
                    {
                        Console.WriteLine(parser.GetChart(i).Length + " bytes");
                    }
                    else
                    {
                        foreach (DataRow row in parser.GetTable(i).Rows)
                        {
                            // A row's cells are joined with tabs; a DBNull cell prints as an empty
                            // field.
                            Console.WriteLine(string.Join("\t", row.ItemArray));
                        }
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
