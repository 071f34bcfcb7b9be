/*
 * Fills placeholders in a DocX document loaded through the Novacode library, adds a floor-plan
 * image, and offers helpers for Word-based format conversion, file-lock probing and loading job
 * descriptions for a company. InsertPreference reads the current preferences from a new
 * PreferencesViewModel and replaces the header and footer text placeholders. It then appends a
 * logo picture to each paragraph carrying a logo placeholder in the first-page, odd and even
 * headers and in the body, erases the logo placeholders, and copies three boolean preferences into
 * fields of the partial class. The logo lookup has to run before the placeholder erasure, because
 * paragraphs are found by the placeholder text itself. InsertPlanimetry appends the image at
 * _planimetryImagePath as a new centered paragraph, Convert drives a hidden Word instance to
 * re-save a file in a chosen format, IsFileLocked tests for exclusive access, and the last method
 * appends records to jobDescriptionList.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Novacode;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using PelnoDor.ViewModels;

namespace PelnoDor.Models
{
    partial class CEMDocXGenerator
    {


        /// <summary>
        /// Changes doc in place and returns nothing. A logo loading failure leaves the method as an
        /// Exception with an Italian user message, while a missing first-page, odd or even header
        /// is tolerated. The steps run in a fixed order: text placeholders, then logo pictures,
        /// then logo marker erasure, then the CEM flags.
        /// </summary>
        private void InsertPreference(DocX doc)
        {
            // Preferences are read from a freshly constructed view model on every call, so the
            // values in force when the document is generated are the ones used; the constructor
            // arguments are passed as they stand.
            PreferencesViewModel preferencesModel = new PreferencesViewModel(null, false);

            // A null or empty Header maps to string.Empty, so the placeholder disappears instead
            // of staying in the output. For example, Header "Studio X" turns every "Headerfirst"
            // occurrence into "Studio X", while a null Header turns it into "".
            if (string.IsNullOrEmpty(preferencesModel.Header))
            {
                doc.ReplaceText("Headerfirst", string.Empty);
            }
            else
            {
                doc.ReplaceText("Headerfirst", preferencesModel.Header);
            }

            // The condition here and in the next three blocks tests Header again, so all five
            // header markers receive identical text.
            if (string.IsNullOrEmpty(preferencesModel.Header))
            {
                doc.ReplaceText("Headersecond", string.Empty);
            }
            else
            {
                doc.ReplaceText("Headersecond", preferencesModel.Header);
            }

            if (string.IsNullOrEmpty(preferencesModel.Header))
            {
                doc.ReplaceText("Headerthird", string.Empty);
            }
            else
            {
                doc.ReplaceText("Headerthird", preferencesModel.Header);
            }

            if (string.IsNullOrEmpty(preferencesModel.Header))
            {
                doc.ReplaceText("Headerfourth", string.Empty);
            }
            else
            {
                doc.ReplaceText("Headerfourth", preferencesModel.Header);
            }

            if (string.IsNullOrEmpty(preferencesModel.Header))
            {
                doc.ReplaceText("Headerfifth", string.Empty);
            }
            else
            {
                doc.ReplaceText("Headerfifth", preferencesModel.Header);
            }

            // Footer placeholders follow the same pattern with the Footer value: five markers
            // share one text, and an empty or null Footer erases them. For example, with Footer
            // null, "Footerthird" becomes "".
            if (string.IsNullOrEmpty(preferencesModel.Footer))
            {
                doc.ReplaceText("Footerfirst", string.Empty);
            }
            else
            {
                doc.ReplaceText("Footerfirst", preferencesModel.Footer);
            }

            if (string.IsNullOrEmpty(preferencesModel.Footer))
            {
                doc.ReplaceText("Footersecond", string.Empty);
            }
            else
            {
                doc.ReplaceText("Footersecond", preferencesModel.Footer);
            }

            if (string.IsNullOrEmpty(preferencesModel.Footer))
            {
                doc.ReplaceText("Footerthird", string.Empty);
            }
            else
            {
                doc.ReplaceText("Footerthird", preferencesModel.Footer);
            }

            if (string.IsNullOrEmpty(preferencesModel.Footer))
            {
                doc.ReplaceText("Footerfourth", string.Empty);
            }
            else
            {
                doc.ReplaceText("Footerfourth", preferencesModel.Footer);
            }

            if (string.IsNullOrEmpty(preferencesModel.Footer))
            {
                doc.ReplaceText("Footerfifth", string.Empty);
            }
            else
            {
                doc.ReplaceText("Footerfifth", preferencesModel.Footer);
            }

            // Each header section is scanned in its own try block. If the document has no
            // first-page header, doc.Headers.first is null and reading Paragraphs throws
            // NullReferenceException. That exception is swallowed here, so the odd and even
            // headers and the body are still processed. A NullReferenceException raised later
            // inside this loop also ends this section's scan silently.
            try
            {
                foreach (var para in doc.Headers.first.Paragraphs)
                {
                    // Because of the else-if chain, a paragraph holding several logo markers gets
                    // only one picture, chosen by the first marker matched in the order first to
                    // fifth. Every branch builds the same picture from the same path, so the
                    // marker name only decides whether a logo is added.
                    if (para.Text.Contains("Logoimagefirst"))
                    {

                        string selectedLogoPath;
                        // A null or empty value, or the default pack URI pointing at the built-in
                        // application resource, counts as no custom logo. In that case the path
                        // falls back to PelnoDor.png under the application base directory; with
                        // BaseDirectory "C:\App\" it becomes "C:\App\/PelnoDor.png". Any other
                        // value is used as a file path as it is.
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            // The picture is rebuilt for every matching paragraph, so a header
                            // with the marker in three paragraphs loads the file three times. The
                            // numeric argument is passed through to PicFromFile2 unchanged.
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            // Whatever PicFromFile2 throws is replaced by a plain Exception whose
                            // message asks the user to recheck the logo file in the preferences
                            // menu; the original exception is not attached. Because it is not a
                            // NullReferenceException, the surrounding catch does not absorb it,
                            // and it propagates out of InsertPreference.
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        // The picture goes after the paragraph's existing text. The marker text
                        // stays beside it until the ReplaceText calls near the end of this method
                        // remove it.
                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagesecond"))
                    {

                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagethird"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }
                        

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagefourth"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagefifth"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                }
            }
            catch (NullReferenceException)
            {

            }

            // Odd-page headers get the same scan, marker order and path fallback as the first-page
            // header. They are again guarded, so a missing odd header is skipped.
            try
            {
                foreach (var para in doc.Headers.odd.Paragraphs)
                {
                    if (para.Text.Contains("Logoimagefirst"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagesecond"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagethird"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagefourth"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagefifth"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                }
            }
            catch (NullReferenceException)
            {

            }

            // Even-page headers are the last header section handled, with the same null guard. A
            // document without an even header skips this block.
            try
            {
                foreach (var para in doc.Headers.even.Paragraphs)
                {
                    if (para.Text.Contains("Logoimagefirst"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagesecond"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagethird"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagefourth"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                    else if (para.Text.Contains("Logoimagefifth"))
                    {
                        string selectedLogoPath;
                        if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                        {
                            selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                        }
                        else
                        {
                            selectedLogoPath = preferencesModel.LogoImageStr;
                        }

                        Novacode.Picture pic;
                        try
                        {
                            pic = PicFromFile2(selectedLogoPath, doc, 2);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                        }

                        para.AppendPicture(pic);
                    }
                }
            }
            catch (NullReferenceException)
            {

            }

            // The body scan has no NullReferenceException guard. Unlike in the headers, any
            // exception here, including the wrapped logo error, propagates to the caller.
            foreach (var para in doc.Paragraphs)
            {
                if (para.Text.Contains("Logoimagefirst"))
                {
                    string selectedLogoPath;
                    if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                    {
                        selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                    }
                    else
                    {
                        selectedLogoPath = preferencesModel.LogoImageStr;
                    }

                    Novacode.Picture pic;
                    try
                    {
                        pic = PicFromFile2(selectedLogoPath, doc, 2);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }
                    
                    para.AppendPicture(pic);
                }
                else if (para.Text.Contains("Logoimagesecond"))
                {
                    string selectedLogoPath;
                    if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                    {
                        selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                    }
                    else
                    {
                        selectedLogoPath = preferencesModel.LogoImageStr;
                    }

                    Novacode.Picture pic;
                    try
                    {
                        pic = PicFromFile2(selectedLogoPath, doc, 2);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }

                    para.AppendPicture(pic);
                }
                else if (para.Text.Contains("Logoimagethird"))
                {
                    string selectedLogoPath;
                    if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                    {
                        selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                    }
                    else
                    {
                        selectedLogoPath = preferencesModel.LogoImageStr;
                    }

                    Novacode.Picture pic;
                    try
                    {
                        pic = PicFromFile2(selectedLogoPath, doc, 2);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }

                    para.AppendPicture(pic);
                }
                else if (para.Text.Contains("Logoimagefourth"))
                {
                    string selectedLogoPath;
                    if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                    {
                        selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                    }
                    else
                    {
                        selectedLogoPath = preferencesModel.LogoImageStr;
                    }

                    Novacode.Picture pic;
                    try
                    {
                        pic = PicFromFile2(selectedLogoPath, doc, 2);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }

                    para.AppendPicture(pic);
                }
                else if (para.Text.Contains("Logoimagefifth"))
                {
                    string selectedLogoPath;
                    if (string.IsNullOrEmpty(preferencesModel.LogoImageStr) || preferencesModel.LogoImageStr == "pack://application:,,,/logo.png")
                    {
                        selectedLogoPath = System.AppDomain.CurrentDomain.BaseDirectory + "/PelnoDor.png";
                    }
                    else
                    {
                        selectedLogoPath = preferencesModel.LogoImageStr;
                    }

                    Novacode.Picture pic;
                    try
                    {
                        pic = PicFromFile2(selectedLogoPath, doc, 2);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Si è verificato un problema con l'inserimento del logo a livello del documento; controllare dal menu impostazioni-preferenze di aver selezionato il file aggiornato associato al logo.");
                    }

                    para.AppendPicture(pic);
                }
            }

            // Markers are erased only after all four scans, because the scans locate target
            // paragraphs by this very text. Removing them earlier would leave nothing to match,
            // and no logo would be added anywhere.
            doc.ReplaceText("Logoimagefirst", string.Empty);
            doc.ReplaceText("Logoimagesecond", string.Empty);
            doc.ReplaceText("Logoimagethird", string.Empty);
            doc.ReplaceText("Logoimagefourth", string.Empty);
            doc.ReplaceText("Logoimagefifth", string.Empty);

            // The three CEM preferences are only switched on here. A false preference leaves the
            // matching field as it was, so a value set earlier on this generator stays set. When
            // this option is on, implicitPercentage becomes the literal ">100%".
            if(preferencesModel.CemImplicitPercentage == true)
            {
                implicitPercentage = ">100%";
            }

            // useDistance follows the same one-way rule: it is set to true when the preference is
            // true and left unchanged otherwise.
            if(preferencesModel.CemUseDistance == true)
            {
                useDistance = true;
            }

            if(preferencesModel.CemWarningThresholdHighlight == true)
            {
                warningThresholdHighlight = true;
            }
        }

        /// <summary>
        /// Appends the planimetry image at the end of the document as its own centered paragraph.
        /// It reads _planimetryImagePath, which must hold a usable image path before the call.
        /// </summary>
        private void InsertPlanimetry(DocX document)
        {
            Novacode.Picture img;
            try
            {
                // Loading and rotating share one try block. A bad path, an unreadable image or a
                // failure setting Rotation all surface as the same Italian planimetry error, and
                // in that case no paragraph is inserted.
                img = PicFromFile2(_planimetryImagePath, document, 20);
                img.Rotation = 90;
            }
            catch (Exception)
            {
                throw new Exception("Si è verificato un problema con l'inserimento della planimetria.");
            }

            // InsertParagraph with no arguments adds an empty paragraph to the document. The
            // picture is appended into it, so the image sits alone in that paragraph.
            var paragraph = document.InsertParagraph();
            paragraph.AppendPicture(img);
            // Alignment is set on the paragraph after the picture is appended, so the centering
            // applies to the line holding the image.
            paragraph.Alignment = Alignment.center;
        }
        /// <summary>
        /// Static and independent of any generator state. Each call starts a new Word application,
        /// opens input, saves it to output in the requested WdSaveFormat, and quits Word whatever
        /// happens. Failures from Open or SaveAs reach the caller after Word has been closed.
        /// </summary>
        public static void Convert(string input, string output, Microsoft.Office.Interop.Word.WdSaveFormat format)
        {
            Microsoft.Office.Interop.Word._Application oWord;
            Microsoft.Office.Interop.Word._Document oDoc;
            // The application object is created before the try block, so if starting Word fails
            // there is nothing to quit and the exception propagates directly. Visible false keeps
            // the Word window hidden while the file is opened and saved.
            oWord = new Microsoft.Office.Interop.Word.Application();
            oWord.Visible = false;

            // Missing.Value is passed for every optional parameter that should keep Word's
            // default.
            object oMissing = System.Reflection.Missing.Value;
            // isVisible goes to the Visible parameter of Open (the twelfth argument) and readOnly
            // to its ReadOnly parameter (the third). The values are held in object locals because
            // the interop signature takes them by ref.
            object isVisible = true;
            object readOnly = false;
            object oInput = input;
            object oOutput = output;
            object oFormat = format;

            try
            {
                // If Open throws, oDoc is never assigned, SaveAs is not reached, and the finally
                // block still quits Word.
                oDoc = oWord.Documents.Open(ref oInput,
                    ref oMissing, ref readOnly, ref oMissing, ref oMissing,
                    ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                    ref oMissing, ref oMissing, ref isVisible, ref oMissing,
                    ref oMissing, ref oMissing, ref oMissing);

                // Activate makes the opened document the active one in the hidden Word instance
                // before it is saved.
                oDoc.Activate();
                // Writes output in format oFormat. For example, passing wdFormatPDF with a .docx
                // input writes a PDF at the output path.
                oDoc.SaveAs(ref oOutput, ref oFormat, ref oMissing, ref oMissing,
                    ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                    ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                    ref oMissing, ref oMissing, ref oMissing, ref oMissing);
            }
            finally
            {
                // Word nascosto si chiude anche quando l'apertura o il salvataggio falliscono
                object saveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                // Quitting with wdDoNotSaveChanges discards any change pending on the opened input
                // document. Only the SaveAs output is written by this method.
                oWord.Quit(ref saveChanges, ref oMissing, ref oMissing);
            }
        }
        /// <summary>
        /// Probes whether the file is free by trying to open it for reading and writing with
        /// FileShare.None; it returns true when that open fails with an IOException. The method is
        /// protected and virtual, so a derived class can replace the probe.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None makes the open fail while any other handle is open on the file,
                // even a read-only one. FileMode.Open never creates the file, so a missing file
                // raises FileNotFoundException, which derives from IOException and also yields
                // true. UnauthorizedAccessException is not an IOException, so it propagates to the
                // caller.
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
                // Closing the probe stream in finally releases the exclusive handle at once, so
                // the check itself does not keep the file locked for the caller.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Looks up job descriptions for the given company ID, wraps each in a JobDescription
        /// model, and appends it to jobDescriptionList. The list is not cleared first, so calling
        /// this twice for the same company adds the same entries twice.
        /// </summary>
        private void RetrieveJobDescriptionAssociatedWithSpecifiedCompany(int companySelectedID)
        {
            // A new handler is created on every call, so no handler state carries over between
            // calls.
            ViewModels.Handlers.JobDescriptionHandler jobDescriptionHandler = new ViewModels.Handlers.JobDescriptionHandler();
            // Only the ID property of the CompanyDBModel is set before the query. List<T>.ForEach
            // visits the results in their returned order, so they are appended in that order.
            jobDescriptionHandler.GetJobDescriptions(new DAL.DbModels.CompanyDBModel() { ID = companySelectedID }).ForEach(jd => jobDescriptionList.Add(new Models.JobDescription(jd)));    // questo è il comando per associare la ripettiva mansione all'azienda selezionata
        }
    }
}
