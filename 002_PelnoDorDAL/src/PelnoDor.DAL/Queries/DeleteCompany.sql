DELETE FROM JobDescriptionCompany WHERE CompanyID = {0};
DELETE FROM Company WHERE ID = {0};
