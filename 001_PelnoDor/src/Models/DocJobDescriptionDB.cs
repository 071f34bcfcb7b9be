using System;

namespace PelnoDor.Models
{
    /// <summary>
    /// Mansionario esportato: gli script cifrati delle tabelle Company, JobDescriptions e JobDescriptionCompany.
    /// </summary>
    [Serializable]
    public class DocJobDescriptionDB
    {
        public string CompanyScript { get; set; }

        public string JobDescriptionsScript { get; set; }

        public string JobDescriptionCompanyScript { get; set; }
    }
}
