INSERT INTO JobDescriptions (Name, Description) VALUES ('{0}', '{1}');
SELECT ID, Name, Description FROM JobDescriptions WHERE ID = last_insert_rowid();
