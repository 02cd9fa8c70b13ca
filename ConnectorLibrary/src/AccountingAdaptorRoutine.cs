/*
 * Holds one adaptor routine and loads it from the Connector's local database. A routine carries
 * its label, destination entity and condition, its type's label and description, an ordered list
 * of field mappings and a set of named properties. The id-based loader runs three queries against
 * the given data source file: the routine joined to its routine type, its fields, and its
 * properties. It fills a new instance only when all three succeed and exactly one routine row
 * comes back. The label-based loader resolves a label within one connector adaptor to an id and
 * delegates to it, and both hand back null through the out parameter on any failure.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ConnectorLibrary
{
    public class AccountingAdaptorRoutine
    {
        #region "Class properties"
        public int adaptorRoutineID;
        public int adaptorRoutineTypeID;
        public String routineLabel;
        public String destinationEntity;
        public String destinationCondition;
        /// <summary>
        /// Flags are held as strings; the constructor starts them at "N" and the loader copies the
        /// column text unchanged.
        /// </summary>
        public String isUserDefined;
        public int connectorAdaptorID;
        /// <summary>
        /// loadAdaptorRoutine does not select this column, so a loaded routine keeps the
        /// constructor's "N" here.
        /// </summary>
        public String allowUserDefinedFields;

        // Derived from the routine's adptor type
        public string routineTypeLabel; // e.g. CUSTOMER, SUPPLIER, INVOICE
        public string routineTypeDescription; // e.g. A data mapping and destination for importing (or exporting) ecommerce customer data

        /// <summary>
        /// Filled by loadAdaptorRoutine in ascending AdaptorRoutineField_id order, so list index
        /// order follows database id order.
        /// </summary>
        public List<AccountingAdaptorRoutineField> routineDataFields;
        /// <summary>
        /// Keyed by each property's propertyName, so a routine holds at most one property per name.
        /// </summary>
        public Dictionary<String, AccountingAdaptorRoutineProperty> routineProperties;
        #endregion

        #region "Constructors"
        /// <summary>
        /// Starts every string at "" or a flag default and both collections empty, so a new routine
        /// exposes no null strings or null collections until a caller assigns one.
        /// </summary>
        public AccountingAdaptorRoutine()
        {
            this.adaptorRoutineID = 0;
            this.adaptorRoutineTypeID = 0;
            this.routineLabel = "";
            this.destinationEntity = "";
            this.destinationCondition = "";
            this.isUserDefined = "N";
            this.connectorAdaptorID = 0;
            this.allowUserDefinedFields = "N";

            // Derived from the routine's adptor type
            this.routineTypeLabel = "";
            this.routineTypeDescription = "";

            this.routineDataFields = new List<AccountingAdaptorRoutineField>();
            this.routineProperties = new Dictionary<string, AccountingAdaptorRoutineProperty>();
        }
        #endregion

        #region "Static methods"
        /**
         * Loads an adaptor's routine from the Connector's local database.
         */
        public static Boolean loadAdaptorRoutine (int adaptorRoutineID, String dataSourceFilePath, out AccountingAdaptorRoutine routine)
        {
            Boolean result = false;
            // The out parameter is assigned at once because C# requires it on every path,
            // including the false return when the routine query fails.
            routine = null;
            // The join to adaptor_routine_type supplies RoutineTypeLabel and
            // RoutineTypeDescription; the id is an int, so only its digits (and a minus sign if
            // negative) enter the SQL text.
            String query = "SELECT AdaptorRoutine_id, adaptor_routine_type.AdaptorRoutineType_id AS AdaptorRoutineTypeID, RoutineLabel, DestinationEntity, DestinationCondition, IsUserDefined, ConnectorAdaptor_id, RoutineTypeLabel, RoutineTypeDescription "
                + " FROM adaptor_routine"
                + " INNER JOIN adaptor_routine_type ON (adaptor_routine_type.AdaptorRoutineType_id = adaptor_routine.AdaptorRoutineType_id)"
                + " WHERE AdaptorRoutine_id = " + adaptorRoutineID.ToString();

            // ORDER BY fixes the order in which fields are appended to routineDataFields.
            String routineFieldsQuery = "SELECT AdaptorRoutineField_id, SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, DestinationDataType, DestinationDataLength, IsUserDefined, IsMandatory, IsEditable, IsActive, AdaptorRoutineTypeField_id "
                + "FROM adaptor_routine_field WHERE AdaptorRoutine_id = " + adaptorRoutineID.ToString() + " ORDER BY AdaptorRoutineField_id ASC";

            String propertiesQuery = "SELECT AdaptorRoutineProperty_id, PropertyName, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable, AdaptorRoutineTypeProperty_id "
                + "FROM adaptor_routine_property WHERE AdaptorRoutine_id = " + adaptorRoutineID.ToString();

            // All three queries run before any result is checked, so each one reaches the database
            // even when an earlier one failed.
            dbResult localResult = LocalDatabaseConnector.executeQuery(query, dataSourceFilePath);
            dbResult localRoutineFieldsResult = LocalDatabaseConnector.executeQuery(routineFieldsQuery, dataSourceFilePath);
            dbResult localPropertiesResult = LocalDatabaseConnector.executeQuery(propertiesQuery, dataSourceFilePath);

            if (localResult.result)
            {
                try {
                    // The fields and properties queries must also have succeeded; if either
                    // failed, result stays false and routine stays null.
                    if (localResult.result && localRoutineFieldsResult.result && localPropertiesResult.result)
                    {
                        // Any row count other than exactly one, such as zero for an unknown id,
                        // leaves routine null and returns false.
                        if (localResult.resultSet.Rows.Count == 1)
                        {
                            # region "- Adaptor Data Source Results -"
                            DataRow localAdaptorResultRow = localResult.resultSet.Rows[0];

                            routine = new AccountingAdaptorRoutine();
                            // Taken from the argument rather than the row; the two match because
                            // the query filtered on this id.
                            routine.adaptorRoutineID = adaptorRoutineID;
                            // Convert.ToInt32 throws on DBNull, which sends control to the catch
                            // below and discards the routine.
                            routine.adaptorRoutineTypeID = Convert.ToInt32(localAdaptorResultRow["AdaptorRoutineTypeID"]);
                            routine.routineLabel = localAdaptorResultRow["RoutineLabel"].ToString();
                            routine.destinationEntity = localAdaptorResultRow["DestinationEntity"].ToString();
                            routine.destinationCondition = localAdaptorResultRow["DestinationCondition"].ToString();
                            routine.isUserDefined = localAdaptorResultRow["IsUserDefined"].ToString();
                            routine.connectorAdaptorID = Convert.ToInt32(localAdaptorResultRow["ConnectorAdaptor_id"]);
                            routine.routineTypeLabel = localAdaptorResultRow["RoutineTypeLabel"].ToString();
                            routine.routineTypeDescription = localAdaptorResultRow["RoutineTypeDescription"].ToString();
                            #endregion

                            # region "- Routine Field Data -"
                            foreach (DataRow routineFieldRow in localRoutineFieldsResult.resultSet.Rows)
                            {
                                AccountingAdaptorRoutineField routineField = new AccountingAdaptorRoutineField();

                                routineField.adaptorRoutineFieldID = Convert.ToInt32(routineFieldRow["AdaptorRoutineField_id"]);
                                routineField.sourceField = routineFieldRow["SourceField"].ToString();
                                routineField.sourceFieldLabel = routineFieldRow["SourceFieldLabel"].ToString();
                                routineField.destinationField = routineFieldRow["DestinationField"].ToString();
                                routineField.destinationFieldLabel = routineFieldRow["DestinationFieldLabel"].ToString();
                                routineField.destinationDataType = routineFieldRow["DestinationDataType"].ToString();
                                routineField.destinationDataLength = routineFieldRow["DestinationDataLength"].ToString();
                                routineField.isUserDefined = routineFieldRow["IsUserDefined"].ToString();
                                routineField.isMandatory = routineFieldRow["IsMandatory"].ToString();
                                routineField.isEditable = routineFieldRow["IsEditable"].ToString();
                                routineField.isActive = routineFieldRow["IsActive"].ToString();

                                // AdaptorRoutineTypeField_id may be null in the table; the field
                                // then keeps the constructor's 0 instead of throwing in
                                // Convert.ToInt32 and abandoning the whole load.
                                if (routineFieldRow["AdaptorRoutineTypeField_id"] != DBNull.Value)
                                {
                                    routineField.adaptorRoutineTypeFieldID = Convert.ToInt32(routineFieldRow["AdaptorRoutineTypeField_id"]);
                                }

                                routine.routineDataFields.Add(routineField);
                            }
                            # endregion

                            # region "- Routine Property Data -"
                            foreach (DataRow propertyRow in localPropertiesResult.resultSet.Rows)
                            {
                                AccountingAdaptorRoutineProperty property = new AccountingAdaptorRoutineProperty();

                                property.adaptorRoutinePropertyID = Convert.ToInt32(propertyRow["AdaptorRoutineProperty_id"]);
                                property.propertyName = propertyRow["PropertyName"].ToString();
                                property.propertyLabel = propertyRow["PropertyLabel"].ToString();
                                property.propertyValue = propertyRow["PropertyValue"].ToString();
                                property.propertyDescription = propertyRow["PropertyDescription"].ToString();
                                property.valueValidationRegex = propertyRow["ValueValidationRegex"].ToString();
                                property.isEditable = propertyRow["IsEditable"].ToString();
                                // Requires a non-null AdaptorRoutineTypeProperty_id; a null value
                                // throws and the catch discards the whole routine.
                                property.adaptorRoutineTypePropertyID = Convert.ToInt32(propertyRow["AdaptorRoutineTypeProperty_id"]);

                                // Dictionary.Add throws when two rows share a PropertyName, and
                                // the catch then turns the load into null with false.
                                routine.routineProperties.Add(property.propertyName, property);
                            }
                            # endregion

                            // Reached only after the routine row, every field row and every
                            // property row were read without an exception.
                            result = true;
                        }
                    }
                } catch (Exception)
                {
                    // Discards the partly built routine, so callers see either a fully loaded
                    // routine with true or null with false.
                    routine = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves a routine label to its id within one connector adaptor, then loads the routine
        /// through the id-based overload.
        /// </summary>
        public static Boolean loadAdaptorRoutine(String adaptorRoutineLabel, int connectorAdaptorID, String dataSourceFilePath, out AccountingAdaptorRoutine routine)
        {
            Boolean result = false;
            routine = null;

            // Single quotes in the label are doubled so that a label such as O'Brien stays one SQL
            // string literal; the adaptor id is an int and is concatenated as digits.
            dbResult routineResult = LocalDatabaseConnector.executeQuery(
                "SELECT AdaptorRoutine_id FROM adaptor_routine WHERE ConnectorAdaptor_id = " + connectorAdaptorID.ToString() + " AND RoutineLabel = '"
                    + adaptorRoutineLabel.Replace("'", "''") + "'",
                dataSourceFilePath);

            // A label that matches no routine, or matches more than one in the same adaptor,
            // returns false with routine left null.
            if (routineResult.result && routineResult.resultSet.Rows.Count == 1)
            {
                int adaptorRoutineID = Convert.ToInt32(routineResult.resultSet.Rows[0]["AdaptorRoutine_id"]);
                // The out parameter passes straight through, so the id loader's null-on-failure
                // rule holds here too.
                result = loadAdaptorRoutine(adaptorRoutineID, dataSourceFilePath, out routine);
            }

            return result;
        }
        #endregion
    }
}
