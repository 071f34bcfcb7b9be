/*
 * Keeps a list of companies and, for the selected company, the list of job descriptions linked to
 * it, and turns bound commands into inserts, updates and deletes through JobDescriptionHandler.
 * After each change the affected list is rebuilt from the handler, so the view always shows what
 * was just read back rather than an in-memory edit. Three selections (company, job description,
 * company–job description link) are tracked with matching Is… flags, and picking a link row also
 * selects its company and its job description. The constructor taking a parent must be used,
 * because loading companies pushes the list into the parent and loading links calls back into it.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.DAL.DbModels;
using PelnoDor.Models;
using PelnoDor.ViewModels.Handlers;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelnoDor.ViewModels
{
    public class JobDescriptionViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives the loaded company list and is asked to rebuild its job description helper
        /// whenever the link list is reloaded.
        /// </summary>
        private ViewModelBase _parentViewModel;
        private DialogCoordinator _dialCoord;

        /// <summary>
        /// Every read and write to storage in this view model goes through this handler.
        /// </summary>
        private JobDescriptionHandler _jDH = new JobDescriptionHandler();

        private string _descriptionToModify;
        private string _company;
        private string _jobDescription;
        private string _jobDescriptionDescription;

        private ObservableCollection<Company> _companyList;
        private Company _companySelected;
        private bool _isCompanySelected;

        private JobDescription _jobDescriptionSelected;
        private bool _isJobDescriptionSelected;

        private ObservableCollection<JobDescriptionCompany> _jobDescriptionCompanyList;
        private JobDescriptionCompany _jobDescriptionCompanySelected;
        private bool _isJobDescriptionCompanySelected;

        #region PUBLIC CONSTRUCTOR

        /// <summary>
        /// Loads the companies before creating the commands, so the parent receives the company
        /// list as soon as the view model exists.
        /// </summary>
        public JobDescriptionViewModel(ViewModelBase parentViewModel)
        {
            _parentViewModel = parentViewModel;
            SetupCompany();

            AddCompany = new DelegateCommand(AddCompanyCommandAction, CanAddCompany);
            UpdateSelectedCompany = new DelegateCommand(UpdateSelectedCompanyCommandAction, CanUpdateSelectedCompany);
            DeleteSelectedCompany = new DelegateCommand(DeleteSelectedCompanyCommandAction, CanDeleteSelectedCompany);
            DeselectCompany = new DelegateCommand(DeselectCompanyCommandAction, CanDeselectCompany);

            AddJobDescription = new DelegateCommand(AddJobDescriptionCommandAction, CanAddJobDescription);
            UpdateSelectedJobDescription = new DelegateCommand(UpdateSelectedJobDescriptionCommandAction, CanUpdateSelectedJobDescription);
            DeleteSelectedJobDescription = new DelegateCommand(DeleteSelectedJobDescriptionCommandAction, CanDeleteSelectedJobDescription);
            DeselectJobDescription = new DelegateCommand(DeselectJobDescriptionCommandAction, CanDeselectJobDescription);

            DeselectJobDescriptionCompany = new DelegateCommand(DeselectJobDescriptionCompanyCommandAction, CanDeselectJobDescriptionCompany);

            _dialCoord = new DialogCoordinator();
        }

        /// <summary>
        /// Leaves the parent, the commands, the dialog coordinator and both lists unset.
        /// </summary>
        public JobDescriptionViewModel() { }

        #endregion

        #region PUBLIC FIELDS AND PROPERTIES

        public ViewModelBase ParentModel
        {
            get
            {
                return _parentViewModel;
            }

            set
            {
                _parentViewModel = value;
            }
        }

        public JobDescriptionHandler JDH
        {
            get
            {
                return _jDH;
            }

            set
            {
                _jDH = value;
            }
        }

        /// <summary>
        /// Text being edited for a company name; it is filled from the selection and read by add
        /// and update.
        /// </summary>
        public string Company
        {
            get { return _company; }
            set
            {
                _company = value;
                OnPropertyChanged("Company");
            }
        }

        public string JobDescription
        {
            get { return _jobDescription; }
            set
            {
                _jobDescription = value;
                OnPropertyChanged("JobDescription");
            }
        }

        /// <summary>
        /// Free-text description that goes with the job description name being edited.
        /// </summary>
        public string JobDescriptionDescription
        {
            get { return _jobDescriptionDescription; }
            set
            {
                _jobDescriptionDescription = value;
                OnPropertyChanged("JobDescriptionDescription");
            }
        }

        public ObservableCollection<Company> CompanyList
        {
            get
            {
                return _companyList;
            }
        }

        /// <summary>
        /// Selecting a company copies its name into the edit field and reloads the links for that
        /// company's ID. Setting null only clears the flag, so the old link list stays until it is
        /// replaced elsewhere.
        /// </summary>
        public Company CompanySelected
        {
            get { return _companySelected; }
            set
            {
                _companySelected = value;
                // The flag is set before the reload because SetupJobDescriptionCompany only
                // queries the handler while IsCompanySelected is true.
                IsCompanySelected = value != null;
                OnPropertyChanged("CompanySelected");
                if (value != null)
                {
                    Company = value.Name;
                    SetupJobDescriptionCompany(value.ID);
                    OnPropertyChanged("JobDescriptionCompanyList");
                }
            }
        }

        public bool IsCompanySelected
        {
            get { return _isCompanySelected; }
            set
            {
                _isCompanySelected = value;
                OnPropertyChanged("IsCompanySelected");
            }
        }

        /// <summary>
        /// Copies the name and description into the edit fields when a value is given. The flag is
        /// set to true even for null, so callers that clear the selection also reset
        /// IsJobDescriptionSelected themselves.
        /// </summary>
        public JobDescription JobDescriptionSelected
        {
            get { return _jobDescriptionSelected; }
            set
            {
                _jobDescriptionSelected = value;
                IsJobDescriptionSelected = true;
                OnPropertyChanged("JobDescriptionSelected");
                if (value != null)
                {
                    JobDescription = value.Name;
                    JobDescriptionDescription = value.Description;
                }
            }
        }

        public bool IsJobDescriptionSelected
        {
            get { return _isJobDescriptionSelected; }
            set
            {
                _isJobDescriptionSelected = value;
                OnPropertyChanged("IsJobDescriptionSelected");
            }
        }

        public ObservableCollection<JobDescriptionCompany> JobDescriptionCompanyList
        {
            get
            {
                return _jobDescriptionCompanyList;
            }
        }

        /// <summary>
        /// Picking a link row also selects its company and its job description, so the company and
        /// job description commands act on that row.
        /// </summary>
        public JobDescriptionCompany JobDescriptionCompanySelected
        {
            get { return _jobDescriptionCompanySelected; }
            set
            {
                _jobDescriptionCompanySelected = value;
                if (value != null)
                {
                    // Writes the backing field instead of CompanySelected, which would call
                    // SetupJobDescriptionCompany and replace the collection this row was picked
                    // from.
                    _companySelected = value.Company;
                    Company = value.Company.Name;
                    IsCompanySelected = true;
                    OnPropertyChanged("CompanySelected");
                    JobDescriptionSelected = value.JobDescription;
                }
                IsJobDescriptionCompanySelected = value != null;
                OnPropertyChanged("JobDescriptionCompanySelected");
            }
        }

        public bool IsJobDescriptionCompanySelected
        {
            get { return _isJobDescriptionCompanySelected; }
            set
            {
                _isJobDescriptionCompanySelected = value;
                OnPropertyChanged("IsJobDescriptionCompanySelected");
            }
        }

        public string DescriptionToModify
        {
            get { return _descriptionToModify; }
            set
            {
                _descriptionToModify = value;
                OnPropertyChanged("DescriptionToModify");
            }
        }


        // DELEGATE COMMNADS

        public DelegateCommand AddCompany { get; set; }
        public DelegateCommand UpdateSelectedCompany { get; set; }
        public DelegateCommand DeleteSelectedCompany { get; set; }
        public DelegateCommand DeselectCompany { get; set; }


        public DelegateCommand AddJobDescription { get; set; }
        public DelegateCommand UpdateSelectedJobDescription { get; set; }
        public DelegateCommand DeleteSelectedJobDescription { get; set; }
        public DelegateCommand DeselectJobDescription { get; set; }

        public DelegateCommand DeselectJobDescriptionCompany { get; set; }


        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Builds a new collection from the handler's rows and hands the same instance to the
        /// parent's CompanyTemplateList. The old collection is dropped, so any earlier selection no
        /// longer refers to an item in the list.
        /// </summary>
        public void SetupCompany()
        {
            _companyList = new ObservableCollection<Company>();

            this._jDH.GetCompany().ForEach(c => { _companyList.Add(new Company(c)); });

            OnPropertyChanged("CompanyList");

            _parentViewModel.CompanyTemplateList = _companyList;
        }

        /// <summary>
        /// Replaces the link list with the rows the handler returns for a company with that ID. If
        /// no company is selected, the result is an empty list. Either way, the parent then runs
        /// its SetupJobDescriptionHelper.
        /// </summary>
        private void SetupJobDescriptionCompany(int companySelectedID)
        {
            _jobDescriptionCompanyList = new ObservableCollection<JobDescriptionCompany>();
            if (IsCompanySelected)
            {
                CompanyDBModel comp = new CompanyDBModel
                {
                    ID = companySelectedID
                };

                this._jDH.GetJobDescriptionCompany(comp).ForEach(jdc => { _jobDescriptionCompanyList.Add(new JobDescriptionCompany(jdc)); });
            }

            OnPropertyChanged("JobDescriptionCompanyList");
            ParentModel.SetupJobDescriptionHelper();
        }

        /// <summary>
        /// Deletes every job description linked to the company in the loaded link list, one handler
        /// call per row. It reads the in-memory list, so it only finds rows that were loaded for
        /// that company.
        /// </summary>
        private void DeleteAllJobDescriptionOfGivenCompany(int companyID)
        {
            // ToList copies the matches before the loop, so the deletes run over a fixed snapshot.
            JobDescriptionCompanyList.Where(jdc => jdc.Company.ID == companyID)
                                     .ToList()
                                     .ForEach(record => { JDH.DeleteJobDescription(new JobDescriptionDBModel() { ID = record.JobDescription.ID }); });
        }

        #endregion

        #region COMMANDS

        #region COMPANY
        private bool CanAddCompany()
        {
            return true;
        }

        /// <summary>
        /// Rejects an empty or blank name, and rejects a name already in the list ignoring case:
        /// typing "acme" when "ACME" exists shows the error and inserts nothing. On success it
        /// stores the name with leading and trailing spaces removed, reloads the companies and
        /// clears both sets of edit fields.
        /// </summary>
        private void AddCompanyCommandAction()
        {
            if (!string.IsNullOrWhiteSpace(Company))
            {
                if (!CompanyList.Any(c => (c.Name.ToUpper() == Company.ToUpper())))
                {
                    this._jDH.InsertCompany(new CompanyDBModel { Name = Company.Trim(' ') });

                    SetupCompany();
                    ClearCompanyFields();
                    ClearJobDescriptionFields();
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una azienda con lo stesso nome!", MessageDialogStyle.Affirmative, null);
            }
            else
                _dialCoord.ShowMessageAsync(this, "Errore", "Il campo azienda deve essere compilato!", MessageDialogStyle.Affirmative, null);
        }

        private bool CanUpdateSelectedCompany()
        {
            return true;
        }

        /// <summary>
        /// Needs a selected company and a non-blank name. If the new name equals the current one
        /// ignoring case ("ACME" to "Acme"), nothing is saved and no message is shown. A different
        /// name must not match any listed company, the selected one included.
        /// </summary>
        private void UpdateSelectedCompanyCommandAction()
        {
            if (IsCompanySelected)
            {
                if (!string.IsNullOrWhiteSpace(Company))
                {
                    if (CompanySelected.Name.ToUpper() != Company.ToUpper())
                    {
                        if (!CompanyList.Any(c => (c.Name.ToUpper() == Company.ToUpper())))
                        {
                            this._jDH.UpdateCompany(new CompanyDBModel { ID = CompanySelected.ID, Name = Company.Trim(' ') });

                            SetupCompany();
                            ClearCompanyFields();
                            ClearJobDescriptionFields();
                        }
                        else
                            _dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una azienda con lo stesso nome!", MessageDialogStyle.Affirmative, null);
                    }
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "Il campo azienda deve essere compilato!", MessageDialogStyle.Affirmative, null);
            }
            else
                _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima l'azienda che si vuole aggiornare!", MessageDialogStyle.Affirmative, null);
        }

        private bool CanDeleteSelectedCompany()
        {
            return true;
        }

        /// <summary>
        /// The company's ID is read before anything is reloaded, because SetupCompany replaces the
        /// list the selection came from.
        /// </summary>
        private void DeleteSelectedCompanyCommandAction()
        {
            if (IsCompanySelected)
            {
                int companyID = this.CompanySelected.ID;
                this._jDH.DeleteCompany(new CompanyDBModel { ID = companyID });
                SetupCompany();

                // cancella tutti gli elementi che hanno quell'azienda associata
                DeleteAllJobDescriptionOfGivenCompany(companyID);

                // Broadcasts "RefreshList" through the MVVM Light messenger so other registered
                // view models can reload after the deletion.
                Messenger.Default.Send(new NotificationMessage(this, "RefreshList"));

                // Clears the link selection first, then the job description, then the company.
                // Clearing the company last empties the link list.
                DeselectJobDescriptionCompanyCommandAction();
                DeselectJobDescriptionCommandAction();
                DeselectCompanyCommandAction();

                ClearCompanyFields();
                ClearJobDescriptionFields();
            }
            else
                _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima l'azienda che si vuole eliminare!", MessageDialogStyle.Affirmative, null);
        }

        private bool CanDeselectCompany()
        {
            return true;
        }

        /// <summary>
        /// Does nothing unless a company is selected. Because setting CompanySelected to null does
        /// not reload the links, the link list is replaced here with an empty one.
        /// </summary>
        private void DeselectCompanyCommandAction()
        {
            if (IsCompanySelected)
            {
                CompanySelected = null;
                // Repeats what the CompanySelected setter already did for null; the flag ends up
                // false either way.
                IsCompanySelected = false;

                DeselectJobDescriptionCompanyCommandAction();
                ClearCompanyFields();
                ClearJobDescriptionFields();

                _jobDescriptionCompanyList = new ObservableCollection<JobDescriptionCompany>();
                OnPropertyChanged("JobDescriptionCompanyList");
                OnPropertyChanged("CompanySelected");
            }
        }
        #endregion

        #region JOB DESCRIPTION
        private bool CanAddJobDescription()
        {
            return true;
        }

        /// <summary>
        /// Needs a non-blank name and a selected company. The name must not already be linked to
        /// that company, ignoring case. The job description is inserted first, because the link row
        /// needs the ID the handler returns; then the link to the selected company is added and the
        /// links are reloaded.
        /// </summary>
        private void AddJobDescriptionCommandAction()
        {
            if (!string.IsNullOrWhiteSpace(JobDescription))
            {
                if (IsCompanySelected)
                {
                    if (!JobDescriptionCompanyList.Where(jdc => jdc.Company.ID == CompanySelected.ID && jdc.JobDescription.Name.ToUpper() == JobDescription.ToUpper())
                                                     .Any())
                    {
                        JobDescriptionDBModel newJD = new JobDescriptionDBModel { Name = JobDescription.Trim(' '), Description = JobDescriptionDescription };
                        // Later code depends on this ID: the link insert uses it to refer to the
                        // new row.
                        newJD.ID = this._jDH.InsertJobDescription(newJD);

                        this._jDH.InsertJobDescriptionCompany(newJD, new CompanyDBModel() { ID = this.CompanySelected.ID });

                        SetupJobDescriptionCompany(CompanySelected.ID);
                        ClearJobDescriptionFields();
                    }
                    else
                        _dialCoord.ShowMessageAsync(this, "Errore", "L'azienda contiene già questa mansione!", MessageDialogStyle.Affirmative, null);
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "E' necessario selezionare un'azienda!", MessageDialogStyle.Affirmative, null);
            }
            else
                _dialCoord.ShowMessageAsync(this, "Errore", "Il campo mansione deve essere compilato!", MessageDialogStyle.Affirmative, null);
        }

        private bool CanUpdateSelectedJobDescription()
        {
            return true;
        }

        /// <summary>
        /// The check needs a link row to be selected, not only a job description. Both name and
        /// description are compared ignoring case, so an edit that only changes letter case is not
        /// saved and shows no message.
        /// </summary>
        private void UpdateSelectedJobDescriptionCommandAction()
        {
            if (IsJobDescriptionCompanySelected)
            {
                if (!string.IsNullOrWhiteSpace(JobDescription))
                {
                    if (IsCompanySelected)
                    {
                        if (JobDescriptionSelected.Name.ToUpper() != JobDescription.ToUpper() || 
                            JobDescriptionSelected.Description.ToUpper() != JobDescriptionDescription.ToUpper())
                        {
                            this._jDH.UpdateJobDescription(new JobDescriptionDBModel() { ID = this.JobDescriptionSelected.ID, Name = JobDescription.Trim(' '), Description = JobDescriptionDescription });

                            SetupJobDescriptionCompany(CompanySelected.ID);
                            ClearJobDescriptionFields();
                        }
                    }
                    else
                        _dialCoord.ShowMessageAsync(this, "Errore", "E' necessario selezionare un'azienda!", MessageDialogStyle.Affirmative, null);
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "Il campo mansione deve essere compilato!", MessageDialogStyle.Affirmative, null);
            }
            else
                _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la mansione che si vuole aggiornare!", MessageDialogStyle.Affirmative, null);
        }

        private bool CanDeleteSelectedJobDescription()
        {
            return true;
        }

        /// <summary>
        /// Deletes by the selected job description's ID. The links are reloaded only when a company
        /// is still selected.
        /// </summary>
        private void DeleteSelectedJobDescriptionCommandAction()
        {
            if (IsJobDescriptionSelected)
            {
                this._jDH.DeleteJobDescription(new JobDescriptionDBModel { ID = JobDescriptionSelected.ID });
                if(IsCompanySelected)
                    SetupJobDescriptionCompany(CompanySelected.ID);

                // Sends the same "RefreshList" message as the company delete, after the local list
                // has been reloaded.
                Messenger.Default.Send(new NotificationMessage(this, "RefreshList"));

                // Clears the link selection before the job description selection. Both methods do
                // nothing if their flag is already false.
                DeselectJobDescriptionCompanyCommandAction();
                DeselectJobDescriptionCommandAction();

                ClearJobDescriptionFields();
            }
            else
                _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la mansione che si vuole eliminare!", MessageDialogStyle.Affirmative, null);
        }

        private bool CanDeselectJobDescription()
        {
            return true;
        }

        /// <summary>
        /// Setting null through the property leaves IsJobDescriptionSelected true, so it is reset
        /// to false right after.
        /// </summary>
        private void DeselectJobDescriptionCommandAction()
        {
            if (IsJobDescriptionSelected)
            {
                JobDescriptionSelected = null;
                IsJobDescriptionSelected = false;

                ClearJobDescriptionFields();

                OnPropertyChanged("JobDescriptionSelected");
            }
        }

        private bool CanDeselectJobDescriptionCompany()
        {
            return true;
        }

        /// <summary>
        /// Clearing the link row leaves the company and job description selections unchanged. Only
        /// the edit fields for the job description are emptied.
        /// </summary>
        private void DeselectJobDescriptionCompanyCommandAction()
        {
            if (IsJobDescriptionCompanySelected)
            {
                JobDescriptionCompanySelected = null;
                IsJobDescriptionCompanySelected = false;

                ClearJobDescriptionFields();

                OnPropertyChanged("JobDescriptionCompanySelected");
            }
        }
        #endregion

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Setting an empty string goes through the property, so the view clears the field too.
        /// </summary>
        private void ClearCompanyFields()
        {
            Company = string.Empty;
        }

        private void ClearJobDescriptionFields()
        {
            JobDescription = string.Empty;
            JobDescriptionDescription = string.Empty;
        }

        #endregion
    }
}
