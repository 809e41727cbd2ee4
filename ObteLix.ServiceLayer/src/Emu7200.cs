using System;
using System.Text;
using OpenNETCF.IO.Serial;
namespace ObteLix.ServiceLayer
{
    /// <summary>
    /// Wrapper around the ObteLix EMU7200 serial emulator.
    /// </summary>
    public class Emu7200 : IDisposable
    {
        /// <summary>
        /// The port object is created once in the constructor and reused; only its PortName changes
        /// on each open, so settings set here persist across transfers.
        /// </summary>
        private Port port;
        protected string m_portName;



        public bool Connected
        {
            get { return port.IsOpen; }
        }

        /// <summary>
        /// Create a new Emu7200 instance with the default port name.
        /// </summary>
        public Emu7200()
        {
            DetailedPortSettings pSet = new HandshakeNone();
            // "COM0:" is only a starting name; every open path replaces it with the name found in
            // the registry before calling Open.
            port = new Port("COM0:", pSet);
            port.Settings.BaudRate = BaudRates.CBR_9600;
            port.Settings.Parity = Parity.none;
            port.Settings.ByteSize = 8 /*BYTESIZE*/;
            port.Settings.StopBits = StopBits.one;
            // InputLen of 1 with RThreshold 0 and SThreshold 1 configures single-byte input
            // handling and a send threshold of one byte.
            port.RThreshold = 0;
            port.InputLen = 1;
            port.SThreshold = 1;

        }
        public bool IsPortEnabled
        {
            get
            {
                // Enabled means an active driver entry for the USB serial adapter was found; an
                // empty name means no adapter is attached.
                if (GetPortNameFromRegistry().Length > 0) { return true; }
                return false;
            }
        }

        
        /// <summary>
        /// Returns the registered COM name of the USB serial adapter, or an empty string when the
        /// active-driver key is missing or no entry matches.
        /// </summary>
        private string GetPortNameFromRegistry()
        {
            /*
            Programmatically figure out the COM port to use

            Drivers\Active

                Key=Drivers\USB\FTDI_DEVICE
                Name=COM2:
            */

            OpenNETCF.Win32.RegistryKey key;
            key = OpenNETCF.Win32.Registry.LocalMachine.OpenSubKey("Drivers\\Active");
            if (key == null)
            {
                return "";
            }

            // Enumerate the active drivers.  Look for the USB to serial converter.

            string portName = "";
            OpenNETCF.Win32.RegistryKey driverInfo;
            string keyValue;

            string[] subKeys = key.GetSubKeyNames();
            foreach (string subKey in subKeys)
            {
                driverInfo = key.OpenSubKey(subKey);
                if (driverInfo != null)
                {
                    try
                    {
                        // GetValue returns null for entries without a "Key" value, so ToString
                        // throws; the empty catch skips such entries and keeps enumerating.
                        keyValue = driverInfo.GetValue("Key").ToString();
                        if (keyValue.CompareTo("Drivers\\USB\\FTDI_DEVICE") == 0)
                        {
                            portName = driverInfo.GetValue("Name").ToString();
                            // The matched key is closed here because the break skips the Close
                            // call below.
                            driverInfo.Close();
                            break;
                        }
                    }
                    catch { }
                    driverInfo.Close();
                }
            }
            key.Close();
            return portName;

        }

        /// <summary>
        /// Open the com port for sending many exposures.
        /// </summary>
        /// <returns></returns>
        public bool StartStoredTransfer()
        {
            // The name is looked up again on each open so that an adapter plugged in after
            // construction is still found.
            port.PortName = GetPortNameFromRegistry();

            try
            {
                port.Open();
            }
            catch { }

            // Open failures are swallowed, so callers learn the outcome only from this return
            // value.
            return port.IsOpen;
        }
        /// <summary>
        /// Close the com port that has been opened for stored exposure transfer.  
        /// See <see cref="StartStoredTransfer()"/>.
        /// </summary>
        public void EndStoredTransfer()
        {
            port.Close();
        }
        /// <summary>
        /// Send the exposure over the serial port.  The port must be
        /// opened with the stored transfer functions.
        /// See <see cref="StartStoredTransfer()"/> and
        /// <see cref="EndStoredTransfer()"/>.
        /// </summary>
        /// <param name="exposure"></param>
        public void SendStored(ExposuresRow exposure)
        {
            if (exposure == null) { return; }
            bool wasOpen = port.IsOpen;

            // When the port was closed on entry it is opened here and closed again afterwards, so
            // a single call sends one complete record; if it cannot be opened nothing is sent.
            if (!wasOpen && !StartStoredTransfer()) { return; }

            // Send sees the port already open, so it neither reopens nor closes it, and the
            // terminator bytes below still go out on the same open port.
            Send(exposure);

            // Send terminal line :    ETX EOT SUB
            port.Output = new byte[] { 0x03, 0x04, 0x1A };

            if (!wasOpen) { EndStoredTransfer(); }



        }
        /// <summary>
        /// Send the exposure over the serial port.  The port
        /// is closed after the exposure is sent unless it was already open.  Call multiple times
        /// inside <see cref="StartStoredTransfer()"/> and
        /// <see cref="EndStoredTransfer()"/> to send many exposures
        /// at one time.
        /// </summary>
        /// <param name="exposure"></param>
        public void Send(ExposuresRow exposure)
        {
            if (exposure == null) { return; }

            bool wasOpen = port.IsOpen;


            if (!wasOpen)
            {
                port.PortName = GetPortNameFromRegistry();

                bool portOpen = false;


                try
                {
                    portOpen = port.Open();
                }
                catch { portOpen = false; }

                if (!portOpen)
                {                    
                    return;
                }
            }

            System.Text.StringBuilder spreadSheet = new System.Text.StringBuilder();
            INormalizedDose doseInterface = exposure;

            spreadSheet.Append(exposure.DateStamp.ToString("MM-dd-yy"));
            spreadSheet.Append("\t");
            // "hh:mmt" gives 12-hour time with a one-letter AM/PM marker, for example "02:05P".
            spreadSheet.Append(exposure.DateStamp.ToString("hh:mmt"));
            spreadSheet.Append("\t");
            try
            {
                // A missing definition or machine leaves the field empty but keeps its trailing "
                // \t", so the column count stays fixed.
                if (exposure.ExposureDefsRow != null && exposure.ExposureDefsRow.MachinesRow.Name != null)
                {
                    spreadSheet.Append(exposure.ExposureDefsRow.MachinesRow.Name);
                }
            }
            catch { }
            spreadSheet.Append(" \t");

            try
            {
                if (exposure.ExposureDefsRow != null && exposure.ExposureDefsRow.Energy != null)
                {
                    spreadSheet.Append(exposure.ExposureDefsRow.Energy);
                }
            }
            catch { }
            spreadSheet.Append(" \t");
                    
            // This is a constant column written for every exposure.
            spreadSheet.Append("1.00\t");
            // Column order on the wire follows this index sequence, not index order; the recorder
            // relies on the positions, so reordering shifts every column after the change.
            spreadSheet.Append(exposure[7].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[4].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[8].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[6].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[2].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[3].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[9].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[5].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[1].ToString("F3"));
            spreadSheet.Append("\t");
            spreadSheet.Append(doseInterface[0].ToString("F3"));
            // Each record ends with a tab and two CRLF pairs, which produces a blank line between
            // records.
            spreadSheet.Append("\t\r\n\r\n");


            Send(spreadSheet.ToString());
            // The port is closed only if this call opened it, so a transfer opened by the caller
            // stays open.
            if (!wasOpen) { port.Close(); }
        }
        /// <summary>
        /// Send text as ASCII bytes over the serial port.
        /// </summary>
        /// <param name="Text"></param>
        public void Send(string Text)
        {
            if (!Connected)
            {
                return;
            }

            // Characters outside ASCII are replaced during encoding, so names containing accented
            // letters arrive altered.
            System.Text.ASCIIEncoding encoder = new ASCIIEncoding();

            byte[] txBytes = encoder.GetBytes(Text);
            port.Output = txBytes;


        }

        #region IDisposable Members

        public void Dispose()
        {
            port.Close();
            port.Dispose();
        }

        #endregion
    }
}
