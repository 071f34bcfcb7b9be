/*
 * Serializable record for a ROA document that holds two observable lists of MeasurePointROA, plan
 * images kept as strings, text fields for the customer, the place and the people responsible, and
 * the selected Company. The empty constructor assigns nothing, so both collections start null and
 * must be set before items are added. ObservableCollection raises change notifications when items
 * are added or removed.
 */
using System;
using System.Collections.ObjectModel;

namespace PelnoDor.Models
{
    [Serializable]
    public class DocROA
    {
        #region Definizione Variabili

        public ObservableCollection<MeasurePointROA> DocList { get; set; }

        public ObservableCollection<MeasurePointROA> DocVirtualPointsList { get; set; }

        public string PlanImageStr { get; set; }

        public string FinalPlanImageStr { get; set; }

        public bool IsPlanImageActive { get; set; }

        public string Customer { get; set; }

        public string CustomerAddress { get; set; }

        public string Responsible { get; set; }

        public string DocumentNumber { get; set; }

        public string Place { get; set; }

        /// <summary>
        /// Stored as plain text, so no date format or validity is enforced here.
        /// </summary>
        public string Date { get; set; }

        public string PlaceAddress { get; set; }
        public string PlaceAddress1 { get; set; }
        public string CustomerAddress1 { get; set; }


        public string MeasuresResponsible { get; set; }

        public string Name { get; set; }

        public string Headquarter { get; set; }

        public string Boss { get; set; }

        public string SafetyDelegate { get; set; }

        public string RSPP { get; set; }

        public string RLS { get; set; }

        public string Doctor { get; set; }

        public string GeneralField { get; set; }

        public string ProductiveField { get; set; }

        public Company CompanySelected { get; set; }

        #endregion

        /// <summary>
        /// Inizializza una nuova istanza della classe DocROA.
        /// </summary>
        public DocROA()
        {
        }
    }
}
