INSERT INTO JobDescriptionCompany (JobDescriptionID, CompanyID) VALUES ({0}, {1});
