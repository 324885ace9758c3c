/*
 * Checks image lookup in StyleManager and the defaults in StyleConfig. An existing embedded image
 * loads, an unknown name gives null, and a raised DPI falls back to the plain image. The
 * configured and default names are what they should be. Every .png name that StyleConfig can
 * produce must exist as a resource in the style assembly. Each test calls TestHost.Init first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Enums;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Tests
{
    // The style part (007) and the style settings of the core: images embedded in the style
    // assembly, looked up by the names Style.config or the built-in defaults give.
    public class StyleTests
    {
        private const string Delete = "ZenroLin.Mobile.Style.Icons.Delete.png";

        [Fact]
        public void StyleManagerLoadsANamedImageAndFallsBackForAMissingOne()
        {
            TestHost.Init();
            // The known image is 32x32, and an unknown name returns null rather than throwing.
            Assert.Equal(new Size(32, 32), StyleManager.GetImage(Delete, false).Size);
            Assert.Null(StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.NoSuchIcon.png", false));

            // DPI is static, so it is saved here and restored in finally, keeping other tests at
            // the usual DPI.
            float dpi = StyleManager.DPI;
            try
            {
                StyleManager.DPI = 192; // no Delete_192.png: the plain image is used
                Assert.Equal(new Size(32, 32), StyleManager.GetImage(Delete, false).Size);
            }
            finally
            {
                StyleManager.DPI = dpi;
            }
        }

        [Fact]
        public void StyleConfigReadsStyleConfigAndDefaultsWhatItLeavesOut()
        {
            TestHost.Init();
            Assert.Equal("ZenroLin.Mobile.Style.dll", StyleConfig.Config["CoreStyleAssembly"]);
            // No client style assembly is configured, so ClientStyleAssembly is null and the core
            // assembly's defaults apply.
            Assert.Null(StyleConfig.ClientStyleAssembly);
            Assert.Equal(Delete, StyleConfig.WorkItemRejectButtonImage);
            Assert.Equal(40, StyleConfig.WorkListItemHeight);
            Assert.Equal(new Point(34, 0), StyleConfig.WorkListItemPadding);
            Assert.Equal("ZenroLin.Mobile.Style.Images.MainMenuItem.Sync.png", StyleConfig.GetMainMenuBackGround(enumMainMenuItem.Sync));
            Assert.Equal("ZenroLin.Mobile.Style.Images.Sync.png", StyleConfig.GetMainMenuIcon(enumMainMenuItem.Sync));
            Assert.Equal("ZenroLin.Mobile.Style.Images.WorkList.png", StyleConfig.GetWorkItemIcon("WorkItemType.NoSuchType"));
        }

        [Fact]
        public void EveryImageTheStyleDefaultsNameIsInTheStyleAssembly()
        {
            TestHost.Init();
            // Gathers every public static string property of StyleConfig that ends in .png and is
            // not a URL. To these it adds the main menu icon and background for every menu item,
            // the battery icon for every level, and both coverage icons. Distinct drops names
            // shared between sources.
            var names = typeof(StyleConfig).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string))
                .Select(p => (string)p.GetValue(null, null))
                .Where(v => v != null && v.EndsWith(".png") && !v.Contains("://"))
                .Concat(Enum.GetValues(typeof(enumMainMenuItem)).Cast<enumMainMenuItem>()
                    .SelectMany(m => new[] { StyleConfig.GetMainMenuIcon(m), StyleConfig.GetMainMenuBackGround(m) }))
                .Concat(Enum.GetValues(typeof(enumBatteryLevel)).Cast<enumBatteryLevel>().Select(StyleConfig.GetBatteryIcon))
                .Concat(new[] { StyleConfig.GetCoverageIcon(true), StyleConfig.GetCoverageIcon(false) })
                .Distinct().ToList();

            // Requiring more than 20 names guards against the reflection query quietly finding
            // nothing, which would let the next assert pass on an empty list.
            Assert.True(names.Count > 20);
            // A null resource stream means the name is not embedded in the style assembly.
            Assert.DoesNotContain(names, n => StyleManager.GetResourceStream(n) == null);
        }
    }
}
