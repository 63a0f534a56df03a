/*
 * Detects edges of a boolean signal by comparing each value assigned to Value with the one before
 * it. Every assignment shifts current into previous, then raises Changed on any difference, and
 * Rising or Falling for the direction. The Is properties report only that last comparison. Both
 * fields start false, so a first assignment of true counts as a rising edge.
 */
using System;

namespace PLCnextBase.Commons.Signal
{
    public class EdgeTrigger
    {
        #region Private properties
        private bool previous;
        private bool current;
        #endregion

        #region Public properties
        public bool Value 
        { 
            get {
                return current;
            }
            set
            {
                // Assigning the same value again makes previous equal current, so no event fires
                // and all three Is properties read false.
                previous = current;
                current = value;
                if (IsChanged)
                {
                    if (Changed != null)
                    {
                        this.Changed(this, null);
                    }
                }
                // At most one of Rising and Falling fires, and always after Changed.
                if (IsRisingEdge)
                {
                    if (Rising != null)
                    {
                        this.Rising(this, null);
                    }
                }
                else if (IsFallingEdge)
                {
                    if (Falling != null)
                    {
                        this.Falling(this, null);
                    }
                }
            }
        }
        #endregion

        #region Events
        public event EventHandler Changed;
        public event EventHandler Rising;
        public event EventHandler Falling;
        #endregion

        #region Constructs
        public EdgeTrigger()
        {
        }
        #endregion

        #region Public accessors
        public bool IsRisingEdge 
        { 
            get
            {
                return !previous && current;
            }
            private set
            {
            }
        }
        
        public bool IsFallingEdge
        {
            get
            {
                return previous && !current;
            }
            private set
            {
            }
        }
        
        public bool IsChanged
        {
            get
            {
                return previous != current;
            }
            private set
            {
            }
        }
        #endregion

    }
}
