/*
 * Builds a CEM report from the view model in one pass inside the constructor. It loads a Word
 * template, fills its text tokens with the view model's values, inserts tables and chapters at
 * marker paragraphs, and saves the result. The custom templates under the common application-data
 * folder are used only when both the draft and the final version exist there; otherwise the copies
 * bundled in the Helpers folder are loaded. Header tokens are replaced first. A scan of the
 * paragraphs then finds the marker paragraphs that the insertion methods use as anchors, and the
 * marker text is erased only after every insertion has run. A draft is saved directly as a .docx
 * at the target path, while a final report goes to a temporary .docx, is converted to PDF at the
 * target path, and the temporary file is deleted once it is no longer locked.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MahApps.Metro.Controls.Dialogs;
using Novacode;
using PelnoDor.Models;
using PelnoDor.Shared;
using PelnoDor.ViewModels;
using Color = System.Drawing.Color;
using Path = System.IO.Path;
using System.Drawing;
using WdSaveFormat = Microsoft.Office.Interop.Word.WdSaveFormat;

#endregion

namespace PelnoDor.Models
{
    partial class CEMDocXGenerator
    {
        #region field

        private FontFamily ff = new FontFamily("Arial");
        /// <summary>
        /// A border of style none with a transparent colour, so a table edge given this border
        /// shows no visible line.
        /// </summary>
        private Border blank = new Border(BorderStyle.Tcbs_none, BorderSize.one, 1, Color.Transparent);
        /// <summary>
        /// Bold 10-point Segoe UI Symbol in the green legend colour. The colour string from
        /// GlobalConstants is parsed by ColorTranslator.FromHtml when the instance is created,
        /// before the constructor body runs, so a value it cannot parse makes construction itself
        /// fail.
        /// </summary>
        private Formatting optLegendOverviewTableGreen = new Formatting {FontFamily = new System.Drawing.FontFamily("Segoe UI Symbol"), Size = 10, FontColor = System.Drawing.ColorTranslator.FromHtml(GlobalConstants.GreenOverviewLegend), Bold = true};
        /// <summary>
        /// Same as the green legend formatting except for the red legend colour, which is parsed
        /// the same way at construction.
        /// </summary>
        private Formatting optLegendOverviewTableRed = new Formatting { FontFamily = new System.Drawing.FontFamily("Segoe UI Symbol"), Size = 10, FontColor = System.Drawing.ColorTranslator.FromHtml(GlobalConstants.RedOverviewLegend), Bold = true };

        private string implicitPercentage = "";
        /// <summary>
        /// Starts as an empty collection, so code reading it never sees null even before anything
        /// is added.
        /// </summary>
        private ObservableCollection<Device> _devicesList = new ObservableCollection<Device>();
        /// <summary>
        /// Also initialised empty. The company lookup in the constructor is skipped when no company
        /// is selected, and the list is still not null in that case.
        /// </summary>
        private List<JobDescription> jobDescriptionList = new List<JobDescription>();

        #endregion

        /// <summary>
        /// All generation happens in this constructor, so creating the object is the whole
        /// operation and it returns only after the output file is written. filePath receives a
        /// .docx for a draft and a PDF otherwise. warningMessages is handed on to InsertMeasures.
        /// Any failure while filling the header tokens surfaces as an exception carrying the
        /// date-format message.
        /// </summary>
        public CEMDocXGenerator(CEMViewModel vm, ProgressDialogController pdc, string filePath, string planimetryImagePath, bool draft, List<string> warningMessages)
        {

            // Stored before any of the document-building calls below run.
            _planimetryImagePath = planimetryImagePath;

            DocX document;

            // The templates in CommonApplicationData\ALRARO\Models are used only as a pair: both
            // files must exist, otherwise draft and final reports both fall back to the bundled
            // copies under the application's Helpers folder. For example, if only the draft
            // template is present there, a draft run still loads the bundled Helpers template.
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Models\relazioneCEMPDK.docx")) && File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Models\relazioneCEMfinalPDK.docx")))
            {
                // The draft flag picks the template here and later decides between saving a .docx
                // and converting to PDF.
                if (draft)
                {
                    document = DocX.Load(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Models\relazioneCEMPDK.docx"));
                }
                else
                {
                    document = DocX.Load(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Models\relazioneCEMfinalPDK.docx"));
                }
            }
            else
            {
                if (draft)
                    document = DocX.Load(AppDomain.CurrentDomain.BaseDirectory + "Helpers/relazioneCEM.docx");
                else
                    document = DocX.Load(AppDomain.CurrentDomain.BaseDirectory + "Helpers/relazioneCEMfinal.docx");
            }

            // Protection carried over from the template is removed before any edit, so the
            // generated report is saved without it.
            document.RemoveProtection();

            // InsertPreference and SetDevices run on the loaded template before any token is
            // replaced. Any text they add that contains one of the tokens below is therefore
            // filled in by the replacements as well.
            InsertPreference(document);

            SetDevices(document);

            // CompanySelected.ID is read only when a company is selected; otherwise the
            // job-description lookup is not called at all.
            if (vm.IsCompanySelected)
            {
                RetrieveJobDescriptionAssociatedWithSpecifiedCompany(vm.CompanySelected.ID);
            }

            // First progress step, after the template is loaded and prepared. Later steps report
            // 0.2 once the header is filled and 1 before saving, with InsertMeasures receiving the
            // controller in between.
            pdc.SetProgress(0.1);

            // Generation date for the plain date tokens. In a .NET custom format the '/' stands
            // for the current culture's date separator, so the text reads day/month/four-digit
            // year with slashes only where that separator is a slash. The measurement dates parsed
            // below follow the same rule.
            string today = DateTime.Now.ToString("dd/MM/yyyy");

                // Everything from date parsing through the last header replacement sits in one try
                // block. Any exception here, not only a bad date, is rethrown with the date-format
                // message, and the original is kept as the inner exception.
                try
                {

                    // vm.Date is split on the exact sequence comma-space, and each piece must
                    // match dd/MM/yyyy with a two-digit day and month. The null provider means the
                    // current culture, whose date separator must sit between the parts. Two dates
                    // joined by ', ' give two entries. An empty field gives one empty piece, which
                    // fails to parse and lands in the catch.
                    var dateList = new List<DateTime>(vm.Date.Split(new[] { ", " }, StringSplitOptions.None)
                        .Select(s1 => DateTime.ParseExact(s1, "dd/MM/yyyy", null)).ToList());

                    // Only the first measurement date sets the weekday, and its name always comes
                    // from the Italian culture, whatever the machine culture is.
                    string weekDay = dateList[0].ToString("dddd", new CultureInfo("it-IT"));

                    // Italian weekday names come back in lower case. Lowering again and
                    // title-casing with the current culture capitalises the first letter of each
                    // word.
                    weekDay = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(weekDay.ToLower());

                    // remove spaces tra la parola giorno (ottenuta alla linea precedente)
                    weekDay = weekDay.Replace(" ", "");

                    // The town text is derived from a copy of the second place-address line, while
                    // vm.PlaceAddress1 itself still fills the placeaddress1 tokens unchanged.
                    string placeTown = string.Copy(vm.PlaceAddress1);

                    // Removes every digit and every hyphen anywhere in the string; letters, spaces
                    // and other punctuation stay.
                    placeTown = Regex.Replace(placeTown, "[\\d-]", string.Empty);
                    // Each pair of adjacent spaces is deleted outright rather than collapsed to
                    // one, while single spaces, including a leading one, remain. Trace: '5 - A'
                    // becomes '  A' after the previous step and 'A' here.
                    placeTown = placeTown.Replace("  ", "");
                 

                    // Each header value has ten numbered tokens, first to tenth, and each call
                    // replaces every occurrence of its exact token without change tracking, so the
                    // template may repeat a token. Matching is case-sensitive and by substring, so
                    // a token contained in a longer token must be replaced after the longer one;
                    // the responsible tokens below depend on this.
                    document.ReplaceText("docnumfirst", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumsecond", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumthird", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumfourth", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumfifth", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumsixth", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumseventh", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumeighth", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumninth", vm.DocumentNumber, false, RegexOptions.None);
                    document.ReplaceText("docnumtenth", vm.DocumentNumber, false, RegexOptions.None);

                    // The plain date tokens receive the generation date, whereas the datemeasures
                    // tokens further down receive the measurement dates exactly as entered.
                    document.ReplaceText("datefirst", today, false, RegexOptions.None);
                    document.ReplaceText("datesecond", today, false, RegexOptions.None);
                    document.ReplaceText("datethird", today, false, RegexOptions.None);
                    document.ReplaceText("datefourth", today, false, RegexOptions.None);
                    document.ReplaceText("datefifth", today, false, RegexOptions.None);
                    document.ReplaceText("datesixth", today, false, RegexOptions.None);
                    document.ReplaceText("dateseventh", today, false, RegexOptions.None);
                    document.ReplaceText("dateeighth", today, false, RegexOptions.None);
                    document.ReplaceText("dateninth", today, false, RegexOptions.None);
                    document.ReplaceText("datetenth", today, false, RegexOptions.None);

                    document.ReplaceText("placefirst", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placesecond", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placethird", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placefourth", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placefifth", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placesixth", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placeseventh", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placeeighth", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placeninth", vm.Place, false, RegexOptions.None);
                    document.ReplaceText("placetenth", vm.Place, false, RegexOptions.None);

                    // The placeaddress and placeaddress1 tokens are separate strings, neither
                    // contained in the other, and neither contains the place tokens above, so
                    // these blocks can run in any order.
                    document.ReplaceText("placeaddressfirst", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddresssecond", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddressthird", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddressfourth", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddressfifth", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddresssixth", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddressseventh", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddresseighth", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddressninth", vm.PlaceAddress, false, RegexOptions.None);
                    document.ReplaceText("placeaddresstenth", vm.PlaceAddress, false, RegexOptions.None);

                    document.ReplaceText("placeaddress1first", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1second", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1third", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1fourth", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1fifth", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1sixth", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1seventh", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1eighth", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1ninth", vm.PlaceAddress1, false, RegexOptions.None);
                    document.ReplaceText("placeaddress1tenth", vm.PlaceAddress1, false, RegexOptions.None);

                    // When the measured place is also the customer's, all thirty customer tokens
                    // are emptied and the customer label is removed, so the report shows no
                    // separate customer.
                    if (vm.IsSamePlace)
                    {
                        document.ReplaceText("customerfirst", "", false, RegexOptions.None);
                        document.ReplaceText("customersecond", "", false, RegexOptions.None);
                        document.ReplaceText("customerthird", "", false, RegexOptions.None);
                        document.ReplaceText("customerfourth", "", false, RegexOptions.None);
                        document.ReplaceText("customerfifth", "", false, RegexOptions.None);
                        document.ReplaceText("customersixth", "", false, RegexOptions.None);
                        document.ReplaceText("customerseventh", "", false, RegexOptions.None);
                        document.ReplaceText("customereighth", "", false, RegexOptions.None);
                        document.ReplaceText("customerninth", "", false, RegexOptions.None);
                        document.ReplaceText("customertenth", "", false, RegexOptions.None);

                        document.ReplaceText("customeraddressfirst", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddresssecond", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddressthird", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddressfourth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddressfifth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddresssixth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddressseventh", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddresseighth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddressninth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddresstenth", "", false, RegexOptions.None);

                        document.ReplaceText("customeraddress1first", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1second", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1third", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1fourth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1fifth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1sixth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1seventh", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1eighth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1ninth", "", false, RegexOptions.None);
                        document.ReplaceText("customeraddress1tenth", "", false, RegexOptions.None);

                        // The label with the colon is removed before the bare label; in the other
                        // order the bare match would leave the colon behind.
                        document.ReplaceText("Ditta committente:", "", false, RegexOptions.None);
                        document.ReplaceText("Ditta committente", "", false, RegexOptions.None);
                    }
                    else
                    {
                        // The customer, customeraddress and customeraddress1 tokens do not contain
                        // one another, so the three blocks are independent of their order.
                        document.ReplaceText("customerfirst", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customersecond", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customerthird", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customerfourth", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customerfifth", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customersixth", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customerseventh", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customereighth", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customerninth", vm.Customer, false, RegexOptions.None);
                        document.ReplaceText("customertenth", vm.Customer, false, RegexOptions.None);

                        document.ReplaceText("customeraddressfirst", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddresssecond", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddressthird", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddressfourth", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddressfifth", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddresssixth", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddressseventh", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddresseighth", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddressninth", vm.CustomerAddress, false, RegexOptions.None);
                        document.ReplaceText("customeraddresstenth", vm.CustomerAddress, false, RegexOptions.None);

                        document.ReplaceText("customeraddress1first", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1second", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1third", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1fourth", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1fifth", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1sixth", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1seventh", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1eighth", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1ninth", vm.CustomerAddress1, false, RegexOptions.None);
                        document.ReplaceText("customeraddress1tenth", vm.CustomerAddress1, false, RegexOptions.None);
                    }

                    // The full entered string goes in, so with several measurement dates all of
                    // them appear here, still comma-separated.
                    document.ReplaceText("datemeasuresfirst", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasuressecond", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasuresthird", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasuresfourth", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasuresfifth", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasuressixth", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasuresseventh", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasureseighth", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasuresninth", vm.Date, false, RegexOptions.None);
                    document.ReplaceText("datemeasurestenth", vm.Date, false, RegexOptions.None);

                    document.ReplaceText("ownerfirst", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownersecond", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownerthird", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownerfourth", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownerfifth", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownersixth", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownerseventh", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownereighth", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownerninth", vm.Boss, false, RegexOptions.None);
                    document.ReplaceText("ownertenth", vm.Boss, false, RegexOptions.None);

                    document.ReplaceText("safetydelegatefirst", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegatesecond", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegatethird", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegatefourth", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegatefifth", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegatesixth", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegateseventh", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegateeighth", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegateninth", vm.SafetyDelegate, false, RegexOptions.None);
                    document.ReplaceText("safetydelegatetenth", vm.SafetyDelegate, false, RegexOptions.None);

                    document.ReplaceText("RSPPfirst", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPsecond", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPthird", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPfourth", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPfifth", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPsixth", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPseventh", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPeighth", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPninth", vm.RSPP, false, RegexOptions.None);
                    document.ReplaceText("RSPPtenth", vm.RSPP, false, RegexOptions.None);

                    document.ReplaceText("doctorfirst", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctorsecond", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctorthird", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctorfourth", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctorfifth", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctorsixth", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctorseventh", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctoreighth", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctorninth", vm.Doctor, false, RegexOptions.None);
                    document.ReplaceText("doctortenth", vm.Doctor, false, RegexOptions.None);

                    document.ReplaceText("RLSfirst", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSsecond", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSthird", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSfourth", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSfifth", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSsixth", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSseventh", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSeighth", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLSninth", vm.RLS, false, RegexOptions.None);
                    document.ReplaceText("RLStenth", vm.RLS, false, RegexOptions.None);

                    // Must run before the responsible block below: 'responsiblefirst' is a
                    // substring of 'measuresresponsiblefirst', so replacing it first would put
                    // vm.Responsible into these slots and leave 'measures' in front of it.
                    document.ReplaceText("measuresresponsiblefirst", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsiblesecond", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsiblethird", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsiblefourth", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsiblefifth", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsiblesixth", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsibleseventh", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsibleeighth", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsibleninth", vm.MeasuresResponsible, false, RegexOptions.None);
                    document.ReplaceText("measuresresponsibletenth", vm.MeasuresResponsible, false, RegexOptions.None);

                    document.ReplaceText("namefirst", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("namesecond", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("namethird", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("namefourth", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("namefifth", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("namesixth", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("nameseventh", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("nameeighth", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("nameninth", vm.Name, false, RegexOptions.None);
                    document.ReplaceText("nametenth", vm.Name, false, RegexOptions.None);

                    document.ReplaceText("headquarterfirst", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquartersecond", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquarterthird", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquarterfourth", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquarterfifth", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquartersixth", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquarterseventh", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquartereighth", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquarterninth", vm.Headquarter, false, RegexOptions.None);
                    document.ReplaceText("headquartertenth", vm.Headquarter, false, RegexOptions.None);

                    document.ReplaceText("generalfieldfirst", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldsecond", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldthird", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldfourth", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldfifth", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldsixth", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldseventh", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldeighth", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldninth", vm.GeneralField, false, RegexOptions.None);
                    document.ReplaceText("generalfieldtenth", vm.GeneralField, false, RegexOptions.None);

                    document.ReplaceText("productivefieldfirst", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldsecond", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldthird", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldfourth", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldfifth", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldsixth", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldseventh", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldeighth", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldninth", vm.ProductiveField, false, RegexOptions.None);
                    document.ReplaceText("productivefieldtenth", vm.ProductiveField, false, RegexOptions.None);

                    // The town derived above from the second place-address line, with digits,
                    // hyphens and double spaces removed.
                    document.ReplaceText("placetownfirst", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetownsecond", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetownthird", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetownfourth", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetownfifth", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetownsixth", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetownseventh", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetowneighth", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetownninth", placeTown, false, RegexOptions.None);
                    document.ReplaceText("placetowntenth", placeTown, false, RegexOptions.None);

                    // Runs after the measuresresponsible block, whose tokens it would otherwise
                    // match partly.
                    document.ReplaceText("responsiblefirst", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsiblesecond", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsiblethird", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsiblefourth", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsiblefifth", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsiblesixth", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsibleseventh", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsibleeighth", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsibleninth", vm.Responsible, false, RegexOptions.None);
                    document.ReplaceText("responsibletenth", vm.Responsible, false, RegexOptions.None);

                    // insert day

                    document.ReplaceText("daymeasuresfirst", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasuressecond", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasuresthird", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasuresfourth", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasuresfifth", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasuressixth", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasuresseventh", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasureseighth", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasuresninth", weekDay, false, RegexOptions.None);
                    document.ReplaceText("daymeasurestenth", weekDay, false, RegexOptions.None);

                    // CalculateDifferenceBetweenTwoString compares the headquarter with the place
                    // address in its printed form, 'PlaceAddress - PlaceAddress1'. A result under
                    // 3 writes only the place address.
                    if (CalculateDifferenceBetweenTwoString(vm.Headquarter, vm.PlaceAddress + " - " + vm.PlaceAddress1) < 3)
                    {
                        document.ReplaceText("placesstring", vm.PlaceAddress + " - " + vm.PlaceAddress1, false, RegexOptions.None);

                    }
                    else
                    {
                        // A result of 3 or more writes the headquarter, then ' e ', then the place
                        // address in the same printed form.
                        document.ReplaceText("placesstring", vm.Headquarter + " e " + vm.PlaceAddress + " - " + vm.PlaceAddress1, false, RegexOptions.None);
                    }
                }
                catch (Exception ex)
                {
                    // The message always refers to the measurement-date format, even when another
                    // step in the block failed; InnerException holds the actual cause.
                    throw new Exception("Il formato di un campo non è valido (prestare attenzione alla data rilevazioni - gg/mm/aaaa).", ex);
                }
        
            // Second progress step, once all header tokens are filled.
            pdc.SetProgress(0.2);

            // Same collection instance as vm.List, which the source, improvement and
            // job-description steps below also receive directly.
            ObservableCollection<MeasurePointCEM> measurePointList = vm.List;

            // The overview, performed-measures and devices-attachment anchors default to the
            // document's last paragraph, so when a marker is missing that content is placed
            // relative to the end. The wideband, static-field and HF anchors stay null when their
            // marker is absent.
            Paragraph pOverviewtable = document.Paragraphs.Last();
            Paragraph pWbOverviewtable = null;
            Paragraph pStaticOverviewtable = null;
            Paragraph pHFOverviewtable = null;
            Paragraph pPerformedMeasures = document.Paragraphs.Last();
            Paragraph pDevicesAttachments = document.Paragraphs.Last();

            // One pass over the paragraphs. The else-if chain lets a paragraph match at most one
            // marker, a later paragraph with the same marker replaces an earlier anchor, and the
            // two source tables are inserted during the pass at each paragraph carrying their
            // marker.
            foreach (var p in document.Paragraphs)
            {
                // String.Contains is case-sensitive, so 'overviewTable' does not match
                // 'widebandOverviewTable', 'staticFieldOverviewTable' or 'HFOverviewTable', whose
                // 'O' is upper case. Likewise 'evaluatedSourcesTable' does not match
                // 'notEvaluatedSourcesTable'.
                if (p.Text.Contains("overviewTable"))
                {
                    pOverviewtable = p;
                }
                else if (p.Text.Contains("widebandOverviewTable"))
                {
                    pWbOverviewtable = p;
                }
                else if (p.Text.Contains("staticFieldOverviewTable"))
                {
                    pStaticOverviewtable = p;
                }
                else if (p.Text.Contains("HFOverviewTable"))
                {
                    pHFOverviewtable = p;
                }
                else if (p.Text.Contains("performedMeasures"))
                {
                    pPerformedMeasures = p;
                }
                else if (p.Text.Contains("devicesAttachement"))
                {
                    pDevicesAttachments = p;
                }
                else if (p.Text.Contains("evaluatedSourcesTable"))
                {
                    // Built from vm.List, the same measure points used for the overview and
                    // details.
                    InsertEvaluatedSourcesTable(document, vm.List, p);
                }
                else if (p.Text.Contains("notEvaluatedSourcesTable"))
                {
                    // Built from vm.VirtualPointsList rather than vm.List.
                    InsertNotEvaluatedSourcesTable(document, vm.VirtualPointsList, p);
                }
            }

            // start: overview -------------------------------------------------------------------
            InsertOverviewTables(document, measurePointList, pOverviewtable, pWbOverviewtable,
                pStaticOverviewtable, pHFOverviewtable);
            // end: overview ---------------------------------------------------------------------

            // start: details --------------------------------------------------------------------
            InsertMeasures(document, measurePointList, pdc, pPerformedMeasures, warningMessages);
            // end: details ----------------------------------------------------------------------

            InsertImprovementPlanTable(document, vm.List);

            // Added after the improvement plan. Both take vm.List and no anchor from the scan
            // above.
            InsertJobDescriptionChapter(document, vm.List);

            // Uses the devices-attachment anchor, which is the last paragraph when the marker was
            // not found.
            InsertDevicesAttachments(document, pDevicesAttachments);

            // Marker text is cleared only now, after every insertion that used a marker paragraph
            // as its anchor has run; clearing it earlier would leave the scan above with nothing
            // to find.
            document.ReplaceText("overviewTable", "", false, RegexOptions.None);

            // start: conclusion -----------------------------------------------------------------
            document.ReplaceText("conclusionPar", "", false, RegexOptions.None);
            // end: conclusion -------------------------------------------------------------------

            document.ReplaceText("performedMeasures", "", false, RegexOptions.None);

            document.ReplaceText("devicesAttachement", "", false, RegexOptions.None);

            document.ReplaceText("evaluatedSourcesTable", "", false, RegexOptions.None);

            // Page size in points, 842 by 596, A4 portrait, set after all content is in place.
            document.PageHeight = 842f;
            document.PageWidth = 596f;

            /*PDF FILE*/

            pdc.SetProgress(1);

            // A draft is saved as a .docx straight at filePath; the final report goes through a
            // temporary .docx and a PDF conversion.
            if (draft)
            {
                document.SaveAs(filePath);
                document.Dispose();
            }
            else
            {
                // Finds the first unused temp<N>.docx name in the temp folder, counting up from 0.
                // For example, with temp0.docx and temp1.docx present, temp2.docx is used.
                int tempFileIndex = 0;

                while (File.Exists(Path.GetTempPath() + "\\" + "temp" + tempFileIndex + ".docx"))
                {
                    tempFileIndex++;
                }

                document.SaveAs(Path.GetTempPath() + "\\" + "temp" + tempFileIndex + ".docx");
                // Disposed once saved; the conversion works from the file on disk, not from this
                // in-memory document.
                document.Dispose();
                // Convert receives the temp path, the requested output path and Word's PDF save
                // format. filePath therefore ends up with the PDF, while the .docx stays in the
                // temp folder until it is deleted below.
                Convert(Path.GetTempPath() + "\\" + "temp" + tempFileIndex + ".docx", filePath,
                    WdSaveFormat.wdFormatPDF);

                FileInfo fi = new FileInfo(Path.GetTempPath() + "\\" + "temp" + tempFileIndex + ".docx");

                // Polls every 500 ms until IsFileLocked reports the temp file free, so the delete
                // does not fail on a handle still held after conversion. The calling thread is
                // blocked while it waits.
                while (IsFileLocked(fi))
                {
                    Thread.Sleep(500);
                }

                // Only the temporary .docx is removed; the PDF at filePath is the lasting output.
                File.Delete(Path.GetTempPath() + "\\" + "temp" + tempFileIndex + ".docx");
            }

            // Forces a full collection after either branch. This reclaims the disposed document
            // and other unreachable objects at once rather than at the runtime's next scheduled
            // collection.
            GC.Collect();
        }
    }
}
