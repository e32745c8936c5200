/*
 * xUnit tests that build a one-element DataEntry document in memory, pass it to
 * LunarOccHandler.SetContext and check the handler only through IEventEntryHandler. They cover the
 * caption and display name, the position text, the parsed sort values, the site positions, the
 * moon-map call, the hidden labels and the bar drawing. Two tests change shared state, the thread
 * culture and Console.Out, and restore it in finally blocks so later tests see the defaults.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using OccultWatcher.Core.Events;
using OccultWatcher.LunarOccultations;
using OccultWatcher.WI_Alert.Core.Events;
using Xunit;

namespace LunarOccHandlerTests
{
    public class LunarOccHandlerTests
    {
        // Builds the event's DataEntry the way the host hands it over; pairs are name, value.
        private static IEventEntryHandler CreateHandler(params string[] attributes)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement entry = xmlDoc.CreateElement("DataEntry");
            // Every event gets this fixed start time, which ShouldIncludeEvent later reports as
            // EventMidTimeUT.
            entry.SetAttribute("EventTimeFrom", "2026-12-20T21:14:05");
            // Arguments are read two at a time, so an odd count makes attributes[i + 1] throw
            // IndexOutOfRangeException.
            for (int i = 0; i < attributes.Length; i += 2)
            {
                entry.SetAttribute(attributes[i], attributes[i + 1]);
            }
            xmlDoc.AppendChild(entry);

            LunarOccHandler handler = new LunarOccHandler();
            handler.SetContext(xmlDoc);
            return handler;
        }

        /// <summary>
        /// Upper-case D and R expand to the plain word, and lower case adds "(may be difficult)".
        /// Any other code is shown in brackets, and an empty site name drops the trailing "(site)".
        /// </summary>
        [Theory]
        [InlineData("r", "Home", "1234 reappearance (may be difficult) (Home)")]
        [InlineData("R", "Home", "1234 reappearance (Home)")]
        [InlineData("d", "Home", "1234 disappearance (may be difficult) (Home)")]
        [InlineData("D", "Home", "1234 disappearance (Home)")]
        [InlineData("x", "Home", "1234 [x] (Home)")]
        [InlineData("D", "", "1234 disappearance")]
        public void CaptionExpandsPhaseAndAddsSiteWhileDisplayNameKeepsRawCode(string phase, string site, string caption)
        {
            IEventEntryHandler handler = CreateHandler("StarNo", "1234", "EventPhase", phase, "ComputedForSiteName", site);

            Assert.Equal(caption, handler.CaptionText);
            // The display name keeps the raw code, so phase "r" gives "1234 r".
            Assert.Equal("1234 " + phase, handler.DisplayName);
        }

        [Fact]
        public void PositionTextAddsKepler2LineOnlyWhenGiven()
        {
            // Lines are joined with "\r\n", and the Kepler2 line appears only when its attribute
            // is present.
            Assert.Equal("Double\r\nWanted", CreateHandler("DoubleDetails", "Double", "DoubleObservationsWanted", "Wanted").PositionText);
            Assert.Equal("Double\r\nWanted\r\nKepler2", CreateHandler("DoubleDetails", "Double", "DoubleObservationsWanted", "Wanted", "Kepler2ObservationsWanted", "Kepler2").PositionText);
        }

        [Fact]
        public void SortAndFilterValuesAreParsedFromTheEvent()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture reads "." as a group separator, so these asserts pass only if the
            // handler does not parse with the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                IEventEntryHandler handler = CreateHandler("Mv", "6.5", "Elongation", "112.25", "StarNo", "X 1234*#");
                Assert.Equal(6.5, handler.CombinedMagnitude);
                Assert.Equal(112.25, handler.SunDistance);
                // "X 1234*#" is expected to reduce to 1234, while the next assert expects "SAO
                // 1234" to give 0.
                Assert.Equal(1234, handler.ReducedStarNumber);
                Assert.Equal(0, CreateHandler("StarNo", "SAO 1234").ReducedStarNumber);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ShouldIncludeEventReturnsSitePositions()
        {
            NonAsteroidalEventPositions positions;
            FundamentalPlanPosition asteroidal;

            // With no extra attributes the event is included. The site is echoed back, the time
            // comes from EventTimeFrom, the separation is 0 and the star altitude is NaN.
            Assert.True(CreateHandler().ShouldIncludeEvent(51.48, -0.01, out positions, out asteroidal));
            Assert.Null(asteroidal);
            Assert.Equal(51.48, positions.LatitudeObs);
            Assert.Equal(-0.01, positions.LongitudeObs);
            Assert.Equal(new DateTime(2026, 12, 20, 21, 14, 5), positions.EventMidTimeUT);
            Assert.Equal(0, positions.CentralFPSeparation);
            Assert.True(double.IsNaN(positions.StarAltitude));
        }

        [Fact]
        public void ShowDetailsOpensMoonMapForStarNumberAndSite()
        {
            IEventEntryHandler handler = CreateHandler("StarNumber", "R 1543", "StarNo", "1234", "EventPhase", "D");
            NonAsteroidalEventPositions positions;
            FundamentalPlanPosition asteroidal;
            // This call must come first, because it records the site that ShowDetails passes on.
            handler.ShouldIncludeEvent(51.48, -0.01, out positions, out asteroidal);

            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Output is redirected to capture the moon map's line, and the finally block restores
            // the console even if ShowDetails throws.
            Console.SetOut(output);
            try
            {
                handler.ShowDetails(null);
            }
            finally
            {
                Console.SetOut(console);
            }

            // The star comes from StarNumber ("R 1543"), not StarNo. Longitude comes before
            // latitude, following the ShowMoonMap parameter order.
            Assert.Equal("Moon map: star R 1543, phase D, longitude -0.01, latitude 51.48, time 2026-12-20 21:14:05 UT", output.ToString().Trim());
        }

        [Fact]
        public void LabelsToHideNamesTheNineLabels()
        {
            // Assert.Equal compares the sequences element by element, so the order of the nine
            // names matters too.
            Assert.Equal(new[] { "descrErrorInTime", "lblErrorInTime", "descrMaxDuration", "lblMaxDuration", "descrMagnDrop", "lblMagnDrop", "descrCombinedMagn", "lblCombinedMagn", "linkPosition" },
                CreateHandler().LabelsToHide());
        }

        [Fact]
        public void DrawBarLeavesTheBarBlank()
        {
            using (Bitmap bar = new Bitmap(40, 8))
            {
                using (Graphics g = Graphics.FromImage(bar))
                {
                    // The white background means any pixel the handler drew would fail the ARGB
                    // comparison in the loop below.
                    g.Clear(Color.White);
                    CreateHandler().DrawBar(g, bar.Width, bar.Height);
                }

                for (int x = 0; x < bar.Width; x++)
                {
                    for (int y = 0; y < bar.Height; y++)
                    {
                        Assert.Equal(Color.White.ToArgb(), bar.GetPixel(x, y).ToArgb());
                    }
                }
            }
        }
    }
}
