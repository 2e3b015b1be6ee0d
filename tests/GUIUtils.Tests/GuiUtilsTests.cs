using System;
using System.IO;
using System.Linq;
using System.Windows;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.Operator;
using Xunit;

namespace GUIUtils.Tests
{
    /// <summary>
    /// The rules of GUIUtils that need no WPF (WPF does not run under Mono): image category names,
    /// overview paging buttons, the enum text of the enum converters, and the registry time zone
    /// that the time setup reads.
    /// </summary>
    public class GuiUtilsTests
    {
        [Fact]
        public void CategoriesAreTheRootsSubfoldersRenamedByTheSortFile()
        {
            var root = Path.Combine(Path.GetTempPath(), "GUIUtilsTests." + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "Drums"));
                Directory.CreateDirectory(Path.Combine(root, "Vocals"));
                File.WriteAllLines(Path.Combine(root, NameMapper.DefaultMapFileName),
                    new[] { "# original mapped", "", "Drums Percussion", "Keys Piano" });

                var names = new CategoryNames();
                names.Init(root);

                Assert.Equal(new[] { CategoryNames.WildcardName, "Percussion", "Vocals" }, names.UIFilterNames);
                Assert.Equal(Path.Combine(root, "Drums"), names.GetDirPathFromMappedCategoryName("Percussion"));
                Assert.False(names.CategoryNameExists("Drums"));
                Assert.Throws<InvalidOperationException>(() => names.GetDirPathFromMappedCategoryName("Piano"));
                Assert.Throws<FileNotFoundException>(() => names.Init(Path.Combine(root, "missing")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void PagingButtonsShowItemRangesOrPageNumbers()
        {
            var buttons = OverviewGuiUtils.CreatePagingButtons(1, 3, OverviewGuiUtils.OverviewScreenPageFormat.Item, 20);

            Assert.Equal(new[] { 1, 2, 3 }, buttons.Select(b => b.Item1));
            Assert.Equal("41-\u200B60", buttons[2].Item2);
            Assert.Equal("7", OverviewGuiUtils.GetPageButtonContentStr(7, OverviewGuiUtils.OverviewScreenPageFormat.Page));
            Assert.Equal("", OverviewGuiUtils.GetPageButtonContentStr(7, OverviewGuiUtils.OverviewScreenPageFormat.Item));
        }

        [Fact]
        public void RegistryTimeZoneIsReadOnlyFromItsFortyFourBytes()
        {
            var bytes = new byte[44];
            BitConverter.GetBytes(-60).CopyTo(bytes, 0);
            BitConverter.GetBytes((ushort)10).CopyTo(bytes, 14);  // standard date month
            BitConverter.GetBytes((ushort)3).CopyTo(bytes, 30);   // daylight date month
            BitConverter.GetBytes((ushort)2).CopyTo(bytes, 36);   // daylight date hour

            var zone = new Win32API.RegistryTimeZoneInformation();
            Assert.True(zone.SetTimeZoneInfo(bytes));
            Assert.Equal(-60, zone.Bias);
            Assert.Equal(10, zone.StandardDate.wMonth);
            Assert.Equal(3, zone.DaylightDate.wMonth);
            Assert.Equal(2, zone.DaylightDate.wHour);

            var unchanged = new Win32API.RegistryTimeZoneInformation();
            Assert.False(unchanged.SetTimeZoneInfo(new byte[43]));
            Assert.Equal(0, unchanged.Bias);
        }

        [Fact]
        public void EnumTextConvertsBothWaysAndFailuresGiveUnsetValue()
        {
            Assert.Equal("Friday", EnumConverterUtils.EnumToString(DayOfWeek.Friday));
            Assert.Equal("", EnumConverterUtils.EnumToString((DayOfWeek)42));
            Assert.Equal("", EnumConverterUtils.EnumToString("Friday"));

            Assert.Equal(DayOfWeek.Friday, EnumConverterUtils.StringToEnum("friday", typeof(DayOfWeek)));
            Assert.Same(DependencyProperty.UnsetValue, EnumConverterUtils.StringToEnum("", typeof(DayOfWeek)));
            Assert.Same(DependencyProperty.UnsetValue, EnumConverterUtils.StringToEnum("Someday", typeof(DayOfWeek)));
            Assert.Same(DependencyProperty.UnsetValue, EnumConverterUtils.StringToEnum("Friday", typeof(string)));
        }
    }
}
