INSERT OR IGNORE INTO TaskPlaceDescriptions (Name, Module) VALUES ('{0}', '{1}');
