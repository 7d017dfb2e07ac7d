/*
 * Round-trips ProgramData through Serialize and CreateProgramData, using temporary local and
 * roaming application data folders that the constructor creates and Dispose deletes recursively.
 * One test checks which settings survive and that stock and energy prices do not. The other checks
 * that loading falls back from a broken local file to the roaming copy and, when both are broken,
 * to defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using SideBar_v2._0;
using Xunit;

namespace SideBar.Tests
{
    /// <summary>
    /// Under Mono the local and roaming application data folders are XDG_DATA_HOME and
    /// XDG_CONFIG_HOME, pointed here at a new temporary folder.
    /// </summary>
    public class ProgramDataTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the GUID name gives every test its own
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ProgramDataTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(_folder, "local")).FullName);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(_folder, "roaming")).FullName);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Joins the settings path with backslashes under the given special folder rather than
        /// using Path.Combine.
        /// </summary>
        private static string SettingsFile(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder) + @"\DrataDor Applications\SideBar\ProgramData.xml";
        }

        [Fact]
        public void SavedSettingsReadBackWithoutPrices()
        {
            // ShowEnergy is not set here, and the load is expected to give false.
            var saved = new ProgramData { DockRightSide = true, PinOpen = true, ShowStocks = true, ShowCalendar = true, CheckForUpdates = false, RunAtStartup = true,
                TitleText = "My panel", TextColor = "#FF112233", BackgroundColor = "Black", CalendarLinkType = CalendarLink.Outlook, FinanceLinkType = FinanceLink.CNN, RefreshToken = "refresh-1" };
            saved.Groups.Add(new Group { Name = "Work", Position = 1, Items = new ObservableCollection<GroupItem> { new GroupItem { Name = "Docs", Path = @"C:\Docs" } } });
            saved.Stocks.Add(new Stock { Symbol = "MSFT", Price = "$ 1" });
            saved.EnergyList[0].Price = "$ 2";

            saved.Serialize();
            ProgramData loaded = ProgramData.CreateProgramData();

            Assert.True(loaded.DockRightSide && loaded.PinOpen && loaded.ShowStocks && loaded.ShowCalendar && !loaded.ShowEnergy);
            Assert.Equal(false, loaded.CheckForUpdates);
            Assert.Equal("My panel", loaded.TitleText);
            Assert.Equal("#FF112233", loaded.TextColor);
            Assert.Equal("Black", loaded.BackgroundColor);
            Assert.Equal(CalendarLink.Outlook, loaded.CalendarLinkType);
            Assert.Equal(FinanceLink.CNN, loaded.FinanceLinkType);
            Assert.Equal("refresh-1", loaded.RefreshToken);
            Assert.Equal(@"C:\Docs", Assert.Single(Assert.Single(loaded.Groups).Items).Path);
            Stock stock = Assert.Single(loaded.Stocks);
            Assert.Equal("MSFT", stock.Symbol);
            // The price set as "$ 1" comes back null, so prices are not read back from the file.
            Assert.Null(stock.Price);
            // EnergyList still holds three entries after loading, and the price set on the first
            // is dropped.
            Assert.Equal(3, loaded.EnergyList.Count);
            Assert.Null(loaded.EnergyList[0].Price);
        }

        [Fact]
        public void BrokenLocalFileFallsBackToRoamingThenToFresh()
        {
            // Serialize writes only the local file, which is moved aside and copied into the
            // roaming folder while the local path gets truncated XML.
            new ProgramData { TitleText = "Roaming" }.Serialize();
            File.Move(SettingsFile(Environment.SpecialFolder.LocalApplicationData), Path.Combine(_folder, "saved.xml"));
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile(Environment.SpecialFolder.ApplicationData)));
            File.WriteAllText(SettingsFile(Environment.SpecialFolder.LocalApplicationData), "<ProgramData><Groups>");
            File.Copy(Path.Combine(_folder, "saved.xml"), SettingsFile(Environment.SpecialFolder.ApplicationData));

            Assert.Equal("Roaming", ProgramData.CreateProgramData().TitleText);

            // With the roaming copy also unreadable, CreateProgramData builds a new instance with
            // the default title and empty groups and stocks.
            File.WriteAllText(SettingsFile(Environment.SpecialFolder.ApplicationData), "not xml");
            ProgramData fresh = ProgramData.CreateProgramData();
            Assert.Equal("SideBar", fresh.TitleText);
            Assert.Empty(fresh.Groups);
            Assert.Empty(fresh.Stocks);
        }
    }
}
