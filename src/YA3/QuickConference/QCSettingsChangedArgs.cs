/*
 * Event data holding a single QCSettingsChangedType value set once by the constructor.
 */
namespace SyriFen.YA3.QuickConference {
    using System;

    public class QCSettingsChangedArgs : EventArgs {
        /// <summary>
        /// Readonly, so event handlers cannot reassign it.
        /// </summary>
        public readonly QCSettingsChangedType Type;

        public QCSettingsChangedArgs(QCSettingsChangedType type) {
            this.Type = type;
        }
    }
}
