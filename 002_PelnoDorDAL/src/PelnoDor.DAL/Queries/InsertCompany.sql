INSERT INTO Company (Name) VALUES ('{0}');
