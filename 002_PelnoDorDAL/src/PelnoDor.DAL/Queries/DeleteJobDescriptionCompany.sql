DELETE FROM JobDescriptionCompany WHERE ID = {0};
