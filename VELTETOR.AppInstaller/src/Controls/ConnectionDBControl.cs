/*
 * Reads the stored connection string from the deployment YAML and fills the form from it. It lets
 * the user test a SQL Server or PostgreSQL connection and, after a successful test, writes the
 * settings back. LoadYaml decrypts the stored string when the encryption flag key is present, then
 * passes the plain text to ParseAndSetConnectionString, which selects the database type before
 * filling the fields. The test button validates the form and runs RunTestConnectionAsync on a
 * worker thread; the result goes to OnTaskCompleted, which saves through SaveProperties, or to
 * OnTaskFailed. When a local PostgreSQL server rejects the connection, a fix button appears whose
 * menu edits the server's configuration files or restarts its service through PgConfigHelper.
 * PropertiesYaml, isLocalhostOnly and lastPgHbaIpAddress carry state between these steps, and any
 * change to a text field disables Next until a test succeeds again.
 */
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Net.Sockets;
using Installer.Forms;
using Installer.Framework;
using Microsoft.Data.SqlClient;
using Npgsql;

namespace Installer.Controls
{
    /// <summary>
    /// Wizard page that collects database connection settings, tests them, and writes them back to
    /// the deployment YAML. For PostgreSQL it can also adjust the local server's postgresql.conf
    /// and pg_hba.conf and restart the service.
    /// </summary>
    public class ConnectionDBControl : UserControl, IWizardControl
    {
        /// <summary>
        /// These three strings are both the combo box entries and the values that every switch and
        /// comparison in this class matches against, so changing one changes the displayed text and
        /// the matching together.
        /// </summary>
        private const string WINDOWS_AUTH = "Windows Authentication";
        private const string SQL_AUTH = "SQL Server Authentication";
        private const string POSTGRESQL = "PostgreSQL";

        /// <summary>
        /// Used when splitting a Data Source value into host and port.
        /// </summary>
        private static readonly char[] CommaSeparator = new[] { ',' };

        /// <summary>
        /// Resolved once when the control is constructed; LoadYaml, every decryption branch and
        /// SaveProperties all read or write this same file.
        /// </summary>
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();
        /// <summary>
        /// Shows the validation icons next to fields; both validation methods clear it first, so
        /// only the problems from the latest check stay marked.
        /// </summary>
        private readonly ErrorProvider errorProvider = new();
        /// <summary>
        /// Holds every key read from the deployment YAML. LoadYaml replaces it, SaveProperties
        /// overwrites ConnectionString, ProviderName and installer-is-localhost-address, and the
        /// whole dictionary is handed back to SetYamlValue, so keys this page never touches are
        /// carried along. If loading throws, it keeps its earlier content.
        /// </summary>
        private Dictionary<string, object> PropertiesYaml = [];
        /// <summary>
        /// Whether the normalized server is a local host name. It is stored in the YAML as
        /// installer-is-localhost-address.
        /// </summary>
        private bool isLocalhostOnly;
        /// <summary>
        /// The client IP taken from the last pg_hba rejection. It is reset whenever the page is
        /// initialized, the type changes away from PostgreSQL, or a test succeeds.
        /// </summary>
        private string? lastPgHbaIpAddress;

        /// <summary>
        /// Builds the designer controls, hides the log until the check box shows it, and fills the
        /// type combo box with the three type strings in code.
        /// </summary>
        public ConnectionDBControl()
        {
            InitializeComponent();
            // Starts hidden; PageInit checks checkBox1, and the log then follows that box through
            // CheckBox1_CheckedChanged.
            richTextBoxLog.Visible = false;

            // The combo box is a DropDownList, so these three strings are the only values
            // SelectedItem can hold.
            cb_dbType.Items.AddRange(new[] { WINDOWS_AUTH, SQL_AUTH, POSTGRESQL });

            // dynamicky přidat položky fix do kontextové nabídky contextMenuPgHba
            // (voláme jen jednou, protože designer může clear items nebo je přidal opakovaně)
            if (contextMenuPgHba != null && contextMenuPgHba.Items.Count == 0)
            {
                contextMenuPgHba.Items.AddRange(new ToolStripItem[] {
                    menuItemAutoFix,
                    menuItemOpenFile,
                    menuItemOpenPostgreSqlConf,
                    menuItemRestartService
                });
            }
        }

        /// <summary>
        /// Set to true by OnTaskCompleted after a successful test; PageInit reads it to decide
        /// whether Next starts enabled and whether the PostgreSQL download button is offered.
        /// </summary>
        [Browsable(false)]
        public bool IsCorrectConnection { get; set; }

        /// <summary>
        /// Written during the connection test from the existence query on sys.databases or
        /// pg_database; true means a database with the entered name is already on the server.
        /// </summary>
        [Browsable(false)]
        public bool ExistDB { get; set; }

        /// <summary>
        /// Runs each time the page is initialized: it resets the message labels and the fix button,
        /// enables Previous, and reloads the YAML, so the fields reflect the file rather than
        /// earlier edits made on this page.
        /// </summary>
        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);
            // Checking the box makes the log visible through CheckBox1_CheckedChanged whenever the
            // state actually changes.
            checkBox1.Checked = true;

            if (ParentForm is WizardInstalationForm _frmWizard)
            {
                // Previous is enabled on entry; only a running connection test disables it again.
                _frmWizard.PreviousButton.Enabled = true;
                // Next stays available only if a connection was already verified earlier in this
                // session.
                _frmWizard.NextButton.Enabled = IsCorrectConnection;
                _frmWizard.ProgressBar.Visible = false;
            }

            // Results from an earlier visit are hidden so they are not mistaken for the outcome of
            // a new test.
            lblError.Text = string.Empty;
            lblError.Visible = false;

            lblOK.Visible = false;
            // This state holds only until LoadYaml runs below: ParseAndSetConnectionString sets
            // the download button again from the stored provider, enabled for PostgreSQL and
            // disabled for SQL Server.
            btnUrlPostgre.Enabled = !IsCorrectConnection;
            btnFixPgHba.Visible = false;
            // Clears the fix state, so an old pg_hba address is not reused after coming back to
            // the page.
            lastPgHbaIpAddress = null;

            // LoadYaml runs after Next has been set; when filling a text box changes its text,
            // Base_TextChanged disables Next again, so a stored value that changed the form has to
            // be tested before going on.
            LoadYaml();

            // Uses Replace rather than string.Format, because the RTF text has its own braces that
            // Format would reject.
            string lblWelcomeTextRtf = Localization.LocalizationResource.ResourceManager.GetString("ConnectionDBControl_lblWelcomeText_RTF", Localization.LocalizationResource.Culture) ?? string.Empty;
            lblWelcomeText.Rtf = lblWelcomeTextRtf.Replace("{0}", SettingInstaller.AppName ?? "");

        }

        /// <summary>
        /// Handles the stored string in one of three ways: with the encryption flag key present it
        /// tries six decryption variants and then plain text; without the key it reads the value as
        /// plain text; if ConnectionString or ProviderName is missing or not a string, the form is
        /// left as it is. Any exception, for example from reading the file, is only logged.
        /// </summary>
        private void LoadYaml()
        {
            try
            {
                // Replaces the whole dictionary, so values from a previous visit to the page are
                // dropped before decryption starts.
                PropertiesYaml = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                // 1. Zpětná kompatibilita. Čistě boolean musela existovat v minulosti, pokud je zde nyní null.
                if (PropertiesYaml.TryGetValue("IsUseConnectionStringEncryptionEnabled", out object? _))
                {
                    // Runs only when the encryption flag key exists, whatever its value.
                    // Decryption is tried in a fixed order: AES before legacy, and within each
                    // Password, then Full, then PasswordAndUser. The first variant that returns a
                    // non-null result wins. Its mode is written into ConnectionStringEncryption
                    // and the file is saved right away, so SaveProperties later encrypts with the
                    // same mode.
                    if (PropertiesYaml.TryGetValue("ConnectionString", out var csObj) && csObj is string encryptedConnectionString &&
                        PropertiesYaml.TryGetValue("ProviderName", out var providerObj) && providerObj is string providerName)
                    {
                        // Validace dekrytu pomoci tří možných variant
                        // A. Password Only
                        try
                        {
                            // A null result and an exception both mean "not this variant" and move
                            // on to the next attempt. Reordering the attempts changes which mode
                            // is recorded when more than one variant would succeed.
                            VELTETOR.Utils.Configuration.ConnectionString? decrypted = VELTETOR.Utils.Configuration.ConnectionString.Decrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Password, encryptedConnectionString, providerName, new VELTETOR.Utils.Security.Connection.AesConnectionStringEncryption());
                            if (decrypted != null)
                            {
                                PropertiesYaml["ConnectionStringEncryption"] = nameof(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Password);
                                YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
                                ParseAndSetConnectionString(decrypted.Value, providerName);
                                return;
                            }

                        }
                        catch { /* Ignore, try next */ }

                        // B. Full Only
                        try
                        {
                            // Same attempt with the AES service in Full mode, reached only when
                            // the Password attempt returned null or threw.
                            VELTETOR.Utils.Configuration.ConnectionString? decrypted = VELTETOR.Utils.Configuration.ConnectionString.Decrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Full, encryptedConnectionString, providerName, new VELTETOR.Utils.Security.Connection.AesConnectionStringEncryption());
                            if (decrypted != null)
                            {
                                PropertiesYaml["ConnectionStringEncryption"] = nameof(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Full);
                                YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
                                ParseAndSetConnectionString(decrypted.Value, providerName);
                                return;
                            }
                        }
                        catch { /* Ignore, try next */ }

                        // C. PasswordAndUser
                        try
                        {
                            // Last AES attempt, in PasswordAndUser mode.
                            VELTETOR.Utils.Configuration.ConnectionString? decrypted = VELTETOR.Utils.Configuration.ConnectionString.Decrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.PasswordAndUser, encryptedConnectionString, providerName, new VELTETOR.Utils.Security.Connection.AesConnectionStringEncryption());
                            if (decrypted != null)
                            {
                                PropertiesYaml["ConnectionStringEncryption"] = nameof(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.PasswordAndUser);
                                YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
                                ParseAndSetConnectionString(decrypted.Value, providerName);
                                return;
                            }
                        }
                        catch { /* Ignore, try next */ }

                        // --- Legacy Encryption checks (Obfuscation for .NET Framework v1) ---
                        // A. Legacy Password Only
                        try
                        {
                            // The legacy service is tried with the same three modes only after all
                            // AES attempts failed. Only the mode name is written back;
                            // ConnectionStringEncryptionProvider is not set here, so
                            // SaveProperties encrypts with AES again unless that key already holds
                            // Legacy.
                            VELTETOR.Utils.Configuration.ConnectionString? decrypted = VELTETOR.Utils.Configuration.ConnectionString.Decrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Password, encryptedConnectionString, providerName, new VELTETOR.Utils.Security.Connection.LegacyConnectionStringEncryption());
                            if (decrypted != null)
                            {
                                PropertiesYaml["ConnectionStringEncryption"] = nameof(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Password);
                                YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
                                ParseAndSetConnectionString(decrypted.Value, providerName);
                                return;
                            }
                        }
                        catch { /* Ignore, try next */ }

                        // B. Legacy Full Only
                        try
                        {
                            // Legacy Full mode, tried after legacy Password failed.
                            VELTETOR.Utils.Configuration.ConnectionString? decrypted = VELTETOR.Utils.Configuration.ConnectionString.Decrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Full, encryptedConnectionString, providerName, new VELTETOR.Utils.Security.Connection.LegacyConnectionStringEncryption());
                            if (decrypted != null)
                            {
                                PropertiesYaml["ConnectionStringEncryption"] = nameof(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Full);
                                YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
                                ParseAndSetConnectionString(decrypted.Value, providerName);
                                return;
                            }
                        }
                        catch { /* Ignore, try next */ }

                        // C. Legacy PasswordAndUser
                        try
                        {
                            // Legacy PasswordAndUser, the final decryption attempt before the
                            // value is read as plain text.
                            VELTETOR.Utils.Configuration.ConnectionString? decrypted = VELTETOR.Utils.Configuration.ConnectionString.Decrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.PasswordAndUser, encryptedConnectionString, providerName, new VELTETOR.Utils.Security.Connection.LegacyConnectionStringEncryption());
                            if (decrypted != null)
                            {
                                PropertiesYaml["ConnectionStringEncryption"] = nameof(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.PasswordAndUser);
                                YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
                                ParseAndSetConnectionString(decrypted.Value, providerName);
                                return;
                            }
                        }
                        catch { /* Ignore, try next */ }

                        // Pokud byl v poli zaznamenán boolean flag true, ale aplikovalo se plaintext, zůstane zachováno.
                        ParseAndSetConnectionString(encryptedConnectionString, providerName);
                        return;
                    }
                }
                else
                {
                    // Čistě boolean chyběla, tedy verze Framework 1.0.
                    if (PropertiesYaml.TryGetValue("ConnectionString", out var csObj) && csObj is string plainConnectionString &&
                        PropertiesYaml.TryGetValue("ProviderName", out var providerObj) && providerObj is string providerName)
                    {
                        // Dobíhá i naše zpětné rozparsování
                        ParseAndSetConnectionString(plainConnectionString, providerName);
                    }
                }
            }
            catch (Exception ex)
            {
                // The form keeps whatever values it already had; the error goes only to the log.
                UpdateLog(string.Format(Localization.LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
            }
        }

        /// <summary>
        /// Fills the form from a connection string. The provider is detected by substring, so both
        /// "Npgsql" and anything containing "SqlClient" are recognised.
        /// </summary>
        private void ParseAndSetConnectionString(string connectionString, string providerName)
        {
            // The generic builder splits any key=value list without knowing the provider, so
            // provider-specific keys are kept in the builder but only the keys read below reach
            // the form.
            System.Data.Common.DbConnectionStringBuilder builder = new()
            {
                ConnectionString = connectionString
            };

            // Npgsql is checked first; a provider name containing neither substring falls through
            // to the info log at the end and leaves every field unchanged.
            if (providerName.Contains("Npgsql"))
            {
                // The type is selected before any field is filled, because
                // Cb_dbType_SelectedIndexChanged resets port, user and password to defaults;
                // filling the fields first would let those defaults overwrite the stored values.
                cb_dbType.SelectedItem = POSTGRESQL;

                if (builder.TryGetValue("Server", out object? server))
                {
                    // The host is normalized before it is shown, and isLocalhostOnly is computed
                    // from the normalized text, the same two steps GetNormalizedServerName
                    // performs.
                    tb_dbServer.Text = NetworkHelper.NormalizeHost(server.ToString());
                    isLocalhostOnly = NetworkHelper.IsLocalHost(tb_dbServer.Text);
                }


                // A missing Port key leaves the default 5432 set by the type change.
                if (builder.TryGetValue("Port", out object? port))
                {
                    tb_dbPort.Text = port.ToString();
                }

                // A missing User Id leaves the default user postgres set by the type change.
                if (builder.TryGetValue("User Id", out object? userId))
                {
                    tb_dbUser.Text = userId.ToString();
                }

                // The password is shown as stored after decryption; the box masks it unless the
                // toggle button has been used.
                if (builder.TryGetValue("Password", out object? password))
                {
                    tb_dbPassword.Text = password.ToString();
                }

                // Database is the PostgreSQL key for the database name, matching what
                // GetConnectionString writes.
                if (builder.TryGetValue("Database", out object? database))
                {
                    tb_dbName.Text = database.ToString();
                }

                btnUrlPostgre.Enabled = true;
            }
            else if (providerName.Contains("SqlClient"))
            {
                // Windows authentication is chosen only when Integrated Security parses as a
                // boolean true: True or true selects it, while SSPI or a missing key fails
                // bool.TryParse and selects SQL Server authentication.
                if (builder.TryGetValue("Integrated Security", out object? isSecurityObj) && isSecurityObj != null && bool.TryParse(isSecurityObj.ToString(), out bool isIntegratedSecurity) && isIntegratedSecurity)
                {
                    cb_dbType.SelectedItem = WINDOWS_AUTH;
                }
                else
                {
                    cb_dbType.SelectedItem = SQL_AUTH;
                }


                // Kontrola Data Source pro port
                if (builder.TryGetValue("Data Source", out object? dataSource))
                {
                    // Splits at the first comma only and trims both parts: db01, 1500 gives db01
                    // and 1500, db01 alone gives one part, and a,b,c gives a and b,c. An empty
                    // value still yields one empty part, so parts[0] always exists.
                    string[] parts = (dataSource.ToString() ?? string.Empty).Split(CommaSeparator, 2).Select(part => part.Trim()).ToArray();

                    string server = NetworkHelper.NormalizeHost(parts[0]);
                    tb_dbServer.Text = server;
                    isLocalhostOnly = NetworkHelper.IsLocalHost(tb_dbServer.Text);

                    // The port from Data Source is used whenever it is present. An
                    // explicit Port key below overrides it in every case.
                    if (parts.Length == 2)
                    {
                        // Only reached when a port follows the comma; otherwise tb_dbPort keeps
                        // what the type change set, 1433 for SQL Server authentication and empty
                        // for Windows authentication.
                        tb_dbPort.Text = parts[1];
                    }
                }

                if (builder.TryGetValue("Port", out object? port))
                {
                    tb_dbPort.Text = port.ToString();
                }

                // Initial Catalog is the SQL Server key for the database name, matching what
                // GetConnectionString writes.
                if (builder.TryGetValue("Initial Catalog", out object? catalog))
                {
                    tb_dbName.Text = catalog.ToString();
                }

                // For Windows authentication the user and password boxes are read-only after the
                // type change, but code can still fill them from the string here.
                if (builder.TryGetValue("User Id", out object? userId))
                {
                    tb_dbUser.Text = userId.ToString();
                }

                if (builder.TryGetValue("Password", out object? password))
                {
                    tb_dbPassword.Text = password.ToString();
                }

                btnUrlPostgre.Enabled = false;
            }
            else
            {
                // The provider name is inserted into the message, and the form keeps its current
                // values.
                UpdateLog(string.Format(Localization.LocalizationResource.UnkownDatabaseProvider, providerName), LogMessageType.Info);
            }
        }

        /// <summary>
        /// Forward navigation goes on only if the server field passes validation. Going back always
        /// leads to the OS validation page.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext)
            {
                // ValidateForm both checks and normalizes the server text, so the host shown after
                // a successful Next is the normalized one.
                if (ValidateForm())
                {
                    return new(true, typeof(DefaultConfigControl));
                }

                return new(false);
            }

            // Going back skips validation, so incomplete fields never block returning to the
            // previous page.
            return new(true, typeof(ValidationOSControl));
        }

        /// <summary>
        /// Checks only that a server name is present before moving on; the connection test has its
        /// own stricter check.
        /// </summary>
        private bool ValidateForm()
        {
            // Clears old error icons and the log before checking.
            errorProvider.Clear();
            richTextBoxLog.Clear();

            bool IsValid = true;

            // Only the server is required here; the type and the database name are checked by
            // ValidateFormConnection when testing.
            if (string.IsNullOrWhiteSpace(tb_dbServer.Text))
            {
                IsValid = false;
                errorProvider.SetError(tb_dbServer, Localization.LocalizationResource.FillInTheParameter);
                errorProvider.SetIconPadding(tb_dbServer, -20);
            }

            if (IsValid)
            {
                // Writing the normalized name back can fire TextChanged, which disables Next in
                // the wizard, but the navigation decision has already been made by the return
                // value.
                tb_dbServer.Text = GetNormalizedServerName();
            }

            return IsValid;
        }

        /// <summary>
        /// async void event handler, so every exception must be caught here; one escaping would
        /// reach the message loop. Next is enabled only after a test succeeds and disabled after
        /// one fails.
        /// </summary>
        private async void BtnTestConnectionDB_Click(object? sender, EventArgs e)
        {
            // Nothing happens when validation fails, apart from the error icons, or when the
            // control is not hosted in WizardInstalationForm.
            if (ValidateFormConnection())
            {
                if (ParentForm is WizardInstalationForm _frmWizard)
                {
                    // Navigation and the test button stay disabled while the test runs, so a
                    // second test cannot start and the page cannot be left mid-test.
                    Cursor = Cursors.WaitCursor;
                    _frmWizard.PreviousButton.Enabled = false;
                    _frmWizard.NextButton.Enabled = false;
                    _frmWizard.ProgressBar.Visible = true;
                    btnTestConnectionDB.Enabled = false;
                    // Clearing the log and both result labels first means that what is shown
                    // afterwards comes only from this test.
                    richTextBoxLog.Clear();

                    lblError.Text = string.Empty;
                    lblError.Visible = false;

                    lblOK.Visible = false;

                    try
                    {
                        // ConfigureAwait(true) keeps the continuation on the UI thread, which the
                        // control updates in OnTaskCompleted and OnTaskFailed need.
                        string result = await RunTestConnectionAsync().ConfigureAwait(true);

                        // OnTaskCompleted runs inside the try, so an exception while saving the
                        // YAML lands in the catch below and is shown as a failure with Next
                        // disabled.
                        OnTaskCompleted(result);
                        // Next is enabled after OnTaskCompleted because saving normalizes the
                        // server text, which can fire TextChanged and disable Next; setting it
                        // last leaves it enabled.
                        _frmWizard.NextButton.Enabled = true;
                    }
                    catch (Exception ex)
                    {
                        OnTaskFailed(ex);
                        // A failed test disables Next even if an earlier test on this page had
                        // succeeded.
                        _frmWizard.NextButton.Enabled = false;
                    }
                    finally
                    {
                        // The finally block restores every control except Next, whose state is
                        // decided by the try or the catch above.
                        Cursor = Cursors.Default;
                        _frmWizard.PreviousButton.Enabled = true;
                        _frmWizard.ProgressBar.Visible = false;
                        btnTestConnectionDB.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Requires a database type, a server and a database name. When all are valid, the server
        /// text is normalized, which may fire TextChanged and disable Next until the test passes.
        /// </summary>
        private bool ValidateFormConnection()
        {
            // Stricter than ValidateForm: all three required fields are checked in one pass, so
            // each missing one gets its own icon.
            errorProvider.Clear();

            bool IsValid = true;

            // SelectedItem is null until a type has been chosen, either by the user or by
            // ParseAndSetConnectionString.
            if (cb_dbType.SelectedItem == null)
            {
                IsValid = false;
                errorProvider.SetError(cb_dbType, Localization.LocalizationResource.ErrorChooseDatabaseType);
                errorProvider.SetIconPadding(cb_dbType, -35);
            }
            if (string.IsNullOrWhiteSpace(tb_dbServer.Text))
            {
                IsValid = false;
                errorProvider.SetError(tb_dbServer, Localization.LocalizationResource.FillInTheParameter);
                errorProvider.SetIconPadding(tb_dbServer, -20);
            }
            if (string.IsNullOrWhiteSpace(tb_dbName.Text))
            {
                IsValid = false;
                errorProvider.SetError(tb_dbName, Localization.LocalizationResource.FillInTheParameter);
                errorProvider.SetIconPadding(tb_dbName, -20);
            }

            if (IsValid)
            {
                tb_dbServer.Text = GetNormalizedServerName();
            }

            return IsValid;
        }

        /// <summary>
        /// Reads all control values on the UI thread before Task.Run, because the background lambda
        /// must not touch WinForms controls. The connection string passes through
        /// YamlParser.CleanConnectionString before it is used to connect.
        /// </summary>
        private async Task<string> RunTestConnectionAsync()
        {
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;
            string dbName = tb_dbName.Text;
            // GetConnectionString normalizes tb_dbServer as a side effect. The cleaned string is
            // used only for this test; SaveProperties later stores a freshly built string without
            // this cleaning.
            string connectionString = YamlParser.CleanConnectionString(GetConnectionString());
            string providerName = GetProviderName();
            // The host is normalized again rather than read back from the field, which gives the
            // same value GetConnectionString used.
            string server = NetworkHelper.NormalizeHost(tb_dbServer.Text);
            // IsLocalMachine decides whether the fix button may be offered; it is a separate check
            // from IsLocalHost, which sets isLocalhostOnly for the YAML.
            bool isLocalServer = NetworkHelper.IsLocalMachine(server);

            // Hides any fix button left over from an earlier failed test before the new attempt
            // starts.
            Invoke(() => btnFixPgHba.Visible = false);

            // Task.Run moves the blocking Open and ExecuteScalar calls off the UI thread.
            return await Task.Run(() =>
            {
                try
                {
                    // The provider names compared here are the exact strings GetProviderName
                    // returns.
                    if (providerName == "Microsoft.Data.SqlClient")
                    {
                        using (SqlConnection connection = new(connectionString))
                        {
                            // Opening the connection proves the server, credentials and network
                            // settings; the query afterwards only tells whether the named database
                            // exists.
                            connection.Open();

                            using (SqlCommand cmd = new("SELECT COUNT(*) FROM sys.databases WHERE name = @dbName", connection))
                            {
                                // The database name is passed as a parameter, so its characters
                                // reach the query as data and not as SQL text.
                                _ = cmd.Parameters.Add("@dbName", SqlDbType.NVarChar).Value = dbName;
                                // COUNT(*) from SQL Server comes back as int, so the direct cast
                                // holds. A count of 0 means the database does not exist yet.
                                if ((int)cmd.ExecuteScalar() > 0)
                                {
                                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_DatabaseExists, dbName), LogMessageType.Warning);
                                    // An existing database is logged as a warning, yet the test
                                    // still counts as successful.
                                    ExistDB = true;
                                }
                                else
                                {
                                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_DatabaseNotExists, dbName), LogMessageType.Info);
                                    ExistDB = false;
                                }
                            }
                        }
                    }
                    else if (providerName == "Npgsql")
                    {
                        // Same existence check for PostgreSQL, run against pg_database.
                        using (NpgsqlConnection connection = new(connectionString))
                        {
                            connection.Open();

                            // SELECT 1 returns no row when the database is missing, so
                            // ExecuteScalar yields null. Any non-null value means it exists.
                            using (NpgsqlCommand cmd = new("SELECT 1 FROM pg_database WHERE datname = @dbName", connection))
                            {
                                _ = cmd.Parameters.Add("@dbName", NpgsqlTypes.NpgsqlDbType.Text).Value = dbName;
                                object? result = cmd.ExecuteScalar();
                                if (result != null)
                                {
                                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_DatabaseExists, dbName), LogMessageType.Warning);
                                    ExistDB = true;
                                }
                                else
                                {
                                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_DatabaseNotExists, dbName), LogMessageType.Info);
                                    ExistDB = false;
                                }
                            }
                        }

                        // Clears the Npgsql pool for this connection string, so no idle pooled
                        // connection stays open to the server after the test. This also matters if
                        // the server is restarted by the auto-fix.
                        NpgsqlConnection.ClearPool(new NpgsqlConnection(connectionString));
                    }

                    // This localized text becomes lblOK's text in OnTaskCompleted.
                    return Localization.LocalizationResource.TheConnectionWasSuccessful0;

                }
                catch (Exception ex)
                {
                    // Extra analysis is done only for PostgreSQL; SQL Server failures go straight
                    // to the generic message below.
                    if (connectionType == POSTGRESQL)
                    {
                        // Error code 10061 is the Winsock code for a refused connection. For
                        // PostgreSQL it is reported as a network configuration problem instead of
                        // a generic connection error.
                        if (ex.InnerException is SocketException socketEx && socketEx.ErrorCode == 10061)
                        {
                            UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_PostgreSqlConfError_Description, LogMessageType.Info);
                            UpdateLog(string.Empty, LogMessageType.Info);

                            // The fix button is offered only when the server is this machine,
                            // since the auto-fix edits local configuration files and restarts the
                            // local service.
                            if (isLocalServer)
                            {
                                // Zobrazit tlačítko na main threadu
                                if (InvokeRequired)
                                {
                                    Invoke(() => btnFixPgHba.Visible = true);
                                }
                                else
                                {
                                    btnFixPgHba.Visible = false;
                                }
                            }
                            else
                            {
                                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_PostgreSqlConfError_Note, LogMessageType.Info);
                                UpdateLog(string.Empty, LogMessageType.Info);
                            }

                            // Both PostgreSQL branches throw InstallerException. OnTaskFailed then
                            // shows its message as is, without the "unexpected error" wrapper.
                            throw new InstallerException(Localization.LocalizationResource.ConnectionDBControl_PostgreSQLNetworkConnectionRejected);
                        }

                        // inna analyza ex.Message a získáme IP adresu
                        if (DatabaseErrorHelper.TryGetPgHbaConfError(ex, out string networkhost, out string? connectedIpAddress))
                        {
                            // uložíme IP pro použití v AutoFix
                            lastPgHbaIpAddress = connectedIpAddress;

                            UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_PgHbaConfError_Description, LogMessageType.Info);
                            UpdateLog(string.Empty, LogMessageType.Info);

                            if (isLocalServer)
                            {
                                // Zobrazit tlačítko na main threadu
                                if (InvokeRequired)
                                {
                                    Invoke(() => btnFixPgHba.Visible = true);
                                }
                                else
                                {
                                    btnFixPgHba.Visible = false;
                                }
                            }
                            else
                            {
                                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_PostgreSqlConfError_Note, LogMessageType.Info);
                                UpdateLog(string.Empty, LogMessageType.Info);
                            }

                            throw new InstallerException(Localization.LocalizationResource.ConnectionDBControl_PostgreSQLNetworkConnectionRejected);
                        }
                    }

                    // Every other failure, for either provider, is logged with the raw message and
                    // reported as a generic connection error.
                    UpdateLog(string.Format(Localization.LocalizationResource.ErrorConnectionFailed, ex.Message), LogMessageType.Error);
                    // lblError shows only the generic ConnectionError text; the raw provider
                    // message is in the log.
                    throw new InstallerException(Localization.LocalizationResource.ConnectionError);
                }
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Builds the connection string from the form. An unselected type shows a message box and
        /// returns an empty string; an unknown type also yields an empty string.
        /// </summary>
        private string GetConnectionString()
        {
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;

            if (string.IsNullOrEmpty(connectionType))
            {
                _ = MessageBox.Show(Localization.LocalizationResource.ErrorChooseDatabaseType, Localization.LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }

            // Normalizing writes the host back into tb_dbServer and refreshes isLocalhostOnly
            // before the string is built.
            string server = GetNormalizedServerName();

            string connectionString = connectionType switch
            {
                WINDOWS_AUTH => $"XpoProvider=ElrivioMSSqlServer;Data Source={server}{(!string.IsNullOrEmpty(tb_dbPort.Text) && !tb_dbPort.Text.Trim().Equals("1433") ? ("," + tb_dbPort.Text) : string.Empty)};Initial Catalog={tb_dbName.Text};Integrated Security=true;Encrypt=False",
                SQL_AUTH => $"XpoProvider=ElrivioMSSqlServer;Data Source={server}{(!string.IsNullOrEmpty(tb_dbPort.Text) && !tb_dbPort.Text.Trim().Equals("1433") ? ("," + tb_dbPort.Text) : string.Empty)};Initial Catalog={tb_dbName.Text};User Id={tb_dbUser.Text};Password={QuoteValue(tb_dbPassword.Text)};Encrypt=False",
                POSTGRESQL => $"XpoProvider=ElrivioPostgres;Server={server};Port={tb_dbPort.Text};User Id={tb_dbUser.Text};Password={QuoteValue(tb_dbPassword.Text)};Database={tb_dbName.Text};Encoding=UTF8",
                _ => string.Empty,
            };

            return connectionString;
        }

        /// <summary>
        /// Quotes a connection string value when it contains characters that need it.
        /// </summary>
        private static string QuoteValue(string value)
        {
            // AppendKeyValuePair writes k=value and quotes the value when connection string syntax
            // needs it; cutting the first two characters removes k= and leaves only the value. For
            // example abc returns abc, while a;b comes back in quotes, so a semicolon in a
            // password cannot split the string.
            System.Text.StringBuilder sb = new();
            System.Data.Common.DbConnectionStringBuilder.AppendKeyValuePair(sb, "k", value);
            return sb.ToString()[2..];
        }

        /// <summary>
        /// Maps the UI choice to the provider name stored in the YAML and compared in
        /// RunTestConnectionAsync. Both SQL Server options share one provider.
        /// </summary>
        private string GetProviderName()
        {
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;

            if (string.IsNullOrEmpty(connectionType))
            {
                _ = MessageBox.Show(Localization.LocalizationResource.ErrorChooseDatabaseType, Localization.LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }

            string providerName = connectionType switch
            {
                WINDOWS_AUTH => "Microsoft.Data.SqlClient",
                SQL_AUTH => "Microsoft.Data.SqlClient",
                POSTGRESQL => "Npgsql",
                _ => throw new ArgumentException(Localization.LocalizationResource.ErrorUnkownDatabaseConnectionType),
            };

            return providerName;
        }

        /// <summary>
        /// Runs on the UI thread after a successful test. The settings are saved before the page is
        /// marked as correctly connected.
        /// </summary>
        private void OnTaskCompleted(string result)
        {
            SaveProperties();

            // Set only after SaveProperties returns, so a save that throws leaves the flag as it
            // was.
            IsCorrectConnection = true;
            lblOK.Visible = true;
            lblOK.Text = result;
            // Evaluates to false here, which disables the download button once a connection works.
            btnUrlPostgre.Enabled = !IsCorrectConnection;

            // The fix button and the rejected address are cleared because the connection they
            // relate to now works.
            btnFixPgHba.Visible = false;
            lastPgHbaIpAddress = null;
        }

        /// <summary>
        /// Re-encrypts the connection string only when the flag exists and parses as true. A
        /// missing flag or a false flag stores plaintext, which keeps the file in the format it was
        /// read in.
        /// </summary>
        private void SaveProperties()
        {
            // Builds the string from the current fields; it is the same string the test built,
            // except that the test also passed it through CleanConnectionString.
            string connectionString = GetConnectionString();

            if (PropertiesYaml.TryGetValue("IsUseConnectionStringEncryptionEnabled", out object? useEncryptionObj))
            {
                // bool.TryParse accepts only true or false in any letter case, so a value such as
                // yes or 1 counts as disabled and the string is stored as plain text.
                if (bool.TryParse(useEncryptionObj?.ToString(), out bool isEncryptionEnabled) && isEncryptionEnabled)
                {
                    // AES is the default. The legacy service is used only when
                    // ConnectionStringEncryptionProvider is exactly "Legacy".
                    VELTETOR.Utils.Security.IConnectionStringEncryption cryptoService = new VELTETOR.Utils.Security.Connection.AesConnectionStringEncryption();

                    
                    if (PropertiesYaml.TryGetValue("ConnectionStringEncryptionProvider", out var providerObj) && providerObj.ToString() == "Legacy")
                    {
                        cryptoService = new VELTETOR.Utils.Security.Connection.LegacyConnectionStringEncryption();
                    }

                    // Preferovaný mód typu z konfigurace (pokud je zadán ve formátu Password, Full nebo PasswordAndUser).
                    if (PropertiesYaml.TryGetValue("ConnectionStringEncryption", out object? encryptionModeObj))
                    {
                        // The mode name is parsed case-insensitively. An unrecognised or missing
                        // mode falls back to Password.
                        if (Enum.TryParse(encryptionModeObj.ToString(), true, out VELTETOR.Utils.Security.ConnectionStringEncryptionMode mode))
                        {
                            // The mode recorded by LoadYaml is reused here, so a string read in
                            // PasswordAndUser mode is written back in PasswordAndUser mode.
                            string encrypted = VELTETOR.Utils.Configuration.ConnectionString.Encrypt(mode, connectionString, cryptoService);
                            PropertiesYaml["ConnectionString"] = encrypted;
                        }
                        else
                        {
                            string encrypted = VELTETOR.Utils.Configuration.ConnectionString.Encrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Password, connectionString, cryptoService);
                            PropertiesYaml["ConnectionString"] = encrypted;
                        }
                    }
                    else
                    {
                        // With no mode key at all, Password mode is used.
                        string encrypted = VELTETOR.Utils.Configuration.ConnectionString.Encrypt(VELTETOR.Utils.Security.ConnectionStringEncryptionMode.Password, connectionString, cryptoService);
                        PropertiesYaml["ConnectionString"] = encrypted;
                    }
                }
                else
                {
                    // The encryption flag is present but not true, so plaintext is stored.
                    PropertiesYaml["ConnectionString"] = GetConnectionString();
                }
            }
            else
            {
                // Ukládání zpět v původní Plaintext verzi pokud option není definován ve VM
                PropertiesYaml["ConnectionString"] = GetConnectionString();
            }


            // Both SQL Server types store the same provider name; the kind of authentication is
            // carried only by Integrated Security inside the string.
            PropertiesYaml["ProviderName"] = GetProviderName();

            // The return value is discarded; the call exists to refresh isLocalhostOnly from the
            // current server text before it is stored.
            _ = GetNormalizedServerName();
            // Stored as a boolean computed from the normalized server text.
            PropertiesYaml["installer-is-localhost-address"] = isLocalhostOnly;

            // The whole dictionary, including untouched keys, is written in one call at the end,
            // so an exception before this line leaves the file unchanged.
            YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
        }

        /// <summary>
        /// InstallerException messages are already localized for the user. Any other exception is
        /// wrapped in the "unexpected error" text.
        /// </summary>
        private void OnTaskFailed(Exception ex)
        {
            if (ex is InstallerException)
            {
                lblError.Text = ex.Message;
            }
            else
            {
                lblError.Text = string.Format(Localization.LocalizationResource.UnexpectedErrorOccurred, ex.Message);
            }

            lblError.Visible = true;

            // Makes sure the log is visible after a failure, so the details written to it can be
            // seen.
            if (!checkBox1.Checked)
            {
                checkBox1.Checked = true;
            }
        }

        /// <summary>
        /// Default level is Info; all log output in this class goes through
        /// richTextBoxLog.UpdateLog here.
        /// </summary>
        private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
        {
            richTextBoxLog.UpdateLog(message, messageType);
        }

        private void UpdateLogInfo(string message)
        {
            UpdateLog(message, LogMessageType.Info);
        }

        private void CheckBox1_CheckedChanged(object? sender, EventArgs e)
        {
            // The log's visibility follows the check box directly; PageInit and OnTaskFailed both
            // check it to show the log.
            richTextBoxLog.Visible = checkBox1.Checked;
        }

        private void BtnCopyLogText_Click(object? sender, EventArgs e)
        {
            // Clipboard.SetText rejects an empty string, so copying is skipped when the log has no
            // text.
            if (richTextBoxLog != null && !string.IsNullOrEmpty(richTextBoxLog.Text))
            {
                Clipboard.SetText(richTextBoxLog.Text);
            }
        }

        private void Btn_togglePassword_Click(object? sender, EventArgs e)
        {
            // Toggles masking. PasswordChar '\0' means no mask character, so the text shows in
            // clear.
            tb_dbPassword.UseSystemPasswordChar = !tb_dbPassword.UseSystemPasswordChar;

            // The button shows an eye while the text is masked and a lock while it is readable.
            if (tb_dbPassword.UseSystemPasswordChar)
            {
                tb_dbPassword.PasswordChar = '*';
                btn_togglePassword.Text = "👁";
            }
            else
            {
                tb_dbPassword.PasswordChar = '\0';
                btn_togglePassword.Text = "🔒";
            }
        }

        /// <summary>
        /// Each type resets the credential fields to its defaults. Windows authentication clears
        /// and locks port, user and password; SQL Server defaults the port to 1433; PostgreSQL
        /// defaults to 5432 and user "postgres".
        /// </summary>
        private void Cb_dbType_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // An empty or unexpected value matches no case and leaves every field as it is.
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;

            switch (connectionType)
            {
                case WINDOWS_AUTH:
                    // Clearing port, user and password also fires TextChanged on each box, which
                    // disables Next.
                    tb_dbPort.Text = string.Empty;
                    // Port, user and password become read-only because the Windows authentication
                    // string built by GetConnectionString carries no user or password.
                    tb_dbPort.ReadOnly = true;
                    tb_dbUser.Text = string.Empty;
                    tb_dbUser.ReadOnly = true;
                    tb_dbPassword.Text = string.Empty;
                    tb_dbPassword.ReadOnly = true;
                    btnUrlPostgre.Enabled = false;
                    btnFixPgHba.Visible = false;
                    lastPgHbaIpAddress = null;
                    btn_togglePassword.Enabled = false;
                    break;

                case SQL_AUTH:
                    // The user box is cleared but the password is left as it was.
                    tb_dbPort.Text = "1433";
                    tb_dbPort.ReadOnly = false;
                    tb_dbUser.Text = string.Empty;
                    btnUrlPostgre.Enabled = false;
                    btnFixPgHba.Visible = false;
                    lastPgHbaIpAddress = null;
                    tb_dbUser.ReadOnly = false;
                    tb_dbPassword.ReadOnly = false;
                    btn_togglePassword.Enabled = true;
                    break;

                // PostgreSQL keeps any visible fix button and stored IP, unlike the other types,
                // which hide the button and drop the IP.
                case POSTGRESQL:
                    tb_dbPort.Text = "5432";
                    tb_dbPort.ReadOnly = false;
                    // These defaults are overwritten right away when ParseAndSetConnectionString
                    // fills the fields after selecting the type.
                    tb_dbUser.Text = "postgres";
                    btnUrlPostgre.Enabled = true;
                    tb_dbUser.ReadOnly = false;
                    tb_dbPassword.ReadOnly = false;
                    btn_togglePassword.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Normalizuje nastavené jméno serveru s ohledem na to zda je localhost do tb_dbServer a zároveň nastavuje isLocalhostOnly.
        /// </summary>
        private string GetNormalizedServerName()
        {
            // Writing the normalized host back into the box can fire TextChanged and so disable
            // Next.
            string server = NetworkHelper.NormalizeHost(tb_dbServer.Text);
            tb_dbServer.Text = server;
            // isLocalhostOnly is recomputed from the normalized text on every call, so it matches
            // what the box shows.
            isLocalhostOnly = NetworkHelper.IsLocalHost(tb_dbServer.Text);

            return server;
        }

        private void BtnUrlPostgre_Click(object? sender, EventArgs e)
        {
            // The minimum version from SettingResource is inserted into the prompt; the browser
            // opens only if the user answers Yes.
            string? pgVersion = SettingResource.MinPostgreVersion;
            try
            {
                if (MessageBox.Show(string.Format(Localization.LocalizationResource.YouRedirectedPostgree, pgVersion), Localization.LocalizationResource.ConnectionDBControl_MessageBox_InstallingPostgre_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // UseShellExecute is needed for Process.Start to open a web address in the
                    // default browser on .NET Core and later, where it defaults to false.
                    _ = Process.Start(new ProcessStartInfo("https://www.postgresql.org/download/windows")
                    {
                        UseShellExecute = true
                    });
                }
            }
            catch (Exception ex)
            {
                // A failure to start the browser is only logged.
                UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_ErrorOpeningUrl, ex.Message), LogMessageType.Error);
            }
        }

        /// <summary>
        /// Any edit to a connection field disables Next, so changed settings must be tested again
        /// before the user can continue.
        /// </summary>
        private void Base_TextChanged(object? sender, EventArgs e)
        {
            // Attached to the server, port, database, user and password boxes, so it also fires
            // when code changes their text, for example during LoadYaml or a type change.
            if (ParentForm is WizardInstalationForm frmWizard)
            {
                frmWizard.NextButton.Enabled = false;
            }
        }

        /// <summary>
        /// Zobrazí kontextovou nabídku s možnostmi fix
        /// </summary>
        private void BtnFixPgHba_Click(object? sender, EventArgs e)
        {
            // The same menu also opens on right-click, because it is assigned as the button's
            // ContextMenuStrip.
            if (contextMenuPgHba != null && contextMenuPgHba.Items.Count > 0)
            {
                // Opens the menu just below the button, anchored at its bottom-left corner.
                contextMenuPgHba.Show(btnFixPgHba, new Point(0, btnFixPgHba.Height));
            }
        }

        /// <summary>
        /// Handler pro automatickou opravu
        /// </summary>
        private async void MenuItemAutoFix_Click(object? sender, EventArgs e)
        {
            // Each awaited menu action catches its own exceptions after the PostgreSQL type check
            // and reports them in the log and a message box.
            await PerformAutoFix().ConfigureAwait(true);
        }

        /// <summary>
        /// Handler pro otevření pg_hba.conf
        /// </summary>
        private async void MenuItemOpenFile_Click(object? sender, EventArgs e)
        {
            await OpenPgHbaConfFile().ConfigureAwait(true);
        }

        /// <summary>
        /// Handler pro otevření postgresql.conf
        /// </summary>
        private async void MenuItemOpenPostgreSqlConf_Click(object? sender, EventArgs e)
        {
            await OpenPostgreSqlConfFile().ConfigureAwait(true);
        }

        /// <summary>
        /// Handler pro restart PostgreSQL služby
        /// </summary>
        private async void MenuItemRestartService_Click(object? sender, EventArgs e)
        {
            // Restarts the service without changing any file; PerformAutoFix includes the same
            // restart as its last step.
            await RestartPostgreSQLService().ConfigureAwait(true);
        }

        /// <summary>
        /// The steps run in order: postgresql.conf listen addresses, then pg_hba.conf, then a
        /// restart. Each file step logs its own failure and lets the next step run. Blocking file
        /// and service work is done with Task.Run so the UI stays responsive.
        /// </summary>
        private async Task PerformAutoFix()
        {
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;

            // The menu can be reached with another type selected, so each PostgreSQL action checks
            // the type first and only shows a warning.
            if (connectionType != POSTGRESQL)
            {
                _ = MessageBox.Show(
                    Localization.LocalizationResource.ConnectionDBControl_MessageBox_PostgreOnly,
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The fix button stays disabled while the fix runs, so the same operation cannot start
            // twice.
            btnFixPgHba.Enabled = false;
            Cursor = Cursors.WaitCursor;

            bool postgreSqlConfFixed = false;
            bool pgHbaConfFixed = false;

            try
            {
                // KROK 1: postgreSql.conf
                UpdateLog(string.Empty, LogMessageType.Info);
                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Title, LogMessageType.Info);
                UpdateLog(string.Empty, LogMessageType.Info);

                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_Checking, LogMessageType.Info);

                // A null or empty path means the file was not found; step one then logs a manual
                // hint and the run goes on with pg_hba.conf.
                string? postgreSqlConfPath = await Task.Run(() => PgConfigHelper.FindPostgreSqlConfFile()).ConfigureAwait(true);

                if (string.IsNullOrEmpty(postgreSqlConfPath))
                {
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_FileNotFound, LogMessageType.Warning);
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_FileNotFound_Manual, LogMessageType.Info);
                }
                else
                {
                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_FileFound, postgreSqlConfPath), LogMessageType.Info);

                    // CheckListenAddresses returning true means the setting is already acceptable,
                    // so no write is done and no restart is needed for this file.
                    bool needsPostgreSqlConfFix = !await Task.Run(() => PgConfigHelper.CheckListenAddresses(postgreSqlConfPath)).ConfigureAwait(true);

                    if (needsPostgreSqlConfFix)
                    {
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_Fixing, LogMessageType.Info);

                        // SetListenAddresses reports failure by returning false, which is logged
                        // with a permission hint rather than thrown.
                        bool success = await Task.Run(() => PgConfigHelper.SetListenAddresses(postgreSqlConfPath)).ConfigureAwait(true);

                        if (success)
                        {
                            UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_Success, LogMessageType.Info);
                            // Recording the change decides below whether a restart is needed.
                            postgreSqlConfFixed = true;
                        }
                        else
                        {
                            UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_Error, LogMessageType.Error);
                            UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_Error_Permission, LogMessageType.Info);
                            UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_Error_Manual, LogMessageType.Info);
                        }
                    }
                    else
                    {
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step1_AlreadyOk, LogMessageType.Info);
                    }
                }

                // KROK 2: pg_hba.conf
                UpdateLog(string.Empty, LogMessageType.Info);
                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_Checking, LogMessageType.Info);

                // pg_hba.conf is searched independently of postgresql.conf, so one file can be
                // fixed while the other is missing.
                string? pgHbaPath = await Task.Run(() => PgConfigHelper.FindPgHbaConfFile()).ConfigureAwait(true);

                if (string.IsNullOrEmpty(pgHbaPath))
                {
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_FileNotFound, LogMessageType.Warning);
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_FileNotFound_Manual, LogMessageType.Info);
                }
                else
                {
                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_FileFound, pgHbaPath), LogMessageType.Info);

                    // KROK 3: Použij IP adresu z chybové zprávy nebo fallback na 127.0.0.1
                    string ipAddressToAdd = lastPgHbaIpAddress ?? "127.0.0.1";
                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_Adding, ipAddressToAdd), LogMessageType.Info);

                    bool success = await Task.Run(() => PgConfigHelper.AddIpAddressToPgHbaConf(pgHbaPath, ipAddressToAdd)).ConfigureAwait(true);

                    if (success)
                    {
                        UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_Success, ipAddressToAdd), LogMessageType.Info);
                        pgHbaConfFixed = true;
                    }
                    else
                    {
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_Error, LogMessageType.Error);
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_Error_Permission, LogMessageType.Info);
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_Error_Manual, LogMessageType.Info);
                        UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step2_Error_ManualRule, ipAddressToAdd), LogMessageType.Info);
                    }
                }

                // KROK 4: Restart služby
                UpdateLog(string.Empty, LogMessageType.Info);

                // Restarts the service only if at least one file was actually changed, so a run
                // that changes nothing leaves the server untouched.
                if (postgreSqlConfFixed || pgHbaConfFixed)
                {
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step3_Restarting, LogMessageType.Info);

                    // PerformAutoFix does not rerun the connection test after the restart, so the
                    // user has to press the test button again to enable Next.
                    bool restartSuccess = await Task.Run(() => PgConfigHelper.RestartPostgreSQLService()).ConfigureAwait(true);

                    if (restartSuccess)
                    {
                        UpdateLog("✓ " + Localization.LocalizationResource.PostgreSQLServiceRestartedSuccessfully, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Completed, LogMessageType.Info);

                        _ = MessageBox.Show(
                            Localization.LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_Success,
                            Localization.LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_Success_Title,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                    else
                    {
                        // A failed restart leaves the edited files as they are and only warns,
                        // with a manual hint.
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step3_Warning, LogMessageType.Warning);
                        UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_Step3_Warning_Manual, LogMessageType.Info);

                        _ = MessageBox.Show(
                            Localization.LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_RestartWarning,
                            Localization.LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_RestartWarning_Title,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    // Neither file was changed, for example because listen addresses were already
                    // acceptable and pg_hba.conf was not found, so no restart is attempted.
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_AutoFix_NoChanges, LogMessageType.Info);

                    _ = MessageBox.Show(
                        Localization.LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_NoChanges,
                        Localization.LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_NoChanges_Title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the run here, so the steps after the failing one are not
                // attempted.
                UpdateLog(string.Format(Localization.LocalizationResource.ErrorPowerShell, ex.Message), LogMessageType.Error);
                if (ex.InnerException != null)
                {
                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_Detail, ex.InnerException.Message), LogMessageType.Error);
                }

                _ = MessageBox.Show(
                    string.Format(Localization.LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_Error, ex.Message),
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                // Re-enabled in finally so the button works again even after an exception.
                btnFixPgHba.Enabled = true;
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Provede otevření konfiguračního souboru pg_hba.conf pro postgreSQL v manuální konfiguraci
        /// </summary>
        private async Task OpenPgHbaConfFile()
        {
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;

            if (connectionType != POSTGRESQL)
            {
                _ = MessageBox.Show(
                    Localization.LocalizationResource.ConnectionDBControl_MessageBox_PostgreOnly,
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            Cursor = Cursors.WaitCursor;

            try
            {
                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_SearchingPgHbaConf, LogMessageType.Info);

                // Only the search runs on a worker thread; the editor is opened on the UI thread.
                string? pgHbaPath = await Task.Run(() => PgConfigHelper.FindPgHbaConfFile()).ConfigureAwait(true);

                if (string.IsNullOrEmpty(pgHbaPath))
                {
                    // A missing pg_hba.conf is logged at Info level and explained in a message
                    // box.
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_SearchingPgHbaConf_Error, LogMessageType.Info);

                    _ = MessageBox.Show(
                        Localization.LocalizationResource.ConnectionDBControl_MessageBox_PgHbaConfNotFound,
                        Localization.LocalizationResource.Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
                else
                {
                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_OpeningFile, pgHbaPath), LogMessageType.Info);
                    // Only opens the file for manual editing. Nothing is restarted; changes made
                    // by hand need the restart menu item afterwards.
                    PgConfigHelper.OpenPgHbaConfFileInEditor(pgHbaPath);
                }
            }
            catch (Exception ex)
            {
                UpdateLog(string.Format(Localization.LocalizationResource.ErrorPowerShell, ex.Message), LogMessageType.Error);

                _ = MessageBox.Show(
                    string.Format(Localization.LocalizationResource.ConnectionDBControl_MessageBox_OpeningFile_Error, ex.Message),
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Provede otevření konfiguračního souboru postgresql.conf pro postgreSql v manuální konfiguraci
        /// </summary>
        private async Task OpenPostgreSqlConfFile()
        {
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;

            if (connectionType != POSTGRESQL)
            {
                _ = MessageBox.Show(
                    Localization.LocalizationResource.ConnectionDBControl_MessageBox_PostgreOnly,
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            Cursor = Cursors.WaitCursor;

            try
            {
                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_SearchingPostgreSqlConf, LogMessageType.Info);

                string? postgreSqlConfPath = await Task.Run(() => PgConfigHelper.FindPostgreSqlConfFile())
                                                         .ConfigureAwait(true);

                if (string.IsNullOrEmpty(postgreSqlConfPath))
                {
                    // Unlike the pg_hba.conf search, a missing postgresql.conf is logged as an
                    // error.
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_SearchingPostgreSqlConf_Error, LogMessageType.Error);

                    _ = MessageBox.Show(
                        Localization.LocalizationResource.ConnectionDBControl_MessageBox_PostgreSqlConfNotFound,
                        Localization.LocalizationResource.Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
                else
                {
                    UpdateLog(string.Format(Localization.LocalizationResource.ConnectionDBControl_Log_OpeningFile, postgreSqlConfPath), LogMessageType.Info);
                    // Uses the same editor helper as pg_hba.conf to open postgresql.conf.
                    PgConfigHelper.OpenPgHbaConfFileInEditor(postgreSqlConfPath);
                }
            }
            catch (Exception ex)
            {
                UpdateLog(string.Format(Localization.LocalizationResource.ErrorPowerShell, ex.Message), LogMessageType.Error);

                _ = MessageBox.Show(
                    string.Format(Localization.LocalizationResource.ConnectionDBControl_MessageBox_OpeningFile_Error, ex.Message),
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Provede restart služby postgreSql na serveru
        /// </summary>
        private async Task RestartPostgreSQLService()
        {
            string connectionType = cb_dbType.SelectedItem?.ToString() ?? string.Empty;

            if (connectionType != POSTGRESQL)
            {
                _ = MessageBox.Show(
                    Localization.LocalizationResource.ConnectionDBControl_MessageBox_PostgreOnly,
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The fix button is disabled during the restart, the same guard PerformAutoFix uses,
            // so no auto-fix or second restart can be started from it meanwhile.
            btnFixPgHba.Enabled = false;
            Cursor = Cursors.WaitCursor;

            try
            {
                UpdateLog(string.Empty, LogMessageType.Info);
                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_RestartService_Title, LogMessageType.Info);
                UpdateLog(string.Empty, LogMessageType.Info);

                UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_RestartService_Restarting, LogMessageType.Info);

                // A false result is reported as a warning with manual steps; exceptions go to the
                // catch below.
                bool success = await Task.Run(() => PgConfigHelper.RestartPostgreSQLService()).ConfigureAwait(true);

                if (success)
                {
                    UpdateLog(Localization.LocalizationResource.PostgreSQLServiceRestartedSuccessfully, LogMessageType.Info);

                    _ = MessageBox.Show(
                        Localization.LocalizationResource.PostgreSQLServiceRestartedSuccessfully,
                        Localization.LocalizationResource.ConnectionDBControl_MessageBox_RestartService_Success_Title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
                else
                {
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_RestartService_Error, LogMessageType.Error);
                    UpdateLog(Localization.LocalizationResource.ConnectionDBControl_Log_RestartService_Error_Manual, LogMessageType.Info);

                    _ = MessageBox.Show(
                        Localization.LocalizationResource.ConnectionDBControl_MessageBox_RestartService_Error,
                        Localization.LocalizationResource.Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                UpdateLog(string.Format(Localization.LocalizationResource.ErrorPowerShell, ex.Message), LogMessageType.Error);

                _ = MessageBox.Show(
                    string.Format(Localization.LocalizationResource.ConnectionDBControl_MessageBox_RestartService_Error2, ex.Message),
                    Localization.LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                btnFixPgHba.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// errorProvider is created as a field rather than added to components, so it needs to be
        /// disposed here separately.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                errorProvider?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree from localized resources and wires the event handlers: the five
        /// text boxes share Base_TextChanged, the combo box raises Cb_dbType_SelectedIndexChanged,
        /// and the fix button gets the context menu both as its right-click menu and for
        /// BtnFixPgHba_Click. The menu and the tooltip are registered in components, which Dispose
        /// releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new(typeof(ConnectionDBControl));
            tableLayoutPanel1 = new TableLayoutPanel();
            btnUrlPostgre = new Button();
            gb_Databaze = new GroupBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            lbl_dbType = new Label();
            btn_togglePassword = new Button();
            cb_dbType = new ComboBox();
            tb_dbPassword = new TextBox();
            lbl_dbServer = new Label();
            lbl_dbPassword = new Label();
            tb_dbServer = new TextBox();
            tb_dbUser = new TextBox();
            lbl_dbName = new Label();
            lbl_dbUser = new Label();
            tb_dbName = new TextBox();
            tb_dbPort = new TextBox();
            lbl_dbPort = new Label();
            lblOK = new Label();
            richTextBoxLog = new RichTextBox();
            lblError = new Label();
            tableLayoutPanel2 = new TableLayoutPanel();
            lblTitle = new Label();
            logoPictureBox = new PictureBox();
            lblWelcomeText = new RichTextBox();
            checkBox1 = new CheckBox();
            btnCopyLogText = new Button();
            btnFixPgHba = new Button();
            contextMenuPgHba = new ContextMenuStrip(components);
            menuItemAutoFix = new ToolStripMenuItem();
            menuItemOpenFile = new ToolStripMenuItem();
            menuItemOpenPostgreSqlConf = new ToolStripMenuItem();
            menuItemRestartService = new ToolStripMenuItem();
            btnTestConnectionDB = new Button();
            toolTip1 = new ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            gb_Databaze.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            contextMenuPgHba.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(btnUrlPostgre, 2, 2);
            tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 1);
            tableLayoutPanel1.Controls.Add(lblOK, 0, 4);
            tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 7);
            tableLayoutPanel1.Controls.Add(lblError, 0, 3);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(checkBox1, 0, 6);
            tableLayoutPanel1.Controls.Add(btnCopyLogText, 3, 6);
            tableLayoutPanel1.Controls.Add(btnFixPgHba, 0, 5);
            tableLayoutPanel1.Controls.Add(btnTestConnectionDB, 1, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // btnUrlPostgre
            // 
            resources.ApplyResources(btnUrlPostgre, "btnUrlPostgre");
            btnUrlPostgre.Name = "btnUrlPostgre";
            toolTip1.SetToolTip(btnUrlPostgre, resources.GetString("btnUrlPostgre.ToolTip"));
            btnUrlPostgre.UseVisualStyleBackColor = true;
            btnUrlPostgre.Click += BtnUrlPostgre_Click;
            // 
            // gb_Databaze
            // 
            resources.ApplyResources(gb_Databaze, "gb_Databaze");
            tableLayoutPanel1.SetColumnSpan(gb_Databaze, 5);
            gb_Databaze.Controls.Add(tableLayoutPanel3);
            gb_Databaze.Name = "gb_Databaze";
            gb_Databaze.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(lbl_dbType, 0, 0);
            tableLayoutPanel3.Controls.Add(btn_togglePassword, 4, 4);
            tableLayoutPanel3.Controls.Add(cb_dbType, 1, 0);
            tableLayoutPanel3.Controls.Add(tb_dbPassword, 3, 4);
            tableLayoutPanel3.Controls.Add(lbl_dbServer, 0, 1);
            tableLayoutPanel3.Controls.Add(lbl_dbPassword, 2, 4);
            tableLayoutPanel3.Controls.Add(tb_dbServer, 1, 1);
            tableLayoutPanel3.Controls.Add(tb_dbUser, 1, 4);
            tableLayoutPanel3.Controls.Add(lbl_dbName, 0, 2);
            tableLayoutPanel3.Controls.Add(lbl_dbUser, 0, 4);
            tableLayoutPanel3.Controls.Add(tb_dbName, 1, 2);
            tableLayoutPanel3.Controls.Add(tb_dbPort, 3, 1);
            tableLayoutPanel3.Controls.Add(lbl_dbPort, 2, 1);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lbl_dbType
            // 
            resources.ApplyResources(lbl_dbType, "lbl_dbType");
            lbl_dbType.Name = "lbl_dbType";
            toolTip1.SetToolTip(lbl_dbType, resources.GetString("lbl_dbType.ToolTip"));
            // 
            // btn_togglePassword
            // 
            resources.ApplyResources(btn_togglePassword, "btn_togglePassword");
            btn_togglePassword.Name = "btn_togglePassword";
            toolTip1.SetToolTip(btn_togglePassword, resources.GetString("btn_togglePassword.ToolTip"));
            btn_togglePassword.UseVisualStyleBackColor = true;
            btn_togglePassword.Click += Btn_togglePassword_Click;
            // 
            // cb_dbType
            // 
            resources.ApplyResources(cb_dbType, "cb_dbType");
            cb_dbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_dbType.FormattingEnabled = true;
            cb_dbType.Name = "cb_dbType";
            cb_dbType.SelectedIndexChanged += Cb_dbType_SelectedIndexChanged;
            // 
            // tb_dbPassword
            // 
            resources.ApplyResources(tb_dbPassword, "tb_dbPassword");
            tb_dbPassword.Name = "tb_dbPassword";
            tb_dbPassword.UseSystemPasswordChar = true;
            tb_dbPassword.TextChanged += Base_TextChanged;
            // 
            // lbl_dbServer
            // 
            resources.ApplyResources(lbl_dbServer, "lbl_dbServer");
            lbl_dbServer.Name = "lbl_dbServer";
            toolTip1.SetToolTip(lbl_dbServer, resources.GetString("lbl_dbServer.ToolTip"));
            // 
            // lbl_dbPassword
            // 
            resources.ApplyResources(lbl_dbPassword, "lbl_dbPassword");
            lbl_dbPassword.Name = "lbl_dbPassword";
            toolTip1.SetToolTip(lbl_dbPassword, resources.GetString("lbl_dbPassword.ToolTip"));
            // 
            // tb_dbServer
            // 
            resources.ApplyResources(tb_dbServer, "tb_dbServer");
            tb_dbServer.Name = "tb_dbServer";
            tb_dbServer.TextChanged += Base_TextChanged;
            // 
            // tb_dbUser
            // 
            resources.ApplyResources(tb_dbUser, "tb_dbUser");
            tb_dbUser.Name = "tb_dbUser";
            tb_dbUser.TextChanged += Base_TextChanged;
            // 
            // lbl_dbName
            // 
            resources.ApplyResources(lbl_dbName, "lbl_dbName");
            lbl_dbName.Name = "lbl_dbName";
            toolTip1.SetToolTip(lbl_dbName, resources.GetString("lbl_dbName.ToolTip"));
            // 
            // lbl_dbUser
            // 
            resources.ApplyResources(lbl_dbUser, "lbl_dbUser");
            lbl_dbUser.Name = "lbl_dbUser";
            toolTip1.SetToolTip(lbl_dbUser, resources.GetString("lbl_dbUser.ToolTip"));
            // 
            // tb_dbName
            // 
            resources.ApplyResources(tb_dbName, "tb_dbName");
            tb_dbName.Name = "tb_dbName";
            tb_dbName.TextChanged += Base_TextChanged;
            // 
            // tb_dbPort
            // 
            resources.ApplyResources(tb_dbPort, "tb_dbPort");
            tb_dbPort.Name = "tb_dbPort";
            tb_dbPort.TextChanged += Base_TextChanged;
            // 
            // lbl_dbPort
            // 
            resources.ApplyResources(lbl_dbPort, "lbl_dbPort");
            lbl_dbPort.Name = "lbl_dbPort";
            toolTip1.SetToolTip(lbl_dbPort, resources.GetString("lbl_dbPort.ToolTip"));
            // 
            // lblOK
            // 
            resources.ApplyResources(lblOK, "lblOK");
            tableLayoutPanel1.SetColumnSpan(lblOK, 5);
            lblOK.ForeColor = Color.ForestGreen;
            lblOK.Name = "lblOK";
            // 
            // richTextBoxLog
            // 
            tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 5);
            resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
            richTextBoxLog.Name = "richTextBoxLog";
            richTextBoxLog.ReadOnly = true;
            // 
            // lblError
            // 
            resources.ApplyResources(lblError, "lblError");
            tableLayoutPanel1.SetColumnSpan(lblError, 5);
            lblError.ForeColor = Color.Firebrick;
            lblError.Name = "lblError";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 5);
            tableLayoutPanel2.Controls.Add(lblTitle, 0, 0);
            tableLayoutPanel2.Controls.Add(logoPictureBox, 1, 0);
            tableLayoutPanel2.Controls.Add(lblWelcomeText, 0, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // logoPictureBox
            // 
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
            logoPictureBox.Image = Properties.Resources.DBConnect;
            logoPictureBox.Name = "logoPictureBox";
            tableLayoutPanel2.SetRowSpan(logoPictureBox, 2);
            logoPictureBox.TabStop = false;
            // 
            // lblWelcomeText
            // 
            lblWelcomeText.BackColor = SystemColors.Control;
            lblWelcomeText.BorderStyle = BorderStyle.None;
            resources.ApplyResources(lblWelcomeText, "lblWelcomeText");
            lblWelcomeText.Name = "lblWelcomeText";
            lblWelcomeText.ReadOnly = true;
            tableLayoutPanel2.SetRowSpan(lblWelcomeText, 2);
            // 
            // checkBox1
            // 
            resources.ApplyResources(checkBox1, "checkBox1");
            checkBox1.Name = "checkBox1";
            checkBox1.UseVisualStyleBackColor = true;
            checkBox1.CheckedChanged += CheckBox1_CheckedChanged;
            // 
            // btnCopyLogText
            // 
            resources.ApplyResources(btnCopyLogText, "btnCopyLogText");
            btnCopyLogText.Name = "btnCopyLogText";
            btnCopyLogText.UseVisualStyleBackColor = true;
            btnCopyLogText.Click += BtnCopyLogText_Click;
            // 
            // btnFixPgHba
            // 
            btnFixPgHba.ContextMenuStrip = contextMenuPgHba;
            resources.ApplyResources(btnFixPgHba, "btnFixPgHba");
            btnFixPgHba.Name = "btnFixPgHba";
            toolTip1.SetToolTip(btnFixPgHba, resources.GetString("btnFixPgHba.ToolTip"));
            btnFixPgHba.UseVisualStyleBackColor = true;
            btnFixPgHba.Click += BtnFixPgHba_Click;
            // 
            // contextMenuPgHba
            // 
            contextMenuPgHba.Items.AddRange(new ToolStripItem[] { menuItemAutoFix, menuItemOpenFile, menuItemOpenPostgreSqlConf, menuItemRestartService });
            contextMenuPgHba.Name = "contextMenuPgHba";
            resources.ApplyResources(contextMenuPgHba, "contextMenuPgHba");
            // 
            // menuItemAutoFix
            // 
            menuItemAutoFix.Name = "menuItemAutoFix";
            resources.ApplyResources(menuItemAutoFix, "menuItemAutoFix");
            menuItemAutoFix.Click += MenuItemAutoFix_Click;
            // 
            // menuItemOpenFile
            // 
            menuItemOpenFile.Name = "menuItemOpenFile";
            resources.ApplyResources(menuItemOpenFile, "menuItemOpenFile");
            menuItemOpenFile.Click += MenuItemOpenFile_Click;
            // 
            // menuItemOpenPostgreSqlConf
            // 
            menuItemOpenPostgreSqlConf.Name = "menuItemOpenPostgreSqlConf";
            resources.ApplyResources(menuItemOpenPostgreSqlConf, "menuItemOpenPostgreSqlConf");
            menuItemOpenPostgreSqlConf.Click += MenuItemOpenPostgreSqlConf_Click;
            // 
            // menuItemRestartService
            // 
            menuItemRestartService.Name = "menuItemRestartService";
            resources.ApplyResources(menuItemRestartService, "menuItemRestartService");
            menuItemRestartService.Click += MenuItemRestartService_Click;
            // 
            // btnTestConnectionDB
            // 
            resources.ApplyResources(btnTestConnectionDB, "btnTestConnectionDB");
            btnTestConnectionDB.Name = "btnTestConnectionDB";
            toolTip1.SetToolTip(btnTestConnectionDB, resources.GetString("btnTestConnectionDB.ToolTip"));
            btnTestConnectionDB.UseVisualStyleBackColor = true;
            btnTestConnectionDB.Click += BtnTestConnectionDB_Click;
            // 
            // toolTip1
            // 
            toolTip1.BackColor = SystemColors.GradientInactiveCaption;
            toolTip1.IsBalloon = true;
            // 
            // ConnectionDBControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ConnectionDBControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            gb_Databaze.ResumeLayout(false);
            gb_Databaze.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            contextMenuPgHba.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Owns the context menu and the tooltip created in InitializeComponent; released in
        /// Dispose.
        /// </summary>
        private IContainer? components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private PictureBox logoPictureBox;
        private Label lblTitle;
        private RichTextBox lblWelcomeText;
        private Button btnTestConnectionDB;
        private TableLayoutPanel tableLayoutPanel2;
        private Label lblError;
        /// <summary>
        /// Controls whether richTextBoxLog is visible.
        /// </summary>
        private CheckBox checkBox1;
        private Button btnCopyLogText;
        private Label lblOK;
        private GroupBox gb_Databaze;
        private Button btn_togglePassword;
        private TextBox tb_dbPassword;
        private Label lbl_dbPassword;
        private TextBox tb_dbUser;
        private Label lbl_dbUser;
        private TextBox tb_dbPort;
        private Label lbl_dbPort;
        private TextBox tb_dbName;
        private Label lbl_dbName;
        /// <summary>
        /// Normalized in place by GetNormalizedServerName before every test, save and forward
        /// navigation.
        /// </summary>
        private TextBox tb_dbServer;
        private Label lbl_dbServer;
        /// <summary>
        /// Its selected string is the single source of the database type when the string is built,
        /// tested and saved.
        /// </summary>
        private ComboBox cb_dbType;
        private Label lbl_dbType;
        private TableLayoutPanel tableLayoutPanel3;
        private Button btnUrlPostgre;
        /// <summary>
        /// Made visible only after a PostgreSQL rejection on a local server; hidden again by page
        /// initialization, a new test, a successful test or a change to a SQL Server type, and
        /// disabled while an auto-fix or restart runs.
        /// </summary>
        private Button btnFixPgHba;
        private ContextMenuStrip contextMenuPgHba;
        private ToolStripMenuItem menuItemAutoFix;
        private ToolStripMenuItem menuItemOpenFile;
        private ToolStripMenuItem menuItemOpenPostgreSqlConf;
        private ToolStripMenuItem menuItemRestartService;
        private ToolTip toolTip1;
        /// <summary>
        /// Read-only log for all messages on this page; hidden at construction and shown through
        /// checkBox1.
        /// </summary>
        private RichTextBox richTextBoxLog;
    }
}
