-- The routine types of the Generic1 adaptor (connector type 8, ConnectorHostConfig.CONNECTOR_TYPE_GENERIC1) and their
-- default settings, as AdaptorGeneric1.runRoutine switches on them (AdaptorRoutineType_id 5 to 11). Run once on the
-- connector's local database (sqlite3 connector.db < generic1_routine_types.sql); a routine created from a type in the
-- settings window copies the type's settings (AdaptorRoutine.createRoutine). Rows already there are kept.

INSERT OR IGNORE INTO adaptor_routine_type (AdaptorRoutineType_id, ConnectorType_id, RoutineTypeLabel, RoutineTypeDescription) VALUES
(5, 8, 'HTTP GET Request', 'Sends an HTTP GET request and checks the response code and body. Data fields: request headers (source field: header name, destination field: value).'),
(6, 8, 'Platform Customer Invoice Export', 'Matches imported sales orders of a customer account to invoices and sends them to the customer organisation on the platform.'),
(7, 8, 'Sales Order Import', 'Imports the sales orders waiting in the Connector into the accounting system.'),
(8, 8, 'Data Set Missing Data Report', 'Writes a CSV report of the products of a data set that miss data in the chosen fields (data fields: source field, destination label) and e-mails it.'),
(9, 8, 'Run Batch Script', 'Runs a script file. Data fields: arguments (source field).'),
(10, 8, 'Platform SmartFreight Customer Delivery Notice Export', 'Sends the freight consignments of the invoices of imported sales orders as delivery notices to the customer organisation on the platform.'),
(11, 8, 'SYSAVIK Platform Emedia Email Send Out', 'Triggers the send out of a marketing Emedia e-mail in the SYSAVIK platform.');

INSERT INTO adaptor_routine_type_property (AdaptorRoutineType_id, PropertyName, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable)
SELECT t.* FROM (
    SELECT 5 AS AdaptorRoutineType_id, 'requestProtocol' AS PropertyName, 'Request Protocol' AS PropertyLabel, 'http://' AS PropertyValue, 'http:// or https://' AS PropertyDescription, '' AS ValueValidationRegex, 'Y' AS IsEditable
    UNION ALL SELECT 5, 'requestURL', 'Request URL', '', 'Address without the protocol, e.g. 127.0.0.1:8080/status', '', 'Y'
    UNION ALL SELECT 5, 'expectedResponseCode', 'Expected Response Code', '200', 'HTTP status code of a successful response', '', 'Y'
    UNION ALL SELECT 5, 'expectedResponseRegex', 'Expected Response Regex', '', 'Regular expression that the response body must match (empty: any body)', '', 'Y'
    UNION ALL SELECT 5, 'timeoutSeconds', 'Timeout Seconds', '60', '', '', 'Y'
    UNION ALL SELECT 6, 'squizzAPISessionCreationTimeoutSeconds', 'API Session Timeout Seconds', '30', '', '', 'Y'
    UNION ALL SELECT 6, 'invoiceSendingTimeoutSeconds', 'Invoice Sending Timeout Seconds', '60', '', '', 'Y'
    UNION ALL SELECT 6, 'instructionsPrefixMatcher', 'Order Instructions Prefix', '', 'Only orders whose instructions start with this text (empty: all)', '', 'Y'
    UNION ALL SELECT 6, 'keyCustomerAccountID', 'Key Customer Account ID', '', 'The customer account whose orders are invoiced', '', 'Y'
    UNION ALL SELECT 6, 'squizzCustomerOrgID', 'Platform Customer Organisation ID', '', '', '', 'Y'
    UNION ALL SELECT 6, 'supplierAccountCode', 'Supplier Account Code', '', 'Our account code in the customer organisation', '', 'Y'
    UNION ALL SELECT 6, 'sendEmailNotifcation', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 6, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 6, 'emailFromAddress', 'Email From Address', '', '', '', 'Y'
    UNION ALL SELECT 6, 'emailSubject', 'Email Subject', 'Customer Invoices Sent', '', '', 'Y'
    UNION ALL SELECT 7, 'dataImportAttemptMaxCount', 'Import Attempts Maximum', '-1', 'Orders tried this many times are skipped (-1: no limit)', '', 'Y'
    UNION ALL SELECT 7, 'sendEmailNotifcation', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 7, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 7, 'emailFromAddress', 'Email From Address', '', '', '', 'Y'
    UNION ALL SELECT 7, 'emailSubject', 'Email Subject', 'Sales Orders Imported', '', '', 'Y'
    UNION ALL SELECT 8, 'datasetSQLiteDBPath', 'Data Set File', '', 'The data set''s SQLite database file', '', 'Y'
    UNION ALL SELECT 8, 'fileSavePath', 'Report File', '', 'The CSV file the report is saved to', '', 'Y'
    UNION ALL SELECT 8, 'csvDataRowDelimiterChar', 'CSV Row Delimiter', '\r\n', '', '', 'Y'
    UNION ALL SELECT 8, 'csvDataFieldDelimiterChar', 'CSV Field Delimiter', ',', '', '', 'Y'
    UNION ALL SELECT 8, 'csvDataFieldEnclosingChar', 'CSV Field Enclosing Character', '"', '', '', 'Y'
    UNION ALL SELECT 8, 'csvDataFieldEscapeChar', 'CSV Field Escape Character', '"', '', '', 'Y'
    UNION ALL SELECT 8, 'filterActiveRecords', 'Include Active Records', 'true', 'true or false', '', 'Y'
    UNION ALL SELECT 8, 'filterInactiveRecords', 'Include Inactive Records', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 8, 'filterUpdatedRecords', 'Include Updated Records', 'true', 'true or false', '', 'Y'
    UNION ALL SELECT 8, 'filterNotUpdatedRecords', 'Include Not Updated Records', 'true', 'true or false', '', 'Y'
    UNION ALL SELECT 8, 'sendEmailNotifcation', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 8, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 8, 'emailFromAddress', 'Email From Address', '', '', '', 'Y'
    UNION ALL SELECT 8, 'emailSubject', 'Email Subject', 'Missing Product Data Report', '', '', 'Y'
    UNION ALL SELECT 9, 'batchFilePath', 'Script File', '', 'The script or program to run', '', 'Y'
    UNION ALL SELECT 10, 'squizzAPISessionCreationTimeoutSeconds', 'API Session Timeout Seconds', '30', '', '', 'Y'
    UNION ALL SELECT 10, 'deliveryNoticeSendingTimeoutSeconds', 'Delivery Notice Sending Timeout Seconds', '60', '', '', 'Y'
    UNION ALL SELECT 10, 'instructionsPrefixMatcher', 'Order Instructions Prefix', '', 'Only orders whose instructions start with this text (empty: all)', '', 'Y'
    UNION ALL SELECT 10, 'keyCustomerAccountID', 'Key Customer Account ID', '', 'The customer account whose orders are checked for deliveries', '', 'Y'
    UNION ALL SELECT 10, 'squizzCustomerOrgID', 'Platform Customer Organisation ID', '', '', '', 'Y'
    UNION ALL SELECT 10, 'supplierAccountCode', 'Supplier Account Code', '', 'Our account code in the customer organisation', '', 'Y'
    UNION ALL SELECT 10, 'sendEmailNotifcation', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 10, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 10, 'emailFromAddress', 'Email From Address', '', '', '', 'Y'
    UNION ALL SELECT 10, 'emailSubject', 'Email Subject', 'Delivery Notices Sent', '', '', 'Y'
    UNION ALL SELECT 11, 'emarketMediaID', 'Emedia ID', '', 'The marketing Emedia to send', '', 'Y'
    UNION ALL SELECT 11, 'sendTestEmail', 'Send Test Email', 'false', 'true: send to the test address only', '', 'Y'
    UNION ALL SELECT 11, 'testEmail', 'Test Email Address', '', '', '', 'Y'
    UNION ALL SELECT 11, 'sysavikAPISessionCreationTimeoutSeconds', 'API Session Timeout Seconds', '30', '', '', 'Y'
    UNION ALL SELECT 11, 'emediaEmailSendingTimeoutSeconds', 'Emedia Sending Timeout Seconds', '300', '', '', 'Y'
    UNION ALL SELECT 11, 'sendReportEmailNotifcation', 'Send Report Email', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 11, 'reportEmailAddress', 'Report Email Address', '', '', '', 'Y'
    UNION ALL SELECT 11, 'reportEmailFromAddress', 'Report Email From Address', '', '', '', 'Y'
    UNION ALL SELECT 11, 'reportEmailSubject', 'Report Email Subject', 'Emedia Email Send Out', '', '', 'Y'
) t
WHERE NOT EXISTS (SELECT 1 FROM adaptor_routine_type_property p WHERE p.AdaptorRoutineType_id = t.AdaptorRoutineType_id AND p.PropertyName = t.PropertyName);
