/*
 * Saves or deletes a user's signature image, keeping the sync user's SignatureImageLink in step
 * with the selected SignaturePath and, when cloud sync applies, with the cloud copy. On save, an
 * unchanged signature only has its link filled in. A changed or removed signature first loads
 * company configuration, then asks csLoginService whether the user exists for cloud sync. Without
 * a UID or company code the link is set locally; otherwise the signature is removed and/or
 * uploaded through csLoginService. Delete only removes the cloud copy.
 */
using System;
using System.ComponentModel;
using Controller.Services;
using Controller.BusyObjects;
using Controller.DTOs;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class FrmMobileUserViewModel : INotifyPropertyChanged, IKeyHandler
    {
        // ========== MOBILE APP METHODS ==========
        private void handleSignatureOnSave()
        {
            string existingCompanyCodeForCloud = "";
            long uid = 0;
            string jwtToken = "";
            string error = null;

            // A signature counts as changed only when a non-empty path differs from m_FileName; an
            // empty SignaturePath is never a change.
            bool isSignatureChanged = (!string.IsNullOrEmpty(SignaturePath) && m_FileName != SignaturePath);
            bool isSignatureRemoved = m_RemoveSignFlag;

            if (!isSignatureRemoved && !isSignatureChanged)
            {
                // Nothing changed, so the link is only filled in when it is still empty, and an
                // existing link is kept.
                if (!string.IsNullOrEmpty(SignaturePath) && string.IsNullOrEmpty(m_DataSyncUser.SignatureImageLink))
                {
                    // Strips everything before "UserSignature": for "C:\Data\UserSignature\a.png"
                    // the index is 8, sub is "C:\Data\", and the link becomes
                    // "UserSignature\a.png". An index of 0 or -1 keeps the whole path.
                    int length = SignaturePath.IndexOf("UserSignature");
                    if (length > 0)
                    {
                        string sub = SignaturePath.Substring(0, length);
                        m_FileName = SignaturePath.Replace(sub, "");
                    }
                    else
                    {
                        m_FileName = SignaturePath;
                    }
                    m_DataSyncUser.SignatureImageLink = m_FileName;
                }
                return;
            }

            // Uploading new signature or removing signature, so load company configurations before making calls to cloud 
            try
            {
                // Failures here and in the next load are swallowed, so the cloud check below still
                // runs with whatever configuration is already in place.
                new CompanyService().loadCompanyConfig(false);
            }
            catch
            {
                // Configuration loading failed
            }

            try
            {
                string error2 = "";
                BusyObj.comp.load(error2);
            }
            catch { }

            // Check if user exists on cloud
            existingCompanyCodeForCloud = "";
            // Gives the cloud UID and company code; both are needed before any remove or upload
            // call.
            bool isUIDExists = this.csLoginService.CheckIfUIDExistsForCloudSync(
                out uid, out existingCompanyCodeForCloud, out jwtToken);

            if (isUIDExists)
            {
                // m_UID is only overwritten when the user exists, so it otherwise keeps its
                // earlier value.
                this.m_UID = uid;
            }

            // Reached after a change or removal; the link is replaced by the selected path, or
            // cleared when no path is selected.
            if (!isUIDExists || string.IsNullOrEmpty(existingCompanyCodeForCloud))
            {
                // Cloud sync not enabled or user not on cloud - just save locally
                // Store the latest selected signature image path in the sync user data transfer object
                if (!string.IsNullOrEmpty(SignaturePath))
                {
                    int length = SignaturePath.IndexOf("UserSignature");
                    if (length > 0)
                    {
                        string sub = SignaturePath.Substring(0, length);
                        m_DataSyncUser.SignatureImageLink = SignaturePath.Replace(sub, "");
                        return;
                    }
                    else
                    {
                        m_DataSyncUser.SignatureImageLink = SignaturePath;
                    }
                }
                else
                {
                    m_DataSyncUser.SignatureImageLink = "";
                }
                return;
            }

            // handle signature removal from cloud
            if (isSignatureRemoved)
            {
                // If removal fails the link is left as it was. When a path is still selected, the
                // upload block below can run as well and overwrite the link.
                if (this.csLoginService.RemoveSignature(this.m_UID, existingCompanyCodeForCloud, m_DataSyncUser.UserName, out string signatureImageLink, out string removeError))
                    m_DataSyncUser.SignatureImageLink = signatureImageLink ?? "";
            }

            // handle signature upload to cloud
            if (!string.IsNullOrEmpty(SignaturePath))
            {
                if (isSignatureChanged)
                {
                    string text = System.IO.Path.GetFileName(SignaturePath);
                    // The file name is passed through bdepService's special-character check before
                    // it is used as the upload name.
                    text = this.bdepService.CheckSpecialForImageName(text);

                    // Use the stored full path if available, otherwise fall back to SignaturePath
                    string sourceFilePath = (!string.IsNullOrEmpty(_selectedSignatureFullPath) && System.IO.File.Exists(_selectedSignatureFullPath))
                        ? _selectedSignatureFullPath
                        : SignaturePath;

                    // Verify the file exists before attempting upload
                    if (!System.IO.File.Exists(sourceFilePath))
                    {
                        // A missing file clears the link and ends the save with an error popup, so
                        // no upload is attempted.
                        m_DataSyncUser.SignatureImageLink = "";
                        PopupService.Instance.ShowError("Could Not Upload !", $"Signature file does not exist at: {sourceFilePath}");
                        return;
                    }

                    // sourceFilePath is passed by ref, and on success its returned value becomes
                    // the link. On failure, error carries the message shown to the user.
                    if (this.csLoginService.UploadSignature(text, existingCompanyCodeForCloud, ref sourceFilePath, this.m_UID, m_DataSyncUser.UserName, ref error))
                    {
                        m_DataSyncUser.SignatureImageLink = sourceFilePath ?? "";
                    }
                    else
                    {
                        m_DataSyncUser.SignatureImageLink = "";
                        PopupService.Instance.ShowError("Could Not Upload !", error);
                    }
                }
                else
                {
                    // The path is unchanged here, which is reached through the removal flag, so
                    // the link gets the same "UserSignature" trimming as the no-change case.
                    int length = SignaturePath.IndexOf("UserSignature");
                    if (length > 0)
                    {
                        string sub = SignaturePath.Substring(0, length);
                        m_FileName = SignaturePath.Replace(sub, "");
                    }
                    else
                    {
                        m_FileName = SignaturePath;
                    }
                    m_DataSyncUser.SignatureImageLink = m_FileName;
                }
            }
            else
            {
                // With no path selected the link is cleared, whatever the removal call returned.
                m_DataSyncUser.SignatureImageLink = "";
            }
        }

        /// <summary>
        /// Loads configuration the same way as save. Only when a cloud UID is found does it call
        /// RemoveSignature, and its result and outputs are ignored. The local SignatureImageLink is
        /// not touched here.
        /// </summary>
        private void handleSignatureOnDelete()
        {
            long uid = 0;

            try
            {
                new CompanyService().loadCompanyConfig(false);
            }
            catch { }

            try
            {
                string error = "";
                BusyObj.comp.load(error);
            }
            catch { }

            string configuredCompanyCode = "";
            string jwtToken = "";

            if (this.csLoginService.CheckIfUIDExistsForCloudSync(out uid, out configuredCompanyCode, out jwtToken))
            {
                m_UID = uid;
                // Remove signature from cloud only (clear SignatureImageLink in user data)
                this.csLoginService.RemoveSignature(this.m_UID, configuredCompanyCode, m_DataSyncUser.UserName, out string sigLink, out string err);
            }
        }

        private void onPropertyChanged(string propertyName)
        {
            // The null-conditional makes this a no-op when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
