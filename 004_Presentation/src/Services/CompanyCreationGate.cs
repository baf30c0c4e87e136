/*
 * Decides whether the user may create a new company, based on the data-path or SQL credential
 * mode, and returns true to allow it. Only MASTER mode triggers checks: a non-blank security
 * company code refuses outright, SQL mode also requires the provider's administrator login, and
 * then a challenge loop runs. The loop asks for the data path or the SQL password until the answer
 * matches or the user cancels. The data-path popup blocks by pumping the dispatcher, and the
 * password is verified by opening a connection to the server's master database.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.Services
{
    /// <summary>
    /// Before creating a new company:
    /// - DATA PATH mode (provider=1): "System Administrator login not needed" — ask for Data Path.
    /// - SQL SERVER mode (other providers): must be logged in as System Administrator, then prompt for password.
    /// </summary>
    public static class CompanyCreationGate
    {
        /// <summary>
        /// System Administrator identity gate for creating a new company.
        /// Returns true when allowed to proceed.
        /// </summary>
        public static bool TryAuthorize()
        {
            // When the security file is flagged as blocked, creation is allowed before any
            // provider lookup or prompt.
            if (GlobalVars.securityFileBlocked) return true;

            int provider = GlobalVars.provider;
            // This flag picks where mode and company code come from, and which challenge the loop
            // shows later.
            bool dataPathMode = provider == (int)Domain.Enums.SysProviders.DataPath;

            SqlDTO sqlCreds = null;
            int mode;
            string scode;
            string user = "";

            if (dataPathMode)
            {
                // A missing data-path record leaves mode at 0, and the user name stays empty
                // because this branch never checks it.
                DataPathDTO d = CommonFnc.getDataPathInfoDirect();   // raw file — mode is never masked
                mode = (int)(d?.mode ?? 0);
                scode = GlobalVars.dataPathCompCodeStr ?? "";
            }
            else
            {
                // Missing credentials leave mode 0 and an empty user name.
                sqlCreds = FileReader.getSqlCredentials();
                mode = sqlCreds?.mode ?? 0;
                scode = GlobalVars.securityCompCodeStr ?? "";
                user = sqlCreds?.sqlUserName ?? "";
            }

            // Any mode other than MASTER → creation allowed without challenge
            if (mode != (int)Domain.Enums.SqlProviderMode.MASTER) return true;

            // A non-blank company code in MASTER mode refuses creation with a message and no
            // challenge.
            if (!string.IsNullOrWhiteSpace(scode))
            {
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention,
                    "Can't Create Company !",
                    "You are not allowed to create new company. For further details, please contact 'System Administrator'.",
                    "OK", "", false);
                return false;
            }

            // Only SQL mode checks the login name; data-path mode goes straight to the challenge.
            if (!dataPathMode && !isSysAdminUser(provider, user))
            {
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention,
                    "Can't Create Company !",
                    "Company can be created by 'System Administrator' only.",
                    "OK", "", false);
                return false;
            }

            // Repeat until confirmed; popup Cancel returns false.
            while (true)
            {
                if (dataPathMode)
                {
                    var result = showDataPathChallenge();
                    bool confirmed = result.Item1;
                    string dataPth = result.Item2;

                    if (!confirmed) return false;            // popup Cancel/Escape
                    // A blank entry after OK shows an error and asks again instead of ending the
                    // gate.
                    if (string.IsNullOrWhiteSpace(dataPth))
                    {
                        PopupService.Instance.FieldInvalidMsg("Data Path can not be blank.", "Invalid Data !!");
                        continue;
                    }
                    // Success depends only on matching the stored data path under the
                    // normalisation in matchDataPth.
                    if (matchDataPth(dataPth, GlobalVars.dataPath)) return true;

                    PopupService.Instance.FieldInvalidMsg(
                        "Data Path as provided differs from the information mentioned in Data Path File. " +
                        "In order to proceed with company creation, please enter correct credentials.",
                        "Authentication failed !!!");
                    continue;
                }

                string pwd = PopupService.Instance.ShowPasswordInputSync(
                    "Authentication required !", "Password for '" + user + "'");
                // An empty or null password is read as Cancel, so an empty password is never tried
                // against the server.
                if (string.IsNullOrEmpty(pwd)) return false;  // popup Cancel/Escape

                // The password counts as correct only if a connection to master opens with it; a
                // failure falls through to the error and another prompt.
                if (tryOpenSqlMaster(sqlCreds.serverName, user, pwd)) return true;

                PopupService.Instance.FieldInvalidMsg(
                    "Password is incorrect. In order to proceed with company creation, " +
                    "please enter correct credentials.", "Authentication failed !!!");
            }
        }

        private static bool isSysAdminUser(int provider, string userName)
        {
            // PostgreSQL expects "postgres", MySQL expects "root", and every other provider
            // expects "SA", all compared case-insensitively.
            if (provider == (int)Domain.Enums.SysProviders.POSTGRESQL) return string.Equals(userName, "postgres", StringComparison.OrdinalIgnoreCase);
            if (provider == (int)Domain.Enums.SysProviders.MYSQL) return string.Equals(userName, "root", StringComparison.OrdinalIgnoreCase);
            return string.Equals(userName, "SA", StringComparison.OrdinalIgnoreCase);
        }

        // Trim + drop trailing backslash.
        private static bool matchDataPth(string typed, string stored)
        {
            // Only one trailing backslash is removed, so " C:\Data\ " and "c:\data" both reduce to
            // the same text ignoring case and match.
            string a = (typed ?? "").Trim(); if (a.EndsWith("\\")) a = a.Substring(0, a.Length - 1);
            string b = (stored ?? "").Trim(); if (b.EndsWith("\\")) b = b.Substring(0, b.Length - 1);
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool tryOpenSqlMaster(string server, string user, string password)
        {
            try
            {
                // ConnectTimeout limits how long Open waits to five seconds.
                var csb = new SqlConnectionStringBuilder
                {
                    DataSource = server,
                    InitialCatalog = "master",
                    UserID = user,
                    Password = password,
                    ConnectTimeout = 5
                };
                // The connection is disposed on return, and any exception from building or opening
                // it yields false.
                using (var conn = new SqlConnection(csb.ConnectionString))
                {
                    conn.Open();
                    return true;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Shows the Data-Path challenge popup and blocks until confirmed (OK) or cancelled (Cancel/Escape).
        /// - confirmed = true  → OK (entered value may be empty — caller treats empty as invalid and asks again)
        /// - confirmed = false → popup Cancel/Escape.
        /// </summary>
        private static (bool Confirmed, string EnteredText) showDataPathChallenge()
        {
            var dispatcher = Application.Current.Dispatcher;
            // A call from a non-UI thread re-runs this method on the UI thread and returns its
            // result.
            if (!dispatcher.CheckAccess())
            {
                return dispatcher.Invoke(() => showDataPathChallenge());
            }
            var popup = new FrmDataPathChallenge(
                "Authentication required !",
                "For company creation, please authenticate by providing Data Path information as mentioned in Data Path file.",
                "Specify Data Path");
            popup.DisableNavigationOnClose = true;

            bool confirmed = false;
            string text = "";
            bool isComplete = false;
            // The close handler records OK or Cancel and keeps the entered text only on OK, so
            // Cancel always returns empty text.
            popup.RequestClose += (s, ok) =>
            {
                confirmed = ok;
                text = ok ? popup.EnteredText : "";
                isComplete = true;
                PopupService.Instance.Close();
            };

            PopupService.Instance.Show(popup);

            // Running an empty Background-priority action repeatedly lets input and rendering
            // proceed until the close handler sets isComplete.
            while (!isComplete)
            {
                dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
            }

            return (confirmed, text);
        }
    }
}
