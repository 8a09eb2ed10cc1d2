using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics;
using AssemblyLoading2;

namespace Tracing3
{
    /// <summary>
    /// An instance of TraceEvent provides the event information.
    /// </summary>
    [Serializable()]
    public abstract class TraceEvent : EventArgs, IXPathNavigable
    {
        string _type;
        TraceLevel _eventLevel;
        Dictionary<string, object> _data;

        /// <summary>
        /// The message that is to be displayed for this event.
        /// </summary>
        /// <remarks>
        /// The derived implementations should provide their Message property.
        /// </remarks>
        public abstract string Message { get; }

        protected TraceEvent(TraceLevel eventLevel)
        {
            _eventLevel = eventLevel;
        }

        /// <summary>
        /// Provides the ability to take the current message and use it with xml navigation.
        /// </summary>
        /// <returns>
        /// Returns an XPathNavigator for the message.
        /// </returns>
        public virtual XPathNavigator CreateNavigator()
        {
            // XmlResolver is null so the document never fetches external resources.
            XmlDocument document = new XmlDocument() {XmlResolver = null};
            XmlElement xml = document.CreateElement("traceEvent");
            xml.SetAttribute("eventLevel", _eventLevel.ToString());
            xml.SetAttribute("type", Type);
            xml.SetAttribute("message", Message);
            // Each data entry becomes an attribute on the element; a key that is not a valid XML
            // name, or a null value, makes this throw.
            foreach (KeyValuePair<string, object> dataValue in EventData)
            {
                xml.SetAttribute(dataValue.Key, dataValue.Value.ToString());
            }
            document.AppendChild(xml);
            return document.CreateNavigator();
        }

        /// <summary>
        /// Gets the trace level for this trace event.
        /// </summary>
        public TraceLevel Level
        {
            get
            {
                return _eventLevel;
            }
        }

        /// <summary>
        /// Gets the event data associated with this trace
        /// </summary>
        public IDictionary<string, object> EventData
        {
            get
            {
                // The dictionary is created before CollectEventData runs, so overrides can call
                // AddEventData, which uses _data directly.
                if (_data == null)
                {
                    _data = new Dictionary<string, object>();
                    CollectEventData();
                }

                return _data;
            }
        }

        /// <summary>
        /// Populates the event data dictionary
        /// </summary>
        protected virtual void CollectEventData()
        {
        }

        /// <summary>
        /// Helper to add some event data if it's not already there.
        /// </summary>
        /// <param name="key">The key of the data</param>
        /// <param name="value">The value of the data</param>
        protected void AddEventData(string key, object value)
        {
            // Calling this outside CollectEventData before EventData has been read fails, because
            // _data is still null then.
            if (!_data.ContainsKey(key))
            {
                _data.Add(key, value);
            }
        }

        string Type
        {
            get
            {
                // Computed once per instance on first use and then cached.
                if (string.IsNullOrEmpty(_type))
                {
                    _type = AssemblyLoader.GetAssemblyIdentity(GetType());
                }
                return _type;
            }
        }
    }
}
