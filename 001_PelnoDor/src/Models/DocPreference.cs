/*
 * Serializable settings model with a logo image string, header and footer text, and five boolean
 * flags, all plain auto-properties that keep their defaults (null, false) because the constructor
 * sets nothing.
 */
using System;

namespace PelnoDor.Models
{
    [Serializable]
    public class DocPreference
    {
        #region Definizione Variabili

        public string LogoImageStr { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        #endregion

        /// <summary>
        /// Each flag stays false until set.
        /// </summary>
        public bool RoaUseDistance { get; set; }
        public bool CemImplicitPercentage { get; set; }
        public bool CemAutoGraph { get; set; }
        public bool CemUseDistance { get; set; }
        public bool CemDoubleClickOnLimitToSelectFile { get; set; }

        /// <summary>
        /// Inizializza una nuova istanza della classe DocPreference.
        /// </summary>
        public DocPreference()
        {
        }

    }
}
