SELECT ID, Name FROM Company ORDER BY Name;
