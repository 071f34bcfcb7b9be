SELECT jd.ID, jd.Name, jd.Description FROM JobDescriptions jd
INNER JOIN JobDescriptionCompany jdc ON jdc.JobDescriptionID = jd.ID
WHERE jdc.CompanyID = {0} ORDER BY jd.Name;
