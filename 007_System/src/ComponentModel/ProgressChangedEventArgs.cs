/*
 * Immutable event data for progress reports: a percentage and an arbitrary caller object, both
 * fixed at construction. The percentage is stored as given, with no range check.
 */
using System;

namespace System.ComponentModel {
    public class ProgressChangedEventArgs : EventArgs {
        private readonly int progressPercentage;
        private readonly object userState;

        public ProgressChangedEventArgs (int progressPercentage, object userState)
        {
            this.progressPercentage = progressPercentage;
            this.userState = userState;
        }

        public int ProgressPercentage
        {
            get { return progressPercentage; }
        }

        public object UserState
        {
            get { return userState; }
        }
    }
}
