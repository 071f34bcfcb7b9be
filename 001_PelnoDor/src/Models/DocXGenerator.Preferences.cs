/*
 * Fills placeholder text in a Word template opened through the Novacode DocX library, as part of
 * the partial DocXGenerator class. SetDevices collects the selected instruments into the shared
 * _devicesList field and puts one table per instrument where the template holds "DevicesTable".
 * InsertPreference swaps header and footer placeholders for preference text, puts the logo picture
 * next to each logo placeholder, then clears the markers and may set the shared useDistance flag.
 * InsertPlanimetry adds a rotated floor-plan picture as a new centred paragraph. Convert uses Word
 * automation to save a document in another format, and IsFileLocked tests whether a file can be
 * opened exclusively.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Novacode;
using System.Windows;
using PelnoDor.DAL;
using PelnoDor.DAL.DbModels;
using PelnoDor.ViewModels;
using PelnoDor.ViewModels.Handlers;
using PelnoDor.Shared;
using System.Reflection;
using PelnoDor.Models;

namespace PelnoDor.Models
{
    partial class DocXGenerator
    {

        /// <summary>
        /// Reads the instrument list from a new DevicesViewModel, so it uses whatever that view
        /// model loads when it is built. Fails early with a user-facing exception when no
        /// instrument is marked ToUse. Then builds the tables in the document. It appends to
        /// _devicesList without clearing it first, so each call adds the selected devices again.
        /// </summary>
        private void SetDevices(DocX doc)
        {
          
            DevicesViewModel devicesViewModel = new DevicesViewModel();


            // The Count check and the Any check together mean an empty list and a list with
            // nothing ticked both go to the else branch and throw. Only devices flagged ToUse are
            // copied.
            if (devicesViewModel.ROADevicesList.Count > 0 && devicesViewModel.ROADevicesList.Any(d => d.ToUse))
            {
                foreach (Device device in devicesViewModel.ROADevicesList)
                {
                    if (device.ToUse)
                    {
                        _devicesList.Add(device);
                    }
                  
                }
            }
            else
            {
                // This message is shown to the user. It points to the settings command where
                // instruments are entered and selected, because the report cannot be built without
                // at least one.
                throw new Exception("Non sono stati selezionati gli strumenti usati per le misure. Inserire e selezionare gli strumenti tramite il comando \"Impostazioni - Strumenti utilizzati\".");
            }


            // Every body paragraph whose text contains "DevicesTable" becomes an anchor. All
            // device tables are inserted before it, so they appear in list order above the
            // placeholder.
            foreach (Paragraph p in doc.Paragraphs)
            {
                //The field "DevicesTable" has been found into the selected word template.   
                if (p.Text.Contains("DevicesTable"))
                {
                    // This 1-based counter is used only to build numbered markers such as
                    // "DevicesTable1", "DevicesTable2" for removal. With three devices it takes
                    // the values 1, 2 and 3.
                    int i = 1;
                   
                    foreach(Device device in _devicesList)
                    {
                          // Each device gets its own table of 10 rows and 2 columns: column 0
                          // holds fixed labels and column 1 holds that device's values, row for
                          // row.
                          Novacode.Table tab = doc.AddTable(10, 2);
                          tab.Alignment = Alignment.both;
                          tab.Design = Novacode.TableDesign.TableGrid;

                          // This margin pair is shared by every cell of the table and is passed to
                          // SetCellProperties unchanged.
                          int[] margins = new int[]
                          {
                              5, 5
                          };

                          // The label cells all get the same font size 9, the LightGrey217
                          // constant and a true flag. The value cells below pass an empty string
                          // in place of the grey constant.
                          SetCellProperties(tab.Rows[0].Cells[0], "Descrizione", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[1].Cells[0], "Costruttore", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[2].Cells[0], "Modello", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[3].Cells[0], "Numero di serie", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[4].Cells[0], "Data taratura", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[5].Cells[0], "Prossima taratura", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          // The embedded "\n" splits this label over two lines inside the cell.
                          // The same is done in the next row.
                          SetCellProperties(tab.Rows[6].Cells[0], "Range di misura\nIrradianza Spettrale", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[7].Cells[0], "Range di misura\nRadianza Spettrale", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[8].Cells[0], "Tolleranza strumento", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);
                          SetCellProperties(tab.Rows[9].Cells[0], "Angolo α", 9, "", GlobalConstants.LightGrey217, true, margins, "left", false);

                          // The description is the only value cell given true for the flag that
                          // all label cells use. All other value cells pass false.
                          SetCellProperties(tab.Rows[0].Cells[1], device.Description, 9, "", "", true, margins, "left", false);
                          SetCellProperties(tab.Rows[1].Cells[1], device.Manufacturer, 9, "", "", false, margins, "left", false);
                          SetCellProperties(tab.Rows[2].Cells[1], device.Model, 9, "", "", false, margins, "left", false);
                          SetCellProperties(tab.Rows[3].Cells[1], device.SerialNumber, 9, "", "", false, margins, "left", false);
                          // Both calibration dates are written as day/month/year with slashes. For
                          // example, a date of 5 March in year 2024 becomes "05/03/2024".
                          SetCellProperties(tab.Rows[4].Cells[1], device.DateOfCalibration.ToString("dd/MM/yyyy"), 9, "", "", false, margins, "left", false);
                          SetCellProperties(tab.Rows[5].Cells[1], device.DateOfNextCalibration.ToString("dd/MM/yyyy"), 9, "", "", false, margins, "left", false);
                          SetCellProperties(tab.Rows[6].Cells[1], device.MeasureRangeFirst, 9, "", "", false, margins, "left", false);
                          SetCellProperties(tab.Rows[7].Cells[1], device.MeasureRangeSecond, 9, "", "", false, margins, "left", false);
                          // Rows 8 and 9 are filled from ToleranceFirst and ToleranceSecond, and
                          // the labels in column 0 follow the order set above.
                          SetCellProperties(tab.Rows[8].Cells[1], device.ToleranceFirst, 9, "", "", false, margins, "left", false);
                          SetCellProperties(tab.Rows[9].Cells[1], device.ToleranceSecond, 9, "", "", false, margins, "left", false);

                          // This overrides the Alignment.both set when the table was created. The
                          // table is inserted centred.
                          tab.Alignment = Novacode.Alignment.center;

                          // The table goes before the anchor paragraph and is fitted to the window
                          // width. The empty paragraph inserted next keeps consecutive device
                          // tables from running into each other.
                          p.InsertTableBeforeSelf(tab).AutoFit = Novacode.AutoFit.Window;
                          p.InsertParagraphBeforeSelf(string.Empty);

                          // Numbered markers are removed inside the loop, before the bare
                          // "DevicesTable" text is removed at the end. If the bare marker were
                          // removed first, a numbered marker such as "DevicesTable2" would leave a
                          // stray "2" behind.
                          doc.ReplaceText("DevicesTable"+i, "", false, RegexOptions.None);
                          i++;
                    }  
                    
                }

                
            }

            // After all tables are placed, the remaining "DevicesTable" markers are erased.
            // "ToleranceTable" becomes a line break instead of being deleted, so the space it
            // marked stays in the layout.
            doc.ReplaceText("DevicesTable", "", false, RegexOptions.None);
            doc.ReplaceText("ToleranceTable", "\n", false, RegexOptions.None);

        }

        /// <summary>
        /// Applies the saved preferences to the template. It replaces five header and five footer
        /// placeholders, inserts the logo picture in the first-page header, the odd and even
        /// headers and the body, then removes the logo markers. The logo markers must be removed
        /// only after all four scans, because each scan finds its anchors by that marker text. The
        /// preferences come from a new PreferencesViewModel built with a null argument.
        /// </summary>
        private void InsertPreference(DocX doc)
        {
            PreferencesViewModel preferenceManager = new PreferencesViewModel(null);

            //Header first page
            if (String.IsNullOrEmpty(preferenceManager.Header))
            {
                // With no header text the placeholder is replaced by an empty string, so the
                // marker word never shows in the output. Each of the five header placeholders,
                // "Headerfirst" to "Headerfifth", gets the same single Header value.
                doc.ReplaceText("Headerfirst", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Headerfirst", (preferenceManager.Header), false, RegexOptions.None);

            }
            //End header first page

            //Header second page
            if (String.IsNullOrEmpty(preferenceManager.Header))
            {
                doc.ReplaceText("Headersecond", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Headersecond", (preferenceManager.Header), false, RegexOptions.None);

            }
            //End header second page

            //Header third page
            if (String.IsNullOrEmpty(preferenceManager.Header))
            {
                doc.ReplaceText("Headerthird", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Headerthird", (preferenceManager.Header), false, RegexOptions.None);

            }
            //End header third page

            //Header fourth page
            if (String.IsNullOrEmpty(preferenceManager.Header))
            {
                doc.ReplaceText("Headerfourth", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Headerfourth", (preferenceManager.Header), false, RegexOptions.None);

            }
            //End header fourth page

            //Header fifth page
            if (String.IsNullOrEmpty(preferenceManager.Header))
            {
                doc.ReplaceText("Headerfifth", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Headerfifth", (preferenceManager.Header), false, RegexOptions.None);

            }
            //End header fifth page




            //Footer first page
            if (String.IsNullOrEmpty(preferenceManager.Footer))
            {
                // The footer placeholders follow the same rule as the headers: "Footerfirst" to
                // "Footerfifth" all receive the one Footer preference, or an empty string when it
                // is null or empty.
                doc.ReplaceText("Footerfirst", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Footerfirst", (preferenceManager.Footer), false, RegexOptions.None);

            }
            //End footer first page

            //Footer second page
            if (String.IsNullOrEmpty(preferenceManager.Footer))
            {
                doc.ReplaceText("Footersecond", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Footersecond", (preferenceManager.Footer), false, RegexOptions.None);

            }
            //End footer second page

            //Footer third page
            if (String.IsNullOrEmpty(preferenceManager.Footer))
            {
                doc.ReplaceText("Footerthird", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Footerthird", (preferenceManager.Footer), false, RegexOptions.None);

            }
            //End footer third page

            //Footer fourth page
            if (String.IsNullOrEmpty(preferenceManager.Footer))
            {
                doc.ReplaceText("Footerfourth", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Footerfourth", (preferenceManager.Footer), false, RegexOptions.None);

            }
            //End footer fourth page

            //Footer fifth page
            if (String.IsNullOrEmpty(preferenceManager.Footer))
            {
                doc.ReplaceText("Footerfifth", "", false, RegexOptions.None);

            }
            else
            {
                doc.ReplaceText("Footerfifth", (preferenceManager.Footer), false, RegexOptions.None);

            }
            //End footer fifth page



            //Logo
            try
            {
                // If the template has no first-page header, reading Paragraphs on the null header
                // throws a NullReferenceException. The catch below swallows it, so this whole scan
                // is skipped and the method carries on.
                foreach (Paragraph p in doc.Headers.first.Paragraphs)
                {

                    // Because the placeholders are tested in an else-if chain, a paragraph holding
                    // more than one logo marker gets only one picture, for the first marker
                    // matched in the order first to fifth.
                    if (p.Text.Contains("Logoimagefirst"))
                    {
                        String LogoStr;
                        // An empty preference, or one equal to the built-in pack URI, falls back
                        // to PelnoDor.png in the application base directory. For example, a base
                        // directory of "C:\App\" gives "C:\App\/PelnoDor.png". Any other value is
                        // used as the picture path as it stands.
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                     
                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        // Whatever PicFromFile2 throws is replaced by one general exception with a
                        // user-facing message, and the original exception is not kept. Because the
                        // replacement is not a NullReferenceException, the outer catch does not
                        // swallow it, and it leaves the method.
                        try
                        {
                            image = PicFromFile2(LogoStr, doc); 
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        // AppendPicture adds the image at the end of the paragraph that holds the
                        // marker. The marker text stays in place until the ReplaceText calls after
                        // all scans.
                        p.AppendPicture(image);
                    }
                    else
                    if (p.Text.Contains("Logoimagesecond"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                        
                    }
                    else
                        if (p.Text.Contains("Logoimagethird"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                        
                    }
                    else
                        if (p.Text.Contains("Logoimagefourth"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                       
                    }
                    else
                        if (p.Text.Contains("Logoimagefifth"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                      
                    }
                }
            }
            catch( NullReferenceException )
            {
                   
            }
            //End Header First

            //SECOND PAGE
            //Header Second
            try
            {
                // This is the second scan, over the odd-page header. It uses the same five-marker
                // chain and the same fallback rule as the first-page header. A missing odd header
                // is handled the same way, through a NullReferenceException swallowed below.
                foreach (Paragraph p in doc.Headers.odd.Paragraphs)
                {

                   
                    if (p.Text.Contains("Logoimagefirst"))
                    {
                        String LogoStr;
                        // The logo path is worked out again in every branch by the same rule:
                        // empty or the pack URI value goes to base directory plus "/PelnoDor.png",
                        // and anything else is taken as is.
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        // Each header paragraph with a marker gets its own picture from a new
                        // PicFromFile2 call, so one header section can receive up to one logo per
                        // paragraph.
                        p.AppendPicture(image);
                       
                    }
                    else
                    if (p.Text.Contains("Logoimagesecond"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                       
                    }
                    else
                        if (p.Text.Contains("Logoimagethird"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        
                        p.AppendPicture(image);
                    }
                    else
                        if (p.Text.Contains("Logoimagefourth"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                        
                    }
                    else
                        if (p.Text.Contains("Logoimagefifth"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                       
                    }
                    
                }
            }
            catch (NullReferenceException)
            {

            }
            //End Header second page


            //THIRD
            //Header Third
            try
            {
                // This is the third scan, over the even-page header, with the same markers,
                // fallback rule and swallowed NullReferenceException as the two scans above.
                foreach (Paragraph p in doc.Headers.even.Paragraphs)
                {
                   
                    if (p.Text.Contains("Logoimagefirst"))
                    {
                        String LogoStr;
                        // The same fallback applies here: an empty setting or the pack URI sends
                        // the picture load to PelnoDor.png under the application base directory.
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                       
                    }
                    else
                    if (p.Text.Contains("Logoimagesecond"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                       
                    }
                    else
                        if (p.Text.Contains("Logoimagethird"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                      
                    }
                    else
                        if (p.Text.Contains("Logoimagefourth"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                       
                    }
                    else
                        if (p.Text.Contains("Logoimagefifth"))
                    {
                        String LogoStr;
                        if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                            LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                        else LogoStr = preferenceManager.LogoImageStr;
                        Picture image;
                        try
                        {
                            image = PicFromFile2(LogoStr, doc);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        p.AppendPicture(image);
                      
                    }
                    
                }
            }
            catch (NullReferenceException)
            {

            }
            //End Header Third page

            foreach (Paragraph p in doc.Paragraphs)
            {
              
                if (p.Text.Contains("Logoimagefirst"))
                {
                    String LogoStr;
                    // Same path rule as the header scans: empty or pack URI becomes base directory
                    // plus "/PelnoDor.png".
                    if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                        LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                    else LogoStr = preferenceManager.LogoImageStr;
                    Picture image;
                    try
                    {
                        // As in the headers, a loading failure is turned into the general logo
                        // message and the original error is discarded.
                        image = PicFromFile2(LogoStr, doc);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }
                    // The picture goes at the end of the body paragraph that contains the marker.
                    // The marker word itself is removed after the loop.
                    p.AppendPicture(image);

                   
                }
                else
                    if (p.Text.Contains("Logoimagesecond"))
                {
                    String LogoStr;
                    if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                        LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                    else LogoStr = preferenceManager.LogoImageStr;
                    Picture image;
                    try
                    {
                        image = PicFromFile2(LogoStr, doc);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }
                    p.AppendPicture(image);

                    

                }
                else
                        if (p.Text.Contains("Logoimagethird"))
                {
                    String LogoStr;
                    if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                        LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                    else LogoStr = preferenceManager.LogoImageStr;
                    Picture image;
                    try
                    {
                        image = PicFromFile2(LogoStr, doc);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }
                    p.AppendPicture(image);
                }
                else
                        if (p.Text.Contains("Logoimagefourth"))
                {
                    String LogoStr;
                    if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                        LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                    else LogoStr = preferenceManager.LogoImageStr;
                    Picture image;
                    try
                    {
                        image = PicFromFile2(LogoStr, doc);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }
                    p.AppendPicture(image);
                }
                else
                        if (p.Text.Contains("Logoimagefifth"))
                {
                    String LogoStr;
                    if (String.IsNullOrEmpty(preferenceManager.LogoImageStr) || preferenceManager.LogoImageStr == "pack://application:,,,/logo.png")
                        LogoStr = AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";

                    else LogoStr = preferenceManager.LogoImageStr;
                    Picture image;
                    try
                    {
                        image = PicFromFile2(LogoStr, doc);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }
                    p.AppendPicture(image);
                }
               


            }

            // These five calls run after every scan has placed its pictures, so they only strip
            // the marker words and leave the appended pictures in place.
            doc.ReplaceText("Logoimagefirst", "", false, RegexOptions.None);
            doc.ReplaceText("Logoimagesecond", "", false, RegexOptions.None);
            doc.ReplaceText("Logoimagethird", "", false, RegexOptions.None);
            doc.ReplaceText("Logoimagefourth", "", false, RegexOptions.None);
            doc.ReplaceText("Logoimagefifth", "", false, RegexOptions.None);

            //End logo

            //Roa Use distance
            if (preferenceManager.RoaUseDistance)
            {
                // The flag is only ever set to true here. When RoaUseDistance is false,
                // useDistance keeps whatever value it already had.
                useDistance = true;
            }
        }

        /// <summary>
        /// Loads the image at _planimetryImagePath through PicFromFile2 with an extra argument of
        /// 20 and turns it by 90 degrees. It then places it, centred, in a new paragraph inserted
        /// into the document.
        /// </summary>
        private void InsertPlanimetry(DocX document)
        {
            Picture image;

            try
            {
                image = PicFromFile2(_planimetryImagePath, document, 20);
                // Rotation is set on the picture before it is appended, so the paragraph receives
                // the already rotated image.
                image.Rotation = 90;
            }
            catch (Exception)
            {
                // Any failure in loading or rotating is reported with one generic message, and the
                // cause is dropped. Nothing is inserted in that case.
                throw new Exception("Si è verificato un problema con l'inserimento della planimetria.");
            }
            // The new paragraph is created only after the picture has loaded, so a failed load
            // leaves no empty paragraph behind.
            Paragraph p1 = document.InsertParagraph();
            p1.AppendPicture(image);
            p1.Alignment = Novacode.Alignment.center;


        }

		/// <summary>
		/// Converts a source word document (*.doc, *.docx) to a target word document
		/// </summary>
		/// <param name="input">Source *.doc,*.docx file</param>
		/// <param name="output">Target *.doc,*.docx file</param>
		/// <param name="format">WdSaveFormat Enum that specifies the target format</param>
		public static void Convert(string input, string output, Microsoft.Office.Interop.Word.WdSaveFormat format)
		{
			// Starts a separate Word application through COM automation. Word must be installed on
			// the machine for this constructor to succeed.
			Microsoft.Office.Interop.Word._Application oWord = new Microsoft.Office.Interop.Word.Application();
			oWord.Visible = false;
			// The Word interop methods take their arguments by ref as objects. Type.Missing in any
			// position asks Word to use its default for that parameter.
			object missing = Type.Missing;
			// This value is passed in the Visible position of Documents.Open, while the
			// application window itself was hidden on the line above.
			object isVisible = true;
			object readOnly = false;
			object inputFile = input;
			object outputFile = output;
			object oFormat = format;

			try
			{
				// The input is opened with readOnly false. All other options except Visible are
				// left to Word's defaults.
				Microsoft.Office.Interop.Word._Document wordDoc = oWord.Documents.Open(ref inputFile, ref missing, ref readOnly, ref missing, ref missing, ref missing,
						ref missing, ref missing, ref missing, ref missing, ref missing, ref isVisible, ref missing, ref missing, ref missing, ref missing);
				wordDoc.Activate();
				// SaveAs writes the opened document to outputFile in the WdSaveFormat passed by
				// the caller. The input file is not changed by this call.
				wordDoc.SaveAs(ref outputFile, ref oFormat, ref missing, ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
			}
			finally
			{
				// Word nascosto si chiude anche quando l'apertura o il salvataggio falliscono
				object doNotSaveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
				// Quitting with wdDoNotSaveChanges stops Word from asking about unsaved changes.
				// The converted copy has already been written by SaveAs when that call succeeded.
				oWord.Quit(ref doNotSaveChanges, ref missing, ref missing);
			}
		}

        /// <summary>
        /// Returns true when the file cannot be opened for read and write with no sharing. Because
        /// the stream is closed straight away, the answer holds only for the moment of the check. A
        /// file freed or locked right afterwards is not reflected.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None asks for exclusive access, so any other open handle on the file
                // makes Open throw an IOException, and the method returns true. A missing file
                // throws FileNotFoundException, which is a kind of IOException. Errors such as
                // UnauthorizedAccessException are not IOException and leave the method as
                // exceptions.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // Closing in finally releases the exclusive handle on both the success path and
                // the error path, so the check itself leaves no lock behind.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Fills jobDescriptionList with the job descriptions of one company. It appends without
        /// clearing, so earlier entries stay in the list.
        /// </summary>
        private void RetrieveJobDescriptionAssociatedWithSpecifiedCompany(int companySelectedID)
        {
            JobDescriptionHandler jdHandler = new JobDescriptionHandler();

            // Only the ID is set on this model. GetJobDescriptions gets no other company data from
            // this method.
            CompanyDBModel cmp = new CompanyDBModel() { ID = companySelectedID };

            // ForEach is a List method, so GetJobDescriptions returns a list here. Each database
            // model is wrapped in a new JobDescription and appended in the order the handler
            // returned them.
            jdHandler.GetJobDescriptions(cmp).ForEach(jobDescriptionDBModel =>
            {
                jobDescriptionList.Add(new JobDescription(jobDescriptionDBModel));
            });

        }
    }

    /// <summary>
    /// A plain holder of four string properties for one point: a description, an irradiance, a
    /// radiance and an applied curve. It has no logic or validation, and each value may be null.
    /// </summary>
    public class PointFields
    {
            public string PointDescription { get; set; }
            public string Irradiance { get; set; }
            public string Radiance { get; set; }
            public string AppliedCurve { get; set; }

    }
}
