/*
 * Static wrapper over the native MxControl.dll that gives byte-wide port access for indexed
 * registers, a watchdog register and the speaker gate at port 0x61. Open must succeed first. It
 * stores the one shared handle in m_hIo and sets m_Init, and until then the managed methods below
 * return without touching hardware (GetCmosData returns 0). Callers set the port addresses in the
 * public static fields beforehand. Register and watchdog writes are checked by reading the byte
 * back and writing again until it matches.
 */
using System;
using System.Runtime.InteropServices;

namespace selsaRix
{
    public class MxGeneralIo
    {
        [DllImport("MxControl.dll", CharSet = CharSet.Auto, EntryPoint = "mxGeneralIoOpen")]
        public extern static IntPtr mxGeneralIoOpen();

        [DllImport("MxControl.dll", CharSet = CharSet.Auto, EntryPoint = "mxGeneralIoClose")]
        public extern static void mxGeneralIoClose(IntPtr handle);

        [DllImport("MxControl.dll", CharSet = CharSet.Auto, EntryPoint = "mxGetIndexedIoData")]
        public extern static bool mxGetIndexedIoData(IntPtr handle, byte indexAddr, byte index, byte dataAddr, IntPtr pData);

        [DllImport("MxControl.dll", CharSet = CharSet.Auto, EntryPoint = "mxSetIndexedIoData")]
        public extern static bool mxSetIndexedIoData(IntPtr handle, byte indexAddr, byte index, byte dataAddr, byte data);

        [DllImport("MxControl.dll", CharSet = CharSet.Auto, EntryPoint = "mxGetIoData")]
        public extern static bool mxGetIoData(IntPtr handle, int addr, IntPtr pData, int dataLength);

        [DllImport("MxControl.dll", CharSet = CharSet.Auto, EntryPoint = "mxSetIoData")]
        public extern static bool mxSetIoData(IntPtr handle, int addr, int data, int dataLength);

        /// <summary>
        /// Returns false without reopening when already open, so the first handle is kept until
        /// Close. Also returns false, and stays closed, when the driver gives no handle.
        /// </summary>
        public static bool Open()
        {
            if (m_Init == true)
                return false;

            m_hIo = mxGeneralIoOpen();
            if (m_hIo == IntPtr.Zero)
                return false;
            m_Init = true;

            return true;
        }

        public static void Close()
        {
            if (m_Init == true)
            {
                mxGeneralIoClose(m_hIo);
                m_Init = false;
            }
        }

        /// <summary>
        /// Index-port and data-port addresses for the indexed calls. They start at 0, and
        /// Convert.ToByte throws OverflowException for a value above 255.
        /// </summary>
        public static ushort m_index = 0;
        public static ushort m_data = 0;

        /// <summary>
        /// m_wdgIndex is the port the watchdog byte is written to and read back from. m_wdgClear
        /// and m_wdgManual are the values written, compared as bytes after the read.
        /// </summary>
        public static ushort m_wdgIndex = 0;
        public static ushort m_wdgClear = 0;
        public static ushort m_wdgManual = 0;

        /// <summary>
        /// Reads one byte through a one-byte unmanaged buffer that is freed right after the copy. A
        /// return of 0 when not open can't be told apart from a register holding 0, and a register
        /// above 255 throws in Convert.ToByte.
        /// </summary>
        public static byte GetCmosData(uint register)
        {
            if (m_Init == false)
                return 0;

            IntPtr ptr = IntPtr.Zero;
            byte[] data = new byte[1];

            ptr = Marshal.AllocHGlobal(data.Length);
            mxGetIndexedIoData(m_hIo, Convert.ToByte(m_index), Convert.ToByte(register), Convert.ToByte(m_data), ptr);
            Marshal.Copy(ptr, data, 0, data.Length);
            Marshal.FreeHGlobal(ptr);

            return data[0];
        }

        public static void SetCmosData(uint register, byte data)
        {
            byte _data;

            if (m_Init == false)
                return;

            // Writes, then reads back through GetCmosData. There is no retry limit, so the method
            // returns only once the register reads back as data.
            do
            {
                mxSetIndexedIoData(m_hIo, Convert.ToByte(m_index), Convert.ToByte(register), Convert.ToByte(m_data), data);
                _data = GetCmosData(register);
            }
            while (data != _data);
        }

        public static void ClearWatchdog()
        {
            if (m_Init == false)
                return;

            IntPtr ptr = IntPtr.Zero;
            byte[] data = new byte[1];

            // Each pass writes m_wdgClear, then reads back one byte through a fresh buffer. The
            // loop has no limit and ends only when that byte equals m_wdgClear.
            do
            {
                mxSetIoData(m_hIo, m_wdgIndex, m_wdgClear, 1);

                ptr = Marshal.AllocHGlobal(data.Length);
                mxGetIoData(m_hIo, m_wdgIndex, ptr, 1);
                Marshal.Copy(ptr, data, 0, data.Length);
                Marshal.FreeHGlobal(ptr);
            }
            while (Convert.ToByte(m_wdgClear) != data[0]);
        }

        public static void SetWatchdogToManual()
        {
            if (m_Init == false)
                return;

            IntPtr ptr = IntPtr.Zero;
            byte[] data = new byte[1];

            // Same write-and-verify loop as ClearWatchdog, with m_wdgManual as the value.
            do
            {
                mxSetIoData(m_hIo, m_wdgIndex, m_wdgManual, 1);

                ptr = Marshal.AllocHGlobal(data.Length);
                mxGetIoData(m_hIo, m_wdgIndex, ptr, 1);
                Marshal.Copy(ptr, data, 0, data.Length);
                Marshal.FreeHGlobal(ptr);
            }
            while (Convert.ToByte(m_wdgManual) != data[0]);
        }

        private const UInt16 beepAddress = 0x61;
        private static bool m_Init = false;
        private static IntPtr m_hIo;
        public static void Beep(bool on, int frequency)
        {
            if (m_Init == false)
                return;

            IntPtr ptr = IntPtr.Zero;
            byte[] data = new byte[1];

            // A zero frequency is treated as off, which also keeps 1193180 / frequency from
            // dividing by zero.
            if (frequency == 0)
                on = false;

            if (on != true)
            {
                // Off reads the byte at port 0x61 and writes it back with its low two bits
                // cleared, e.g. 0x33 becomes 0x30, so the other bits keep their read values.
                ptr = Marshal.AllocHGlobal(data.Length);
                mxGetIoData(m_hIo, beepAddress, ptr, 1);
                Marshal.Copy(ptr, data, 0, data.Length);
                Marshal.FreeHGlobal(ptr);

                mxSetIoData(m_hIo, beepAddress, data[0] & 0xFC, 1);

            }
            else
            {
                // After 0xB6 goes to port 0x43, the divisor is sent to port 0x42 low byte first.
                // For example, 1000 Hz gives 1193, written as 0xA9 then 0x04. At 18 Hz and below
                // the divisor exceeds 16 bits and only its low 16 bits are sent.
                int divisor = 1193180 / frequency;

                mxSetIoData(m_hIo, 0x43, 0xB6, 1);
                mxSetIoData(m_hIo, 0x42, divisor & 0xFF, 1);
                mxSetIoData(m_hIo, 0x42, divisor >> 8 & 0xFF, 1);

                ptr = Marshal.AllocHGlobal(data.Length);
                mxGetIoData(m_hIo, beepAddress, ptr, 1);
                Marshal.Copy(ptr, data, 0, data.Length);
                Marshal.FreeHGlobal(ptr);

                // Writes only when either low bit is clear, so a byte already ending in both bits
                // gets no write; e.g. 0x30 is written back as 0x33.
                if (data[0] != (data[0] | 3))
                {
                    mxSetIoData(m_hIo, beepAddress, data[0] | 0x03, 1);
                }
            }
        }
    }
}
