-- Schema of cutlog_config.db, the settings store read and written by ConfigSQLite.
-- VALUE holds Base64 of UTF-8 text, or null; ID is the integer of a ConfigValues member.
create table config (ID INTEGER, VALUE TEXT);
