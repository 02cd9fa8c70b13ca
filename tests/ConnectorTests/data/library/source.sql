-- The accounting data that the data mapping test's export query reads.
CREATE TABLE item (code TEXT, description TEXT, active INTEGER, group_id INTEGER);
CREATE TABLE item_group (id INTEGER, name TEXT);
INSERT INTO item VALUES ('WID-1', 'Widget', 1, 1), ('OLD-9', 'Old widget', 0, 1);
INSERT INTO item_group VALUES (1, 'Widgets');
