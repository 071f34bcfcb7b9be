/*
 * Provides a base for view models that tell bound views when a property changes, through a single
 * PropertyChanged event. The plain setters below raise it on every assignment, even when the value
 * is the same, while SetProperty raises it only when the value differs. All notification paths end
 * in OnPropertyChanged(string). Derived classes override the empty job-description hooks.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PelnoDor.Models;
using PelnoDor.ViewModels.Handlers;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.Mvvm;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Annotations;

namespace PelnoDor.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase()
        {
        }

        private string _planImageStr = "pack://application:,,,/logo.png";
        public string PlanImageStr { get { return _planImageStr; } set { _planImageStr = value; OnPropertyChanged("PlanImageStr"); } }

        private string _finalPlanImageStr;
        public string FinalPlanImageStr { get { return _finalPlanImageStr; } set { _finalPlanImageStr = value; OnPropertyChanged("FinalPlanImageStr"); } }

        private bool _isPlanImageActive;
        public bool IsPlanImageActive { get { return _isPlanImageActive; } set { _isPlanImageActive = value; OnPropertyChanged("IsPlanImageActive"); } }

        private bool _isPlanImageReady;
        public bool IsPlanImageReady { get { return _isPlanImageReady; } set { _isPlanImageReady = value; OnPropertyChanged("IsPlanImageReady"); } }


        private ObservableCollection<Company> _companyTemplateList;
        public ObservableCollection<Company> CompanyTemplateList
        {
            get { return _companyTemplateList; }
            set
            {
                // Copies the incoming items and adds a placeholder with ID 0, then sorts by ID so
                // the placeholder usually comes first. For example, IDs 3 and 1 become 0, 1, 3.
                // OrderBy keeps ties in their existing order, so incoming items with ID 0 stay
                // ahead of the placeholder. A null value throws.
                ObservableCollection<Company> results = new ObservableCollection<Company>(value);
                results.Add(new Company() { ID = 0, Name = "---" });
                // lets order them by ID
                results = new ObservableCollection<Company>(results.OrderBy(c => c.ID));
                _companyTemplateList = results;
                OnPropertyChanged("CompanyTemplateList");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            // Object.Equals also handles null, so two nulls count as equal; nothing is assigned
            // and no event is raised.
            if (Object.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Reads the event into a local first, so a handler that unsubscribes between the null
            // check and the call cannot cause a null dereference.
            var eh = this.PropertyChanged;

            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // Turns a lambda such as () => PlanImageStr into the name "PlanImageStr".
            var name = PropertySupport.ExtractPropertyName<T>((propertyExpression));
            OnPropertyChanged(name);
        }

        // Job Description
        public virtual void SetupJobDescriptionHelper() { }
        /// <summary>
        /// Does nothing by default; derived classes supply the behaviour.
        /// </summary>
        public virtual void UpdateJobDescription() { }
    }
}
