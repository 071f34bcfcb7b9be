using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDor.Models
{
    /// <summary>
    /// La licenza del prodotto. Nessun archivio di codici cliente né schema di chiavi è disponibile:
    /// la licenza resta chiusa, nessun modulo è sbloccato e nessuna chiave è valida.
    /// </summary>
    public class LicenseHandler
    {
        public List<bool> Modules { get; } = Enumerable.Repeat(false, 10).ToList();

        public bool IsValid => false;

        public int RemainingDays => -1;

        public int RemainingTrialDays => 0;

        public bool HighJacking => false;

        public string GetCode()
        {
            return "code";
        }

        public string GetLicenseKey()
        {
            return string.Empty;
        }

        public bool CheckIfCodeExistAndIfSoInsertIt(string code)
        {
            return false;
        }

        public void InsertFinalSecondKey(string key)
        {
            throw new Exception("Chiave di licenza non valida.");
        }
    }
}
