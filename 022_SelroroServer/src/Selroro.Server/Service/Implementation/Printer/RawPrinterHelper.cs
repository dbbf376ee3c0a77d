using System;
using System.Runtime.InteropServices;
using System.Text;
using Sentry;

namespace Selroro.Server.Service.Implementation.Printer
{
    /// <summary>
    /// Sends bytes to a named printer as they are (ESC/POS codes such as the cash drawer kick, ZPL labels),
    /// as a raw job through this machine's print system (CUPS, the library System.Drawing prints through).
    /// </summary>
    public class RawPrinterHelper
    {
        private const string RawFormat = "application/vnd.cups-raw";
        private const int HttpContinue = 100;

        [DllImport("libcups.so.2")]
        private static extern int cupsCreateJob(IntPtr http, string name, string title, int num_options, IntPtr options);

        [DllImport("libcups.so.2")]
        private static extern int cupsStartDocument(IntPtr http, string name, int job_id, string docname, string format, int last_document);

        [DllImport("libcups.so.2")]
        private static extern int cupsWriteRequestData(IntPtr http, byte[] buffer, UIntPtr length);

        [DllImport("libcups.so.2")]
        private static extern int cupsFinishDocument(IntPtr http, string name);

        [DllImport("libcups.so.2")]
        private static extern IntPtr cupsLastErrorString();

        public bool SendStringToPrinter(string printerName, string text)
        {
            // One byte per character (0-255), as the code page of a receipt printer takes them.
            return SendBytesToPrinter(printerName, Encoding.Latin1.GetBytes(text));
        }

        public bool SendBytesToPrinter(string printerName, byte[] bytes)
        {
            try
            {
                int job = cupsCreateJob(IntPtr.Zero, printerName, "Selroro raw", 0, IntPtr.Zero);
                if (job == 0
                    || cupsStartDocument(IntPtr.Zero, printerName, job, "raw", RawFormat, 1) != HttpContinue
                    || cupsWriteRequestData(IntPtr.Zero, bytes, (UIntPtr)bytes.Length) != HttpContinue
                    || cupsFinishDocument(IntPtr.Zero, printerName) != 0)
                {
                    throw new InvalidOperationException($"{printerName}: {Marshal.PtrToStringAnsi(cupsLastErrorString())}");
                }

                return true;
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return false;
            }
        }
    }
}
