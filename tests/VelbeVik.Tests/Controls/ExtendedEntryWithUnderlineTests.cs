using System;
using System.IO;
using Stubs.AndroidHost;
using VelbeVik.Base.EntryValidation;
using VelbeVik.Controls.BasicControls;
using Xunit;

namespace VelbeVik.Tests.Controls
{
    public class ExtendedEntryWithUnderlineTests
    {
        /// <summary>
        /// The name entry of the rename and portfolio screens checks each text that is typed against the rules
        /// that the screen adds, and Clear resets the text without showing an error.
        /// </summary>
        [Fact]
        public void TypedTextIsCheckedAgainstTheAddedRules()
        {
            string data = Path.Combine(Path.GetTempPath(), "velbevik-entry-" + Guid.NewGuid().ToString("N"));
            using var host = new AndroidHost(data, _ => { });
            host.Start(AndroidHost.LaunchIntent());
            Assert.True(host.RunUntil(() => host.MainPage != null, TimeSpan.FromSeconds(60)), "no page was shown");

            var entry = new ExtendedEntryWithUnderline();
            entry.ValidationRules.Add(new StringValidationRule("Name required", text => new ValidationResult { IsValid = !string.IsNullOrEmpty(text) }));

            entry.Text = "Offer";
            Assert.False(entry.HasError);
            entry.Text = "";
            Assert.True(entry.HasError);
            entry.Clear();
            Assert.False(entry.HasError);
        }
    }
}
