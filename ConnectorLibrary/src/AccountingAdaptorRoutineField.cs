/*
 * Holds one field mapping of an adaptor routine: a source field and label paired with a
 * destination field, label, data type and length, plus "Y"/"N" flags kept as strings.
 */
using System;

namespace ConnectorLibrary
{
    public class AccountingAdaptorRoutineField
    {
        #region "Class properties"
        public int adaptorRoutineFieldID;
        public String sourceField;
        public String sourceFieldLabel;
        public String destinationField;
        public String destinationFieldLabel;
        public String destinationDataType;
        public String destinationDataLength;
        public String isUserDefined;
        public String isMandatory;
        public String isEditable;
        public String isActive;
        /// <summary>
        /// Stays 0 when the loaded row's AdaptorRoutineTypeField_id is null.
        /// </summary>
        public int adaptorRoutineTypeFieldID;
        #endregion

        #region "Constructors"
        public AccountingAdaptorRoutineField()
        {
            this.adaptorRoutineFieldID = 0;
            this.sourceField = "";
            this.sourceFieldLabel = "";
            this.destinationField = "";
            this.destinationFieldLabel = "";
            // Type and length are kept as text; a new field starts with "STRING" and "-1" until
            // the loader overwrites both with the row's values.
            this.destinationDataType = "STRING";
            this.destinationDataLength = "-1";
            this.isUserDefined = "N";
            this.isMandatory = "N";
            this.isEditable = "Y";
            this.isActive = "N";
            this.adaptorRoutineTypeFieldID = 0;
        }
        #endregion
    }
}
