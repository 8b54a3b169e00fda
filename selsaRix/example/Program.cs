using System;
using System.Collections.Generic;
using selsaRix;

namespace selsaRixExample
{
    /// <summary>
    /// The selsaRix calls that the configuration program does not make itself, as the component
    /// that runs at boot would make them: boot time, watchdog, device lists and a WMI key search.
    /// Run it in the folder of the machine's files (machine.txt, cmos.bin).
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            QuerySetting.MxsrErrorCode err = QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
            Console.WriteLine("SmartRecovery block: {0}", err);
            if (err != QuerySetting.MxsrErrorCode.Success)
                return 1;

            QuerySetting.SetBootTime();
            Console.WriteLine("Boot time: {0} s", QuerySetting.GetBootTime());

            MxGeneralIo.Open();
            MxGeneralIo.ClearWatchdog();
            MxGeneralIo.Close();
            Console.WriteLine("Watchdog cleared (port 0x{0:X2} <- 0x{1:X2})", MxGeneralIo.m_wdgIndex, MxGeneralIo.m_wdgClear);

            LinkedList<UsbDevInfo> devices = new LinkedList<UsbDevInfo>();
            Util.GetUsbPnPDeviceId(ref devices);
            foreach (UsbDevInfo device in devices)
                Console.WriteLine("USB device: {0} at {1}", device.deviceInstanceId, device.locationInformation);
            Util.GetsScsiPnPDeviceId(ref devices);
            foreach (UsbDevInfo device in devices)
                Console.WriteLine("Disk device: {0} at {1}", device.deviceInstanceId, device.locationInformation);

            string model = Util.GetModelName();
            Console.WriteLine("Win32_ComputerSystem Model={0}: {1}", model, Util.SearchKey("Win32_ComputerSystem", "Model", model));
            return 0;
        }
    }
}
