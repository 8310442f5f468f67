/*
 * Checks that security added to a document takes effect only once the document is saved, and that
 * opening, reading and removing that security need the right passwords. Each test builds a source
 * PDF with TestPdf in its own temporary folder and edits it through a Document tied to the
 * PdfXpress engine. It then saves the document and opens the saved file again to check the result.
 * The constructor initializes the engine, and Dispose releases it before deleting the folder and
 * everything written to it.
 */
using System;
using System.IO;
using Drarivan.PdfXpressSdk;
using Xunit;

namespace Drarivan.Tests.Part001
{
    public class SecurityTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh folder name and
        /// its own engine.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "sec-" + Guid.NewGuid().ToString("N"));
        readonly PdfXpress pdfx = new PdfXpress();

        public SecurityTests()
        {
            Directory.CreateDirectory(folder);
            pdfx.Initialize();
        }

        public void Dispose()
        {
            pdfx.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AddedSecurityEncryptsTheNextSaveAndRemovedSecurityNot()
        {
            string encrypted = Path.Combine(folder, "encrypted.pdf"), plain = Path.Combine(folder, "plain.pdf");
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "source.pdf", TestPdf.Box(0, 0, 10, 10))))
            {
                // A document without security reports null from GetSecurity.
                Assert.Null(doc.GetSecurity(""));
                doc.AddSecurity(new Security
                {
                    OwnerPassword = "owner",
                    UserPassword = "user",
                    EncryptMethod = EncryptMethod.AES_128Bit_Acrobat7AndLater,
                    Print = PermissionStatus.NotAllowed,
                });
                doc.Save(new SaveOptions { Filename = encrypted });
            }

            // Opening the file needs the user password: both a missing password and a wrong one
            // throw.
            Assert.Throws<InvalidPasswordException>(() => new Document(pdfx, encrypted));
            Assert.Throws<InvalidPasswordException>(() => new Document(pdfx, encrypted, "wrong"));
            using (var doc = new Document(pdfx, encrypted, "user"))
            {
                Assert.Equal(1, doc.PageCount);
                // The user password opens the pages, but reading the security settings takes the
                // owner password.
                Assert.Throws<InvalidOwnerPasswordException>(() => doc.GetSecurity("bad"));
                Security security = doc.GetSecurity("owner");
                Assert.True(security.IsEditable);
                Assert.Equal(EncryptMethod.AES_128Bit_Acrobat7AndLater, security.EncryptMethod);
                Assert.Equal(PermissionStatus.NotAllowed, security.Print);
                // Content copying was never set, so it reads back as Allowed; only Print was
                // restricted.
                Assert.Equal(PermissionStatus.Allowed, security.ContentCopying);
                // Removing security and then saving writes an unencrypted file, which the last
                // block opens with no password.
                doc.RemoveSecurity();
                doc.Save(new SaveOptions { Filename = plain });
            }
            using (var doc = new Document(pdfx, plain))
                Assert.Null(doc.GetSecurity(""));
        }

        [Fact]
        public void Rc40BitSecurityHasNoBitsForTheNewerPermissions()
        {
            string refused = Path.Combine(folder, "refused.pdf"), encrypted = Path.Combine(folder, "rc4.pdf");
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "source.pdf", "0 g")))
            {
                // A rejected call leaves the document without security.
                var security = new Security { OwnerPassword = "o", EncryptMethod = EncryptMethod.RC4_40Bit_Acrobat3AndLater };
                // RC4 40-bit is refused while the newer permissions keep their default values;
                // they must first be set to NotApplicable, as below.
                Assert.Throws<PdfXpressException>(() => doc.AddSecurity(security));
                doc.Save(new SaveOptions { Filename = refused });

                security.HighResolutionPrinting = security.ContentCopyingForAccessibility = PermissionStatus.NotApplicable;
                security.DocumentAssembly = security.SigningAndFillingOfFormFields = PermissionStatus.NotApplicable;
                // Commenting can still be restricted under RC4 40-bit, so NotAllowed is accepted.
                security.Commenting = PermissionStatus.NotAllowed;
                doc.AddSecurity(security);
                doc.Save(new SaveOptions { Filename = encrypted });
            }
            using (var doc = new Document(pdfx, refused))
                Assert.Null(doc.GetSecurity(""));
            // Only an owner password was set, so the file opens without any password, while
            // GetSecurity still takes the owner password.
            using (var doc = new Document(pdfx, encrypted))
            {
                Security security = doc.GetSecurity("o");
                Assert.Equal(EncryptMethod.RC4_40Bit_Acrobat3AndLater, security.EncryptMethod);
                Assert.Equal(PermissionStatus.NotApplicable, security.HighResolutionPrinting);
                Assert.Equal(PermissionStatus.NotAllowed, security.Commenting);
                // Print was left unset and reads back as Allowed.
                Assert.Equal(PermissionStatus.Allowed, security.Print);
            }
        }
    }
}
