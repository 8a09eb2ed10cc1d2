namespace SyncReporting
{
    using System;
    /// <summary>
    /// Counters for one sync. They are serialized by field name and can be exposed as XML.
    /// </summary>
    [Serializable]
    public class SyncResults : System.Xml.XPath.IXPathNavigable, System.Runtime.Serialization.ISerializable
    {
        int errors;
        int warnings;
        long bytesCopied;
        int objectsAdded;
        int objectsDeleted;
        int objectsUpdated;
        int parameterChanges;

        // this ctor is used by derived classes
        // because they contain specialized version
        // of sync statistics.
        internal SyncResults()
        {
        }

        /// <summary>
        /// The key names must match those written in GetObjectData; a missing key throws on
        /// deserialization.
        /// </summary>
        protected SyncResults(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // get data from the stream
            if (info == null)
                throw new ArgumentNullException("info");

            errors = info.GetInt32("errors");
            warnings = info.GetInt32("warnings");
            bytesCopied = info.GetInt64("bytesCopied");
            objectsAdded = info.GetInt32("objectsAdded");
            objectsDeleted = info.GetInt32("objectsDeleted");
            objectsUpdated = info.GetInt32("objectsUpdated");
            parameterChanges = info.GetInt32("parameterChanges");
        }

        [System.Security.SecurityCritical]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }
            // The assembly name is pinned so the data deserializes against that assembly identity
            // whatever assembly wrote it.
            info.AssemblyName = "Microsoft.web.deployment, Version=7.1.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";
            info.AddValue("errors", errors);
            info.AddValue("warnings", warnings);
            info.AddValue("bytesCopied", bytesCopied);
            info.AddValue("objectsAdded", objectsAdded);
            info.AddValue("objectsDeleted", objectsDeleted);
            info.AddValue("objectsUpdated", objectsUpdated);
            info.AddValue("parameterChanges", parameterChanges);
        }

        /// <summary>
        /// Gets the total number of errors triggered during the sync operation.
        /// </summary>
        /// <value>The errors.</value>
        public int Errors
        {
            get
            {
                return errors;
            }
        }

        /// <summary>
        /// The counters are ints and are not checked for overflow. Increments do no locking.
        /// </summary>
        internal void IncrementErrors()
        {
            errors = errors + 1;
        }

        /// <summary>
        /// Gets the total number of warnings triggered during the sync operation.
        /// </summary>
        /// <value>The warnings.</value>
        public int Warnings
        {
            get
            {
                return warnings;
            }
        }

        internal void IncrementWarnings()
        {
            warnings = warnings + 1;
        }

        /// <summary>
        /// Gets the total number of bytes copied during the sync operation.
        /// </summary>
        /// <value>The bytes copied.</value>
        public long BytesCopied
        {
            get
            {
                return bytesCopied;
            }
            // Unlike the other counters, BytesCopied can be overwritten directly.
            set { bytesCopied = value;}
        }

        internal void AddBytesCopied(long bytes)
        {
            bytesCopied += bytes;
        }

        /// <summary>
        /// Gets the total number of objects that were deleted during the sync operation.
        /// </summary>
        /// <value>The objects deleted.</value>
        public int ObjectsDeleted
        {
            get
            {
                return objectsDeleted;
            }
        }

        internal void IncrementObjectsDeleted()
        {
            objectsDeleted = objectsDeleted + 1;
        }

        internal void AddObjectsDeleted(int delta)
        {
            objectsDeleted += delta;
        }

        /// <summary>
        /// Gets the total number of objects that were updated during the sync operation.
        /// </summary>
        /// <value>The objects updated.</value>
        public int ObjectsUpdated
        {
            get
            {
                return objectsUpdated;
            }
        }

        internal void IncrementObjectsUpdated()
        {
            objectsUpdated = objectsUpdated + 1;
        }

        internal void AddObjectsUpdated(int delta)
        {
            objectsUpdated += delta;
        }

        /// <summary>
        /// Gets the total number of objects that were added during the sync operation.
        /// </summary>
        /// <value>The objects added.</value>
        public int ObjectsAdded
        {
            get
            {
                return objectsAdded;
            }
        }

        internal void IncrementObjectsAdded()
        {
            objectsAdded = objectsAdded + 1;
        }

        internal void AddObjectsAdded(int delta)
        {
            objectsAdded += delta;
        }

        /// <summary>
        /// Gets the total number of changes that done during the sync operation.
        /// Sum of Added, Deleted, Updated and Parameter changes
        /// </summary>
        /// <value>The total changes.</value>
        public int TotalChanges
        {
            get
            {
                // Errors, warnings and bytes are not counted. For example, 2 added, 1 deleted, 3
                // updated and 4 parameter changes give 10.
                return objectsDeleted + objectsUpdated + objectsAdded + parameterChanges;
            }
        }

        internal void IncrementParameterChanges()
        {
            parameterChanges = parameterChanges + 1;
        }

        internal void AddParameterChanges(int delta)
        {
            parameterChanges += delta;
        }

        /// <summary>
        /// Gets the total number of parameters replaced during the sync operation.
        /// </summary>
        /// <value>The parameter changes.</value>
        public int ParameterChanges
        {
            get
            {
                return parameterChanges;
            }
        }

        /// <summary>
        /// Creates a <see cref="T:System.Xml.XPath.XPathNavigator"></see> to navigate this object.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:System.Xml.XPath.XPathNavigator"></see> object.
        /// </returns>
        public System.Xml.XPath.XPathNavigator CreateNavigator()
        {
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            // by default XmlResolver is set 
            // which leads to information disclosure vulnerability of
            // resolving XML entities. Setting XmlResolver to null
            xmldoc.XmlResolver = null;
            System.Xml.XmlElement root = xmldoc.CreateElement("syncResults");
            // Invariant culture keeps the numbers free of culture-specific separators.
            root.SetAttribute("errors", Errors.ToString(System.Globalization.CultureInfo.InvariantCulture));
            root.SetAttribute("warnings", Warnings.ToString(System.Globalization.CultureInfo.InvariantCulture));
            root.SetAttribute("bytesCopied", BytesCopied.ToString(System.Globalization.CultureInfo.InvariantCulture));
            root.SetAttribute("objectsAdded", ObjectsAdded.ToString(System.Globalization.CultureInfo.InvariantCulture));
            root.SetAttribute("objectsDeleted", ObjectsDeleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
            root.SetAttribute("objectsUpdated", ObjectsUpdated.ToString(System.Globalization.CultureInfo.InvariantCulture));
            root.SetAttribute("parameterChanges", ParameterChanges.ToString(System.Globalization.CultureInfo.InvariantCulture));

            xmldoc.AppendChild(root);

            return xmldoc.CreateNavigator();
        }

        /// <summary>
        /// clubs the statistics of two different syncs together
        /// </summary>
        /// <param name="syncStat2"></param>
        internal void Merge(SyncResults syncStat2)
        {
            // Each counter is added from syncStat2; a null syncStat2 throws.
            errors = errors + syncStat2.errors;
            warnings = warnings + syncStat2.warnings;
            bytesCopied = bytesCopied + syncStat2.bytesCopied;
            objectsAdded = objectsAdded + syncStat2.objectsAdded;
            objectsDeleted = objectsDeleted + syncStat2.objectsDeleted;
            objectsUpdated = objectsUpdated + syncStat2.objectsUpdated;
            parameterChanges = parameterChanges + syncStat2.parameterChanges;
        }
    }
}
