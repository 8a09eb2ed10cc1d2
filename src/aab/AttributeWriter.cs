using System;
using System.Collections.Generic;

namespace aab
{
    /// <summary>
    /// Collects what a provider reports about its object: its attributes, in order, and the first
    /// error met while reading them.
    /// </summary>
    public class AttributeWriter
    {
        private readonly List<nb.AttributeData> _attributes = new List<nb.AttributeData>();
        private Exception _error;

        public void Add(nb.AttributeData attribute)
        {
            _attributes.Add(attribute);
        }

        public void AddError(Exception error)
        {
            if (_error == null)
            {
                _error = error;
            }
        }

        internal IList<nb.AttributeData> Attributes
        {
            get { return _attributes; }
        }

        internal Exception Error
        {
            get { return _error; }
        }
    }
}
