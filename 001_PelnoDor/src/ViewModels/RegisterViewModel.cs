/*
 * Drives product registration against a LicenseHandler in two steps. The user enters a customer
 * code split into three fields, which are joined and submitted. Once a code is stored, the fields
 * show it and a prefilled e-mail request carrying the code and the license key is built. A second
 * key entered afterwards is passed to the handler, and IsValid mirrors the handler's state.
 * IsPossibleToRequestAkey is recomputed after each step as "not valid and code inserted".
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.Models;
using System;

namespace PelnoDor.ViewModels
{
    public class RegisterViewModel:ViewModelBase
    {
        #region Fields
        private LicenseHandler _lh;
        private DialogCoordinator _dialCoord;
        private string _id1;
        private string _id3;
        private string _id2;
        private string _keyRequest;
        private bool _isCodeAlreadyInserted;
        private bool _isValid;
        private bool _isPossibleToRequestAkey;
        private string _licenseKey;
        private string _secondKey;
        #endregion

        #region Ctor
        /// <summary>
        /// Order matters here. CheckIfCodeIsAlreadyInserted fills LicenseKey before KeyRequest
        /// embeds it, and IsValid is set before IsPossibleToRequestAkey is derived from it.
        /// </summary>
        public RegisterViewModel(LicenseHandler lh)
        {
            _lh = lh;
            Validate = new DelegateCommand(ValidateCommandAction, CanValidate);
            InsertCode = new DelegateCommand(InsertCodeCommandAction, CanInsertCode);
            _dialCoord = new DialogCoordinator();
            CheckIfCodeIsAlreadyInserted();
            IsValid = _lh.IsValid;
            // With a valid license and no trial days left, the key field shows the registered
            // banner instead of staying empty.
            if (_lh.RemainingTrialDays==0 && IsValid)
            {
                SecondKey = "PRODOTTO CORRETTAMENTE REGISTRATO";
            }
            // E-mail request string with the customer code in the subject and LicenseKey in the
            // body. It is rebuilt whenever a new code is accepted.
            KeyRequest = "mailto:support@vendor.example?subject=Codice Cliente " + _lh.GetCode() + ": Richiesta Chiave Licenza&body=" +
                "Con la presente si richiede l'attivazione del codice licenza:\n\n" + LicenseKey;
            IsPossibleToRequestAkey = !IsValid && IsCodeAlreadyInserted;
        }
        #endregion

        #region Properties with simple handling
        public string LicenseKey
        {
            get
            {
                return _licenseKey;
            }

            set
            {
                _licenseKey = value;
                OnPropertyChanged("LicenseKey");
            }
        }

        public string SecondKey
        {
            get
            {
                return _secondKey;
            }

            set
            {
                _secondKey = value;
                OnPropertyChanged("SecondKey");
            }
        }

        public bool IsCodeAlreadyInserted
        {
            get
            {
                return _isCodeAlreadyInserted;
            }

            set
            {
                _isCodeAlreadyInserted = value;
                OnPropertyChanged("IsCodeAlreadyInserted");
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }

            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }

        public bool IsPossibleToRequestAkey
        {
            get
            {
                return _isPossibleToRequestAkey;
            }

            set
            {
                _isPossibleToRequestAkey = value;
                OnPropertyChanged("IsPossibleToRequestAkey");
            }
        }

        public string Id1
        {
            get
            {
                return _id1;
            }

            set
            {
                _id1 = value;
                OnPropertyChanged("Id1");
            }
        }
        public string Id2
        {
            get
            {
                return _id2;
            }

            set
            {
                _id2 = value;
                OnPropertyChanged("Id2");
            }
        }
        public string Id3
        {
            get
            {
                return _id3;
            }

            set
            {
                _id3 = value;
                OnPropertyChanged("Id3");
            }
        }

        public string KeyRequest
        {
            get
            {
                return _keyRequest;
            }

            set
            {
                _keyRequest = value;
                OnPropertyChanged("KeyRequest");
            }
        }
        #endregion

        #region ICommand Handling

        public DelegateCommand Validate
        {
            get;
            set;
        }

        public DelegateCommand InsertCode
        {
            get;
            set;
        }


        #endregion

        #region ICommand Methods 
        private bool CanValidate()
        {
            return true;
        }

        /// <summary>
        /// An exception from InsertFinalSecondKey is treated as a rejected key. On success the
        /// field shows the registered banner and the user is told to restart; on failure the field
        /// is cleared.
        /// </summary>
        private void ValidateCommandAction()
        {
            if (!string.IsNullOrWhiteSpace(SecondKey))
            {
                try
                {
                    _lh.InsertFinalSecondKey(SecondKey);
                    SecondKey = "PRODOTTO CORRETTAMENTE REGISTRATO";
                    // IsValid is re-read from the handler rather than assumed true.
                    IsValid = _lh.IsValid;
                    _dialCoord.ShowMessageAsync(this, "Complimenti", "Il prodotto è stato correttamente registrato!" +
                        "\nRiavviare il programma per rendere effettive le modifiche.");
                    IsPossibleToRequestAkey = !IsValid && IsCodeAlreadyInserted;
                }
                catch (Exception)
                {
                    SecondKey = "";
                    _dialCoord.ShowMessageAsync(this, "Errore", "La chiave inserita non è valida!");
                }
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna chiave inserita!");
            }
        }

        private bool CanInsertCode()
        {
            return true;
        }

        /// <summary>
        /// The three fields are joined with no separator, so parts "AB", "12345" and "CD" submit
        /// "AB12345CD". An accepted code is read back from the handler to refresh the fields and
        /// LicenseKey, and KeyRequest is then rebuilt with them. A rejected code clears all three
        /// fields.
        /// </summary>
        private void InsertCodeCommandAction()
        {
            if (!string.IsNullOrWhiteSpace(Id1) && !string.IsNullOrWhiteSpace(Id2) && !string.IsNullOrWhiteSpace(Id3))
            {
                string code = _id1 + _id2 + _id3;
                if (_lh.CheckIfCodeExistAndIfSoInsertIt(code))
                {
                    _dialCoord.ShowMessageAsync(this, "Complimenti", "Codice cliente inserito con successo!");
                    CheckIfCodeIsAlreadyInserted();
                    KeyRequest = "mailto:support@vendor.example?subject=Codice Cliente " + _lh.GetCode() + ": Richiesta Chiave Licenza&body=" +
                "Con la presente si richiede l'attivazione del codice licenza:\n\n" + LicenseKey;
                    IsPossibleToRequestAkey = !IsValid && IsCodeAlreadyInserted;
                }
                else
                {
                    _dialCoord.ShowMessageAsync(this, "Errore", "Codice cliente non valido!");
                    Id1 = "";
                    Id2 = "";
                    Id3 = "";
                }
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Codice cliente incompleto!");
            }
        }
        #endregion


        #region Other Methods

        /// <summary>
        /// A handler value of exactly "code" counts as no code inserted. Any other value is split
        /// 2-5-2 into Id1, Id2 and Id3, so it must have at least nine characters, and characters
        /// after the ninth are not shown.
        /// </summary>
        private void CheckIfCodeIsAlreadyInserted()
        {
            string code = _lh.GetCode();
            if(code != "code")
            {
                IsCodeAlreadyInserted = true;
                Id1 = code.Substring(0, 2);
                Id2 = code.Substring(2, 5);
                Id3 = code.Substring(7, 2);
                // LicenseKey is loaded from the handler only on this branch, when a code exists.
                LicenseKey = _lh.GetLicenseKey();
                
            }
            else
            {
                IsCodeAlreadyInserted = false;
            }
        }

        #endregion
    }
}
