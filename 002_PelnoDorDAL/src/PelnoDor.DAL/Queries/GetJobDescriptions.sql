SELECT ID, Name, Description FROM JobDescriptions ORDER BY Name;
