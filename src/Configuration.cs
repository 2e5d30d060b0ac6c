using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ExcelCommunicator
{
    /// <summary>
    /// Deserialized from XML by Read; the public parameterless constructor and read-write
    /// properties are what XmlSerializer needs to build it.
    /// </summary>
    public class Configuration
    {

        #region Fields and Properties


        // variables
        private string _temporaryFolder;
        private string _excelFilePath;
        /// <summary>
        /// Element names follow the property names, so the XML uses Outputs and Inputs, not the
        /// field names.
        /// </summary>
        private Output[] _output;
        private Input[] _input;

        // constructors
        public Configuration()
        {

        }

        // properties

        /// <summary>
        /// A temporary folder used to save temporary files
        /// </summary>
        public string TemporaryFolder
        {
            get { return _temporaryFolder; }
            set { _temporaryFolder = value; }
        }

        /// <summary>
        /// The path to the excel file
        /// </summary>
        public string ExcelFilePath
        {
            get { return _excelFilePath; }
            set { _excelFilePath = value; }
        }

        /// <summary>
        /// A collection of outputs.
        /// </summary>
        public Output[] Outputs
        {
            get { return _output; }
            set { _output = value; }
        }

        /// <summary>
        /// A collection of inputs
        /// </summary>
        public Input[] Inputs
        {
            get { return _input; }
            set { _input = value; }
        }

        #endregion

        #region Methods

        // methods

        /// <summary>
        /// Reads a configuration file
        /// </summary>
        /// <param name="fileName">Full path of the configuration to read</param>
        /// <returns>A configuration class</returns>
        public static Configuration Read(string fileName)
        {
            Configuration configuration;
            using (StreamReader sr = File.OpenText(fileName))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are refused and no resolver is set, so a configuration file cannot pull in
                // external entities or documents while being read.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    // The cast always holds because the serializer was built for the Configuration
                    // type; malformed XML throws InvalidOperationException instead.
                    configuration = (Configuration)serializer.Deserialize(reader);
                }
            }
           
            return configuration;
        }

        #endregion

    }
}
