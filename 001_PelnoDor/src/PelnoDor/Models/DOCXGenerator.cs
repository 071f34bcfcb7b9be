using System.Windows;
using Microsoft.Win32;
using Shared.Messaging;
using Shared.Messaging.Models;
using PelnoDor.Handler;
using PelnoDor.Handlers;
using PelnoDor.Messaging;
using PelnoDor.Models;
using PelnoDor.Models.DAL;
using PelnoDor.ViewModels.Dialogs;
using PelnoDor.ViewModels.Pages.TestReport;
using PelnoDor.ViewModels.Pages.TestStart;

namespace PelnoDor.Models
{
    internal partial class DocXGenerator
    {
        private bool useDistance = true;
		private string _planimetryImagePath;
    }
}
