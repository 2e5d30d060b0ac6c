// A stand-in for Excel's automation interface (Microsoft.Office.Interop.Excel). Charts are not
// rendered: an export writes a blank GIF placeholder.
using System;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The charts of a sheet.
    /// </summary>
    public class ChartObjects
    {
        private int _count;

        internal ChartObjects(int count)
        {
            _count = count;
        }

        /// <summary>
        /// The chart at a one-based index; there being no such chart throws.
        /// </summary>
        public ChartObject Item(object index)
        {
            int i = Convert.ToInt32(index);
            if (i < 1 || i > _count)
            {
                throw new ArgumentOutOfRangeException("index", "The sheet has no chart " + i + ".");
            }
            return new ChartObject();
        }
    }

    /// <summary>
    /// The frame that holds one chart.
    /// </summary>
    public class ChartObject
    {
        private Chart _chart = new Chart();

        public Chart Chart
        {
            get { return _chart; }
        }
    }

    /// <summary>
    /// A chart.
    /// </summary>
    public class Chart
    {
        /// <summary>
        /// A blank 1x1 GIF image.
        /// </summary>
        private static readonly byte[] Placeholder = {
            0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0x01, 0x00, 0x01, 0x00, 0x80, 0x00, 0x00, 0xFF, 0xFF, 0xFF,
            0x00, 0x00, 0x00, 0x21, 0xF9, 0x04, 0x01, 0x00, 0x00, 0x00, 0x00, 0x2C, 0x00, 0x00, 0x00, 0x00,
            0x01, 0x00, 0x01, 0x00, 0x00, 0x02, 0x02, 0x44, 0x01, 0x00, 0x3B };

        /// <summary>
        /// Writes the chart to fileName as a blank GIF placeholder, since no renderer is here.
        /// </summary>
        public bool Export(string fileName, object filterName, object interactive)
        {
            File.WriteAllBytes(fileName, Placeholder);
            return true;
        }
    }
}
