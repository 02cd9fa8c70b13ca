-- The data mappings of a Generic1 adaptor (ConnectorKey {key}) on the JSON web service whose exports run in a data source
-- session: the session is opened by a GET of /session.json (its id field the session ID) and ended by a GET of
-- /session.json?end={dataSourceSessionID}. Product attributes (values only) and product combinations (product parents
-- only, the other four combination mappings left without fields) are read from /variants.json.
CREATE TEMP TABLE g1_mapping (DataMappingName TEXT, AdaptorDataMappingTemplate_id INTEGER, SourceURILocation TEXT, SourceTable TEXT);
CREATE TEMP TABLE g1_field (DataMappingName TEXT, DestinationField TEXT, SourceField TEXT);
INSERT INTO g1_mapping VALUES
    ('createdatasourcesession', 22, '/session.json', 'session[*]'),
    ('destroydatasourcesession', 23, '/session.json?end={dataSourceSessionID}', 'session[*]'),
    ('attributeprofileproductvalue', 24, '/variants.json', 'variants[*]'),
    ('combinationprofile', 25, '', ''),
    ('combinationprofilefield', 26, '', ''),
    ('combinationprofilefieldvalue', 27, '', ''),
    ('combinationprofileproductparents', 28, '/variants.json', 'variants[*]'),
    ('combinationprofileproducts', 29, '', '');
INSERT INTO g1_field VALUES
    ('createdatasourcesession', 'resultFieldName', 'status'), ('createdatasourcesession', 'resultSuccessFieldValue', 'success'),
    ('createdatasourcesession', 'dataSourceSessionID', 'id'),
    ('destroydatasourcesession', 'resultFieldName', 'status'), ('destroydatasourcesession', 'resultSuccessFieldValue', 'success'),
    ('attributeprofileproductvalue', 'keyAttributeProfileID', 'profile'), ('attributeprofileproductvalue', 'keyAttributeID', 'attribute'),
    ('attributeprofileproductvalue', 'keyProductID', 'product'), ('attributeprofileproductvalue', 'stringValue', 'value'),
    ('combinationprofileproductparents', 'keyComboProfileID', 'profile'), ('combinationprofileproductparents', 'keyProductID', 'product');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, AdaptorDataSource_id, AdaptorDataMappingTemplate_id, DataMappingName, DataMappingLabel, DataMappingType, SourceURILocation, SourceTable, SourceMethod)
SELECT a.ConnectorAdaptor_id, (SELECT MAX(AdaptorDataSource_id) FROM adaptor_data_source s WHERE s.ConnectorAdaptor_id = a.ConnectorAdaptor_id),
    m.AdaptorDataMappingTemplate_id, m.DataMappingName, m.DataMappingName, 'EXPORT', m.SourceURILocation, m.SourceTable, 'GET'
FROM g1_mapping m, connector_adaptor a WHERE a.ConnectorKey = '{key}';
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, DestinationFieldLabel, SourceField, SourceFieldLabel, IsUserDefined, IsActive)
SELECT d.AdaptorDataMapping_id, f.DestinationField, f.DestinationField, f.SourceField, f.SourceField, 'Y', 'Y'
FROM g1_field f INNER JOIN adaptor_data_mapping d ON (d.DataMappingName = f.DataMappingName)
INNER JOIN connector_adaptor a ON (a.ConnectorAdaptor_id = d.ConnectorAdaptor_id AND a.ConnectorKey = '{key}');
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod)
SELECT a.ConnectorAdaptor_id, d.DataMapping_id, 'NO ROUTING' FROM connector_adaptor a, data_mapping d
WHERE a.ConnectorKey = '{key}' AND d.DataMappingName IN ('productattribute', 'productcombination');
DROP TABLE g1_mapping;
DROP TABLE g1_field;
