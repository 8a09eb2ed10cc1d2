/*
 * Holds one session's mutable values: three text fields, a priority, active and locked flags and a
 * tag list, each behind a plain get/set property with no validation. Clone gives a shallow copy of
 * all of them.
 */
using System.Collections.Generic;


namespace Session
{
    internal class SessionState
    {
        /// <summary>
        /// Starts true, so a new instance counts as active until set otherwise; the other fields
        /// start as null, zero or false.
        /// </summary>
        private bool isActive = true;
        private bool isLocked;
        private string primaryText;
        private string secondaryText;
        private string tertiaryText;
        private int priority;
        /// <summary>
        /// Stays null until assigned, so readers of Tags must handle null.
        /// </summary>
        private List<string> tags;

        /// <summary>
        /// Strings are immutable, so text changes stay separate, but both copies share one Tags
        /// list: adding a tag to either affects both, while assigning a new list does not.
        /// </summary>
        internal SessionState Clone()
        {
            return (SessionState) this.MemberwiseClone();
        }

        internal string PrimaryText
        {
            get
            {
                return this.primaryText;
            }
            set
            {
                this.primaryText = value;
            }
        }

        internal string SecondaryText
        {
            get
            {
                return this.secondaryText;
            }
            set
            {
                this.secondaryText = value;
            }
        }

        internal string TertiaryText
        {
            get
            {
                return this.tertiaryText;
            }
            set
            {
                this.tertiaryText = value;
            }
        }

        internal int Priority
        {
            get
            {
                return this.priority;
            }
            set
            {
                this.priority = value;
            }
        }

        internal bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        internal List<string> Tags
        {
            get
            {
                return this.tags;
            }
            // Stores the caller's list reference itself, not a copy.
            set
            {
                this.tags = value;
            }
        }

        internal bool IsLocked
        {
            get
            {
                return this.isLocked;
            }
            set
            {
                this.isLocked = value;
            }
        }
    }
}
