SELECT jdc.ID, jdc.CompanyID, jdc.JobDescriptionID, c.Name AS CompanyName, jd.Name AS JobDescriptionName, jd.Description AS JobDescriptionDescription
FROM JobDescriptionCompany jdc
INNER JOIN Company c ON c.ID = jdc.CompanyID
INNER JOIN JobDescriptions jd ON jd.ID = jdc.JobDescriptionID
ORDER BY c.Name, jd.Name;
