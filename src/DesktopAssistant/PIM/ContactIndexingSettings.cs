using System;
using System.Runtime.Serialization;
using SyriFen.Framework;
using SyriFen.PIM;

namespace SyriFen.DesktopAssistant.PIM
{
    /// <summary>The contact indexing settings.</summary>
    [Serializable]
    public class ContactIndexingSettings : ISerializable
    {
        /// <summary>Initializes a new ContactIndexingSettings instance.</summary>
        public ContactIndexingSettings()
        {
            // Defaults are one day between indexing runs and a run time of 01:00, kept as an
            // offset from DateTime.MinValue's date.
            interval = new TimeSpan(1,0,0,0);	// 1 day;
            DateTime date = DateTime.MinValue.Date;
            time = date.AddHours(1.00);

            locations = new ContactLocationList();
            treeInfo = new TreeInfo();
        }

        private TimeSpan interval;

        /// <summary>The indexing interval.</summary>
        public TimeSpan Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        private DateTime time;

        /// <summary>The time of the indexing.</summary>
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        private ContactLocationList locations;
        
        /// <summary>The locations.</summary>
        public ContactLocationList Locations
        {
            get	{ return locations; }
            set	{ locations = value; }
        }

        private TreeInfo treeInfo;

        /// <summary>The tree information.</summary>
        public TreeInfo TreeInfo
        {
            get	{ return treeInfo; }
            set	{ treeInfo = value; }
        }

        #region ISerializable Members

        /// <summary>Initializes a new ContactIndexingSettings instance.</summary>
        /// <param name="info">The serialization information object.</param>
        /// <param name="context">The serialization context.</param>
        public ContactIndexingSettings(SerializationInfo info, StreamingContext context)
        {
            // The defaults are set first, but each GetValue below throws SerializationException
            // when its name is absent, so a stream missing any of the four names fails instead of
            // keeping these values.
            interval = new TimeSpan(1,0,0,0);	// 1 day;
            DateTime date = DateTime.MinValue.Date;
            time = date.AddHours(1.00);

            locations = new ContactLocationList();
            treeInfo = new TreeInfo();

            interval = (TimeSpan)info.GetValue("interval", typeof (TimeSpan));
            time = (DateTime)info.GetValue("time", typeof(DateTime));
            locations = (ContactLocationList)info.GetValue("locations", typeof(ContactLocationList));
            treeInfo = (TreeInfo)info.GetValue("treeInfo", typeof(TreeInfo));
        }
        
        /// <summary>
        /// Retrieves the object data from the serialization manager.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These four names must match the ones read by the deserializing constructor, or
            // settings saved earlier can no longer be read.
            info.AddValue("interval", interval);
            // Written as round-trip text: Mono's SOAP reader cannot read a DateTime value back,
            // and GetValue turns the text into the DateTime again.
            info.AddValue("time", time.ToString("o"));
            info.AddValue("locations", locations);
            info.AddValue("treeInfo", treeInfo);
        }
        #endregion
    }
}
