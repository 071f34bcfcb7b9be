DELETE FROM JobDescriptionCompany WHERE JobDescriptionID = {0};
DELETE FROM JobDescriptions WHERE ID = {0};
