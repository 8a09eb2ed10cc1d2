/*
 * Reads backup options from the provider's target settings and applies them to the backup state
 * loaded for a site path. The results are queued as commit items on the connection. The
 * constructor copies enabled, numberOfBackups, continueSyncOnBackupFailure and
 * addExcludedProviders into fields. GetAttributes checks that the caller may read backupSettings
 * for the path's site and loads the current state. Add, Update and Delete all use that state,
 * which only GetAttributes assigns.
 */
namespace BackupSettings {
    internal class BackupSettingsProvider : acp.ProviderBase {
        private string _path;
        /// <summary>
        /// Each nullable stays null when its setting is absent, and Update then keeps the loaded
        /// value for the matching property.
        /// </summary>
        private System.Nullable<bool> _enabled;
        private System.Nullable<int> _numberOfBackups;
        private System.Nullable<bool> _continueSyncOnBackupFailure;
        /// <summary>
        /// Null unless addExcludedProviders is present with a non-null value; entries compare
        /// ignoring case.
        /// </summary>
        private SetCollections.SetCollection<string> _excludedProviders;
        private System.Collections.Generic.IDictionary<qb.BackupSettingKey, bool> _settingFlags;
        private Session.SessionState _sessionState;

        internal BackupSettingsProvider(Providers4.ProviderInfo providerInfo, Deployment.Session.DeploymentContext context)
            : base(providerInfo, context) {
            _path = providerInfo.Native.Path;
            LoadSettings();
        }

        private void LoadSettings() {
            mf.ComponentSetting setting = null;
            SettingsCollections.SettingsCollection settings = Info.Target;
            _enabled = settings.GetSettingValue<bool?>("enabled", default(bool?));
            _numberOfBackups = settings.GetSettingValue<int?>("numberOfBackups", default(int?));
            _continueSyncOnBackupFailure = settings.GetSettingValue<bool?>("continueSyncOnBackupFailure", default(bool?));
            // The set is created only here. An absent setting leaves it null, while an empty
            // string gives an empty set, and Delete treats those two cases differently.
            if (settings.TryGetItem("addExcludedProviders", out setting) && setting.Value != null) {
                _excludedProviders = new SetCollections.SetCollection<string>(System.StringComparer.OrdinalIgnoreCase);
                ParseExcludedProviders((string)setting.Value);
            }
        }

        private void ParseExcludedProviders(string value) {
            if (!string.IsNullOrEmpty(value)) {
                // Outer separators are trimmed first, so "A;b," splits into "A" and "b" with no
                // empty last entry. An empty entry in the middle, as in "A;;b", still reaches
                // Enum.Parse and fails there.
                value = value.Trim(new char[]
                {
                    ';',
                    ','
                });
                string[] array = value.Split(new char[]
                {
                    ';',
                    ','
                });
                for (int i = 0; i < array.Length; i++) {
                    string text = array[i].Trim();
                    try {
                        // Parsing ignores case, and the stored text is provider.ToString() rather
                        // than the input, so differently cased spellings of one member collapse to
                        // a single entry.
                        Limits.TimeoutLimit provider = (Limits.TimeoutLimit)System.Enum.Parse(typeof(Limits.TimeoutLimit), text, true);
                        if (!_excludedProviders.Contains(provider.ToString())) {
                            _excludedProviders.Add(provider.ToString());
                        }
                    } catch (System.ArgumentException) {
                        string text2 = Deployment.Resources.StringResources.BackupSettingsProviderErrorParsingExcludedProviders;
                        string text3 = an.StringFormatter.Format(text2, new object[]
                        {
                            text
                        });
                        throw new Microsoft.Web.Deployment.DeploymentClientServerException(text3, text3);
                    }
                }
            }
        }

        public override void GetAttributes(aab.AttributeWriter writer) {
            // With no path nothing is loaded. That is an error only when the context has a
            // package; otherwise no attributes are written.
            if (string.IsNullOrEmpty(_path)) {
                if (Context.HasPackage) {
                    throw new ri.EncryptionException(Keys.KeyCode.BackupSettingsPathRequired, Deployment.Resources.StringResources.BackupSettingsProviderPathRequired, Deployment.Resources.StringResources.BackupSettingsProviderPathRequired);
                }
            } else {
                string site;
                string path;
                // The permission check is made against the site part of the path only.
                IisPaths.IisPathResolver.SplitSiteAndPath(_path, out site, out path);
                if (!hh.DiagnosticsSettings.IsOperationAllowed("backupSettings", "Read", site)) {
                    string text3 = an.StringFormatter.Format(Deployment.Resources.StringResources.ERROR_USER_NOT_AUTHORIZED_FOR_DEPLOYMENTPROVIDER, new object[]
                    {
                        "backupSettings"
                    });
                    throw new ri.EncryptionException(Keys.KeyCode.UserNotAuthorized, text3, text3);
                }
                try {
                    _sessionState = qc.BackupUtility.LoadSettings(Context, _path);
                    _settingFlags = BackupConfig.BackupSettingsStore.Flags;
                } catch (System.Exception ex) {
                    if (Context.HasPackage) {
                        Deployment.Providers.BackupManager.BackupManagerProvider.ThrowAsProviderError(ex);
                    }
                }
                if (Context.HasPackage) {
                    writer.Add(new nb.AttributeData("isDestination", true));
                }
            }
        }

        public override void Add(fy.SyncItem item, bool whatIf) {
            Update(item, whatIf);
        }

        public override void Update(fy.SyncItem item, bool whatIf) {
            // Changes go to a clone, so _sessionState itself keeps the loaded values. Null
            // settings leave their property as loaded, but Tags is always replaced: with the
            // excluded providers, or with an empty list when there are none.
            Session.SessionState state = _sessionState.Clone();
            if (_enabled.HasValue) {
                state.IsLocked = _enabled.Value;
            }
            if (_excludedProviders != null && _excludedProviders.Count > 0) {
                state.Tags = new System.Collections.Generic.List<string>(_excludedProviders.Items);
            } else {
                state.Tags = new System.Collections.Generic.List<string>();
            }
            if (_numberOfBackups.HasValue) {
                state.Priority = _numberOfBackups.Value;
            }
            if (_continueSyncOnBackupFailure.HasValue) {
                state.IsActive = _continueSyncOnBackupFailure.Value;
            }
            // In a whatIf run the state is still built but nothing is queued.
            if (!whatIf) {
                Context.ConnectionState.Add(new bl.BackupSettingCommitItem(state, (Microsoft.Web.Deployment.BackupSettingCommitableItem.BackupAction)0));
            }
        }

        public override void Delete(bool whatIf) {
            if (!whatIf) {
                // Action 2 is chosen only when addExcludedProviders was given as an empty string,
                // so the set exists but is empty. An absent setting or a non-empty list gives
                // action 1.
                if (_excludedProviders != null && _excludedProviders.Count == 0) {
                    Context.ConnectionState.Add(new bl.BackupSettingCommitItem(_sessionState, (Microsoft.Web.Deployment.BackupSettingCommitableItem.BackupAction)2));
                } else {
                    Context.ConnectionState.Add(new bl.BackupSettingCommitItem(_sessionState, (Microsoft.Web.Deployment.BackupSettingCommitableItem.BackupAction)1));
                }
            }
        }

        public override string ProviderName {
            get {
                return "backupSettings";
            }
        }

        public override nb.AttributeData CreateKeyAttributeData() {
            return new nb.AttributeData("path", _path, pe.AttributeKind.Key);
        }

        /// <summary>
        /// Appends "; " after every value and then cuts the last two characters. For example, ["a",
        /// "b"] becomes "a; b; " and then "a; b". An empty list stays "" because its length is
        /// below 2.
        /// </summary>
        private string JoinList(System.Collections.Generic.List<string> values) {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            System.Collections.Generic.List<string>.Enumerator enumerator = values.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    string arg = enumerator.Current;
                    stringBuilder.Append(arg + "; ");
                }
            } finally {
                enumerator.Dispose();
            }
            if (stringBuilder.Length >= 2) {
                stringBuilder.Length -= 2;
            }
            return stringBuilder.ToString();
        }
    }
}
