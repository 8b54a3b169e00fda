/*
 * Exercises the calls made at boot. It checks the boot-time gap measured against the CMOS clock,
 * the USB device listing and the exact matching of a system query. Each test works inside a Sim
 * that the using block disposes when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using selsaRix;
using Xunit;

namespace SmartRecovery.Tests
{
    /// <summary>The selsaRix calls of the component that runs at boot (see the example).</summary>
    public class BootComponentTests
    {
        [Fact]
        public void SetBootTimeStoresTheGapToTheCmosTimeOfDay()
        {
            using (Sim sim = new Sim())
            {
                // The block carries marker '*', mode 3 and then 0x12, 0x34, 0x56. The expected
                // value below reads these as 12:34:56, so the hex digits are taken as decimal. The
                // query has to run before SetBootTime so that the block is loaded.
                sim.Block(0xE8, (byte)'*', 3, 0x12, 0x34, 0x56);
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();

                QuerySetting.SetBootTime();

                // A full day is added before the modulo so that a current time earlier than
                // 12:34:56 still gives a positive gap. For example, at 01:00:00 the result is
                // (3600 − 45296 + 86400) % 86400 = 44704 seconds.
                int expected = (int)(DateTime.Now.TimeOfDay.TotalSeconds - (12 * 3600 + 34 * 60 + 56) + 24 * 3600) % (24 * 3600);
                // The two-second window covers the clock moving on between SetBootTime and this
                // read.
                Assert.InRange(QuerySetting.GetBootTime(), expected - 2, expected + 2);
                // The gap is also stored as a decimal string under the BootTime registry value.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Selmeria\SmartRecovery"))
                    Assert.Equal(QuerySetting.GetBootTime().ToString(), key.GetValue("BootTime"));
            }
        }

        [Fact]
        public void UsbDevicesAreOnlyThoseOfTheUsbInterface()
        {
            using (new Sim())
            {
                var devices = new LinkedList<UsbDevInfo>();
                Util.GetUsbPnPDeviceId(ref devices);

                // Single() fails unless exactly one device of the USB interface remains in the
                // list.
                Assert.Equal(@"USB\VID_0781&PID_5567\4C530001", devices.Single().deviceInstanceId);
                Assert.Equal("Port_#0002.Hub_#0001", devices.Single().locationInformation);
            }
        }

        [Fact]
        public void SearchKeyMatchesExactly()
        {
            using (new Sim())
            {
                // A match needs the exact class, property and value. A value differing only in
                // case fails, and so does the right value under another property.
                Assert.True(Util.SearchKey("Win32_ComputerSystem", "Model", "SR-100"));
                Assert.False(Util.SearchKey("Win32_ComputerSystem", "Model", "sr-100"));
                Assert.False(Util.SearchKey("Win32_ComputerSystem", "Vendor", "SR-100"));
            }
        }
    }
}
