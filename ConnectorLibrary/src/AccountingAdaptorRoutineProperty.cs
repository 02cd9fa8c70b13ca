/*
 * Holds one named setting of an adaptor routine: its name, label, value, description, a validation
 * regex kept as text, and an editable flag.
 */
using System;

namespace ConnectorLibrary
{
    public class AccountingAdaptorRoutineProperty
    {
        #region "Class properties"
        public int adaptorRoutinePropertyID;
        /// <summary>
        /// Used as the key in AccountingAdaptorRoutine.routineProperties, so names must be unique
        /// within one routine for the load to succeed.
        /// </summary>
        public String propertyName;
        public String propertyLabel;
        public String propertyValue;
        public String propertyDescription;
        public String valueValidationRegex;
        public String isEditable;
        public int adaptorRoutineTypePropertyID;
        #endregion

        #region "Constructors"
        public AccountingAdaptorRoutineProperty()
        {
            this.adaptorRoutinePropertyID = 0;
            this.propertyName = "";
            this.propertyLabel = "";
            this.propertyValue = "";
            this.propertyDescription = "";
            this.valueValidationRegex = "";
            this.isEditable = "";
            this.adaptorRoutineTypePropertyID = 0;
        }
        #endregion
    }
}
