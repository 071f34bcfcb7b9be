/*
 * Builds a report from a Word template: view-model values replace placeholders, then the class's
 * other methods insert the tables, chapters and optional planimetry in a fixed order while the
 * progress dialog is advanced. The draft flag picks the template and the output: drafts are saved
 * as .docx at the target path, finals are saved to a free temp file, converted to PDF, and the
 * temp file is deleted once released. The fields hold state that the helper methods share, such as
 * the devices, job descriptions, conclusions and planimetry path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Novacode;
using PelnoDor.Models;
using PelnoDor.ViewModels;
using Path = System.IO.Path;
using WdSaveFormat = Microsoft.Office.Interop.Word.WdSaveFormat;

namespace PelnoDor.Models
{
    internal partial class DocXGenerator
    {
        private bool useDistance = true;
		private string _planimetryImagePath;
        private static readonly System.Drawing.FontFamily arialFont = new System.Drawing.FontFamily("Arial");
        private System.Drawing.FontFamily symbolFont = new System.Drawing.FontFamily("Segoe UI Symbol");
        private Novacode.Border blank = new Novacode.Border(BorderStyle.Tcbs_none, BorderSize.one, 1, System.Drawing.Color.Transparent);
        private ObservableCollection<Device> _devicesList = new ObservableCollection<Device>();
        private List<JobDescription> jobDescriptionList = new List<JobDescription>();
        private List<string> _conclusions = new List<string>();
        private bool conclusionsToAdd = true;
        /// <summary>
        /// Each placeholder key is tried with every suffix here, so "docnum" is searched as
        /// "docnumfirst" through "docnumtenth"; the template can repeat a field up to ten times
        /// under distinct names.
        /// </summary>
        private static readonly string[] Ordinals = { "first", "second", "third", "fourth", "fifth", "sixth", "seventh", "eighth", "ninth", "tenth" };

        public DocXGenerator(ROAViewModel vm, ProgressDialogController pdc, string filePath, string planimetryImagePath, bool draft)
        {
            _planimetryImagePath = planimetryImagePath;

            DocX document;
            string models = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ALRARO", "Models");
            // The common-data models are used only when both the draft and final ones exist;
            // otherwise both come from the bundled Helpers folder, so draft and final never mix
            // sources.
            if (File.Exists(Path.Combine(models, "relazioneROAPDK.docx")) && File.Exists(Path.Combine(models, "relazioneROAfinalPDK.docx")))
                document = DocX.Load(Path.Combine(models, draft ? "relazioneROAPDK.docx" : "relazioneROAfinalPDK.docx"));
            else
                document = DocX.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Helpers", draft ? "relazioneROA.docx" : "relazioneROAfinal.docx"));

            document.RemoveProtection();

            InsertPreference(document);

            SetDevices(document);

            if (vm.IsCompanySelected)
            {
                RetrieveJobDescriptionAssociatedWithSpecifiedCompany(vm.CompanySelected.ID);
            }

            pdc.SetProgress(0.1);

            try
            {
                // The date field may list several dates separated by ", "; only the first is
                // parsed, strictly as dd/MM/yyyy, and any other format throws here and is
                // rewrapped by the catch below.
                DateTime firstDate = vm.Date.Split(new[] { ", " }, StringSplitOptions.None).Select(s1 => DateTime.ParseExact(s1, "dd/MM/yyyy", null)).First();
                // The Italian weekday name is lowercased, title-cased and stripped of spaces
                // before it fills "daymeasures".
                string weekDay = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(firstDate.ToString("dddd", new CultureInfo("it-IT")).ToLower()).Replace(" ", "");
                // Digits and hyphens are removed and double spaces dropped, so "12345 - Town"
                // becomes "  Town" and then "Town".
                string town = Regex.Replace(vm.PlaceAddress1, "[\\d-]", string.Empty).Replace("  ", "");
                // Key and value pairs; when the customer is the same as the place, the three
                // customer values are empty strings.
                string[,] fields =
                {
                    { "docnum", vm.DocumentNumber }, { "date", DateTime.Now.ToString("dd/MM/yyyy") }, { "place", vm.Place },
                    { "placeaddress", vm.PlaceAddress }, { "placeaddress1", vm.PlaceAddress1 },
                    { "customer", vm.IsSamePlace ? "" : vm.Customer }, { "customeraddress", vm.IsSamePlace ? "" : vm.CustomerAddress },
                    { "customeraddress1", vm.IsSamePlace ? "" : vm.CustomerAddress1 }, { "datemeasures", vm.Date }, { "owner", vm.Boss },
                    { "safetydelegate", vm.SafetyDelegate }, { "RSPP", vm.RSPP }, { "doctor", vm.Doctor }, { "RLS", vm.RLS },
                    { "measuresresponsible", vm.MeasuresResponsible }, { "name", vm.Name }, { "headquarter", vm.Headquarter },
                    { "generalfield", vm.GeneralField }, { "productivefield", vm.ProductiveField }, { "placetown", town },
                    { "responsible", vm.Responsible }, { "daymeasures", weekDay }
                };
                for (int f = 0; f < fields.GetLength(0); f++)
                    foreach (string ordinal in Ordinals)
                        document.ReplaceText(fields[f, 0] + ordinal, fields[f, 1], false, RegexOptions.None);

                if (vm.IsSamePlace)
                {
                    // The label with the colon must go first: removing the bare label first would
                    // leave a stray ":" in the document.
                    document.ReplaceText("Ditta committente:", "", false, RegexOptions.None);
                    document.ReplaceText("Ditta committente", "", false, RegexOptions.None);
                }

                // When the headquarter and the full place address differ by less than 3 by this
                // measure, only the place address is written; otherwise both are joined with " e
                // ".
                if (CalculateDifferenceBetweenTwoString(vm.Headquarter, vm.PlaceAddress + " - " + vm.PlaceAddress1) < 3)
                    document.ReplaceText("placesstring", vm.PlaceAddress + " - " + vm.PlaceAddress1, false, RegexOptions.None);
                else
                    document.ReplaceText("placesstring", vm.Headquarter + " e " + vm.PlaceAddress + " - " + vm.PlaceAddress1, false, RegexOptions.None);
            }
            catch (Exception ex)
            {
                throw new Exception("Il formato di un campo non è valido (prestare attenzione alla data rilevazioni - gg/mm/aaaa).", ex);
            }

            pdc.SetProgress(0.2);

            // These insertions run in this order, so each section is added after the earlier ones.
            InsertOverviewTable(document, vm.List);

            InsertMeasurePoints(vm, pdc, document);

            InsertFinalTable(document, vm.List);

            InsertConclusionTables(document, vm.List);

            InsertImprovementPlanTable(document, vm.List);

            InsertNotEvaluatedSourcesTable(document, vm.VirtualPointsList);

            InsertJobDescriptionChapter(document, vm.List);

            if (!string.IsNullOrEmpty(_planimetryImagePath))
            {
                InsertPlanimetry(document);
            }

            // Page size in points, which is A4 portrait.
            document.PageHeight = 842f;
            document.PageWidth = 596f;

            pdc.SetProgress(1);

            if (draft)
            {
                document.SaveAs(filePath);
                document.Dispose();
            }
            else
            {
                // Finds the first tempN.docx name not yet present in the temp folder, counting
                // from temp0.
                int tempNumber = 0;
                while (File.Exists(Path.Combine(Path.GetTempPath(), "temp" + tempNumber + ".docx")))
                {
                    tempNumber++;
                }
                string temp = Path.Combine(Path.GetTempPath(), "temp" + tempNumber + ".docx");

                document.SaveAs(temp);
                document.Dispose();
                // The saved temp .docx is converted to PDF at the requested path.
                Convert(temp, filePath, WdSaveFormat.wdFormatPDF);

                FileInfo fi = new FileInfo(temp);
                // The temp file is polled every 500 ms and deleted only after it is no longer
                // locked.
                while (IsFileLocked(fi))
                {
                    Thread.Sleep(500);
                }
                File.Delete(temp);
            }

            GC.Collect();
        }
    }
}
