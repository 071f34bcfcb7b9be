using System.Windows;
using Microsoft.Win32;
using PelnoDor.Models;

namespace PelnoDor.Models
{
    internal partial class DocXGenerator
    {
        private bool useDistance = true;
		private string _planimetryImagePath;
    }
}
