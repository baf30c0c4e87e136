// The demo registration MainWindow reads at start and after a refused licence check (DemoRegistryMarker): the
// demo runs for the day after its registration and never again. It uses the registry (Mono keeps its own).
using System;
using System.Globalization;
using Microsoft.Win32;
using Presentation.Services;
using Xunit;

namespace Tests.Presentation
{
    public class DemoMarkerTests
    {
        private const string Path = "Software\\VB and VBA Program Settings\\SyteRia\\Demo";

        private static void registeredOn(string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Path))
                key.SetValue("RegisteredOn", value, RegistryValueKind.String);
        }

        private static string at(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        [Fact]
        public void DemoRunsForItsDay_ThenEnds_WhateverTheMarkerSays_AndIsNotRenewed()
        {
            string kept;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Path))
                kept = key?.GetValue("RegisteredOn") as string;
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(Path, false);
                Assert.False(DemoRegistryMarker.IsDemoRunning());

                DemoRegistryMarker.Write("9876543210", "560001");
                Assert.True(DemoRegistryMarker.IsDemoRunning());
                Assert.Throws<InvalidOperationException>(() => DemoRegistryMarker.Write("9876543210", "560001"));

                registeredOn(at(DateTime.Now.AddHours(-25)));
                Assert.False(DemoRegistryMarker.IsDemoRunning());
                Assert.True(DemoRegistryMarker.IsRegistered());
                Assert.Throws<InvalidOperationException>(() => DemoRegistryMarker.Write("9876543210", "560001"));

                // A registration dated ahead of the clock, or any other value, starts no demo.
                registeredOn(at(DateTime.Now.AddHours(2)));
                Assert.False(DemoRegistryMarker.IsDemoRunning());
                registeredOn("forever");
                Assert.False(DemoRegistryMarker.IsDemoRunning());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Path, false);
                if (kept != null) registeredOn(kept);
            }
        }
    }
}
