-- CutLogTran.db, the texts of CutLog, which StringTranslation reads beside the executable.
-- Language.Id and StringData.Language_id are LanguageCodes values; StringData.Code is the text id.
create table Language (Id INTEGER, Currency TEXT, Name TEXT, Code TEXT);
create table StringData (Language_id INTEGER, Code INTEGER, Text TEXT);
insert into Language (Id, Currency, Name, Code) values (1, 'GBP', 'English', 'en-GB');
insert into StringData (Language_id, Code, Text) values (1, 1, 'CutLog');
