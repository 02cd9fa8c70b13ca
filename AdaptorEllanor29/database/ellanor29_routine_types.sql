-- The routine types of the Ellanor 2.9 adaptor (connector type 5, ConnectorHostConfig.CONNECTOR_TYPE_ELLANOR29) and their
-- default settings, as AdaptorEllanor29.runRoutine switches on their labels (AdaptorRoutineType_id 1 to 4). Run once on the
-- connector's local database (sqlite3 connector.db < ellanor29_routine_types.sql); a routine created from a type in the
-- settings window copies the type's settings. Rows already there are kept. Delimiters take \r, \n and \t.

INSERT OR IGNORE INTO adaptor_routine_type (AdaptorRoutineType_id, ConnectorType_id, RoutineTypeLabel, RoutineTypeDescription) VALUES
(1, 5, 'Text File Order Import', 'Imports the orders of the text files in a folder into Ellanor and moves each imported file to a success folder. Data fields: file column (source field) to order field (destination field): orderCode, orderProductItemID and orderProductQuantity are needed.'),
(2, 5, 'Text File Order Invoice Receipt Export', 'Writes a receipt text file of the invoices of the orders in the order text files that a Text File Order Import routine read, then moves each order file to a success folder. Data fields: receipt field (source field) to file column (destination field).'),
(3, 5, 'Order Product Deliveries Text File Export', 'Writes the product deliveries of the invoices of imported orders to text files. Data fields: delivery field (source field) to file column (destination field).'),
(4, 5, 'xCBL3.0 Reconcilliation Invoice Export', 'Posts an xCBL 3.0 invoice for each xCBL 3.0 purchase order file whose order has been invoiced and saves it in the invoice folder.');

INSERT INTO adaptor_routine_type_property (AdaptorRoutineType_id, PropertyName, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable)
SELECT t.* FROM (
    SELECT 1 AS AdaptorRoutineType_id, 'textFileFolderLocation' AS PropertyName, 'Order Files Folder' AS PropertyLabel, '' AS PropertyValue, 'The folder the order text files are read from' AS PropertyDescription, '' AS ValueValidationRegex, 'Y' AS IsEditable
    UNION ALL SELECT 1, 'textFileFolderLocationSuccess', 'Imported Order Files Folder', '', 'The folder each imported order file is moved to', '', 'Y'
    UNION ALL SELECT 1, 'orderFileExtension', 'Order File Extensions', 'csv|txt', 'Extensions of the files read, separated by |', '', 'Y'
    UNION ALL SELECT 1, 'dataRowDelimiter', 'Row Delimiter', '\r\n', '', '', 'Y'
    UNION ALL SELECT 1, 'dataFieldDelimiter', 'Field Delimiter', ',', '', '', 'Y'
    UNION ALL SELECT 1, 'dataFieldCellEncloser', 'Field Enclosing Character', '"', '', '', 'Y'
    UNION ALL SELECT 1, 'dataFieldCellEscaper', 'Field Escape Character', '"', '', '', 'Y'
    UNION ALL SELECT 1, 'dateDataFieldFormat', 'Date Format', 'yyyy-MM-dd', 'Format of the date fields', '', 'Y'
    UNION ALL SELECT 1, 'orderingAccountID', 'Ordering Account', '', 'Account of the orders that name none', '', 'Y'
    UNION ALL SELECT 1, 'orderCodePrefix', 'Order Code Prefix', '', 'Put before each order code', '', 'Y'
    UNION ALL SELECT 1, 'validateProductsExist', 'Check Products Exist', 'true', 'true or false', '', 'Y'
    UNION ALL SELECT 1, 'validateProductPricingMatch', 'Check Product Prices', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 1, 'sendOrderImportNotification', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 1, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 2, 'textFileOrderImportRoutineLabel', 'Order Import Routine', '', 'Label of the Text File Order Import routine whose settings read the order files', '', 'Y'
    UNION ALL SELECT 2, 'textFileOrderFolderLocation', 'Order Files Folder', '', 'The folder of the imported order files to answer', '', 'Y'
    UNION ALL SELECT 2, 'textFileSuccessFolderLocation', 'Answered Order Files Folder', '', 'The folder each answered order file is moved to', '', 'Y'
    UNION ALL SELECT 2, 'textFileReceiptFolderLocation', 'Receipt Files Folder', '', 'The folder the receipt files are written to', '', 'Y'
    UNION ALL SELECT 2, 'textFileReceiptAuditFolderLocation', 'Receipt Files Audit Folder', '', 'The folder a copy of each receipt file is kept in', '', 'Y'
    UNION ALL SELECT 2, 'receiptFileNamePrefix', 'Receipt File Name Prefix', 'receipt_', '', '', 'Y'
    UNION ALL SELECT 2, 'receiptFileExtension', 'Receipt File Extension', 'csv', '', '', 'Y'
    UNION ALL SELECT 2, 'dataRowDelimiter', 'Row Delimiter', '\r\n', '', '', 'Y'
    UNION ALL SELECT 2, 'dataFieldDelimiter', 'Field Delimiter', ',', '', '', 'Y'
    UNION ALL SELECT 2, 'dataFieldCellEncloser', 'Field Enclosing Character', '"', '', '', 'Y'
    UNION ALL SELECT 2, 'dataFieldCellEscaper', 'Field Escape Character', '"', '', '', 'Y'
    UNION ALL SELECT 2, 'dateDataFieldFormat', 'Date Format', 'yyyy-MM-dd', 'Format of the date fields', '', 'Y'
    UNION ALL SELECT 2, 'sendReceiptExportNotifcation', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 2, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 3, 'textFileDeliveriesFolderLocation', 'Delivery Files Folder', '', 'The folder the delivery files are written to', '', 'Y'
    UNION ALL SELECT 3, 'textFileDeliveriesAuditFolderLocation', 'Delivery Files Audit Folder', '', 'The folder a copy of each delivery file is kept in', '', 'Y'
    UNION ALL SELECT 3, 'deliveryFileIDPrefix', 'Delivery ID Prefix', 'D', 'Put before the date and time that make the delivery ID', '', 'Y'
    UNION ALL SELECT 3, 'deliveryFileNamePrefix', 'Delivery File Name Prefix', 'delivery_', '', '', 'Y'
    UNION ALL SELECT 3, 'deliveryFileExtension', 'Delivery File Extension', 'csv', '', '', 'Y'
    UNION ALL SELECT 3, 'dataRowDelimiter', 'Row Delimiter', '\r\n', '', '', 'Y'
    UNION ALL SELECT 3, 'dataFieldDelimiter', 'Field Delimiter', ',', '', '', 'Y'
    UNION ALL SELECT 3, 'dataFieldCellEncloser', 'Field Enclosing Character', '"', '', '', 'Y'
    UNION ALL SELECT 3, 'dataFieldCellEscaper', 'Field Escape Character', '"', '', '', 'Y'
    UNION ALL SELECT 3, 'dateDataFieldFormat', 'Date Format', 'yyyy-MM-dd', 'Format of the date fields', '', 'Y'
    UNION ALL SELECT 3, 'sendDeliveryNotifcation', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 3, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 4, 'documentFolderLocationXCBL3PO', 'Purchase Order Files Folder', '', 'The folder of the xCBL 3.0 purchase order files', '', 'Y'
    UNION ALL SELECT 4, 'documentFolderLocationXCBL3Invoice', 'Invoice Files Folder', '', 'The folder the xCBL 3.0 invoices are saved to', '', 'Y'
    UNION ALL SELECT 4, 'documentXCBL3InvoicePostURL', 'Invoice Post URL', '', 'The address the invoices are posted to', '', 'Y'
    UNION ALL SELECT 4, 'documentXCBL3InvoicePostUser', 'Invoice Post User', '', '', '', 'Y'
    UNION ALL SELECT 4, 'documentXCBL3InvoicePostPass', 'Invoice Post Password', '', '', '', 'Y'
    UNION ALL SELECT 4, 'documentXCBL3InvoiceTaxCategoryCode', 'Invoice Tax Category Code', 'S', '', '', 'Y'
    UNION ALL SELECT 4, 'documentXCBL3InvoiceTaxCode', 'Invoice Tax Code', 'GST', '', '', 'Y'
    UNION ALL SELECT 4, 'documentXCBL3InvoiceTaxRate', 'Invoice Tax Rate', '10', 'Percent', '', 'Y'
    UNION ALL SELECT 4, 'companyName', 'Company Name', '', 'The supplier named in the invoices', '', 'Y'
    UNION ALL SELECT 4, 'companyBusinessNumber', 'Company Business Number', '', '', '', 'Y'
    UNION ALL SELECT 4, 'sendEmailNotifcation', 'Send Email Notification', 'false', 'true or false', '', 'Y'
    UNION ALL SELECT 4, 'notificationEmailAddress', 'Notification Email Address', '', '', '', 'Y'
    UNION ALL SELECT 4, 'emailFromAddress', 'Email From Address', '', '', '', 'Y'
    UNION ALL SELECT 4, 'emailSubject', 'Email Subject', 'xCBL Invoices Sent', '', '', 'Y'
) t
WHERE NOT EXISTS (SELECT 1 FROM adaptor_routine_type_property p WHERE p.AdaptorRoutineType_id = t.AdaptorRoutineType_id AND p.PropertyName = t.PropertyName);
