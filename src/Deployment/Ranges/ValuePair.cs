/*
 * Holds two integers that are fixed at construction, along with a sync change that callers can
 * attach or replace at any time.
 */
namespace Deployment.Ranges
{
    internal class ValuePair
    {
        private int firstValue;

        private int secondValue;

        /// <summary>
        /// Null until a caller sets it, and unlike the two values it can be reassigned after
        /// construction.
        /// </summary>
        private gq.SyncChange attachment;

        public ValuePair(int firstValue, int secondValue)
        {
            this.firstValue = firstValue;
            this.secondValue = secondValue;
        }

        public gq.SyncChange Attachment
        {
            get
            {
                return attachment;
            }
            // No check is made, so null can be assigned to clear it.
            set
            {
                attachment = value;
            }
        }

        public int FirstValue
        {
            get
            {
                return firstValue;
            }
        }

        public int SecondValue
        {
            get
            {
                return secondValue;
            }
        }
    }
}
