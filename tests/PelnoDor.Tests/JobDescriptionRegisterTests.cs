/*
 * Drives the job description register through its page view model the way the views would: setting
 * bound text properties, executing commands and setting selections. A company added in the
 * register is expected both in the register's list and in the page's template list. Job
 * descriptions are then added for the selected company. After both are renamed, the test checks
 * the view model lists and the database, then deletes the company and expects its links and job
 * descriptions gone from the tables.
 */
using System.Linq;
using PelnoDor.DAL;
using PelnoDor.DAL.DbModels;
using PelnoDor.ViewModels;
using Xunit;
using static PelnoDor.DAL.Enums;

namespace PelnoDor.Tests
{
    public class JobDescriptionRegisterTests
    {
        public JobDescriptionRegisterTests()
        {
            // Makes sure the schema exists; the script itself runs once per process.
            Database.Create();
        }

        [Fact]
        public void CompaniesAndJobDescriptionsAreAddedLinkedRenamedAndDeleted()
        {
            var page = new ROAViewModel();
            // The register is the page's own sub view model, which is why a company added here is
            // expected in the page's list too.
            JobDescriptionViewModel register = page.JobDescriptionViewModel;

            register.Company = "Officine Rossi";
            // AddCompany takes its name from the Company text property.
            register.AddCompany.Execute();
            register.CompanySelected = register.CompanyList.Single(c => c.Name == "Officine Rossi");
            Assert.Contains(page.CompanyTemplateList, c => c.Name == "Officine Rossi");
            // Selecting the company on the page as well lets the later check confirm that a
            // refresh keeps the page selection inside its list.
            page.CompanySelected = page.CompanyTemplateList.Single(c => c.Name == "Officine Rossi");

            register.JobDescription = "Saldatore";
            register.JobDescriptionDescription = "Saldatura ad arco";
            // Each add uses the two text properties and, as the list check shows, links the job
            // description to the selected company.
            register.AddJobDescription.Execute();
            register.JobDescription = "Verniciatore";
            register.JobDescriptionDescription = "Cabina di verniciatura";
            register.AddJobDescription.Execute();
            // Sorted by name because the order of the list is not what is under test.
            Assert.Equal(new[] { "Saldatore", "Verniciatore" }, register.JobDescriptionCompanyList.Select(l => l.JobDescription.Name).OrderBy(n => n));

            // UpdateSelectedJobDescription renames the selected link's job description to the text
            // now in JobDescription.
            register.JobDescriptionCompanySelected = register.JobDescriptionCompanyList.Single(l => l.JobDescription.Name == "Saldatore");
            register.JobDescription = "Saldatore TIG";
            register.UpdateSelectedJobDescription.Execute();
            register.Company = "Officine Rossi Spa";
            // UpdateSelectedCompany renames the selected company to the text now in Company.
            register.UpdateSelectedCompany.Execute();
            // The refreshed lists still hold the selections that the views bind two-way.
            Assert.Contains(page.CompanySelected, page.CompanyTemplateList);
            Assert.Contains(register.CompanySelected, register.CompanyList);
            // The ID is kept because the selection is cleared and set again below, and the tables
            // are searched by it after the delete.
            int companyId = register.CompanySelected.ID;
            // This reads straight from the database, so the renames are checked in storage and not
            // only in the view model lists.
            Assert.Contains(SqliteManager.ExecuteQuery<JobDescriptionDBModel>(SqliteQueries.GetJobDescriptionsByCompanyID, companyId.ToString()), jd => jd.Name == "Saldatore TIG");
            Assert.Contains(SqliteManager.ExecuteQuery<CompanyDBModel>(SqliteQueries.GetCompany), c => c.ID == companyId && c.Name == "Officine Rossi Spa");

            // the list controls write null when their lists are rebuilt: nothing is selected then
            register.JobDescriptionCompanySelected = null;
            register.CompanySelected = null;
            // Both flags must follow their selections to false.
            Assert.False(register.IsCompanySelected || register.IsJobDescriptionCompanySelected);

            // The delete command works on the selection, so the company is selected again from the
            // list by its ID.
            register.CompanySelected = register.CompanyList.Single(c => c.ID == companyId);
            register.DeleteSelectedCompany.Execute();

            Assert.DoesNotContain(SqliteManager.ExecuteQuery<CompanyDBModel>(SqliteQueries.GetCompany), c => c.ID == companyId);
            // Deleting a company is expected to remove its link rows and also the job descriptions
            // linked to it.
            Assert.DoesNotContain(SqliteManager.ExecuteQuery<JobDescriptionCompanyDBModel>(SqliteQueries.GetJobDescriptionCompany), l => l.CompanyID == companyId);
            Assert.DoesNotContain(SqliteManager.ExecuteQuery<JobDescriptionDBModel>(SqliteQueries.GetJobDescriptions), jd => jd.Name == "Saldatore TIG" || jd.Name == "Verniciatore");
        }
    }
}
