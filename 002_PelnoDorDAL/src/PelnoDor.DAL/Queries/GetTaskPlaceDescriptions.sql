SELECT ID, Name, Module FROM TaskPlaceDescriptions ORDER BY Name;
