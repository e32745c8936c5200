/*
 * Adapts one lunar occultation entry, given as an XML document with a DataEntry root, to the
 * IEventEntryHandler interface. SetContext must run first: it copies the entry's attributes into
 * string fields and parses the event time, and every other member reads those fields.
 * ShouldIncludeEvent accepts each event, builds its position record and stores the observer
 * coordinates that ShowDetails later passes to the moon map. The caption, position text and
 * display name are formatted from the stored strings. Several numeric properties parse those
 * strings again on every read, using the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using OccultWatcher.Core.Events;
using System.Windows.Forms;
using System.Drawing;

namespace OccultWatcher.LunarOccultations
{
    public class LunarOccHandler : IEventEntryHandler
    {
        /// <summary>
        /// Names of detail-view controls that the host is told to hide for this event type. The
        /// list is static, so one instance is shared by every handler.
        /// </summary>
        private static List<string> s_LabelsToHide = new List<string>(
            new string[] {
                "descrErrorInTime", 
                "lblErrorInTime", 
                "descrMaxDuration", 
                "lblMaxDuration", 
                "descrMagnDrop", 
                "lblMagnDrop", 
                "descrCombinedMagn", 
                "lblCombinedMagn", 
                "linkPosition"});

        /// <summary>
        /// Raw attribute strings from the entry; each one stays null when its attribute is absent.
        /// </summary>
        XmlDocument m_XmlDoc = null;
        string m_DetailsUrl = null;
        string m_StarNumber = null;
        string m_EventTime = null;
        string m_EventType = null;
        string m_StarId = null;
        string m_StarNo = null;
        string m_StarSP = null;
        string m_RA2000 = null;
        string m_DE2000 = null;
        string m_Mv = null;
        string m_Mr = null;
        string m_PA = null;
        string m_MoonAlt = null;
        string m_MoonAz = null;
        string m_SunAlt = null;
        string m_Cusp = null;
        string m_EventPhase = null;
        string m_OccultationDate = null;
        string m_OccultationTime = null;
        string m_Elongation = null;
        string m_DoubleDetails = null;
        string m_DoubleObservationsWanted = null;
        string m_Kepler2ObservationsWanted = null;
        string m_ComputedForSiteName = null;
        
        /// <summary>
        /// The event time is set by SetContext from EventTimeFrom. Latitude and longitude are set
        /// only by ShouldIncludeEvent, so before that call they keep their default of 0.
        /// </summary>
        DateTime m_EventTimeUT;
        double m_Latitude;
        double m_Longitude;
        
        /// <summary>
        /// Each optional attribute is looked up once to test whether it exists and again to read
        /// its value. When an attribute is missing its field is left as it was, so a second call on
        /// the same instance keeps earlier values for any attribute the new document lacks.
        /// </summary>
        public void SetContext(XmlDocument data)
        {
            m_XmlDoc = data;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@DetailsUrl") != null) m_DetailsUrl = m_XmlDoc.SelectSingleNode("/DataEntry/@DetailsUrl").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@StarNumber") != null) m_StarNumber = m_XmlDoc.SelectSingleNode("/DataEntry/@StarNumber").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@EventTime") != null) m_EventTime = m_XmlDoc.SelectSingleNode("/DataEntry/@EventTime").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@EventType") != null) m_EventType = m_XmlDoc.SelectSingleNode("/DataEntry/@EventType").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@StarId") != null) m_StarId = m_XmlDoc.SelectSingleNode("/DataEntry/@StarId").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@StarNo") != null) m_StarNo = m_XmlDoc.SelectSingleNode("/DataEntry/@StarNo").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@StarSP") != null) m_StarSP = m_XmlDoc.SelectSingleNode("/DataEntry/@StarSP").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@RA2000") != null) m_RA2000 = m_XmlDoc.SelectSingleNode("/DataEntry/@RA2000").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@DE2000") != null) m_DE2000 = m_XmlDoc.SelectSingleNode("/DataEntry/@DE2000").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@Mv") != null) m_Mv = m_XmlDoc.SelectSingleNode("/DataEntry/@Mv").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@Mr") != null) m_Mr = m_XmlDoc.SelectSingleNode("/DataEntry/@Mr").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@PA") != null) m_PA = m_XmlDoc.SelectSingleNode("/DataEntry/@PA").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@MoonAlt") != null) m_MoonAlt = m_XmlDoc.SelectSingleNode("/DataEntry/@MoonAlt").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@MoonAz") != null) m_MoonAz = m_XmlDoc.SelectSingleNode("/DataEntry/@MoonAz").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@SunAlt") != null) m_SunAlt = m_XmlDoc.SelectSingleNode("/DataEntry/@SunAlt").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@Elongation") != null) m_Elongation = m_XmlDoc.SelectSingleNode("/DataEntry/@Elongation").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@Cusp") != null) m_Cusp = m_XmlDoc.SelectSingleNode("/DataEntry/@Cusp").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@EventPhase") != null) m_EventPhase = m_XmlDoc.SelectSingleNode("/DataEntry/@EventPhase").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@OccultationDate") != null) m_OccultationDate = m_XmlDoc.SelectSingleNode("/DataEntry/@OccultationDate").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@OccultationTime") != null) m_OccultationTime = m_XmlDoc.SelectSingleNode("/DataEntry/@OccultationTime").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@DoubleDetails") != null) m_DoubleDetails = m_XmlDoc.SelectSingleNode("/DataEntry/@DoubleDetails").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@DoubleObservationsWanted") != null) m_DoubleObservationsWanted = m_XmlDoc.SelectSingleNode("/DataEntry/@DoubleObservationsWanted").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@Kepler2ObservationsWanted") != null) m_Kepler2ObservationsWanted = m_XmlDoc.SelectSingleNode("/DataEntry/@Kepler2ObservationsWanted").Value;
            if (m_XmlDoc.SelectSingleNode("/DataEntry/@ComputedForSiteName") != null) m_ComputedForSiteName = m_XmlDoc.SelectSingleNode("/DataEntry/@ComputedForSiteName").Value;

            // EventTimeFrom is required: SelectSingleNode returns null when the attribute is
            // absent, and reading Value then throws. The text is parsed with the invariant
            // culture, so it must be in a culture-independent form.
            m_EventTimeUT = DateTime.Parse(m_XmlDoc.SelectSingleNode("/DataEntry/@EventTimeFrom").Value, CultureInfo.InvariantCulture);
        }

        #region IEventEntryHandler Members

        /// <summary>
        /// Fixed capability flags: the event is non-asteroidal, and it supplies its own filtering,
        /// details, position text, caption and bar drawing.
        /// </summary>
        bool IEventEntryHandler.IsAsteroidalEvent
        {
            get { return false; }
        }

        bool IEventEntryHandler.HasCustomFiltering
        {
            get { return true; }
        }

        bool IEventEntryHandler.HasCustomDetails
        {
            get { return true; }
        }

        bool IEventEntryHandler.HasCustomPositionText
        {
            get { return true; }
        }

        bool IEventEntryHandler.HasCustomCaptionText
        {
            get { return true; }
        }

        bool IEventEntryHandler.HasOwnerDrawBar
        {
            get { return true; }
        }

        /// <summary>
        /// Mv is parsed with the invariant culture on every read, so "6.5" gives 6.5. A missing or
        /// malformed value throws instead of falling back to a default.
        /// </summary>
        public double CombinedMagnitude
        {
            get { return Double.Parse(m_Mv, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Constant for every lunar entry, whatever data the entry holds.
        /// </summary>
        public double ErrorInTime
        {
            get { return 4; }
        }

        public int EventRank
        {
            get { return 100; }
        }

        /// <summary>
        /// Every X, * and # is removed and the result trimmed, so " X123* " becomes "123" and
        /// returns 123. Any failure, including a null StarNo (Replace then throws), is written to
        /// the trace and returns 0.
        /// </summary>
        public long ReducedStarNumber
        {
            get
            {
                try
                {
                    return Int64.Parse(m_StarNo.Replace("X", "").Replace("*", "").Replace("#", "").Trim());
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Cannot parse star number {0}", m_StarNo));
                    System.Diagnostics.Trace.WriteLine(ex);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Elongation is parsed the same way as Mv and throws on the same inputs.
        /// </summary>
        public double SunDistance
        {
            get { return Double.Parse(m_Elongation, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Neither value comes from the entry; the phase is NaN, which reads as unknown.
        /// </summary>
        public double MoonDistance
        {
            get { return 0.0; }
        }

        public double MoonPhase
        {
            get { return Double.NaN; }
        }

        /// <summary>
        /// Joins the star number and the raw phase code, so "123" and "R" give "123 R".
        /// </summary>
        public string DisplayName
        {
            get { return string.Format("{0} {1}", m_StarNo, m_EventPhase); }
        }

        /// <summary>
        /// Gives DoubleDetails, a CRLF, then DoubleObservationsWanted. The Kepler2 text gets its
        /// own line only when it is non-empty. Null fields format as empty text.
        /// </summary>
        public string PositionText
        {
            get 
            {
                return string.Format("{0}\r\n{1}{2}",
                    m_DoubleDetails,
                    m_DoubleObservationsWanted,
                    !String.IsNullOrEmpty(m_Kepler2ObservationsWanted) ? string.Format("\r\n{0}", m_Kepler2ObservationsWanted) : string.Empty);
            }
        }

        public string CaptionText
        {
            get
            {
                // An unknown phase code is shown as is in brackets, so "x" gives "[x]". The match
                // is case-sensitive: lowercase codes add the "may be difficult" note.
                string eventPhaseTextFull = string.Format("[{0}]", m_EventPhase);
                switch (m_EventPhase)
                {
                    case "r":
                        eventPhaseTextFull = "reappearance (may be difficult)";
                        break;
                    case "R":
                        eventPhaseTextFull = "reappearance";
                        break;
                    case "d":
                        eventPhaseTextFull = "disappearance (may be difficult)";
                        break;
                    case "D":
                        eventPhaseTextFull = "disappearance";
                        break;
                }

                string retValue = string.Format("{0} {1}", m_StarNo, eventPhaseTextFull);
                // The site name is appended in parentheses only when present, for example "123
                // reappearance (Site)".
                if (!String.IsNullOrEmpty(m_ComputedForSiteName))
                {
                    retValue += string.Format(" ({0})", m_ComputedForSiteName);
                }

                return retValue;
            }
        }

        /// <summary>
        /// Always returns true, so no entry is filtered out here. The asteroidal output is null.
        /// The non-asteroidal record carries the observer position and event time, with zero
        /// separation and NaN star altitude. The coordinates kept here are the ones ShowDetails
        /// uses.
        /// </summary>
        public bool ShouldIncludeEvent(double latitude, double longitude, out NonAsteroidalEventPositions nonAsteroidals, out OccultWatcher.WI_Alert.Core.Events.FundamentalPlanPosition asteroidals)
        {
            asteroidals = null;
            nonAsteroidals = new NonAsteroidalEventPositions();
            nonAsteroidals.LatitudeObs = latitude;
            nonAsteroidals.LongitudeObs = longitude;
            nonAsteroidals.EventMidTimeUT = this.m_EventTimeUT;
            nonAsteroidals.CentralFPSeparation = 0;
            nonAsteroidals.StarAltitude = Double.NaN;

            m_Longitude = longitude;
            m_Latitude = latitude;

            return true;
        }

        /// <summary>
        /// Passes the StarNumber attribute, not StarNo, along with the phase code, stored
        /// coordinates and event time. parentWindow is not used.
        /// </summary>
        public void ShowDetails(IWin32Window parentWindow)
        {
            MoonMapWrapper.ShowMoonMap(this.m_StarNumber, this.m_EventPhase, this.m_Longitude, this.m_Latitude, this.m_EventTimeUT);
        }

        public void DrawBar(Graphics g, int width, int height)
        {
        }

        /// <summary>
        /// Returns the shared static list itself, not a copy, so a caller that changes it changes
        /// it for every handler.
        /// </summary>
        List<string> IEventEntryHandler.LabelsToHide()
        {
            return s_LabelsToHide;
        }

        #endregion
    }
}
