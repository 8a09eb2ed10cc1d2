/*
 * A serializable record of a string key, an unsigned sequence number and an enabled flag. The key
 * and flag can be changed after construction, but the sequence can only be set by a constructor.
 * The two-argument constructor creates the entry enabled.
 */
namespace SettingsModel
{
  using System;
    [Serializable]
    internal class SettingsEntry
    {
        private string key;
        private ulong sequence;
        private bool enabled;

        internal string Key
        {
            get
            {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }

        internal bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        internal ulong Sequence
        {
            get
            {
                return this.sequence;
            }
        }

        internal SettingsEntry(string key, ulong sequence, bool enabled)
        {
            this.enabled = enabled;
            this.key = key;
            this.sequence = sequence;
        }

        internal SettingsEntry(string key, ulong sequence) : this(key, sequence, true)
        {
        }
    }
}
