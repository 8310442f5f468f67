/*
 * Holds a PDF document's security settings: owner and user passwords, encryption method and eight
 * permission statuses. It runs in one of two modes, chosen by whether _workspaceClient is set.
 * Built with the public constructor, it is a detached holder: every property just reads or writes
 * its backing field. Built with the internal constructor, it wraps native document and security
 * handles reached through the workspace agent's Id. In that mode the getters for the encryption
 * method and the permissions query NativeMethods, and the setters push values to the document
 * after checking owner access rights. Native failures are passed to ErrorHandler.HandleErrorInfo,
 * and Dispose releases the security handle.
 */
using System;
using System.Windows.Forms;
using System.Windows;

namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// Implements IDisposable so the native security handle taken by the internal constructor can
    /// be released. A detached instance keeps securityInfoRef at 0, so Dispose makes no native call
    /// for it.
    /// </summary>
    public class Security : IDisposable
    {
        /// <summary>
        /// Reported by IsEditable. The public constructor sets it to true. In the attached mode it
        /// stays false until HasOwnerAccessRights is assigned, which copies its value here.
        /// </summary>
        private bool isEditable;
        /// <summary>
        /// These two handles go into every NativeMethods call along with the agent Id. A
        /// securityInfoRef of 0 means there is no handle to release.
        /// </summary>
        private int docInfoRef;
        private int securityInfoRef;
        /// <summary>
        /// Null marks the detached mode. Each property tests it first to choose between the backing
        /// field and a native call.
        /// </summary>
        private IWorkspaceClient _workspaceClient;
        /// <summary>
        /// Set by Dispose, so the native release is attempted at most once.
        /// </summary>
        private bool disposed = false;
        private bool wasRemoved;
        private bool wasAdded;

        private bool hasOwnerAccessRights;
        /// <summary>
        /// Only the two password getters read this, and only in the attached mode, where they throw
        /// once it is true.
        /// </summary>
        internal bool WasRemoved { get { return wasRemoved; } set { wasRemoved = value; } }
        internal bool WasAdded { get { return wasAdded; } set { wasAdded = value; } }
        /// <summary>
        /// Assigning this also overwrites isEditable, so IsEditable mirrors the owner rights from
        /// then on.
        /// </summary>
        internal bool HasOwnerAccessRights { get { return hasOwnerAccessRights; } set { hasOwnerAccessRights = value; isEditable = value; } }

        /// <summary>
        /// Guard run by every attached-mode setter before its native call. Detached instances never
        /// reach it.
        /// </summary>
        private void CheckIfWePossessOwnerAccessRights()
        {
            if (!hasOwnerAccessRights)
            {
                throw new PdfXpressException("Editing Security is not permitted.");
            }
        }

        /// <summary>
        /// Rejects null and empty strings. Only the attached-mode OwnerPassword setter calls it, so
        /// the UserPassword setter still accepts an empty string.
        /// </summary>
        private void CheckIfValidPassword(String password)
        {
            if (String.IsNullOrEmpty(password))
            {
                throw new ArgumentException("Please enter a valid password.");
            }
        }

        /// <summary>
        /// These defaults matter mainly for detached instances. The internal constructor overwrites
        /// the passwords and the method, but the permission fields keep Allowed until a getter
        /// refreshes them from the document.
        /// </summary>
        private String ownerPassword = String.Empty;
        private String userPassword = String.Empty;
        private EncryptMethod encryptMethod = EncryptMethod.AES_256Bit_Acrobat9AndLater;
        /// <summary>
        /// Attached-mode getters write these caches directly through out parameters, so each holds
        /// the last value read or set.
        /// </summary>
        private PermissionStatus changingTheDocumentAllowed = PermissionStatus.Allowed;
        private PermissionStatus commentingAllowed = PermissionStatus.Allowed;
        private PermissionStatus contentCopyingAllowed = PermissionStatus.Allowed;
        private PermissionStatus contentCopyingForAccessibilityAllowed = PermissionStatus.Allowed;
        private PermissionStatus documentAssemblyAllowed = PermissionStatus.Allowed;
        private PermissionStatus highResolutionPrintAllowed = PermissionStatus.Allowed;
        private PermissionStatus printAllowed = PermissionStatus.Allowed;
        private PermissionStatus signingAndFillingOfFormFieldsAllowed = PermissionStatus.Allowed;

        /// <summary>
        /// Stores the given passwords and method as cached values without validating them. The
        /// passwords are never read back from the document, so the getters return these copies or
        /// ones assigned later. isEditable stays false until HasOwnerAccessRights is set.
        /// </summary>
        internal Security(IWorkspaceAgent agent, int _docInfoRef, int _securityInfoRef,
                String _userPassword, String _ownerPassword, EncryptMethod _encryptMethod)
        {
            _workspaceClient = new DefaultWorkspaceClient(agent);
            docInfoRef = _docInfoRef;
            securityInfoRef = _securityInfoRef;
            userPassword = _userPassword;
            ownerPassword = _ownerPassword;
            encryptMethod = _encryptMethod;
        }

        /// <summary>
        /// Creates a detached holder. _workspaceClient stays null, so no property touches native
        /// code and no owner-rights check applies.
        /// </summary>
        public Security()
        {
            isEditable = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the native security handle when one is held and the object is not yet disposed.
        /// Exceptions from the release are swallowed, and a false result leaves securityInfoRef
        /// unchanged. Even so, disposed is set to true either way, so a later call does not retry a
        /// failed release. The disposing flag does not change what happens.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            //  Default value == 0 (NULL)
            if (!disposed && securityInfoRef != 0)
            {
                WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                try
                {
                    // _workspaceClient is non-null here, because only the internal constructor can
                    // give securityInfoRef a nonzero value, and it always creates the client.
                    Boolean success = NativeMethods.WorkerReleaseSecurityInfo(_workspaceClient.Agent.Id, securityInfoRef, errorInfo);

                    if (success)
                        securityInfoRef = 0;
                }
                catch (Exception) { }
            }
            disposed = true;
            // Keeps this instance reachable until the native release above has finished.
            GC.KeepAlive(this);
        }

        public Boolean IsEditable { get { return isEditable; } }
        public String OwnerPassword
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return ownerPassword;
                }
                else
                {
                    // Only the attached mode checks the removed flag. A detached holder returns
                    // its value regardless.
                    if (this.wasRemoved)
                    {
                        throw new PdfXpressException("Security has been removed, so attributes of it can no longer be queried or set.");
                    }
                    return ownerPassword;
                }
            }
            set
            {
                if (_workspaceClient == null)
                {
                    ownerPassword = value;
                }
                else
                {
                    // The password is validated before the rights check, so an empty value throws
                    // ArgumentException even when owner rights are missing.
                    CheckIfValidPassword(value);
                    CheckIfWePossessOwnerAccessRights();

                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentSetOwnerPassword(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, value, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    // The cached copy is written after the native call and its error handling. The
                    // getter later returns this copy rather than asking the document.
                    ownerPassword = value;
                }
            }
        }
        public String UserPassword
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return userPassword;
                }
                else
                {
                    if (this.wasRemoved)
                    {
                        throw new PdfXpressException("Security has been removed, so attributes of it can no longer be queried or set.");
                    }
                    return userPassword;
                }
            }
            set
            {
                // Null is rejected in both modes. An empty string passes, unlike with
                // OwnerPassword in the attached mode.
                if (value == null)
                {
                    throw new ArgumentException("Please enter a valid password.");
                }

                if (_workspaceClient == null)
                {
                    userPassword = value;
                }
                else
                {
                    // Unlike the getter, this setter does not check wasRemoved. Only owner access
                    // rights gate the native call.
                    CheckIfWePossessOwnerAccessRights();

                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentSetUserPassword(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, value, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    userPassword = value;
                }
            }
        }
        public EncryptMethod EncryptMethod
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return encryptMethod;
                }
                else
                {
                    // The attached getter always asks the document and refreshes encryptMethod.
                    // The permission getters and the applicability check read that field.
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    EncryptMethod e;
                    Boolean hr = NativeMethods.WorkerDocumentGetEncryptMethod(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, out e, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    encryptMethod = e;
                    return encryptMethod;
                }
            }
            set
            {
                // The range test relies on the enum's declared order and accepts every value from
                // None through AES_256Bit_Acrobat9AndLater. It runs before the mode check, so it
                // holds in both modes.
                if (value < EncryptMethod.None || value > EncryptMethod.AES_256Bit_Acrobat9AndLater)
                {
                    throw new ArgumentOutOfRangeException();
                }

                if (_workspaceClient == null)
                {
                    encryptMethod = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();

                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentSetEncryptMethod(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, value, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    // Updating the cache here changes which encryption method later permission
                    // calls and applicability checks use.
                    encryptMethod = value;
                }
            }
        }

        /// <summary>
        /// Used by Print, ChangingTheDocument, Commenting and ContentCopying. These reject
        /// NotApplicable whatever the encryption method is.
        /// </summary>
        private void SettingPermissionToNotApplicableIsNotPermitted(PermissionStatus status)
        {
            if (status == PermissionStatus.NotApplicable)
            {
                throw new PdfXpressException("The specified permission is applicable for the current EncryptMethod, you cannot set it to NotApplicable.");
            }
        }

        /// <summary>
        /// Used by the other four permissions. NotApplicable is accepted only when encryptMethod is
        /// None, and with None nothing else is accepted. For example, with the default AES-256
        /// method, setting DocumentAssembly to NotApplicable throws the first message. After
        /// EncryptMethod is set to None, setting it to Allowed throws the second. The check reads
        /// the cached field, so in the attached mode it sees the last value set or read.
        /// </summary>
        private void CheckIfPermissionIsApplicableForEncryptMethod(PermissionStatus status)
        {
            if (status == PermissionStatus.NotApplicable && this.encryptMethod != EncryptMethod.None)
            {
                throw new PdfXpressException("The specified permission is applicable for the current EncryptMethod, you cannot set it to NotApplicable.");
            }
            if (status != PermissionStatus.NotApplicable && this.encryptMethod == EncryptMethod.None)
            {
                throw new PdfXpressException("The specified permission is not applicable for the EncryptMethod being used.");
            }
        }

        /// <summary>
        /// Maps Allowed to true and NotAllowed to false for the native call. For NotApplicable no
        /// native call is made, so the calling setter only updates its cached field.
        /// </summary>
        private void SetPermissionStatus(Permission permission, PermissionStatus status, WorkerErrorInfo errorInfo)
        {
            Boolean allowed = false;
            if (status != PermissionStatus.NotApplicable)
            {
                if (status == PermissionStatus.Allowed)
                {
                    allowed = true;
                }
                else if (status == PermissionStatus.NotAllowed)
                {
                    allowed = false;
                }

                // Passes the cached encryptMethod rather than querying it again, so a value set or
                // read earlier through EncryptMethod decides what is sent.
                Boolean hr = NativeMethods.WorkerDocumentSetPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, this.encryptMethod, permission, allowed, errorInfo);
                ErrorHandler.HandleErrorInfo(!hr, errorInfo);
            }
        }

        /// <summary>
        /// The range test relies on enum declaration order, NotAllowed through NotApplicable. Every
        /// permission setter runs it first, before the applicability checks.
        /// </summary>
        private void ValidatePermissionStatusValue(PermissionStatus status)
        {
            if (status < PermissionStatus.NotAllowed || status > PermissionStatus.NotApplicable)
            {
                throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// The detached mode returns the field. The attached getter queries the document using the
        /// cached encryptMethod, not a freshly read one.
        /// </summary>
        public PermissionStatus Print
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return printAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    // The out argument overwrites printAllowed before the error is handled, so the
                    // cache reflects whatever the native call wrote.
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.Print, out printAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return printAllowed;
                }
            }
            set
            {
                // Both checks run before the mode branch, so an invalid value throws in the
                // detached mode too, and before owner rights are checked.
                ValidatePermissionStatusValue(value);
                SettingPermissionToNotApplicableIsNotPermitted(value);

                if (_workspaceClient == null)
                {
                    printAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    this.SetPermissionStatus(Permission.Print, value, errorInfo);
                    printAllowed = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as Print, except this permission may be NotApplicable, but only when the
        /// encryption method is None.
        /// </summary>
        public PermissionStatus HighResolutionPrinting
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return highResolutionPrintAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.HighResolutionPrinting, out highResolutionPrintAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return highResolutionPrintAllowed;
                }
            }
            set
            {
                ValidatePermissionStatusValue(value);
                // The applicability rule depends on encryptMethod. Setting EncryptMethod before
                // this permission changes which values pass.
                CheckIfPermissionIsApplicableForEncryptMethod(value);

                if (_workspaceClient == null)
                {
                    highResolutionPrintAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    // With NotApplicable and method None, no native call happens and only the
                    // cached field changes.
                    this.SetPermissionStatus(Permission.HighResolutionPrinting, value, errorInfo);
                    highResolutionPrintAllowed = value;
                }

            }
        }

        /// <summary>
        /// Same pattern as Print: NotApplicable is never accepted by the setter.
        /// </summary>
        public PermissionStatus ChangingTheDocument
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return changingTheDocumentAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.ChangingTheDocument, out changingTheDocumentAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return changingTheDocumentAllowed;
                }
            }
            set
            {
                ValidatePermissionStatusValue(value);
                // Rejects NotApplicable even when the encryption method is None.
                SettingPermissionToNotApplicableIsNotPermitted(value);

                if (_workspaceClient == null)
                {
                    changingTheDocumentAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    this.SetPermissionStatus(Permission.ChangingTheDocument, value, errorInfo);
                    changingTheDocumentAllowed = value;
                }

            }
        }

        /// <summary>
        /// Same pattern as Print, for the Commenting permission.
        /// </summary>
        public PermissionStatus Commenting
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return commentingAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.Commenting, out commentingAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return commentingAllowed;
                }
            }
            set
            {
                ValidatePermissionStatusValue(value);
                // NotApplicable is rejected here in every mode and for every method.
                SettingPermissionToNotApplicableIsNotPermitted(value);

                if (_workspaceClient == null)
                {
                    commentingAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    this.SetPermissionStatus(Permission.Commenting, value, errorInfo);
                    commentingAllowed = value;
                }

            }
        }

        /// <summary>
        /// Same pattern as Print, for the ContentCopying permission.
        /// </summary>
        public PermissionStatus ContentCopying
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return contentCopyingAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.ContentCopying, out contentCopyingAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return contentCopyingAllowed;
                }
            }
            set
            {
                ValidatePermissionStatusValue(value);
                // NotApplicable is always rejected, so SetPermissionStatus here always makes its
                // native call.
                SettingPermissionToNotApplicableIsNotPermitted(value);

                if (_workspaceClient == null)
                {
                    contentCopyingAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    this.SetPermissionStatus(Permission.ContentCopying, value, errorInfo);
                    contentCopyingAllowed = value;
                }

            }
        }

        /// <summary>
        /// Follows the HighResolutionPrinting pattern: NotApplicable is allowed only with
        /// encryption method None.
        /// </summary>
        public PermissionStatus ContentCopyingForAccessibility
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return contentCopyingForAccessibilityAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.ContentCopyingForAccessibility, out contentCopyingForAccessibilityAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return contentCopyingForAccessibilityAllowed;
                }
            }
            set
            {
                ValidatePermissionStatusValue(value);
                // Checked against the cached encryptMethod, which may lag the document until the
                // EncryptMethod getter refreshes it.
                CheckIfPermissionIsApplicableForEncryptMethod(value);

                if (_workspaceClient == null)
                {
                    contentCopyingForAccessibilityAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    this.SetPermissionStatus(Permission.ContentCopyingForAccessibility, value, errorInfo);
                    contentCopyingForAccessibilityAllowed = value;
                }

            }
        }

        /// <summary>
        /// Follows the HighResolutionPrinting pattern for the DocumentAssembly permission.
        /// </summary>
        public PermissionStatus DocumentAssembly
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return documentAssemblyAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.DocumentAssembly, out documentAssemblyAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return documentAssemblyAllowed;
                }
            }
            set
            {
                ValidatePermissionStatusValue(value);
                // With the AES-256 default, only Allowed and NotAllowed pass. With None, only
                // NotApplicable passes.
                CheckIfPermissionIsApplicableForEncryptMethod(value);

                if (_workspaceClient == null)
                {
                    documentAssemblyAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    this.SetPermissionStatus(Permission.DocumentAssembly, value, errorInfo);
                    documentAssemblyAllowed = value;
                }

            }
        }

        /// <summary>
        /// Follows the HighResolutionPrinting pattern for signing and filling of form fields.
        /// </summary>
        public PermissionStatus SigningAndFillingOfFormFields
        {
            get
            {
                if (_workspaceClient == null)
                {
                    return signingAndFillingOfFormFieldsAllowed;
                }
                else
                {
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    Boolean hr = NativeMethods.WorkerDocumentIsPermissionAllowed(_workspaceClient.Agent.Id, docInfoRef, securityInfoRef, encryptMethod, Permission.SigningAndFillingOfFormFields, out signingAndFillingOfFormFieldsAllowed, errorInfo);
                    ErrorHandler.HandleErrorInfo(!hr, errorInfo);
                    return signingAndFillingOfFormFieldsAllowed;
                }
            }
            set
            {
                ValidatePermissionStatusValue(value);
                // Applicability is checked before owner rights, so a mismatched value throws even
                // without owner access.
                CheckIfPermissionIsApplicableForEncryptMethod(value);

                if (_workspaceClient == null)
                {
                    signingAndFillingOfFormFieldsAllowed = value;
                }
                else
                {
                    CheckIfWePossessOwnerAccessRights();
                    WorkerErrorInfo errorInfo = new WorkerErrorInfo();
                    this.SetPermissionStatus(Permission.SigningAndFillingOfFormFields, value, errorInfo);
                    // The cache takes the new value only after SetPermissionStatus returns,
                    // including the NotApplicable case where no native call was made.
                    signingAndFillingOfFormFieldsAllowed = value;
                }
            }
        }
    }
}
