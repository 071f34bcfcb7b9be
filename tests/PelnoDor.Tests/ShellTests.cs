/*
 * Tests for the shell view model and its neighbours, run against a freshly created database and
 * with no saved device file. They check that the ROA and CEM modules stay locked without a licence
 * and that a saved device reads back and raises the calibration warning. They also check that a
 * document opened at start leaves the shell on its main page, that registration refuses a code,
 * and that encryption round-trips. Tests whose code asks for a dialog run under a recording
 * synchronization context, because those requests fail without a view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using PelnoDor.Helpers;
using PelnoDor.Models;
using PelnoDor.ViewModels;
using Xunit;

namespace PelnoDor.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// Machine-wide folder that holds dev.xml; tests here share it, so one test's saved devices
        /// would reach the next if the file were not deleted.
        /// </summary>
        private static readonly string DevFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\";

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test:
        /// database created, folder ensured, device file removed.
        /// </summary>
        public ShellTests()
        {
            Database.Create();
            Directory.CreateDirectory(DevFolder);
            File.Delete(DevFolder + "dev.xml");
        }

        [Fact]
        public void ShellStartsWithRoaAndCemLockedByTheLicence()
        {
            var shell = new AllViewModels();

            Assert.False(shell.MoveToRoa.CanExecute());
            Assert.False(shell.MoveToCem.CanExecute());
            Assert.Contains("Il prodotto non risulta correttamente registrato.", shell.MessagesToDisplay);
            Assert.Same(shell, shell.CurrentPageViewModel);
        }

        [Fact]
        public void DeviceSavedIsReadBackAndNearCalibrationRaisesTheShellWarning()
        {
            var shell = new AllViewModels();
            Assert.DoesNotContain(shell.MessagesToDisplay, m => m.Contains("tarature"));

            var devices = new DevicesViewModel(shell.Modules);
            devices.ROADevDescription = "Spettroradiometro";
            devices.ROADevManufacturer = "Ottica";
            devices.ROADevModel = "SR-1";
            devices.ROADevSerialNumber = "A123";
            // Ten days short of two years ago; the assertions below expect this date to count as
            // expiring and to raise both the shell warning and MessageAlarm.
            devices.ROADevCalibrationDate = DateTime.Today.AddYears(-2).AddDays(10);
            devices.AddDevice.Execute();
            devices.SaveAndExit.Execute();

            Assert.Contains(shell.MessagesToDisplay, m => m.Contains("tarature di alcuni strumenti"));
            // A new view model built without the shell's modules reads from storage, so this
            // proves the device was persisted rather than kept in memory.
            var reread = new DevicesViewModel();
            Device device = Assert.Single(reread.ROADevicesList);
            Assert.Equal("A123", device.SerialNumber);
            // No measure range was set above, so the test expects the "n.d." default on read-back.
            Assert.Equal("n.d.", device.MeasureRangeFirst);
            Assert.True(device.Expiring);
            Assert.True(reread.MessageAlarm);
        }

        // Keeps what the program's async handlers let escape: here the dialogs, which have no view.
        private sealed class EscapeRecorder : SynchronizationContext
        {
            /// <summary>
            /// Filled by Post; a test reads it after OpenFromStart has returned.
            /// </summary>
            public readonly List<Exception> Escaped = new List<Exception>();

            /// <summary>
            /// Runs the callback at once on the calling thread instead of queuing it. Async
            /// continuations therefore finish inside OpenFromStart, and their exceptions are stored
            /// rather than lost or rethrown.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Escaped.Add(e);
                }
            }
        }

        private static EscapeRecorder OpenFromStart(AllViewModels shell, string path)
        {
            // The previous context is restored in finally, so a throwing open cannot leave the
            // recorder installed for later tests.
            SynchronizationContext old = SynchronizationContext.Current;
            var recorder = new EscapeRecorder();
            SynchronizationContext.SetSynchronizationContext(recorder);
            try
            {
                shell.OpenFromStart(path);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
            return recorder;
        }

        [Fact]
        public void DocumentOpenedAtStartStaysClosedBehindTheLicence()
        {
            string path = Path.Combine(Path.GetTempPath(), "pelnodor-start.rsf");
            using (var writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(DocROA)).Serialize(writer, new DocROA { Customer = "Cliente" });
            }
            var shell = new AllViewModels();

            // another program has the document open for reading
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // With the file held open under FileShare.Read, the test expects no page change.
                OpenFromStart(shell, path);
            }

            // The licence keeps the document closed, so the shell remains its own current page.
            Assert.Same(shell, shell.CurrentPageViewModel);
            Assert.True(shell.IsMain);
        }

        [Fact]
        public void FileThatIsNotADocumentOpenedAtStartIsReportedAsAnError()
        {
            string path = Path.Combine(Path.GetTempPath(), "pelnodor-corrupt.rsf");
            File.WriteAllText(path, "non è un documento");
            var shell = new AllViewModels();

            EscapeRecorder recorder = OpenFromStart(shell, path);

            // the error dialog was asked for (it has no view here)
            Assert.StartsWith("Context is not registered", Assert.Single(recorder.Escaped).Message);
            // Even after the failed read, the shell stays on its main view.
            Assert.True(shell.IsMain);
        }

        [Fact]
        public void RegistrationRefusesCustomerCodeAndKey()
        {
            LicenseHandler licence = new AllViewModels().LH;
            var register = new RegisterViewModel(licence);
            register.SecondKey = "ABCD-EFGH";

            // The method reports the code as not accepted.
            Assert.False(licence.CheckIfCodeExistAndIfSoInsertIt("123456789"));
            // the refusal is shown in a dialog, which has no window here
            Assert.IsType<InvalidOperationException>(Record.Exception(() => { register.Validate.Execute(); }));
            // After the refused validation, the entered key is cleared and the view model reports
            // itself invalid.
            Assert.Equal("", register.SecondKey);
            Assert.False(register.IsValid);
        }

        [Fact]
        public void ExportedRegisterTextDecryptsBackToTheSameText()
        {
            string dump = "CREATE TABLE Company (ID INTEGER PRIMARY KEY, Name TEXT);\nINSERT INTO Company VALUES(1,'Acciaierie d''Italia');\n";
            var encryption = new EncryptionHandler();

            string encrypted = encryption.Encrypt(dump);

            // The plain text must not show through in the output.
            Assert.DoesNotContain("Acciaierie", encrypted);
            // A second, separate instance decrypts, so the round trip does not depend on state
            // held by the encrypting instance.
            Assert.Equal(dump, new EncryptionHandler().Decrypt(encrypted));
        }
    }
}
