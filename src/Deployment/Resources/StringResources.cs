using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Deployment.Resources {
    /// <summary>
    /// Strongly typed access to the localized strings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal class StringResources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal StringResources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager Resources {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("\u245BK\u2008⑥↖◣■➹.⁶✸◶₨⌫↿❽⦶", typeof(StringResources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AboNotInstalled {
            get { return Resources.GetString("AboNotInstalled", resourceCulture); }
        }
        internal static string AccessControl_InvalidHandle {
            get { return Resources.GetString("AccessControl_InvalidHandle", resourceCulture); }
        }
        internal static string ActionIgnoredWhenDestinationIsDacPacFile {
            get { return Resources.GetString("ActionIgnoredWhenDestinationIsDacPacFile", resourceCulture); }
        }
        internal static string AddChildFailedWithLinkExtension {
            get { return Resources.GetString("AddChildFailedWithLinkExtension", resourceCulture); }
        }
        internal static string AddChildNotSupported {
            get { return Resources.GetString("AddChildNotSupported", resourceCulture); }
        }
        internal static string AddChildObjectMessage {
            get { return Resources.GetString("AddChildObjectMessage", resourceCulture); }
        }
        internal static string AddDirectoryMessage {
            get { return Resources.GetString("AddDirectoryMessage", resourceCulture); }
        }
        internal static string AddElementErrorMessage {
            get { return Resources.GetString("AddElementErrorMessage", resourceCulture); }
        }
        internal static string AddExcludedProvidersSettingInfoDescription {
            get { return Resources.GetString("AddExcludedProvidersSettingInfoDescription", resourceCulture); }
        }
        internal static string AddExcludedProvidersSettingInfoFriendlyName {
            get { return Resources.GetString("AddExcludedProvidersSettingInfoFriendlyName", resourceCulture); }
        }
        internal static string AddFileMessage {
            get { return Resources.GetString("AddFileMessage", resourceCulture); }
        }
        internal static string AddingAclMessage {
            get { return Resources.GetString("AddingAclMessage", resourceCulture); }
        }
        internal static string AddingContentPathMessage {
            get { return Resources.GetString("AddingContentPathMessage", resourceCulture); }
        }
        internal static string AddingDatabaseMessage {
            get { return Resources.GetString("AddingDatabaseMessage", resourceCulture); }
        }
        internal static string AddingDatabaseScriptMessage {
            get { return Resources.GetString("AddingDatabaseScriptMessage", resourceCulture); }
        }
        internal static string AddingIISAppMessage {
            get { return Resources.GetString("AddingIISAppMessage", resourceCulture); }
        }
        internal static string AddingParameter {
            get { return Resources.GetString("AddingParameter", resourceCulture); }
        }
        internal static string AddNewDestination {
            get { return Resources.GetString("AddNewDestination", resourceCulture); }
        }
        internal static string AddObjectMessage {
            get { return Resources.GetString("AddObjectMessage", resourceCulture); }
        }
        internal static string AddSerializedChildObjectMessage {
            get { return Resources.GetString("AddSerializedChildObjectMessage", resourceCulture); }
        }
        internal static string AddSerializedObjectMessage {
            get { return Resources.GetString("AddSerializedObjectMessage", resourceCulture); }
        }
        internal static string AgentBadRequestHeader {
            get { return Resources.GetString("AgentBadRequestHeader", resourceCulture); }
        }
        internal static string AgentBadRequestHeaderMethodGetProvider {
            get { return Resources.GetString("AgentBadRequestHeaderMethodGetProvider", resourceCulture); }
        }
        internal static string AgentBadRequestHeaderProviderNameGetProvider {
            get { return Resources.GetString("AgentBadRequestHeaderProviderNameGetProvider", resourceCulture); }
        }
        internal static string AgentExpectingHeader {
            get { return Resources.GetString("AgentExpectingHeader", resourceCulture); }
        }
        internal static string AgentGetProviderRequestNotSupportedWithPreviousVersions {
            get { return Resources.GetString("AgentGetProviderRequestNotSupportedWithPreviousVersions", resourceCulture); }
        }
        internal static string AgentHandledErrorTraceMessage {
            get { return Resources.GetString("AgentHandledErrorTraceMessage", resourceCulture); }
        }
        internal static string AgentPreAuthenticating {
            get { return Resources.GetString("AgentPreAuthenticating", resourceCulture); }
        }
        internal static string AgentRequestFailure {
            get { return Resources.GetString("AgentRequestFailure", resourceCulture); }
        }
        internal static string AgentRequestingPayload {
            get { return Resources.GetString("AgentRequestingPayload", resourceCulture); }
        }
        internal static string AgentRetryingSync {
            get { return Resources.GetString("AgentRetryingSync", resourceCulture); }
        }
        internal static string AgentReturnedAccepted {
            get { return Resources.GetString("AgentReturnedAccepted", resourceCulture); }
        }
        internal static string AgentSourceIncomplete {
            get { return Resources.GetString("AgentSourceIncomplete", resourceCulture); }
        }
        internal static string AgentUnavailableFailure {
            get { return Resources.GetString("AgentUnavailableFailure", resourceCulture); }
        }
        internal static string AgentUnexpectedElement {
            get { return Resources.GetString("AgentUnexpectedElement", resourceCulture); }
        }
        internal static string AgentUnhandledErrorTraceMessage {
            get { return Resources.GetString("AgentUnhandledErrorTraceMessage", resourceCulture); }
        }
        internal static string AgentXMLException {
            get { return Resources.GetString("AgentXMLException", resourceCulture); }
        }
        internal static string AlreadyDeclaredParameter {
            get { return Resources.GetString("AlreadyDeclaredParameter", resourceCulture); }
        }
        internal static string AmbigousMatchForMethodName {
            get { return Resources.GetString("AmbigousMatchForMethodName", resourceCulture); }
        }
        internal static string ApphostAuthOverrideAuthNotSupportedOnAntares {
            get { return Resources.GetString("ApphostAuthOverrideAuthNotSupportedOnAntares", resourceCulture); }
        }
        internal static string ApphostAuthOverrideAuthSettingNotFound {
            get { return Resources.GetString("ApphostAuthOverrideAuthSettingNotFound", resourceCulture); }
        }
        internal static string ApphostAuthOverrideDescription {
            get { return Resources.GetString("ApphostAuthOverrideDescription", resourceCulture); }
        }
        internal static string ApphostAuthOverrideFriendlyName {
            get { return Resources.GetString("ApphostAuthOverrideFriendlyName", resourceCulture); }
        }
        internal static string ApphostAuthOverrideModes {
            get { return Resources.GetString("ApphostAuthOverrideModes", resourceCulture); }
        }
        internal static string ApphostAuthOverridePathError {
            get { return Resources.GetString("ApphostAuthOverridePathError", resourceCulture); }
        }
        internal static string ApphostAuthOverridePathIgnoredOnSource {
            get { return Resources.GetString("ApphostAuthOverridePathIgnoredOnSource", resourceCulture); }
        }
        internal static string AppHostConfigCommitError {
            get { return Resources.GetString("AppHostConfigCommitError", resourceCulture); }
        }
        internal static string AppHostConfigProviderDescription {
            get { return Resources.GetString("AppHostConfigProviderDescription", resourceCulture); }
        }
        internal static string AppHostConfigReadError {
            get { return Resources.GetString("AppHostConfigReadError", resourceCulture); }
        }
        internal static string AppHostNotExist {
            get { return Resources.GetString("AppHostNotExist", resourceCulture); }
        }
        internal static string AppHostSchemaProviderDescription {
            get { return Resources.GetString("AppHostSchemaProviderDescription", resourceCulture); }
        }
        internal static string AppHostSchemaReadError {
            get { return Resources.GetString("AppHostSchemaReadError", resourceCulture); }
        }
        internal static string ApplicationProviderStringSetting {
            get { return Resources.GetString("ApplicationProviderStringSetting", resourceCulture); }
        }
        internal static string AppOfflineAbsolutePathNotSupported {
            get { return Resources.GetString("AppOfflineAbsolutePathNotSupported", resourceCulture); }
        }
        internal static string AppOfflineAddingDefault {
            get { return Resources.GetString("AppOfflineAddingDefault", resourceCulture); }
        }
        internal static string AppOfflineCopyTemplate {
            get { return Resources.GetString("AppOfflineCopyTemplate", resourceCulture); }
        }
        internal static string AppOfflineCouldNotFindTemplate {
            get { return Resources.GetString("AppOfflineCouldNotFindTemplate", resourceCulture); }
        }
        internal static string AppOfflineDeletingFile {
            get { return Resources.GetString("AppOfflineDeletingFile", resourceCulture); }
        }
        internal static string AppOfflineDescription {
            get { return Resources.GetString("AppOfflineDescription", resourceCulture); }
        }
        internal static string AppOfflineFailedToBringAppBackupOnline {
            get { return Resources.GetString("AppOfflineFailedToBringAppBackupOnline", resourceCulture); }
        }
        internal static string AppOfflineFriendlyName {
            get { return Resources.GetString("AppOfflineFriendlyName", resourceCulture); }
        }
        internal static string AppOfflineNeedIIS7OrLater {
            get { return Resources.GetString("AppOfflineNeedIIS7OrLater", resourceCulture); }
        }
        internal static string AppOfflineNotSupportedOnAntaresWithAppHostConfigProvider {
            get { return Resources.GetString("AppOfflineNotSupportedOnAntaresWithAppHostConfigProvider", resourceCulture); }
        }
        internal static string AppOfflineNotSupportedOnAppHostConfigProviderWithEmptyPath {
            get { return Resources.GetString("AppOfflineNotSupportedOnAppHostConfigProviderWithEmptyPath", resourceCulture); }
        }
        internal static string AppOfflineNotSupportedWithWebServerProvider {
            get { return Resources.GetString("AppOfflineNotSupportedWithWebServerProvider", resourceCulture); }
        }
        internal static string AppOfflineProviderSettingDescription {
            get { return Resources.GetString("AppOfflineProviderSettingDescription", resourceCulture); }
        }
        internal static string AppOfflineProviderSettingFriendlyName {
            get { return Resources.GetString("AppOfflineProviderSettingFriendlyName", resourceCulture); }
        }
        internal static string AppPoolActionCompleted {
            get { return Resources.GetString("AppPoolActionCompleted", resourceCulture); }
        }
        internal static string AppPoolActionExecuting {
            get { return Resources.GetString("AppPoolActionExecuting", resourceCulture); }
        }
        internal static string AppPoolActionFailedToComplete {
            get { return Resources.GetString("AppPoolActionFailedToComplete", resourceCulture); }
        }
        internal static string AppPoolAppDomainUnloadActionComplete {
            get { return Resources.GetString("AppPoolAppDomainUnloadActionComplete", resourceCulture); }
        }
        internal static string AppPoolAppDomainUnloadActionExecuting {
            get { return Resources.GetString("AppPoolAppDomainUnloadActionExecuting", resourceCulture); }
        }
        internal static string AppPoolAppDomainUnloadNotFound {
            get { return Resources.GetString("AppPoolAppDomainUnloadNotFound", resourceCulture); }
        }
        internal static string AppPoolBitnessProviderDescription {
            get { return Resources.GetString("AppPoolBitnessProviderDescription", resourceCulture); }
        }
        internal static string AppPoolConfigProviderDescription {
            get { return Resources.GetString("AppPoolConfigProviderDescription", resourceCulture); }
        }
        internal static string AppPoolManagedRuntimeVersionProviderDescription {
            get { return Resources.GetString("AppPoolManagedRuntimeVersionProviderDescription", resourceCulture); }
        }
        internal static string AppPoolOperationSkipped {
            get { return Resources.GetString("AppPoolOperationSkipped", resourceCulture); }
        }
        internal static string AppPoolPipelineModeProviderDescription {
            get { return Resources.GetString("AppPoolPipelineModeProviderDescription", resourceCulture); }
        }
        internal static string AppPoolPropertyChanged {
            get { return Resources.GetString("AppPoolPropertyChanged", resourceCulture); }
        }
        internal static string AppPoolRecycleActionCompleted {
            get { return Resources.GetString("AppPoolRecycleActionCompleted", resourceCulture); }
        }
        internal static string AppPoolRecycleActionFailedToComplete {
            get { return Resources.GetString("AppPoolRecycleActionFailedToComplete", resourceCulture); }
        }
        internal static string ArchiveProviderDescription {
            get { return Resources.GetString("ArchiveProviderDescription", resourceCulture); }
        }
        internal static string Argument_InvalidName {
            get { return Resources.GetString("Argument_InvalidName", resourceCulture); }
        }
        internal static string ArgumentCannotBeEmptyString {
            get { return Resources.GetString("ArgumentCannotBeEmptyString", resourceCulture); }
        }
        internal static string ArgumentCannotBeNull {
            get { return Resources.GetString("ArgumentCannotBeNull", resourceCulture); }
        }
        internal static string ArgumentCannotBeNullOrEmpty {
            get { return Resources.GetString("ArgumentCannotBeNullOrEmpty", resourceCulture); }
        }
        internal static string ArgumentHasBadCharacters {
            get { return Resources.GetString("ArgumentHasBadCharacters", resourceCulture); }
        }
        internal static string ArgumentIsNotValid {
            get { return Resources.GetString("ArgumentIsNotValid", resourceCulture); }
        }
        internal static string ArgumentValueInvalid {
            get { return Resources.GetString("ArgumentValueInvalid", resourceCulture); }
        }
        internal static string AssemblyLoadFailed {
            get { return Resources.GetString("AssemblyLoadFailed", resourceCulture); }
        }
        internal static string AssemblyToBeGacedMustBeSigned {
            get { return Resources.GetString("AssemblyToBeGacedMustBeSigned", resourceCulture); }
        }
        internal static string AttempToPerformUnauthorizedOperation {
            get { return Resources.GetString("AttempToPerformUnauthorizedOperation", resourceCulture); }
        }
        internal static string AttempToPerformUnauthorizedOperationOnResource {
            get { return Resources.GetString("AttempToPerformUnauthorizedOperationOnResource", resourceCulture); }
        }
        internal static string AttemptToAccessUnInitializedProperty {
            get { return Resources.GetString("AttemptToAccessUnInitializedProperty", resourceCulture); }
        }
        internal static string AttributeIsOfWrongType {
            get { return Resources.GetString("AttributeIsOfWrongType", resourceCulture); }
        }
        internal static string AutoProviderDescription {
            get { return Resources.GetString("AutoProviderDescription", resourceCulture); }
        }
        internal static string AutoSwapCouldNotCreateLockFile {
            get { return Resources.GetString("AutoSwapCouldNotCreateLockFile", resourceCulture); }
        }
        internal static string AutoSwapDeletingLockFile {
            get { return Resources.GetString("AutoSwapDeletingLockFile", resourceCulture); }
        }
        internal static string AutoSwapFailedToDeleteLockFile {
            get { return Resources.GetString("AutoSwapFailedToDeleteLockFile", resourceCulture); }
        }
        internal static string AutoSwapOperationInProgress {
            get { return Resources.GetString("AutoSwapOperationInProgress", resourceCulture); }
        }
        internal static string AutoSwapPublishingComplete {
            get { return Resources.GetString("AutoSwapPublishingComplete", resourceCulture); }
        }
        internal static string BackupBeingCreated {
            get { return Resources.GetString("BackupBeingCreated", resourceCulture); }
        }
        internal static string BackupDoesNotSupportMultipleDatabases {
            get { return Resources.GetString("BackupDoesNotSupportMultipleDatabases", resourceCulture); }
        }
        internal static string BackupExcludedProviderAlreadyExists {
            get { return Resources.GetString("BackupExcludedProviderAlreadyExists", resourceCulture); }
        }
        internal static string BackupFailedButSkippingWithErrorCodeAndFullException {
            get { return Resources.GetString("BackupFailedButSkippingWithErrorCodeAndFullException", resourceCulture); }
        }
        internal static string BackupFailedButSkippingWithoutReason {
            get { return Resources.GetString("BackupFailedButSkippingWithoutReason", resourceCulture); }
        }
        internal static string BackupFailedButSkippingWithReason {
            get { return Resources.GetString("BackupFailedButSkippingWithReason", resourceCulture); }
        }
        internal static string BackupFailedButSkippingWithReasonAndErrorCode {
            get { return Resources.GetString("BackupFailedButSkippingWithReasonAndErrorCode", resourceCulture); }
        }
        internal static string BackupFailedDueToFileInUse {
            get { return Resources.GetString("BackupFailedDueToFileInUse", resourceCulture); }
        }
        internal static string BackupFailedDueToSize {
            get { return Resources.GetString("BackupFailedDueToSize", resourceCulture); }
        }
        internal static string BackupFailedNoPermissionsToBackupDirectory {
            get { return Resources.GetString("BackupFailedNoPermissionsToBackupDirectory", resourceCulture); }
        }
        internal static string BackupFailedNoPermissionsToBackupDirectoryClient {
            get { return Resources.GetString("BackupFailedNoPermissionsToBackupDirectoryClient", resourceCulture); }
        }
        internal static string BackupFailedNotEnoughSpace {
            get { return Resources.GetString("BackupFailedNotEnoughSpace", resourceCulture); }
        }
        internal static string BackupFailureSiteDoestNotExist {
            get { return Resources.GetString("BackupFailureSiteDoestNotExist", resourceCulture); }
        }
        internal static string BackupManagerProviderDescription {
            get { return Resources.GetString("BackupManagerProviderDescription", resourceCulture); }
        }
        internal static string BackupManagerProviderIgnoringFileName {
            get { return Resources.GetString("BackupManagerProviderIgnoringFileName", resourceCulture); }
        }
        internal static string BackupManagerProviderNoBackupsFound {
            get { return Resources.GetString("BackupManagerProviderNoBackupsFound", resourceCulture); }
        }
        internal static string BackupManagerProviderRestoringBackup {
            get { return Resources.GetString("BackupManagerProviderRestoringBackup", resourceCulture); }
        }
        internal static string BackupManualCreatingUsingDefaultIISApp {
            get { return Resources.GetString("BackupManualCreatingUsingDefaultIISApp", resourceCulture); }
        }
        internal static string BackupManualFailedBecauseTurnedOff {
            get { return Resources.GetString("BackupManualFailedBecauseTurnedOff", resourceCulture); }
        }
        internal static string BackupManualFailedCouldNotFindManifest {
            get { return Resources.GetString("BackupManualFailedCouldNotFindManifest", resourceCulture); }
        }
        internal static string BackupManualFailedInvalidProvider {
            get { return Resources.GetString("BackupManualFailedInvalidProvider", resourceCulture); }
        }
        internal static string BackupManualFailedNotValidManifest {
            get { return Resources.GetString("BackupManualFailedNotValidManifest", resourceCulture); }
        }
        internal static string BackupManualFailedNoVirtualProviders {
            get { return Resources.GetString("BackupManualFailedNoVirtualProviders", resourceCulture); }
        }
        internal static string BackupManualFailedUnknownReason {
            get { return Resources.GetString("BackupManualFailedUnknownReason", resourceCulture); }
        }
        internal static string BackupManualFailWithFileOnDestination {
            get { return Resources.GetString("BackupManualFailWithFileOnDestination", resourceCulture); }
        }
        internal static string BackupManualNotExecutedMultipleSitePaths {
            get { return Resources.GetString("BackupManualNotExecutedMultipleSitePaths", resourceCulture); }
        }
        internal static string BackupManualPathCannotBeNullOrEmpty {
            get { return Resources.GetString("BackupManualPathCannotBeNullOrEmpty", resourceCulture); }
        }
        internal static string BackupManualSitePathNeeded {
            get { return Resources.GetString("BackupManualSitePathNeeded", resourceCulture); }
        }
        internal static string BackupNotExecuted {
            get { return Resources.GetString("BackupNotExecuted", resourceCulture); }
        }
        internal static string BackupNotExecutedEmptyPath {
            get { return Resources.GetString("BackupNotExecutedEmptyPath", resourceCulture); }
        }
        internal static string BackupNotExecutedMultipleSitePaths {
            get { return Resources.GetString("BackupNotExecutedMultipleSitePaths", resourceCulture); }
        }
        internal static string BackupNotRequiredForArchivePackageBackupProviders {
            get { return Resources.GetString("BackupNotRequiredForArchivePackageBackupProviders", resourceCulture); }
        }
        internal static string BackupRequiresConnectionString {
            get { return Resources.GetString("BackupRequiresConnectionString", resourceCulture); }
        }
        internal static string BackupsBeingDeleted {
            get { return Resources.GetString("BackupsBeingDeleted", resourceCulture); }
        }
        internal static string BackupSettingAttributeNameIsInvalidClient {
            get { return Resources.GetString("BackupSettingAttributeNameIsInvalidClient", resourceCulture); }
        }
        internal static string BackupSettingAttributeNameIsInvalidServer {
            get { return Resources.GetString("BackupSettingAttributeNameIsInvalidServer", resourceCulture); }
        }
        internal static string BackupSettingAttributeNameIsInvalidServer2 {
            get { return Resources.GetString("BackupSettingAttributeNameIsInvalidServer2", resourceCulture); }
        }
        internal static string BackupSettingAttributeTypeIsInvalid {
            get { return Resources.GetString("BackupSettingAttributeTypeIsInvalid", resourceCulture); }
        }
        internal static string BackupSettingContainsInvalidValueClient {
            get { return Resources.GetString("BackupSettingContainsInvalidValueClient", resourceCulture); }
        }
        internal static string BackupSettingContainsInvalidValueServer {
            get { return Resources.GetString("BackupSettingContainsInvalidValueServer", resourceCulture); }
        }
        internal static string BackupSettingIsNotWritable {
            get { return Resources.GetString("BackupSettingIsNotWritable", resourceCulture); }
        }
        internal static string BackupSettingsProviderDescription {
            get { return Resources.GetString("BackupSettingsProviderDescription", resourceCulture); }
        }
        internal static string BackupSettingsProviderErrorParsingExcludedProviders {
            get { return Resources.GetString("BackupSettingsProviderErrorParsingExcludedProviders", resourceCulture); }
        }
        internal static string BackupSettingsProviderFriendlyName {
            get { return Resources.GetString("BackupSettingsProviderFriendlyName", resourceCulture); }
        }
        internal static string BackupSettingsProviderNoPermissionsToConfig {
            get { return Resources.GetString("BackupSettingsProviderNoPermissionsToConfig", resourceCulture); }
        }
        internal static string BackupSettingsProviderPathRequired {
            get { return Resources.GetString("BackupSettingsProviderPathRequired", resourceCulture); }
        }
        internal static string BadRegistryKey {
            get { return Resources.GetString("BadRegistryKey", resourceCulture); }
        }
        internal static string BadTarget {
            get { return Resources.GetString("BadTarget", resourceCulture); }
        }
        internal static string BadURI {
            get { return Resources.GetString("BadURI", resourceCulture); }
        }
        internal static string BlockHarmfulProviderDelete {
            get { return Resources.GetString("BlockHarmfulProviderDelete", resourceCulture); }
        }
        internal static string BlockUnsupportedProviderDelete {
            get { return Resources.GetString("BlockUnsupportedProviderDelete", resourceCulture); }
        }
        internal static string BooleanParameterValueValidationError {
            get { return Resources.GetString("BooleanParameterValueValidationError", resourceCulture); }
        }
        internal static string BufferTooLargeError {
            get { return Resources.GetString("BufferTooLargeError", resourceCulture); }
        }
        internal static string CanCloseOnlyWhenOpen {
            get { return Resources.GetString("CanCloseOnlyWhenOpen", resourceCulture); }
        }
        internal static string CanCreateOnlyWhenOpen {
            get { return Resources.GetString("CanCreateOnlyWhenOpen", resourceCulture); }
        }
        internal static string CanDeleteOnlyWhenActive {
            get { return Resources.GetString("CanDeleteOnlyWhenActive", resourceCulture); }
        }
        internal static string CanDeleteOnlyWhenOpen {
            get { return Resources.GetString("CanDeleteOnlyWhenOpen", resourceCulture); }
        }
        internal static string CannotAddAppHostConfig {
            get { return Resources.GetString("CannotAddAppHostConfig", resourceCulture); }
        }
        internal static string CannotAddParametersToDestination {
            get { return Resources.GetString("CannotAddParametersToDestination", resourceCulture); }
        }
        internal static string CannotAddToElementList {
            get { return Resources.GetString("CannotAddToElementList", resourceCulture); }
        }
        internal static string CannotConnectToDatabase {
            get { return Resources.GetString("CannotConnectToDatabase", resourceCulture); }
        }
        internal static string CannotConnectToRemoteWMI {
            get { return Resources.GetString("CannotConnectToRemoteWMI", resourceCulture); }
        }
        internal static string CannotConvertDeploymentObjectAttributeToType {
            get { return Resources.GetString("CannotConvertDeploymentObjectAttributeToType", resourceCulture); }
        }
        internal static string CannotCreateAppBecauseSubVDirExists {
            get { return Resources.GetString("CannotCreateAppBecauseSubVDirExists", resourceCulture); }
        }
        internal static string CannotCreateAppInSite {
            get { return Resources.GetString("CannotCreateAppInSite", resourceCulture); }
        }
        internal static string CannotCreateDatabase {
            get { return Resources.GetString("CannotCreateDatabase", resourceCulture); }
        }
        internal static string CannotCreateFile {
            get { return Resources.GetString("CannotCreateFile", resourceCulture); }
        }
        internal static string CannotCreateObject {
            get { return Resources.GetString("CannotCreateObject", resourceCulture); }
        }
        internal static string CannotDecryptString {
            get { return Resources.GetString("CannotDecryptString", resourceCulture); }
        }
        internal static string CannotDeleteAppInSite {
            get { return Resources.GetString("CannotDeleteAppInSite", resourceCulture); }
        }
        internal static string CannotEncryptString {
            get { return Resources.GetString("CannotEncryptString", resourceCulture); }
        }
        internal static string CannotFindBackupFile {
            get { return Resources.GetString("CannotFindBackupFile", resourceCulture); }
        }
        internal static string CannotFindConfigurationFile {
            get { return Resources.GetString("CannotFindConfigurationFile", resourceCulture); }
        }
        internal static string CannotFindMatchingLoadedAssembly {
            get { return Resources.GetString("CannotFindMatchingLoadedAssembly", resourceCulture); }
        }
        internal static string CannotFindDorvoDexSource {
            get { return Resources.GetString("CannotFindDorvoDexSource", resourceCulture); }
        }
        internal static string CannotGetRemoteEnvironmentVariable {
            get { return Resources.GetString("CannotGetRemoteEnvironmentVariable", resourceCulture); }
        }
        internal static string CannotGetStreamIncompleteObject {
            get { return Resources.GetString("CannotGetStreamIncompleteObject", resourceCulture); }
        }
        internal static string CannotGetStreamInvalidObject {
            get { return Resources.GetString("CannotGetStreamInvalidObject", resourceCulture); }
        }
        internal static string CannotGetStreamNoStream {
            get { return Resources.GetString("CannotGetStreamNoStream", resourceCulture); }
        }
        internal static string CannotLoadXmlFile {
            get { return Resources.GetString("CannotLoadXmlFile", resourceCulture); }
        }
        internal static string CannotMapPath {
            get { return Resources.GetString("CannotMapPath", resourceCulture); }
        }
        internal static string CannotMovedotNetCom {
            get { return Resources.GetString("CannotMovedotNetCom", resourceCulture); }
        }
        internal static string CannotResolveRelativePathToPhysicalPath {
            get { return Resources.GetString("CannotResolveRelativePathToPhysicalPath", resourceCulture); }
        }
        internal static string CannotSetAppPoolProperty {
            get { return Resources.GetString("CannotSetAppPoolProperty", resourceCulture); }
        }
        internal static string CannotSkipToOffset {
            get { return Resources.GetString("CannotSkipToOffset", resourceCulture); }
        }
        internal static string CannotUseMultilineRegexForTextFile {
            get { return Resources.GetString("CannotUseMultilineRegexForTextFile", resourceCulture); }
        }
        internal static string CanQueryOnlyWhenOpen {
            get { return Resources.GetString("CanQueryOnlyWhenOpen", resourceCulture); }
        }
        internal static string CanReadOnlyWhenActive {
            get { return Resources.GetString("CanReadOnlyWhenActive", resourceCulture); }
        }
        internal static string CanReadOnlyWhenOpen {
            get { return Resources.GetString("CanReadOnlyWhenOpen", resourceCulture); }
        }
        internal static string CentralCertStoreNotSetupProperly {
            get { return Resources.GetString("CentralCertStoreNotSetupProperly", resourceCulture); }
        }
        internal static string CentralCertStoreNotSupportedError {
            get { return Resources.GetString("CentralCertStoreNotSupportedError", resourceCulture); }
        }
        internal static string CentralCertStoreSettingsDoNotMatchForSite {
            get { return Resources.GetString("CentralCertStoreSettingsDoNotMatchForSite", resourceCulture); }
        }
        internal static string CertificateCannotBeLoaded {
            get { return Resources.GetString("CertificateCannotBeLoaded", resourceCulture); }
        }
        internal static string CertificateNotFound {
            get { return Resources.GetString("CertificateNotFound", resourceCulture); }
        }
        internal static string CertProviderDescription {
            get { return Resources.GetString("CertProviderDescription", resourceCulture); }
        }
        internal static string CertRenewalChainBroken {
            get { return Resources.GetString("CertRenewalChainBroken", resourceCulture); }
        }
        internal static string CertStoreProviderDescription {
            get { return Resources.GetString("CertStoreProviderDescription", resourceCulture); }
        }
        internal static string CertStoreSettingsProviderFactoryDescription {
            get { return Resources.GetString("CertStoreSettingsProviderFactoryDescription", resourceCulture); }
        }
        internal static string CertStoreSettingsProviderFactoryFriendlyName {
            get { return Resources.GetString("CertStoreSettingsProviderFactoryFriendlyName", resourceCulture); }
        }
        internal static string ChangeJournal {
            get { return Resources.GetString("ChangeJournal", resourceCulture); }
        }
        internal static string ChildSourceNotSupported {
            get { return Resources.GetString("ChildSourceNotSupported", resourceCulture); }
        }
        internal static string ClientErrorForAuthSettings {
            get { return Resources.GetString("ClientErrorForAuthSettings", resourceCulture); }
        }
        internal static string ClientMaxVersionLowerThanServer {
            get { return Resources.GetString("ClientMaxVersionLowerThanServer", resourceCulture); }
        }
        internal static string ClientMinVersionHigherThanServer {
            get { return Resources.GetString("ClientMinVersionHigherThanServer", resourceCulture); }
        }
        internal static string CollectionAlreadyContainsAttribute {
            get { return Resources.GetString("CollectionAlreadyContainsAttribute", resourceCulture); }
        }
        internal static string CommandNotSupported {
            get { return Resources.GetString("CommandNotSupported", resourceCulture); }
        }
        internal static string CommitChangesNotSupported {
            get { return Resources.GetString("CommitChangesNotSupported", resourceCulture); }
        }
        internal static string Common_DatabaseNameAttribute {
            get { return Resources.GetString("Common_DatabaseNameAttribute", resourceCulture); }
        }
        internal static string Common_LastWriteTimeAttributeName {
            get { return Resources.GetString("Common_LastWriteTimeAttributeName", resourceCulture); }
        }
        internal static string Common_NameAttributeName {
            get { return Resources.GetString("Common_NameAttributeName", resourceCulture); }
        }
        internal static string Common_PathAttributeName {
            get { return Resources.GetString("Common_PathAttributeName", resourceCulture); }
        }
        internal static string Common_ScriptAttributeName {
            get { return Resources.GetString("Common_ScriptAttributeName", resourceCulture); }
        }
        internal static string Common_SizeAttributeName {
            get { return Resources.GetString("Common_SizeAttributeName", resourceCulture); }
        }
        internal static string Common_ValueAttributeName {
            get { return Resources.GetString("Common_ValueAttributeName", resourceCulture); }
        }
        internal static string ComObject32ProviderDescription {
            get { return Resources.GetString("ComObject32ProviderDescription", resourceCulture); }
        }
        internal static string ComObject64ProviderDescription {
            get { return Resources.GetString("ComObject64ProviderDescription", resourceCulture); }
        }
        internal static string ComObjectProviderClsidOrProgIdDoesNotExist {
            get { return Resources.GetString("ComObjectProviderClsidOrProgIdDoesNotExist", resourceCulture); }
        }
        internal static string ComObjectProviderInvalidName {
            get { return Resources.GetString("ComObjectProviderInvalidName", resourceCulture); }
        }
        internal static string ComObjectProviderPathDescription {
            get { return Resources.GetString("ComObjectProviderPathDescription", resourceCulture); }
        }
        internal static string Config {
            get { return Resources.GetString("Config", resourceCulture); }
        }
        internal static string ConfigContainsEncryptedData {
            get { return Resources.GetString("ConfigContainsEncryptedData", resourceCulture); }
        }
        internal static string ConfigFileProviderDescription {
            get { return Resources.GetString("ConfigFileProviderDescription", resourceCulture); }
        }
        internal static string ConfigFileProviderPathDescription {
            get { return Resources.GetString("ConfigFileProviderPathDescription", resourceCulture); }
        }
        internal static string ConfigurationPathDoesNotExist {
            get { return Resources.GetString("ConfigurationPathDoesNotExist", resourceCulture); }
        }
        internal static string ConnectingToSameDBWithDifferentTxSettings {
            get { return Resources.GetString("ConnectingToSameDBWithDifferentTxSettings", resourceCulture); }
        }
        internal static string ContentLibExtensionCannotBeUsedOnFiles {
            get { return Resources.GetString("ContentLibExtensionCannotBeUsedOnFiles", resourceCulture); }
        }
        internal static string ContentLibExtensionDescription {
            get { return Resources.GetString("ContentLibExtensionDescription", resourceCulture); }
        }
        internal static string ContentPathCannotBeAdded {
            get { return Resources.GetString("ContentPathCannotBeAdded", resourceCulture); }
        }
        internal static string ContentPathLibNotSupportedOnPublisher {
            get { return Resources.GetString("ContentPathLibNotSupportedOnPublisher", resourceCulture); }
        }
        internal static string ContentPathLibProviderAddMessage {
            get { return Resources.GetString("ContentPathLibProviderAddMessage", resourceCulture); }
        }
        internal static string ContentPathLibProviderCannotPublishToVirtualDirectory {
            get { return Resources.GetString("ContentPathLibProviderCannotPublishToVirtualDirectory", resourceCulture); }
        }
        internal static string ContentPathLibProviderCouldNotFindApprootFolderClient {
            get { return Resources.GetString("ContentPathLibProviderCouldNotFindApprootFolderClient", resourceCulture); }
        }
        internal static string ContentPathLibProviderCouldNotFindApprootFolderServer {
            get { return Resources.GetString("ContentPathLibProviderCouldNotFindApprootFolderServer", resourceCulture); }
        }
        internal static string ContentPathLibProviderDeleteMessage {
            get { return Resources.GetString("ContentPathLibProviderDeleteMessage", resourceCulture); }
        }
        internal static string ContentPathLibProviderDescription {
            get { return Resources.GetString("ContentPathLibProviderDescription", resourceCulture); }
        }
        internal static string ContentPathLibProviderFolderResolvedToFile {
            get { return Resources.GetString("ContentPathLibProviderFolderResolvedToFile", resourceCulture); }
        }
        internal static string ContentPathLibProviderFriendlyName {
            get { return Resources.GetString("ContentPathLibProviderFriendlyName", resourceCulture); }
        }
        internal static string ContentPathLibProviderUpdateMessage {
            get { return Resources.GetString("ContentPathLibProviderUpdateMessage", resourceCulture); }
        }
        internal static string ContentPathProviderDescription {
            get { return Resources.GetString("ContentPathProviderDescription", resourceCulture); }
        }
        internal static string ContentRootMissing {
            get { return Resources.GetString("ContentRootMissing", resourceCulture); }
        }
        internal static string ContentSkippedWithIgnoreError {
            get { return Resources.GetString("ContentSkippedWithIgnoreError", resourceCulture); }
        }
        internal static string ContinousAppStorageNotAllowed {
            get { return Resources.GetString("ContinousAppStorageNotAllowed", resourceCulture); }
        }
        internal static string ContinueSyncOnBackupFailureProviderSettingInfoDescription {
            get { return Resources.GetString("ContinueSyncOnBackupFailureProviderSettingInfoDescription", resourceCulture); }
        }
        internal static string ContinueSyncOnBackupFailureProviderSettingInfoFriendlyName {
            get { return Resources.GetString("ContinueSyncOnBackupFailureProviderSettingInfoFriendlyName", resourceCulture); }
        }
        internal static string CopyingTempAgentFile {
            get { return Resources.GetString("CopyingTempAgentFile", resourceCulture); }
        }
        internal static string CouldNotDeleteConfigElement {
            get { return Resources.GetString("CouldNotDeleteConfigElement", resourceCulture); }
        }
        internal static string CouldNotFindCertificateHash {
            get { return Resources.GetString("CouldNotFindCertificateHash", resourceCulture); }
        }
        internal static string CouldNotFindEntryInList {
            get { return Resources.GetString("CouldNotFindEntryInList", resourceCulture); }
        }
        internal static string CouldNotFindWebDeployTypes {
            get { return Resources.GetString("CouldNotFindWebDeployTypes", resourceCulture); }
        }
        internal static string CouldNotLoadDependencies {
            get { return Resources.GetString("CouldNotLoadDependencies", resourceCulture); }
        }
        internal static string CreateApp_Enable32BitAppOnWin64 {
            get { return Resources.GetString("CreateApp_Enable32BitAppOnWin64", resourceCulture); }
        }
        internal static string CreateApp_KeyAttributeName {
            get { return Resources.GetString("CreateApp_KeyAttributeName", resourceCulture); }
        }
        internal static string CreateApp_ManagedPipelineMode {
            get { return Resources.GetString("CreateApp_ManagedPipelineMode", resourceCulture); }
        }
        internal static string CreateApp_ManagedRuntimeVersion {
            get { return Resources.GetString("CreateApp_ManagedRuntimeVersion", resourceCulture); }
        }
        internal static string CreateAppDoesNotHaveMatchingAppPoolSettings {
            get { return Resources.GetString("CreateAppDoesNotHaveMatchingAppPoolSettings", resourceCulture); }
        }
        internal static string CreateApplicationProviderSummary {
            get { return Resources.GetString("CreateApplicationProviderSummary", resourceCulture); }
        }
        internal static string CreateAppNotSupported {
            get { return Resources.GetString("CreateAppNotSupported", resourceCulture); }
        }
        internal static string CreateAppProviderDescription {
            get { return Resources.GetString("CreateAppProviderDescription", resourceCulture); }
        }
        internal static string CreateDBConnectionStringDescription {
            get { return Resources.GetString("CreateDBConnectionStringDescription", resourceCulture); }
        }
        internal static string CreatingApplicationMessage {
            get { return Resources.GetString("CreatingApplicationMessage", resourceCulture); }
        }
        internal static string CreatingDatabase {
            get { return Resources.GetString("CreatingDatabase", resourceCulture); }
        }
        internal static string CreatingTempAgentDirectory {
            get { return Resources.GetString("CreatingTempAgentDirectory", resourceCulture); }
        }
        internal static string CredentialsCannotBeUsed {
            get { return Resources.GetString("CredentialsCannotBeUsed", resourceCulture); }
        }
        internal static string CredentialTargetNotFoundInCredentialStore {
            get { return Resources.GetString("CredentialTargetNotFoundInCredentialStore", resourceCulture); }
        }
        internal static string CSPackProviderPathDescription {
            get { return Resources.GetString("CSPackProviderPathDescription", resourceCulture); }
        }
        internal static string CurrentUserNotValid {
            get { return Resources.GetString("CurrentUserNotValid", resourceCulture); }
        }
        internal static string DacEventMessage {
            get { return Resources.GetString("DacEventMessage", resourceCulture); }
        }
        internal static string DacFxNeededForSQLProvider {
            get { return Resources.GetString("DacFxNeededForSQLProvider", resourceCulture); }
        }
        internal static string DacpacFileWillBeOverwritten {
            get { return Resources.GetString("DacpacFileWillBeOverwritten", resourceCulture); }
        }
        internal static string DACPACProcessInProgress {
            get { return Resources.GetString("DACPACProcessInProgress", resourceCulture); }
        }
        internal static string DACPACProcessInvalidOutput {
            get { return Resources.GetString("DACPACProcessInvalidOutput", resourceCulture); }
        }
        internal static string DACPACProcessTimedout {
            get { return Resources.GetString("DACPACProcessTimedout", resourceCulture); }
        }
        internal static string DatabaseCommandSeparatorSettingDescription {
            get { return Resources.GetString("DatabaseCommandSeparatorSettingDescription", resourceCulture); }
        }
        internal static string DataDecryptionFailed {
            get { return Resources.GetString("DataDecryptionFailed", resourceCulture); }
        }
        internal static string DbConnectionStringSettingInfoDescription {
            get { return Resources.GetString("DbConnectionStringSettingInfoDescription", resourceCulture); }
        }
        internal static string DbConnectionStringSettingInfoFriendlyName {
            get { return Resources.GetString("DbConnectionStringSettingInfoFriendlyName", resourceCulture); }
        }
        internal static string DbFullSqlTargetServerVersionParameter {
            get { return Resources.GetString("DbFullSqlTargetServerVersionParameter", resourceCulture); }
        }
        internal static string DBScriptProviderBaseSummary {
            get { return Resources.GetString("DBScriptProviderBaseSummary", resourceCulture); }
        }
        internal static string DecentAllocationDeltaOrZeroRequired {
            get { return Resources.GetString("DecentAllocationDeltaOrZeroRequired", resourceCulture); }
        }
        internal static string DecentMaximumSizeOrZeroRequired {
            get { return Resources.GetString("DecentMaximumSizeOrZeroRequired", resourceCulture); }
        }
        internal static string DeclaredManifestProviderDescription {
            get { return Resources.GetString("DeclaredManifestProviderDescription", resourceCulture); }
        }
        internal static string DeleteAppNotSupported {
            get { return Resources.GetString("DeleteAppNotSupported", resourceCulture); }
        }
        internal static string DeleteAttributeMessage {
            get { return Resources.GetString("DeleteAttributeMessage", resourceCulture); }
        }
        internal static string DeleteDirectoryMessage {
            get { return Resources.GetString("DeleteDirectoryMessage", resourceCulture); }
        }
        internal static string DeleteElementErrorMessage {
            get { return Resources.GetString("DeleteElementErrorMessage", resourceCulture); }
        }
        internal static string DeleteFileMessage {
            get { return Resources.GetString("DeleteFileMessage", resourceCulture); }
        }
        internal static string DeleteNotSupported {
            get { return Resources.GetString("DeleteNotSupported", resourceCulture); }
        }
        internal static string DeleteObjectDoesNotExist {
            get { return Resources.GetString("DeleteObjectDoesNotExist", resourceCulture); }
        }
        internal static string DeleteObjectMessage {
            get { return Resources.GetString("DeleteObjectMessage", resourceCulture); }
        }
        internal static string DeleteProviderDescription {
            get { return Resources.GetString("DeleteProviderDescription", resourceCulture); }
        }
        internal static string DeleteSerializedObjectMessage {
            get { return Resources.GetString("DeleteSerializedObjectMessage", resourceCulture); }
        }
        internal static string DeletingApplicationMessage {
            get { return Resources.GetString("DeletingApplicationMessage", resourceCulture); }
        }
        internal static string DeletingParameter {
            get { return Resources.GetString("DeletingParameter", resourceCulture); }
        }
        internal static string DeletingTempAgentDirectory {
            get { return Resources.GetString("DeletingTempAgentDirectory", resourceCulture); }
        }
        internal static string DependencyCheckAppPoolNotFound {
            get { return Resources.GetString("DependencyCheckAppPoolNotFound", resourceCulture); }
        }
        internal static string DependencyCheckAspnetComponentInUse {
            get { return Resources.GetString("DependencyCheckAspnetComponentInUse", resourceCulture); }
        }
        internal static string DependencyCheckComponentInstalled {
            get { return Resources.GetString("DependencyCheckComponentInstalled", resourceCulture); }
        }
        internal static string DependencyCheckComponentInUse {
            get { return Resources.GetString("DependencyCheckComponentInUse", resourceCulture); }
        }
        internal static string DependencyCheckDriveSpace {
            get { return Resources.GetString("DependencyCheckDriveSpace", resourceCulture); }
        }
        internal static string DependencyCheckMigratingFromNotSupported {
            get { return Resources.GetString("DependencyCheckMigratingFromNotSupported", resourceCulture); }
        }
        internal static string DependencyCheckMigratingToNotSupported {
            get { return Resources.GetString("DependencyCheckMigratingToNotSupported", resourceCulture); }
        }
        internal static string DependencyCheckNativeModuleNotFound {
            get { return Resources.GetString("DependencyCheckNativeModuleNotFound", resourceCulture); }
        }
        internal static string DependencyCheckNonSupportedComponent {
            get { return Resources.GetString("DependencyCheckNonSupportedComponent", resourceCulture); }
        }
        internal static string DependencyCheckNonSupportedFeatureByIIS {
            get { return Resources.GetString("DependencyCheckNonSupportedFeatureByIIS", resourceCulture); }
        }
        internal static string DependencyCheckNonSupportedFeatureByTool {
            get { return Resources.GetString("DependencyCheckNonSupportedFeatureByTool", resourceCulture); }
        }
        internal static string DependencyCheckNonSupportedVersion {
            get { return Resources.GetString("DependencyCheckNonSupportedVersion", resourceCulture); }
        }
        internal static string DependencyCheckNonWindowsComponentInUse {
            get { return Resources.GetString("DependencyCheckNonWindowsComponentInUse", resourceCulture); }
        }
        internal static string DependencyCheckResultError {
            get { return Resources.GetString("DependencyCheckResultError", resourceCulture); }
        }
        internal static string DependencyCheckResultPassed {
            get { return Resources.GetString("DependencyCheckResultPassed", resourceCulture); }
        }
        internal static string DependencyCheckResultWarning {
            get { return Resources.GetString("DependencyCheckResultWarning", resourceCulture); }
        }
        internal static string DependencyCheckServerSideIncludeEnabledOnNewBox {
            get { return Resources.GetString("DependencyCheckServerSideIncludeEnabledOnNewBox", resourceCulture); }
        }
        internal static string DependencyCheckVersionsIncompat {
            get { return Resources.GetString("DependencyCheckVersionsIncompat", resourceCulture); }
        }
        internal static string DependencySyncFailure {
            get { return Resources.GetString("DependencySyncFailure", resourceCulture); }
        }
        internal static string DeploymentAgentException {
            get { return Resources.GetString("DeploymentAgentException", resourceCulture); }
        }
        internal static string DeploymentComplete {
            get { return Resources.GetString("DeploymentComplete", resourceCulture); }
        }
        internal static string DeploymentFileSerializationEventArgs {
            get { return Resources.GetString("DeploymentFileSerializationEventArgs", resourceCulture); }
        }
        internal static string DeploymentObjectBooleanParameter {
            get { return Resources.GetString("DeploymentObjectBooleanParameter", resourceCulture); }
        }
        internal static string DeploymentObjectEnumParameter {
            get { return Resources.GetString("DeploymentObjectEnumParameter", resourceCulture); }
        }
        internal static string DeploymentObjectIntegerParameter {
            get { return Resources.GetString("DeploymentObjectIntegerParameter", resourceCulture); }
        }
        internal static string DeploymentObjectLongParameter {
            get { return Resources.GetString("DeploymentObjectLongParameter", resourceCulture); }
        }
        internal static string DeploymentPackageSerializationEventArgs {
            get { return Resources.GetString("DeploymentPackageSerializationEventArgs", resourceCulture); }
        }
        internal static string DeploymentRetryMessage {
            get { return Resources.GetString("DeploymentRetryMessage", resourceCulture); }
        }
        internal static string DeploymentStoreApplicationDefinitionAlreadyExist {
            get { return Resources.GetString("DeploymentStoreApplicationDefinitionAlreadyExist", resourceCulture); }
        }
        internal static string DeploymentStoreApplicationDefinitionDoesNotExist {
            get { return Resources.GetString("DeploymentStoreApplicationDefinitionDoesNotExist", resourceCulture); }
        }
        internal static string DeploymentStoreApplicationDefinitionFailedToRename {
            get { return Resources.GetString("DeploymentStoreApplicationDefinitionFailedToRename", resourceCulture); }
        }
        internal static string DeploymentStoreServerDoesNotExist {
            get { return Resources.GetString("DeploymentStoreServerDoesNotExist", resourceCulture); }
        }
        internal static string DeploymentXmlException {
            get { return Resources.GetString("DeploymentXmlException", resourceCulture); }
        }
        internal static string DescriptionApplicationProviderSettingEnable32BitAppOnWin64 {
            get { return Resources.GetString("DescriptionApplicationProviderSettingEnable32BitAppOnWin64", resourceCulture); }
        }
        internal static string DescriptionApplicationProviderSettingManagedPipelineMode {
            get { return Resources.GetString("DescriptionApplicationProviderSettingManagedPipelineMode", resourceCulture); }
        }
        internal static string DescriptionApplicationProviderSettingManagedRuntimeVersion {
            get { return Resources.GetString("DescriptionApplicationProviderSettingManagedRuntimeVersion", resourceCulture); }
        }
        internal static string DescriptionAppPoolExtension {
            get { return Resources.GetString("DescriptionAppPoolExtension", resourceCulture); }
        }
        internal static string DescriptionCertificateExtension {
            get { return Resources.GetString("DescriptionCertificateExtension", resourceCulture); }
        }
        internal static string DescriptionContentExtension {
            get { return Resources.GetString("DescriptionContentExtension", resourceCulture); }
        }
        internal static string DescriptionDependencyCheckFailOnError {
            get { return Resources.GetString("DescriptionDependencyCheckFailOnError", resourceCulture); }
        }
        internal static string DescriptionDependencyCheckFailOnWarning {
            get { return Resources.GetString("DescriptionDependencyCheckFailOnWarning", resourceCulture); }
        }
        internal static string DescriptionFirstChangeUniqueSequenceNumber {
            get { return Resources.GetString("DescriptionFirstChangeUniqueSequenceNumber", resourceCulture); }
        }
        internal static string DescriptionFormatString {
            get { return Resources.GetString("DescriptionFormatString", resourceCulture); }
        }
        internal static string DescriptionFrameworkConfigExtension {
            get { return Resources.GetString("DescriptionFrameworkConfigExtension", resourceCulture); }
        }
        internal static string DescriptionHttpCertConfigExtension {
            get { return Resources.GetString("DescriptionHttpCertConfigExtension", resourceCulture); }
        }
        internal static string DescriptionIgnoreErrorsSetting {
            get { return Resources.GetString("DescriptionIgnoreErrorsSetting", resourceCulture); }
        }
        internal static string DescriptionIISConfigFrom64To32 {
            get { return Resources.GetString("DescriptionIISConfigFrom64To32", resourceCulture); }
        }
        internal static string DescriptionMetakeyToIIS6 {
            get { return Resources.GetString("DescriptionMetakeyToIIS6", resourceCulture); }
        }
        internal static string DescriptionProviderSettingRecycleAppTimeout {
            get { return Resources.GetString("DescriptionProviderSettingRecycleAppTimeout", resourceCulture); }
        }
        internal static string DescriptionProviderSettingRecycleMode {
            get { return Resources.GetString("DescriptionProviderSettingRecycleMode", resourceCulture); }
        }
        internal static string DescriptionReplaceRuleHandler {
            get { return Resources.GetString("DescriptionReplaceRuleHandler", resourceCulture); }
        }
        internal static string DescriptionRuleAboFilter {
            get { return Resources.GetString("DescriptionRuleAboFilter", resourceCulture); }
        }
        internal static string DescriptionRuleAnonymousUserRule {
            get { return Resources.GetString("DescriptionRuleAnonymousUserRule", resourceCulture); }
        }
        internal static string DescriptionRuleApplicationExistsRule {
            get { return Resources.GetString("DescriptionRuleApplicationExistsRule", resourceCulture); }
        }
        internal static string DescriptionRuleApplicationNotSupported {
            get { return Resources.GetString("DescriptionRuleApplicationNotSupported", resourceCulture); }
        }
        internal static string DescriptionRuleAppPoolIdentity {
            get { return Resources.GetString("DescriptionRuleAppPoolIdentity", resourceCulture); }
        }
        internal static string DescriptionRuleAppRoot {
            get { return Resources.GetString("DescriptionRuleAppRoot", resourceCulture); }
        }
        internal static string DescriptionRuleBackup {
            get { return Resources.GetString("DescriptionRuleBackup", resourceCulture); }
        }
        internal static string DescriptionRuleBlockHarmfulDeleteOperations {
            get { return Resources.GetString("DescriptionRuleBlockHarmfulDeleteOperations", resourceCulture); }
        }
        internal static string DescriptionRuleBlockUnsupportedDeleteOperations {
            get { return Resources.GetString("DescriptionRuleBlockUnsupportedDeleteOperations", resourceCulture); }
        }
        internal static string DescriptionRuleClassicAppPoolProtect {
            get { return Resources.GetString("DescriptionRuleClassicAppPoolProtect", resourceCulture); }
        }
        internal static string DescriptionRuleCreateApplicationRule {
            get { return Resources.GetString("DescriptionRuleCreateApplicationRule", resourceCulture); }
        }
        internal static string DescriptionRuleCrossPlatform {
            get { return Resources.GetString("DescriptionRuleCrossPlatform", resourceCulture); }
        }
        internal static string DescriptionRuleDependencyCheckAppPoolExists {
            get { return Resources.GetString("DescriptionRuleDependencyCheckAppPoolExists", resourceCulture); }
        }
        internal static string DescriptionRuleDependencyCheckInUse {
            get { return Resources.GetString("DescriptionRuleDependencyCheckInUse", resourceCulture); }
        }
        internal static string DescriptionRuleDoNotDelete {
            get { return Resources.GetString("DescriptionRuleDoNotDelete", resourceCulture); }
        }
        internal static string DescriptionRuleEncryptWebConfig {
            get { return Resources.GetString("DescriptionRuleEncryptWebConfig", resourceCulture); }
        }
        internal static string DescriptionRuleEnvironmentRule {
            get { return Resources.GetString("DescriptionRuleEnvironmentRule", resourceCulture); }
        }
        internal static string DescriptionRuleFrameworkMismatch {
            get { return Resources.GetString("DescriptionRuleFrameworkMismatch", resourceCulture); }
        }
        internal static string DescriptionRuleIgnoreFileLastWriteTime {
            get { return Resources.GetString("DescriptionRuleIgnoreFileLastWriteTime", resourceCulture); }
        }
        internal static string DescriptionRuleManifestApplication {
            get { return Resources.GetString("DescriptionRuleManifestApplication", resourceCulture); }
        }
        internal static string DescriptionRuleParameterization {
            get { return Resources.GetString("DescriptionRuleParameterization", resourceCulture); }
        }
        internal static string DescriptionRuleSchemaSection {
            get { return Resources.GetString("DescriptionRuleSchemaSection", resourceCulture); }
        }
        internal static string DescriptionRuleSkipNewerFiles {
            get { return Resources.GetString("DescriptionRuleSkipNewerFiles", resourceCulture); }
        }
        internal static string DescriptionRuleSkipRuleHandler {
            get { return Resources.GetString("DescriptionRuleSkipRuleHandler", resourceCulture); }
        }
        internal static string DescriptionRuleSkipUnc {
            get { return Resources.GetString("DescriptionRuleSkipUnc", resourceCulture); }
        }
        internal static string DescriptionRuleSyncGeneral {
            get { return Resources.GetString("DescriptionRuleSyncGeneral", resourceCulture); }
        }
        internal static string DescriptionRuleSyncXP {
            get { return Resources.GetString("DescriptionRuleSyncXP", resourceCulture); }
        }
        internal static string DescriptionRuleUrlScanSkipIncompat {
            get { return Resources.GetString("DescriptionRuleUrlScanSkipIncompat", resourceCulture); }
        }
        internal static string DescriptionRuleWarnForEncryptedData {
            get { return Resources.GetString("DescriptionRuleWarnForEncryptedData", resourceCulture); }
        }
        internal static string DescriptionRuleXpIsapis {
            get { return Resources.GetString("DescriptionRuleXpIsapis", resourceCulture); }
        }
        internal static string DescriptionSkipDirective {
            get { return Resources.GetString("DescriptionSkipDirective", resourceCulture); }
        }
        internal static string DescriptionSuccessReturnValuesSetting {
            get { return Resources.GetString("DescriptionSuccessReturnValuesSetting", resourceCulture); }
        }
        internal static string DeserializeLargeStringError {
            get { return Resources.GetString("DeserializeLargeStringError", resourceCulture); }
        }
        internal static string DeterminedTempAgentProcessId {
            get { return Resources.GetString("DeterminedTempAgentProcessId", resourceCulture); }
        }
        internal static string DirectoryAlreadyExists {
            get { return Resources.GetString("DirectoryAlreadyExists", resourceCulture); }
        }
        internal static string DirectoryNotFoundException {
            get { return Resources.GetString("DirectoryNotFoundException", resourceCulture); }
        }
        internal static string DirPath_ParentSecurityAttributeName {
            get { return Resources.GetString("DirPath_ParentSecurityAttributeName", resourceCulture); }
        }
        internal static string DirPathProviderDescription {
            get { return Resources.GetString("DirPathProviderDescription", resourceCulture); }
        }
        internal static string DirPathProviderPathDescription {
            get { return Resources.GetString("DirPathProviderPathDescription", resourceCulture); }
        }
        internal static string DriveNotFound_Drive {
            get { return Resources.GetString("DriveNotFound_Drive", resourceCulture); }
        }
        internal static string DroppingDatabase {
            get { return Resources.GetString("DroppingDatabase", resourceCulture); }
        }
        internal static string DuplicateLinkName {
            get { return Resources.GetString("DuplicateLinkName", resourceCulture); }
        }
        internal static string DuplicateStatusRequestError {
            get { return Resources.GetString("DuplicateStatusRequestError", resourceCulture); }
        }
        internal static string ElementTypeNameMissing {
            get { return Resources.GetString("ElementTypeNameMissing", resourceCulture); }
        }
        internal static string EnableProviderSettingInfoDescription {
            get { return Resources.GetString("EnableProviderSettingInfoDescription", resourceCulture); }
        }
        internal static string EnableProviderSettingInfoFriendlyName {
            get { return Resources.GetString("EnableProviderSettingInfoFriendlyName", resourceCulture); }
        }
        internal static string EncryptionProviderSettingDescription {
            get { return Resources.GetString("EncryptionProviderSettingDescription", resourceCulture); }
        }
        internal static string EncryptionProviderSettingFriendlyName {
            get { return Resources.GetString("EncryptionProviderSettingFriendlyName", resourceCulture); }
        }
        internal static string EncryptWebConfigNotSupportedOnAntares {
            get { return Resources.GetString("EncryptWebConfigNotSupportedOnAntares", resourceCulture); }
        }
        internal static string EncryptWebConfigNotSupportedOnAppHostConfigProviderWithEmptyPath {
            get { return Resources.GetString("EncryptWebConfigNotSupportedOnAppHostConfigProviderWithEmptyPath", resourceCulture); }
        }
        internal static string EncryptWebConfigNotSupportedWithWebServerProvider {
            get { return Resources.GetString("EncryptWebConfigNotSupportedWithWebServerProvider", resourceCulture); }
        }
        internal static string EnumerationParameterValueValidationError {
            get { return Resources.GetString("EnumerationParameterValueValidationError", resourceCulture); }
        }
        internal static string ERROR_APPLICATION_NOT_SUPPORTED {
            get { return Resources.GetString("ERROR_APPLICATION_NOT_SUPPORTED", resourceCulture); }
        }
        internal static string ERROR_CERTIFICATE_VALIDATION_FAILED {
            get { return Resources.GetString("ERROR_CERTIFICATE_VALIDATION_FAILED", resourceCulture); }
        }
        internal static string ERROR_CODE_FWD_LINK_MESG {
            get { return Resources.GetString("ERROR_CODE_FWD_LINK_MESG", resourceCulture); }
        }
        internal static string ERROR_COULD_NOT_CONNECT_TO_REMOTESVC {
            get { return Resources.GetString("ERROR_COULD_NOT_CONNECT_TO_REMOTESVC", resourceCulture); }
        }
        internal static string ERROR_DESTINATION_INVALID {
            get { return Resources.GetString("ERROR_DESTINATION_INVALID", resourceCulture); }
        }
        internal static string ERROR_DESTINATION_NOT_REACHABLE {
            get { return Resources.GetString("ERROR_DESTINATION_NOT_REACHABLE", resourceCulture); }
        }
        internal static string ERROR_FAILED_TO_CLEANUP_UNUSED_ARTIFACTS_IN_STORE {
            get { return Resources.GetString("ERROR_FAILED_TO_CLEANUP_UNUSED_ARTIFACTS_IN_STORE", resourceCulture); }
        }
        internal static string ERROR_INSUFFICIENT_ACCESS_TO_APPHOSTCONFIG {
            get { return Resources.GetString("ERROR_INSUFFICIENT_ACCESS_TO_APPHOSTCONFIG", resourceCulture); }
        }
        internal static string ERROR_INVALID_CONNECTION_STRING {
            get { return Resources.GetString("ERROR_INVALID_CONNECTION_STRING", resourceCulture); }
        }
        internal static string ERROR_PROXY_GATEWAY {
            get { return Resources.GetString("ERROR_PROXY_GATEWAY", resourceCulture); }
        }
        internal static string ERROR_TRYING_TO_LOAD_MANIFEST_FILE_STREAM {
            get { return Resources.GetString("ERROR_TRYING_TO_LOAD_MANIFEST_FILE_STREAM", resourceCulture); }
        }
        internal static string ERROR_USER_NOT_ADMIN {
            get { return Resources.GetString("ERROR_USER_NOT_ADMIN", resourceCulture); }
        }
        internal static string ERROR_USER_NOT_AUTHORIZED_FOR_DEPLOYMENTPROVIDER {
            get { return Resources.GetString("ERROR_USER_NOT_AUTHORIZED_FOR_DEPLOYMENTPROVIDER", resourceCulture); }
        }
        internal static string ERROR_USER_UNAUTHORIZED {
            get { return Resources.GetString("ERROR_USER_UNAUTHORIZED", resourceCulture); }
        }
        internal static string ERROR_WINDOWS_SOCKET_EXCEPTION {
            get { return Resources.GetString("ERROR_WINDOWS_SOCKET_EXCEPTION", resourceCulture); }
        }
        internal static string ErrorCodeMessage {
            get { return Resources.GetString("ErrorCodeMessage", resourceCulture); }
        }
        internal static string ErrorExecutingMethod {
            get { return Resources.GetString("ErrorExecutingMethod", resourceCulture); }
        }
        internal static string ErrorExecutingSqlScript {
            get { return Resources.GetString("ErrorExecutingSqlScript", resourceCulture); }
        }
        internal static string ErrorLoadingArchiveDir {
            get { return Resources.GetString("ErrorLoadingArchiveDir", resourceCulture); }
        }
        internal static string ErrorLoadingZipPackage {
            get { return Resources.GetString("ErrorLoadingZipPackage", resourceCulture); }
        }
        internal static string ErrorMessageWithDetailsOnNextLine {
            get { return Resources.GetString("ErrorMessageWithDetailsOnNextLine", resourceCulture); }
        }
        internal static string ErrorMustBeAdminToReadEncryptedConnectionStrings {
            get { return Resources.GetString("ErrorMustBeAdminToReadEncryptedConnectionStrings", resourceCulture); }
        }
        internal static string ErrorProcessingContent {
            get { return Resources.GetString("ErrorProcessingContent", resourceCulture); }
        }
        internal static string ErrorProviderNotFound {
            get { return Resources.GetString("ErrorProviderNotFound", resourceCulture); }
        }
        internal static string ErrorReadingFile {
            get { return Resources.GetString("ErrorReadingFile", resourceCulture); }
        }
        internal static string ErrorSettingMetaProperty {
            get { return Resources.GetString("ErrorSettingMetaProperty", resourceCulture); }
        }
        internal static string ErrorTryingToDiscoverDB {
            get { return Resources.GetString("ErrorTryingToDiscoverDB", resourceCulture); }
        }
        internal static string ErrorTyringToSaveUserFilesInPackageToStore {
            get { return Resources.GetString("ErrorTyringToSaveUserFilesInPackageToStore", resourceCulture); }
        }
        internal static string ExamplePathFormatString {
            get { return Resources.GetString("ExamplePathFormatString", resourceCulture); }
        }
        internal static string ExceededMaxSiteConnectionCount {
            get { return Resources.GetString("ExceededMaxSiteConnectionCount", resourceCulture); }
        }
        internal static string ExceededMaxSiteConnections {
            get { return Resources.GetString("ExceededMaxSiteConnections", resourceCulture); }
        }
        internal static string ExceptionDuringObjectCreation {
            get { return Resources.GetString("ExceptionDuringObjectCreation", resourceCulture); }
        }
        internal static string ExecuteWebDeployAs4orHigher {
            get { return Resources.GetString("ExecuteWebDeployAs4orHigher", resourceCulture); }
        }
        internal static string ExecutingSourceControlCommand {
            get { return Resources.GetString("ExecutingSourceControlCommand", resourceCulture); }
        }
        internal static string ExpectingAttribute {
            get { return Resources.GetString("ExpectingAttribute", resourceCulture); }
        }
        internal static string ExpectingElement {
            get { return Resources.GetString("ExpectingElement", resourceCulture); }
        }
        internal static string ExpectingExactlyOneSource {
            get { return Resources.GetString("ExpectingExactlyOneSource", resourceCulture); }
        }
        internal static string ExpectingMatchRegEx {
            get { return Resources.GetString("ExpectingMatchRegEx", resourceCulture); }
        }
        internal static string ExpectingMatchXPath {
            get { return Resources.GetString("ExpectingMatchXPath", resourceCulture); }
        }
        internal static string FailedToAddInvalidXMLToElement {
            get { return Resources.GetString("FailedToAddInvalidXMLToElement", resourceCulture); }
        }
        internal static string FailedToDeleteBackup {
            get { return Resources.GetString("FailedToDeleteBackup", resourceCulture); }
        }
        internal static string FailedToEncryptWebConfig {
            get { return Resources.GetString("FailedToEncryptWebConfig", resourceCulture); }
        }
        internal static string FailedToGenerateScriptUsingCEScripter {
            get { return Resources.GetString("FailedToGenerateScriptUsingCEScripter", resourceCulture); }
        }
        internal static string FailedToGenerateScriptUsingSMO {
            get { return Resources.GetString("FailedToGenerateScriptUsingSMO", resourceCulture); }
        }
        internal static string FailedToGetSitesPhysicalPath {
            get { return Resources.GetString("FailedToGetSitesPhysicalPath", resourceCulture); }
        }
        internal static string FailedToLoadDiscoveryFeed {
            get { return Resources.GetString("FailedToLoadDiscoveryFeed", resourceCulture); }
        }
        internal static string FailedToLoadLibrary {
            get { return Resources.GetString("FailedToLoadLibrary", resourceCulture); }
        }
        internal static string FailedToReadBackupSettings {
            get { return Resources.GetString("FailedToReadBackupSettings", resourceCulture); }
        }
        internal static string FailedToResetConfigVersion {
            get { return Resources.GetString("FailedToResetConfigVersion", resourceCulture); }
        }
        internal static string FailedToRestoreBackup {
            get { return Resources.GetString("FailedToRestoreBackup", resourceCulture); }
        }
        internal static string FailedToRetreiveParameterValueFromFile {
            get { return Resources.GetString("FailedToRetreiveParameterValueFromFile", resourceCulture); }
        }
        internal static string FailedToRetrieveFileStream {
            get { return Resources.GetString("FailedToRetrieveFileStream", resourceCulture); }
        }
        internal static string FcgiExtProviderDescription {
            get { return Resources.GetString("FcgiExtProviderDescription", resourceCulture); }
        }
        internal static string FieldNotFoundInEnum {
            get { return Resources.GetString("FieldNotFoundInEnum", resourceCulture); }
        }
        internal static string FileAlreadyExists {
            get { return Resources.GetString("FileAlreadyExists", resourceCulture); }
        }
        internal static string FileInUse {
            get { return Resources.GetString("FileInUse", resourceCulture); }
        }
        internal static string FileInUse2 {
            get { return Resources.GetString("FileInUse2", resourceCulture); }
        }
        internal static string FileNotFound {
            get { return Resources.GetString("FileNotFound", resourceCulture); }
        }
        internal static string FileNotFound_FileName {
            get { return Resources.GetString("FileNotFound_FileName", resourceCulture); }
        }
        internal static string FilePath_AttribAttributeName {
            get { return Resources.GetString("FilePath_AttribAttributeName", resourceCulture); }
        }
        internal static string FilePath_SecurityAttributeName {
            get { return Resources.GetString("FilePath_SecurityAttributeName", resourceCulture); }
        }
        internal static string FilePathProviderDescription {
            get { return Resources.GetString("FilePathProviderDescription", resourceCulture); }
        }
        internal static string FileSkippedBecauseSourceWasInvalid {
            get { return Resources.GetString("FileSkippedBecauseSourceWasInvalid", resourceCulture); }
        }
        internal static string FilesNotSupported {
            get { return Resources.GetString("FilesNotSupported", resourceCulture); }
        }
        internal static string FrameworkConfigProviderVersionMismatch {
            get { return Resources.GetString("FrameworkConfigProviderVersionMismatch", resourceCulture); }
        }
        internal static string FrameworkNotAvailableOnDestination {
            get { return Resources.GetString("FrameworkNotAvailableOnDestination", resourceCulture); }
        }
        internal static string FriendlyNameApplicationProviderSettingEnable32BitAppOnWin64 {
            get { return Resources.GetString("FriendlyNameApplicationProviderSettingEnable32BitAppOnWin64", resourceCulture); }
        }
        internal static string FriendlyNameApplicationProviderSettingManagedPipelineMode {
            get { return Resources.GetString("FriendlyNameApplicationProviderSettingManagedPipelineMode", resourceCulture); }
        }
        internal static string FriendlyNameApplicationProviderSettingManagedRuntimeVersion {
            get { return Resources.GetString("FriendlyNameApplicationProviderSettingManagedRuntimeVersion", resourceCulture); }
        }
        internal static string FriendlyNameAppPoolExtension {
            get { return Resources.GetString("FriendlyNameAppPoolExtension", resourceCulture); }
        }
        internal static string FriendlyNameCertificateExtension {
            get { return Resources.GetString("FriendlyNameCertificateExtension", resourceCulture); }
        }
        internal static string FriendlyNameContentExtension {
            get { return Resources.GetString("FriendlyNameContentExtension", resourceCulture); }
        }
        internal static string FriendlyNameCreateDBConnectionString {
            get { return Resources.GetString("FriendlyNameCreateDBConnectionString", resourceCulture); }
        }
        internal static string FriendlyNameDatabaseCommandSeparatorSetting {
            get { return Resources.GetString("FriendlyNameDatabaseCommandSeparatorSetting", resourceCulture); }
        }
        internal static string FriendlyNameDependencyCheckFailOnError {
            get { return Resources.GetString("FriendlyNameDependencyCheckFailOnError", resourceCulture); }
        }
        internal static string FriendlyNameDependencyCheckFailOnWarning {
            get { return Resources.GetString("FriendlyNameDependencyCheckFailOnWarning", resourceCulture); }
        }
        internal static string FriendlyNameFirstChangeUniqueSequenceNumber {
            get { return Resources.GetString("FriendlyNameFirstChangeUniqueSequenceNumber", resourceCulture); }
        }
        internal static string FriendlyNameFrameworkConfigExtension {
            get { return Resources.GetString("FriendlyNameFrameworkConfigExtension", resourceCulture); }
        }
        internal static string FriendlyNameHttpCertConfigExtension {
            get { return Resources.GetString("FriendlyNameHttpCertConfigExtension", resourceCulture); }
        }
        internal static string FriendlyNameIgnoreErrorsSetting {
            get { return Resources.GetString("FriendlyNameIgnoreErrorsSetting", resourceCulture); }
        }
        internal static string FriendlyNameIISConfigFrom64To32 {
            get { return Resources.GetString("FriendlyNameIISConfigFrom64To32", resourceCulture); }
        }
        internal static string FriendlyNameLocalAppDefinition {
            get { return Resources.GetString("FriendlyNameLocalAppDefinition", resourceCulture); }
        }
        internal static string FriendlyNameMetakeyToIIS6 {
            get { return Resources.GetString("FriendlyNameMetakeyToIIS6", resourceCulture); }
        }
        internal static string FriendlyNameOutputPath {
            get { return Resources.GetString("FriendlyNameOutputPath", resourceCulture); }
        }
        internal static string FriendlyNameProviderSettingRecycleAppTimeout {
            get { return Resources.GetString("FriendlyNameProviderSettingRecycleAppTimeout", resourceCulture); }
        }
        internal static string FriendlyNameProviderSettingRecycleMode {
            get { return Resources.GetString("FriendlyNameProviderSettingRecycleMode", resourceCulture); }
        }
        internal static string FriendlyNameRuleAboFilter {
            get { return Resources.GetString("FriendlyNameRuleAboFilter", resourceCulture); }
        }
        internal static string FriendlyNameRuleAnonymousUserRule {
            get { return Resources.GetString("FriendlyNameRuleAnonymousUserRule", resourceCulture); }
        }
        internal static string FriendlyNameRuleApplicationExistsRule {
            get { return Resources.GetString("FriendlyNameRuleApplicationExistsRule", resourceCulture); }
        }
        internal static string FriendlyNameRuleApplicationNotSupported {
            get { return Resources.GetString("FriendlyNameRuleApplicationNotSupported", resourceCulture); }
        }
        internal static string FriendlyNameRuleAppPoolIdentity {
            get { return Resources.GetString("FriendlyNameRuleAppPoolIdentity", resourceCulture); }
        }
        internal static string FriendlyNameRuleAppRoot {
            get { return Resources.GetString("FriendlyNameRuleAppRoot", resourceCulture); }
        }
        internal static string FriendlyNameRuleBackup {
            get { return Resources.GetString("FriendlyNameRuleBackup", resourceCulture); }
        }
        internal static string FriendlyNameRuleBlockHarmfulDeleteOperations {
            get { return Resources.GetString("FriendlyNameRuleBlockHarmfulDeleteOperations", resourceCulture); }
        }
        internal static string FriendlyNameRuleBlockUnsupportedDeleteOperations {
            get { return Resources.GetString("FriendlyNameRuleBlockUnsupportedDeleteOperations", resourceCulture); }
        }
        internal static string FriendlyNameRuleClassicAppPoolProtect {
            get { return Resources.GetString("FriendlyNameRuleClassicAppPoolProtect", resourceCulture); }
        }
        internal static string FriendlyNameRuleCreateApplicationRule {
            get { return Resources.GetString("FriendlyNameRuleCreateApplicationRule", resourceCulture); }
        }
        internal static string FriendlyNameRuleCrossPlatform {
            get { return Resources.GetString("FriendlyNameRuleCrossPlatform", resourceCulture); }
        }
        internal static string FriendlyNameRuleDependencyCheckAppPoolExists {
            get { return Resources.GetString("FriendlyNameRuleDependencyCheckAppPoolExists", resourceCulture); }
        }
        internal static string FriendlyNameRuleDependencyCheckInUse {
            get { return Resources.GetString("FriendlyNameRuleDependencyCheckInUse", resourceCulture); }
        }
        internal static string FriendlyNameRuleDoNotDelete {
            get { return Resources.GetString("FriendlyNameRuleDoNotDelete", resourceCulture); }
        }
        internal static string FriendlyNameRuleEncryptWebConfig {
            get { return Resources.GetString("FriendlyNameRuleEncryptWebConfig", resourceCulture); }
        }
        internal static string FriendlyNameRuleEnvironmentVariable {
            get { return Resources.GetString("FriendlyNameRuleEnvironmentVariable", resourceCulture); }
        }
        internal static string FriendlyNameRuleFrameworkMismatch {
            get { return Resources.GetString("FriendlyNameRuleFrameworkMismatch", resourceCulture); }
        }
        internal static string FriendlyNameRuleIgnoreFileLastWriteTime {
            get { return Resources.GetString("FriendlyNameRuleIgnoreFileLastWriteTime", resourceCulture); }
        }
        internal static string FriendlyNameRuleManifestApplication {
            get { return Resources.GetString("FriendlyNameRuleManifestApplication", resourceCulture); }
        }
        internal static string FriendlyNameRuleParameterization {
            get { return Resources.GetString("FriendlyNameRuleParameterization", resourceCulture); }
        }
        internal static string FriendlyNameRuleReplaceRuleHandler {
            get { return Resources.GetString("FriendlyNameRuleReplaceRuleHandler", resourceCulture); }
        }
        internal static string FriendlyNameRuleSchemaSection {
            get { return Resources.GetString("FriendlyNameRuleSchemaSection", resourceCulture); }
        }
        internal static string FriendlyNameRuleSkipNewerFiles {
            get { return Resources.GetString("FriendlyNameRuleSkipNewerFiles", resourceCulture); }
        }
        internal static string FriendlyNameRuleSkipRuleHandler {
            get { return Resources.GetString("FriendlyNameRuleSkipRuleHandler", resourceCulture); }
        }
        internal static string FriendlyNameRuleSkipUnc {
            get { return Resources.GetString("FriendlyNameRuleSkipUnc", resourceCulture); }
        }
        internal static string FriendlyNameRuleSyncGeneral {
            get { return Resources.GetString("FriendlyNameRuleSyncGeneral", resourceCulture); }
        }
        internal static string FriendlyNameRuleSyncXP {
            get { return Resources.GetString("FriendlyNameRuleSyncXP", resourceCulture); }
        }
        internal static string FriendlyNameRuleUrlScanSkipIncompat {
            get { return Resources.GetString("FriendlyNameRuleUrlScanSkipIncompat", resourceCulture); }
        }
        internal static string FriendlyNameRuleWarnForEncryptedData {
            get { return Resources.GetString("FriendlyNameRuleWarnForEncryptedData", resourceCulture); }
        }
        internal static string FriendlyNameRuleXpIsapis {
            get { return Resources.GetString("FriendlyNameRuleXpIsapis", resourceCulture); }
        }
        internal static string FriendlyNameSetAclAccessSetting {
            get { return Resources.GetString("FriendlyNameSetAclAccessSetting", resourceCulture); }
        }
        internal static string FriendlyNameSetAclResourceTypeSetting {
            get { return Resources.GetString("FriendlyNameSetAclResourceTypeSetting", resourceCulture); }
        }
        internal static string FriendlyNameSetUserAclAccessSetting {
            get { return Resources.GetString("FriendlyNameSetUserAclAccessSetting", resourceCulture); }
        }
        internal static string FriendlyNameSqlObjectListSetting {
            get { return Resources.GetString("FriendlyNameSqlObjectListSetting", resourceCulture); }
        }
        internal static string FriendlyNameSuccessReturnValuesSetting {
            get { return Resources.GetString("FriendlyNameSuccessReturnValuesSetting", resourceCulture); }
        }
        internal static string FriendlyNameTargetServerVersion {
            get { return Resources.GetString("FriendlyNameTargetServerVersion", resourceCulture); }
        }
        internal static string GacAssemblyProviderDescription {
            get { return Resources.GetString("GacAssemblyProviderDescription", resourceCulture); }
        }
        internal static string GacAssemblyProviderFailedToGacAssembly {
            get { return Resources.GetString("GacAssemblyProviderFailedToGacAssembly", resourceCulture); }
        }
        internal static string GacAssemblyProviderInvalidAssemblyName {
            get { return Resources.GetString("GacAssemblyProviderInvalidAssemblyName", resourceCulture); }
        }
        internal static string GacAssemblyProviderNoGacDir {
            get { return Resources.GetString("GacAssemblyProviderNoGacDir", resourceCulture); }
        }
        internal static string GacAssemblyProviderPathDescription {
            get { return Resources.GetString("GacAssemblyProviderPathDescription", resourceCulture); }
        }
        internal static string GacInstallProviderDescription {
            get { return Resources.GetString("GacInstallProviderDescription", resourceCulture); }
        }
        internal static string GenericProviderSummary {
            get { return Resources.GetString("GenericProviderSummary", resourceCulture); }
        }
        internal static string GenericProviderSummaryWithErrorCode {
            get { return Resources.GetString("GenericProviderSummaryWithErrorCode", resourceCulture); }
        }
        internal static string GetDependenciesMethodDescription {
            get { return Resources.GetString("GetDependenciesMethodDescription", resourceCulture); }
        }
        internal static string GetParametersMethodDescription {
            get { return Resources.GetString("GetParametersMethodDescription", resourceCulture); }
        }
        internal static string GetSystemInfoMethodDescription {
            get { return Resources.GetString("GetSystemInfoMethodDescription", resourceCulture); }
        }
        internal static string GettingStreamForObjectWithPath {
            get { return Resources.GetString("GettingStreamForObjectWithPath", resourceCulture); }
        }
        internal static string GlobalProviderSettingName {
            get { return Resources.GetString("GlobalProviderSettingName", resourceCulture); }
        }
        internal static string GreaterAllocationDeltaRequired {
            get { return Resources.GetString("GreaterAllocationDeltaRequired", resourceCulture); }
        }
        internal static string HigherVersionofDacFxAndDependenciesRequired {
            get { return Resources.GetString("HigherVersionofDacFxAndDependenciesRequired", resourceCulture); }
        }
        internal static string HttpCertBindingCouldNotBeFound {
            get { return Resources.GetString("HttpCertBindingCouldNotBeFound", resourceCulture); }
        }
        internal static string HttpCertProviderDeletingBinding {
            get { return Resources.GetString("HttpCertProviderDeletingBinding", resourceCulture); }
        }
        internal static string HttpCertProviderDescription {
            get { return Resources.GetString("HttpCertProviderDescription", resourceCulture); }
        }
        internal static string HttpCertProviderQueryingSSLBinding {
            get { return Resources.GetString("HttpCertProviderQueryingSSLBinding", resourceCulture); }
        }
        internal static string HttpCertProviderUsageError {
            get { return Resources.GetString("HttpCertProviderUsageError", resourceCulture); }
        }
        internal static string IgnoringBackupNameSpecifiedOnSource {
            get { return Resources.GetString("IgnoringBackupNameSpecifiedOnSource", resourceCulture); }
        }
        internal static string IIS6ProviderDescription {
            get { return Resources.GetString("IIS6ProviderDescription", resourceCulture); }
        }
        internal static string IIS7ProviderDescription {
            get { return Resources.GetString("IIS7ProviderDescription", resourceCulture); }
        }
        internal static string IISSchemaDifferenceRuleHandlerDescription {
            get { return Resources.GetString("IISSchemaDifferenceRuleHandlerDescription", resourceCulture); }
        }
        internal static string IISSchemaDifferenceRuleHandlerFriendlyName {
            get { return Resources.GetString("IISSchemaDifferenceRuleHandlerFriendlyName", resourceCulture); }
        }
        internal static string IISSchemaDifferenceRuleHandlerName {
            get { return Resources.GetString("IISSchemaDifferenceRuleHandlerName", resourceCulture); }
        }
        internal static string IISSyncToPreviousNotAllowed {
            get { return Resources.GetString("IISSyncToPreviousNotAllowed", resourceCulture); }
        }
        internal static string ImpersonatingProcessIdentity {
            get { return Resources.GetString("ImpersonatingProcessIdentity", resourceCulture); }
        }
        internal static string ImpersonatingUser {
            get { return Resources.GetString("ImpersonatingUser", resourceCulture); }
        }
        internal static string IncDirPath_ParentSecurityAttributeName {
            get { return Resources.GetString("IncDirPath_ParentSecurityAttributeName", resourceCulture); }
        }
        internal static string IncDirPathProviderDescription {
            get { return Resources.GetString("IncDirPathProviderDescription", resourceCulture); }
        }
        internal static string IncDirPathProviderPathDescription {
            get { return Resources.GetString("IncDirPathProviderPathDescription", resourceCulture); }
        }
        internal static string IncompatibleDestination {
            get { return Resources.GetString("IncompatibleDestination", resourceCulture); }
        }
        internal static string IncrementalEntryProviderDescription {
            get { return Resources.GetString("IncrementalEntryProviderDescription", resourceCulture); }
        }
        internal static string IniFileValueNotValid {
            get { return Resources.GetString("IniFileValueNotValid", resourceCulture); }
        }
        internal static string InsufficientDiskSpace {
            get { return Resources.GetString("InsufficientDiskSpace", resourceCulture); }
        }
        internal static string InvalidAddChildElement {
            get { return Resources.GetString("InvalidAddChildElement", resourceCulture); }
        }
        internal static string InvalidAppHostElementProperty {
            get { return Resources.GetString("InvalidAppHostElementProperty", resourceCulture); }
        }
        internal static string InvalidConnectionString {
            get { return Resources.GetString("InvalidConnectionString", resourceCulture); }
        }
        internal static string InvalidConnectionStringOrAbsolutePath {
            get { return Resources.GetString("InvalidConnectionStringOrAbsolutePath", resourceCulture); }
        }
        internal static string InvalidCreateRule {
            get { return Resources.GetString("InvalidCreateRule", resourceCulture); }
        }
        internal static string InvalidDeploymentObjectAttribute {
            get { return Resources.GetString("InvalidDeploymentObjectAttribute", resourceCulture); }
        }
        internal static string InvalidEnumSetting {
            get { return Resources.GetString("InvalidEnumSetting", resourceCulture); }
        }
        internal static string InvalidFcgiExtConfigPath {
            get { return Resources.GetString("InvalidFcgiExtConfigPath", resourceCulture); }
        }
        internal static string InvalidManifestRootName {
            get { return Resources.GetString("InvalidManifestRootName", resourceCulture); }
        }
        internal static string InvalidObjectPath {
            get { return Resources.GetString("InvalidObjectPath", resourceCulture); }
        }
        internal static string InvalidParameterValue {
            get { return Resources.GetString("InvalidParameterValue", resourceCulture); }
        }
        internal static string InvalidPayloadIdInSource {
            get { return Resources.GetString("InvalidPayloadIdInSource", resourceCulture); }
        }
        internal static string InvalidProtectedConfigurationProvider {
            get { return Resources.GetString("InvalidProtectedConfigurationProvider", resourceCulture); }
        }
        internal static string InvalidProviderSetting {
            get { return Resources.GetString("InvalidProviderSetting", resourceCulture); }
        }
        internal static string InvalidRegistryKey {
            get { return Resources.GetString("InvalidRegistryKey", resourceCulture); }
        }
        internal static string InvalidRegularExpression {
            get { return Resources.GetString("InvalidRegularExpression", resourceCulture); }
        }
        internal static string InvalidReplaceDirective {
            get { return Resources.GetString("InvalidReplaceDirective", resourceCulture); }
        }
        internal static string InvalidSectionPath {
            get { return Resources.GetString("InvalidSectionPath", resourceCulture); }
        }
        internal static string InvalidServerPath60 {
            get { return Resources.GetString("InvalidServerPath60", resourceCulture); }
        }
        internal static string InvalidSettingSpecified {
            get { return Resources.GetString("InvalidSettingSpecified", resourceCulture); }
        }
        internal static string InvalidSiteName {
            get { return Resources.GetString("InvalidSiteName", resourceCulture); }
        }
        internal static string InvalidSkipDirective {
            get { return Resources.GetString("InvalidSkipDirective", resourceCulture); }
        }
        internal static string InvalidSource {
            get { return Resources.GetString("InvalidSource", resourceCulture); }
        }
        internal static string InvalidSSLFlagSpecified {
            get { return Resources.GetString("InvalidSSLFlagSpecified", resourceCulture); }
        }
        internal static string InvalidSubPath {
            get { return Resources.GetString("InvalidSubPath", resourceCulture); }
        }
        internal static string InvalidTestFilePositionalFormat {
            get { return Resources.GetString("InvalidTestFilePositionalFormat", resourceCulture); }
        }
        internal static string InvalidTypeForCreatedRule {
            get { return Resources.GetString("InvalidTypeForCreatedRule", resourceCulture); }
        }
        internal static string InvalidUrlScanConfigPath {
            get { return Resources.GetString("InvalidUrlScanConfigPath", resourceCulture); }
        }
        internal static string InvalidValueForSetting {
            get { return Resources.GetString("InvalidValueForSetting", resourceCulture); }
        }
        internal static string InvalidVolumeFormat {
            get { return Resources.GetString("InvalidVolumeFormat", resourceCulture); }
        }
        internal static string InvalidXPath {
            get { return Resources.GetString("InvalidXPath", resourceCulture); }
        }
        internal static string InvalidXPathExpression {
            get { return Resources.GetString("InvalidXPathExpression", resourceCulture); }
        }
        internal static string IO_AlreadyExists_Name {
            get { return Resources.GetString("IO_AlreadyExists_Name", resourceCulture); }
        }
        internal static string IO_FileExists_Name {
            get { return Resources.GetString("IO_FileExists_Name", resourceCulture); }
        }
        internal static string IO_Invalid_Name {
            get { return Resources.GetString("IO_Invalid_Name", resourceCulture); }
        }
        internal static string IO_SharingViolation_File {
            get { return Resources.GetString("IO_SharingViolation_File", resourceCulture); }
        }
        internal static string IO_SharingViolation_NoFileName {
            get { return Resources.GetString("IO_SharingViolation_NoFileName", resourceCulture); }
        }
        internal static string IOOperation_CreateDirectory {
            get { return Resources.GetString("IOOperation_CreateDirectory", resourceCulture); }
        }
        internal static string IOOperation_CreateFile {
            get { return Resources.GetString("IOOperation_CreateFile", resourceCulture); }
        }
        internal static string IOOperation_DeleteDirectory {
            get { return Resources.GetString("IOOperation_DeleteDirectory", resourceCulture); }
        }
        internal static string IOOperation_DeleteFile {
            get { return Resources.GetString("IOOperation_DeleteFile", resourceCulture); }
        }
        internal static string IOOperation_ReadFile {
            get { return Resources.GetString("IOOperation_ReadFile", resourceCulture); }
        }
        internal static string IOOperation_RenameDirectory {
            get { return Resources.GetString("IOOperation_RenameDirectory", resourceCulture); }
        }
        internal static string IOOperation_RenameFile {
            get { return Resources.GetString("IOOperation_RenameFile", resourceCulture); }
        }
        internal static string IOOperation_UpdateAclsOnDirectory {
            get { return Resources.GetString("IOOperation_UpdateAclsOnDirectory", resourceCulture); }
        }
        internal static string IOOperation_UpdateAclsOnFile {
            get { return Resources.GetString("IOOperation_UpdateAclsOnFile", resourceCulture); }
        }
        internal static string ItemAlreadyDefined {
            get { return Resources.GetString("ItemAlreadyDefined", resourceCulture); }
        }
        internal static string JournalEntryPurged {
            get { return Resources.GetString("JournalEntryPurged", resourceCulture); }
        }
        internal static string KeepAliveTraceEventMessage {
            get { return Resources.GetString("KeepAliveTraceEventMessage", resourceCulture); }
        }
        internal static string LastChangeUSN {
            get { return Resources.GetString("LastChangeUSN", resourceCulture); }
        }
        internal static string LocalAppDefinitionSettingDescription {
            get { return Resources.GetString("LocalAppDefinitionSettingDescription", resourceCulture); }
        }
        internal static string LogoffUserSucceeded {
            get { return Resources.GetString("LogoffUserSucceeded", resourceCulture); }
        }
        internal static string LogonUserFailed {
            get { return Resources.GetString("LogonUserFailed", resourceCulture); }
        }
        internal static string LogonUserSucceeded {
            get { return Resources.GetString("LogonUserSucceeded", resourceCulture); }
        }
        internal static string MachineConfig64ProviderDescription {
            get { return Resources.GetString("MachineConfig64ProviderDescription", resourceCulture); }
        }
        internal static string MachineConfigProviderDescription {
            get { return Resources.GetString("MachineConfigProviderDescription", resourceCulture); }
        }
        internal static string ManifestChildProviderInvalid {
            get { return Resources.GetString("ManifestChildProviderInvalid", resourceCulture); }
        }
        internal static string ManifestEntriesInvalid {
            get { return Resources.GetString("ManifestEntriesInvalid", resourceCulture); }
        }
        internal static string ManifestProviderDescription {
            get { return Resources.GetString("ManifestProviderDescription", resourceCulture); }
        }
        internal static string ManifestProviderDetail {
            get { return Resources.GetString("ManifestProviderDetail", resourceCulture); }
        }
        internal static string ManifestProviderListEtwEvent {
            get { return Resources.GetString("ManifestProviderListEtwEvent", resourceCulture); }
        }
        internal static string MaxSyncAttemptsReached {
            get { return Resources.GetString("MaxSyncAttemptsReached", resourceCulture); }
        }
        internal static string MergedSectionProviderDescription {
            get { return Resources.GetString("MergedSectionProviderDescription", resourceCulture); }
        }
        internal static string MetabaseKeyNotFound {
            get { return Resources.GetString("MetabaseKeyNotFound", resourceCulture); }
        }
        internal static string MetabasePathNotSupported {
            get { return Resources.GetString("MetabasePathNotSupported", resourceCulture); }
        }
        internal static string MetabasePropertySummary {
            get { return Resources.GetString("MetabasePropertySummary", resourceCulture); }
        }
        internal static string MetaKeyProviderDescription {
            get { return Resources.GetString("MetaKeyProviderDescription", resourceCulture); }
        }
        internal static string MetaKeysIncompatible {
            get { return Resources.GetString("MetaKeysIncompatible", resourceCulture); }
        }
        internal static string MethodFriendlyNameGetDependencies {
            get { return Resources.GetString("MethodFriendlyNameGetDependencies", resourceCulture); }
        }
        internal static string MethodFriendlyNameGetParameters {
            get { return Resources.GetString("MethodFriendlyNameGetParameters", resourceCulture); }
        }
        internal static string MethodFriendlyNameGetSystemInfo {
            get { return Resources.GetString("MethodFriendlyNameGetSystemInfo", resourceCulture); }
        }
        internal static string MethodNotFound {
            get { return Resources.GetString("MethodNotFound", resourceCulture); }
        }
        internal static string MissingAttribute {
            get { return Resources.GetString("MissingAttribute", resourceCulture); }
        }
        internal static string MissingRequiredArgument {
            get { return Resources.GetString("MissingRequiredArgument", resourceCulture); }
        }
        internal static string MissingSourceParameter {
            get { return Resources.GetString("MissingSourceParameter", resourceCulture); }
        }
        internal static string DorvoDexInstallIssue {
            get { return Resources.GetString("DorvoDexInstallIssue", resourceCulture); }
        }
        internal static string MSDepServiceName {
            get { return Resources.GetString("MSDepServiceName", resourceCulture); }
        }
        internal static string MultiModuleAssemblyNotSupported {
            get { return Resources.GetString("MultiModuleAssemblyNotSupported", resourceCulture); }
        }
        internal static string MultiTenantProviderInterfaceNotImplemented {
            get { return Resources.GetString("MultiTenantProviderInterfaceNotImplemented", resourceCulture); }
        }
        internal static string MustBeBooleanValue {
            get { return Resources.GetString("MustBeBooleanValue", resourceCulture); }
        }
        internal static string MySqlConnectorRequired {
            get { return Resources.GetString("MySqlConnectorRequired", resourceCulture); }
        }
        internal static string MySqlDatabaseProviderDescription {
            get { return Resources.GetString("MySqlDatabaseProviderDescription", resourceCulture); }
        }
        internal static string MySqlTimedOut {
            get { return Resources.GetString("MySqlTimedOut", resourceCulture); }
        }
        internal static string NameCannotBeEmpty {
            get { return Resources.GetString("NameCannotBeEmpty", resourceCulture); }
        }
        internal static string NameFormatString {
            get { return Resources.GetString("NameFormatString", resourceCulture); }
        }
        internal static string NameisTooLong {
            get { return Resources.GetString("NameisTooLong", resourceCulture); }
        }
        internal static string NameMustNotBeNull {
            get { return Resources.GetString("NameMustNotBeNull", resourceCulture); }
        }
        internal static string NeedIIS7ForRecycleApp {
            get { return Resources.GetString("NeedIIS7ForRecycleApp", resourceCulture); }
        }
        internal static string NeedToCreateCsPkg {
            get { return Resources.GetString("NeedToCreateCsPkg", resourceCulture); }
        }
        internal static string NeedToSpecifyBackupToRestore {
            get { return Resources.GetString("NeedToSpecifyBackupToRestore", resourceCulture); }
        }
        internal static string NetFxVersionNotFound {
            get { return Resources.GetString("NetFxVersionNotFound", resourceCulture); }
        }
        internal static string NewerVersionOfAssembliesRequired {
            get { return Resources.GetString("NewerVersionOfAssembliesRequired", resourceCulture); }
        }
        internal static string NoAppHostConfigSystem {
            get { return Resources.GetString("NoAppHostConfigSystem", resourceCulture); }
        }
        internal static string NoBackupPathDefined {
            get { return Resources.GetString("NoBackupPathDefined", resourceCulture); }
        }
        internal static string NoDeclaredParameters {
            get { return Resources.GetString("NoDeclaredParameters", resourceCulture); }
        }
        internal static string NoElementCouldBeCreated {
            get { return Resources.GetString("NoElementCouldBeCreated", resourceCulture); }
        }
        internal static string NoSourceSpecified {
            get { return Resources.GetString("NoSourceSpecified", resourceCulture); }
        }
        internal static string NoStatusInResponse {
            get { return Resources.GetString("NoStatusInResponse", resourceCulture); }
        }
        internal static string NoStatusRequestForSyncRequestError {
            get { return Resources.GetString("NoStatusRequestForSyncRequestError", resourceCulture); }
        }
        internal static string NoSyncRequestForStatusRequestError {
            get { return Resources.GetString("NoSyncRequestForStatusRequestError", resourceCulture); }
        }
        internal static string NoTargetsMatched {
            get { return Resources.GetString("NoTargetsMatched", resourceCulture); }
        }
        internal static string NotSupportedOutsideHttpContext {
            get { return Resources.GetString("NotSupportedOutsideHttpContext", resourceCulture); }
        }
        internal static string NoXPathMatch {
            get { return Resources.GetString("NoXPathMatch", resourceCulture); }
        }
        internal static string NTAccountIsNotValid {
            get { return Resources.GetString("NTAccountIsNotValid", resourceCulture); }
        }
        internal static string NumberOfBackupsProviderSettingInfoDescription {
            get { return Resources.GetString("NumberOfBackupsProviderSettingInfoDescription", resourceCulture); }
        }
        internal static string NumberOfBackupsProviderSettingInfoFriendlyName {
            get { return Resources.GetString("NumberOfBackupsProviderSettingInfoFriendlyName", resourceCulture); }
        }
        internal static string ObjectDisposed {
            get { return Resources.GetString("ObjectDisposed", resourceCulture); }
        }
        internal static string ObjectParameterAlreadySpecified {
            get { return Resources.GetString("ObjectParameterAlreadySpecified", resourceCulture); }
        }
        internal static string ObjectsDiffer_Source_Dest {
            get { return Resources.GetString("ObjectsDiffer_Source_Dest", resourceCulture); }
        }
        internal static string OutputPathDescription {
            get { return Resources.GetString("OutputPathDescription", resourceCulture); }
        }
        internal static string PackageMustBeFileName {
            get { return Resources.GetString("PackageMustBeFileName", resourceCulture); }
        }
        internal static string PackageMustBeZipFile {
            get { return Resources.GetString("PackageMustBeZipFile", resourceCulture); }
        }
        internal static string PackageMustHaveSiteOrAppForCsPack {
            get { return Resources.GetString("PackageMustHaveSiteOrAppForCsPack", resourceCulture); }
        }
        internal static string Parameter_Description_AppHostConfig {
            get { return Resources.GetString("Parameter_Description_AppHostConfig", resourceCulture); }
        }
        internal static string Parameter_Description_AppPoolConfig {
            get { return Resources.GetString("Parameter_Description_AppPoolConfig", resourceCulture); }
        }
        internal static string Parameter_Description_ComObject32 {
            get { return Resources.GetString("Parameter_Description_ComObject32", resourceCulture); }
        }
        internal static string Parameter_Description_ComObject64 {
            get { return Resources.GetString("Parameter_Description_ComObject64", resourceCulture); }
        }
        internal static string Parameter_Description_dbAdminPassword {
            get { return Resources.GetString("Parameter_Description_dbAdminPassword", resourceCulture); }
        }
        internal static string Parameter_Description_dbAdminUsername {
            get { return Resources.GetString("Parameter_Description_dbAdminUsername", resourceCulture); }
        }
        internal static string Parameter_Description_dbConnectionString {
            get { return Resources.GetString("Parameter_Description_dbConnectionString", resourceCulture); }
        }
        internal static string Parameter_Description_dbName {
            get { return Resources.GetString("Parameter_Description_dbName", resourceCulture); }
        }
        internal static string Parameter_Description_dbServer {
            get { return Resources.GetString("Parameter_Description_dbServer", resourceCulture); }
        }
        internal static string Parameter_Description_dbUsername {
            get { return Resources.GetString("Parameter_Description_dbUsername", resourceCulture); }
        }
        internal static string Parameter_Description_dbUserPassword {
            get { return Resources.GetString("Parameter_Description_dbUserPassword", resourceCulture); }
        }
        internal static string Parameter_Description_iisApp {
            get { return Resources.GetString("Parameter_Description_iisApp", resourceCulture); }
        }
        internal static string Parameter_Description_MachineNameAndAppURL {
            get { return Resources.GetString("Parameter_Description_MachineNameAndAppURL", resourceCulture); }
        }
        internal static string Parameter_Description_MetaKey {
            get { return Resources.GetString("Parameter_Description_MetaKey", resourceCulture); }
        }
        internal static string Parameter_Description_physicalPath {
            get { return Resources.GetString("Parameter_Description_physicalPath", resourceCulture); }
        }
        internal static string Parameter_Description_RegKey {
            get { return Resources.GetString("Parameter_Description_RegKey", resourceCulture); }
        }
        internal static string Parameter_Description_SetAcl {
            get { return Resources.GetString("Parameter_Description_SetAcl", resourceCulture); }
        }
        internal static string Parameter_Description_siteBinding {
            get { return Resources.GetString("Parameter_Description_siteBinding", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_AppHostConfig {
            get { return Resources.GetString("Parameter_FriendlyName_AppHostConfig", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_AppPoolConfig {
            get { return Resources.GetString("Parameter_FriendlyName_AppPoolConfig", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_ComObject32 {
            get { return Resources.GetString("Parameter_FriendlyName_ComObject32", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_ComObject64 {
            get { return Resources.GetString("Parameter_FriendlyName_ComObject64", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_dbAdminPassword {
            get { return Resources.GetString("Parameter_FriendlyName_dbAdminPassword", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_dbAdminUsername {
            get { return Resources.GetString("Parameter_FriendlyName_dbAdminUsername", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_dbConnectionString {
            get { return Resources.GetString("Parameter_FriendlyName_dbConnectionString", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_dbName {
            get { return Resources.GetString("Parameter_FriendlyName_dbName", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_dbServer {
            get { return Resources.GetString("Parameter_FriendlyName_dbServer", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_dbUsername {
            get { return Resources.GetString("Parameter_FriendlyName_dbUsername", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_dbUserPassword {
            get { return Resources.GetString("Parameter_FriendlyName_dbUserPassword", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_iisApp {
            get { return Resources.GetString("Parameter_FriendlyName_iisApp", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_MachineNameAndAppURL {
            get { return Resources.GetString("Parameter_FriendlyName_MachineNameAndAppURL", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_MetaKey {
            get { return Resources.GetString("Parameter_FriendlyName_MetaKey", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_physicalPath {
            get { return Resources.GetString("Parameter_FriendlyName_physicalPath", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_RegKey {
            get { return Resources.GetString("Parameter_FriendlyName_RegKey", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_SetAcl {
            get { return Resources.GetString("Parameter_FriendlyName_SetAcl", resourceCulture); }
        }
        internal static string Parameter_FriendlyName_siteBinding {
            get { return Resources.GetString("Parameter_FriendlyName_siteBinding", resourceCulture); }
        }
        internal static string ParameterAlreadyBelongsToACollection {
            get { return Resources.GetString("ParameterAlreadyBelongsToACollection", resourceCulture); }
        }
        internal static string ParameterAlreadyDefined {
            get { return Resources.GetString("ParameterAlreadyDefined", resourceCulture); }
        }
        internal static string ParameterDefaultValue {
            get { return Resources.GetString("ParameterDefaultValue", resourceCulture); }
        }
        internal static string ParameterDetail {
            get { return Resources.GetString("ParameterDetail", resourceCulture); }
        }
        internal static string ParameterEntryAppliedToObject {
            get { return Resources.GetString("ParameterEntryAppliedToObject", resourceCulture); }
        }
        internal static string ParameterEntryDetail {
            get { return Resources.GetString("ParameterEntryDetail", resourceCulture); }
        }
        internal static string ParameterEntryNotApplicableAnywhere {
            get { return Resources.GetString("ParameterEntryNotApplicableAnywhere", resourceCulture); }
        }
        internal static string ParameterEntryNotApplicableHere {
            get { return Resources.GetString("ParameterEntryNotApplicableHere", resourceCulture); }
        }
        internal static string ParameterizationFileTooLarge {
            get { return Resources.GetString("ParameterizationFileTooLarge", resourceCulture); }
        }
        internal static string ParameterizationReplacementDataTooLarge {
            get { return Resources.GetString("ParameterizationReplacementDataTooLarge", resourceCulture); }
        }
        internal static string ParameterizationWithChecksumNotSupported {
            get { return Resources.GetString("ParameterizationWithChecksumNotSupported", resourceCulture); }
        }
        internal static string ParameterListEtwEvent {
            get { return Resources.GetString("ParameterListEtwEvent", resourceCulture); }
        }
        internal static string ParameterNameDescription {
            get { return Resources.GetString("ParameterNameDescription", resourceCulture); }
        }
        internal static string ParameterRequiredWithPhysicalPath {
            get { return Resources.GetString("ParameterRequiredWithPhysicalPath", resourceCulture); }
        }
        internal static string ParameterTags {
            get { return Resources.GetString("ParameterTags", resourceCulture); }
        }
        internal static string ParameterValue {
            get { return Resources.GetString("ParameterValue", resourceCulture); }
        }
        internal static string PathMustBeRooted {
            get { return Resources.GetString("PathMustBeRooted", resourceCulture); }
        }
        internal static string PathNotFound_NoPathName {
            get { return Resources.GetString("PathNotFound_NoPathName", resourceCulture); }
        }
        internal static string PathNotFound_Path {
            get { return Resources.GetString("PathNotFound_Path", resourceCulture); }
        }
        internal static string PathNotValidForProvider {
            get { return Resources.GetString("PathNotValidForProvider", resourceCulture); }
        }
        internal static string PathTooLong {
            get { return Resources.GetString("PathTooLong", resourceCulture); }
        }
        internal static string PathTooLongError {
            get { return Resources.GetString("PathTooLongError", resourceCulture); }
        }
        internal static string PayloadMissing {
            get { return Resources.GetString("PayloadMissing", resourceCulture); }
        }
        internal static string PayloadStillRemaining {
            get { return Resources.GetString("PayloadStillRemaining", resourceCulture); }
        }
        internal static string ProcessCompletedInTime {
            get { return Resources.GetString("ProcessCompletedInTime", resourceCulture); }
        }
        internal static string ProcessDidNotCompleteInTimeSpecified {
            get { return Resources.GetString("ProcessDidNotCompleteInTimeSpecified", resourceCulture); }
        }
        internal static string ProcessExitedWithCode {
            get { return Resources.GetString("ProcessExitedWithCode", resourceCulture); }
        }
        internal static string ProcessingAgentSyncEvents {
            get { return Resources.GetString("ProcessingAgentSyncEvents", resourceCulture); }
        }
        internal static string ProcessIsStillRunning {
            get { return Resources.GetString("ProcessIsStillRunning", resourceCulture); }
        }
        internal static string ProcessWasTerminated {
            get { return Resources.GetString("ProcessWasTerminated", resourceCulture); }
        }
        internal static string PropertyNotFoundInAssembly {
            get { return Resources.GetString("PropertyNotFoundInAssembly", resourceCulture); }
        }
        internal static string PropertyNotFoundInType {
            get { return Resources.GetString("PropertyNotFoundInType", resourceCulture); }
        }
        internal static string ProviderCouldNotBeLoaded {
            get { return Resources.GetString("ProviderCouldNotBeLoaded", resourceCulture); }
        }
        internal static string ProviderDescriptionRecycleApp {
            get { return Resources.GetString("ProviderDescriptionRecycleApp", resourceCulture); }
        }
        internal static string ProviderDescriptionRunCommand {
            get { return Resources.GetString("ProviderDescriptionRunCommand", resourceCulture); }
        }
        internal static string ProviderFriendlyNameAppHostConfig {
            get { return Resources.GetString("ProviderFriendlyNameAppHostConfig", resourceCulture); }
        }
        internal static string ProviderFriendlyNameAppHostSchema {
            get { return Resources.GetString("ProviderFriendlyNameAppHostSchema", resourceCulture); }
        }
        internal static string ProviderFriendlyNameApplication {
            get { return Resources.GetString("ProviderFriendlyNameApplication", resourceCulture); }
        }
        internal static string ProviderFriendlyNameAppPoolBitness {
            get { return Resources.GetString("ProviderFriendlyNameAppPoolBitness", resourceCulture); }
        }
        internal static string ProviderFriendlyNameAppPoolConfig {
            get { return Resources.GetString("ProviderFriendlyNameAppPoolConfig", resourceCulture); }
        }
        internal static string ProviderFriendlyNameAppPoolManagedRuntimeVersion {
            get { return Resources.GetString("ProviderFriendlyNameAppPoolManagedRuntimeVersion", resourceCulture); }
        }
        internal static string ProviderFriendlyNameAppPoolPipelineMode {
            get { return Resources.GetString("ProviderFriendlyNameAppPoolPipelineMode", resourceCulture); }
        }
        internal static string ProviderFriendlyNameArchive {
            get { return Resources.GetString("ProviderFriendlyNameArchive", resourceCulture); }
        }
        internal static string ProviderFriendlyNameAuto {
            get { return Resources.GetString("ProviderFriendlyNameAuto", resourceCulture); }
        }
        internal static string ProviderFriendlyNameBaseManifest {
            get { return Resources.GetString("ProviderFriendlyNameBaseManifest", resourceCulture); }
        }
        internal static string ProviderFriendlyNameCert {
            get { return Resources.GetString("ProviderFriendlyNameCert", resourceCulture); }
        }
        internal static string ProviderFriendlyNameComObj32 {
            get { return Resources.GetString("ProviderFriendlyNameComObj32", resourceCulture); }
        }
        internal static string ProviderFriendlyNameComObj64 {
            get { return Resources.GetString("ProviderFriendlyNameComObj64", resourceCulture); }
        }
        internal static string ProviderFriendlyNameContentPath {
            get { return Resources.GetString("ProviderFriendlyNameContentPath", resourceCulture); }
        }
        internal static string ProviderFriendlyNameCreateApp {
            get { return Resources.GetString("ProviderFriendlyNameCreateApp", resourceCulture); }
        }
        internal static string ProviderFriendlyNameDeclaredManifest {
            get { return Resources.GetString("ProviderFriendlyNameDeclaredManifest", resourceCulture); }
        }
        internal static string ProviderFriendlyNameDirPath {
            get { return Resources.GetString("ProviderFriendlyNameDirPath", resourceCulture); }
        }
        internal static string ProviderFriendlyNameDirPathChanges {
            get { return Resources.GetString("ProviderFriendlyNameDirPathChanges", resourceCulture); }
        }
        internal static string ProviderFriendlyNameFcgiExt {
            get { return Resources.GetString("ProviderFriendlyNameFcgiExt", resourceCulture); }
        }
        internal static string ProviderFriendlyNameFilePath {
            get { return Resources.GetString("ProviderFriendlyNameFilePath", resourceCulture); }
        }
        internal static string ProviderFriendlyNameGacAssembly {
            get { return Resources.GetString("ProviderFriendlyNameGacAssembly", resourceCulture); }
        }
        internal static string ProviderFriendlyNameGacInstall {
            get { return Resources.GetString("ProviderFriendlyNameGacInstall", resourceCulture); }
        }
        internal static string ProviderFriendlyNameHttpCert {
            get { return Resources.GetString("ProviderFriendlyNameHttpCert", resourceCulture); }
        }
        internal static string ProviderFriendlyNameIncrementalEntry {
            get { return Resources.GetString("ProviderFriendlyNameIncrementalEntry", resourceCulture); }
        }
        internal static string ProviderFriendlyNameMachineConfig32 {
            get { return Resources.GetString("ProviderFriendlyNameMachineConfig32", resourceCulture); }
        }
        internal static string ProviderFriendlyNameMachineConfig64 {
            get { return Resources.GetString("ProviderFriendlyNameMachineConfig64", resourceCulture); }
        }
        internal static string ProviderFriendlyNameManifest {
            get { return Resources.GetString("ProviderFriendlyNameManifest", resourceCulture); }
        }
        internal static string ProviderFriendlyNameMergedSection {
            get { return Resources.GetString("ProviderFriendlyNameMergedSection", resourceCulture); }
        }
        internal static string ProviderFriendlyNameMetaKey {
            get { return Resources.GetString("ProviderFriendlyNameMetaKey", resourceCulture); }
        }
        internal static string ProviderFriendlyNameMySqlProvider {
            get { return Resources.GetString("ProviderFriendlyNameMySqlProvider", resourceCulture); }
        }
        internal static string ProviderFriendlyNameRawZipFile {
            get { return Resources.GetString("ProviderFriendlyNameRawZipFile", resourceCulture); }
        }
        internal static string ProviderFriendlyNameRecycleApp {
            get { return Resources.GetString("ProviderFriendlyNameRecycleApp", resourceCulture); }
        }
        internal static string ProviderFriendlyNameRegKey {
            get { return Resources.GetString("ProviderFriendlyNameRegKey", resourceCulture); }
        }
        internal static string ProviderFriendlyNameRegValue {
            get { return Resources.GetString("ProviderFriendlyNameRegValue", resourceCulture); }
        }
        internal static string ProviderFriendlyNameROMetaKey {
            get { return Resources.GetString("ProviderFriendlyNameROMetaKey", resourceCulture); }
        }
        internal static string ProviderFriendlyNameRootWebConfig32 {
            get { return Resources.GetString("ProviderFriendlyNameRootWebConfig32", resourceCulture); }
        }
        internal static string ProviderFriendlyNameRootWebConfig64 {
            get { return Resources.GetString("ProviderFriendlyNameRootWebConfig64", resourceCulture); }
        }
        internal static string ProviderFriendlyNameRunCommand {
            get { return Resources.GetString("ProviderFriendlyNameRunCommand", resourceCulture); }
        }
        internal static string ProviderFriendlyNameServerRegSettings {
            get { return Resources.GetString("ProviderFriendlyNameServerRegSettings", resourceCulture); }
        }
        internal static string ProviderFriendlyNameSetAclProvider {
            get { return Resources.GetString("ProviderFriendlyNameSetAclProvider", resourceCulture); }
        }
        internal static string ProviderFriendlyNameSqlCe {
            get { return Resources.GetString("ProviderFriendlyNameSqlCe", resourceCulture); }
        }
        internal static string ProviderFriendlyNameSqlDacPac {
            get { return Resources.GetString("ProviderFriendlyNameSqlDacPac", resourceCulture); }
        }
        internal static string ProviderFriendlyNameSqlDb {
            get { return Resources.GetString("ProviderFriendlyNameSqlDb", resourceCulture); }
        }
        internal static string ProviderFriendlyNameSqliteProvider {
            get { return Resources.GetString("ProviderFriendlyNameSqliteProvider", resourceCulture); }
        }
        internal static string ProviderFriendlyNameSystemInfo {
            get { return Resources.GetString("ProviderFriendlyNameSystemInfo", resourceCulture); }
        }
        internal static string ProviderFriendlyNameUrlScan {
            get { return Resources.GetString("ProviderFriendlyNameUrlScan", resourceCulture); }
        }
        internal static string ProviderFriendlyNameZipPackage {
            get { return Resources.GetString("ProviderFriendlyNameZipPackage", resourceCulture); }
        }
        internal static string ProviderMustNotBeNull {
            get { return Resources.GetString("ProviderMustNotBeNull", resourceCulture); }
        }
        internal static string ProviderNeedsIIS7 {
            get { return Resources.GetString("ProviderNeedsIIS7", resourceCulture); }
        }
        internal static string ProviderNotSupported {
            get { return Resources.GetString("ProviderNotSupported", resourceCulture); }
        }
        internal static string ProviderOnlySupportedAsDestination {
            get { return Resources.GetString("ProviderOnlySupportedAsDestination", resourceCulture); }
        }
        internal static string ProviderPathCannotBeUsedAsDestination {
            get { return Resources.GetString("ProviderPathCannotBeUsedAsDestination", resourceCulture); }
        }
        internal static string ProviderSettingsNotCompatible {
            get { return Resources.GetString("ProviderSettingsNotCompatible", resourceCulture); }
        }
        internal static string ProviderVersionMismatch {
            get { return Resources.GetString("ProviderVersionMismatch", resourceCulture); }
        }
        internal static string PublishSettingsCouldNotFindDorvoDexSettings {
            get { return Resources.GetString("PublishSettingsCouldNotFindDorvoDexSettings", resourceCulture); }
        }
        internal static string PublishSettingsDatabaseRequiresName {
            get { return Resources.GetString("PublishSettingsDatabaseRequiresName", resourceCulture); }
        }
        internal static string PublishSettingsInvalidAgentError {
            get { return Resources.GetString("PublishSettingsInvalidAgentError", resourceCulture); }
        }
        internal static string PublishSettingsPublishProfileNodeError {
            get { return Resources.GetString("PublishSettingsPublishProfileNodeError", resourceCulture); }
        }
        internal static string PublishSettingsRootNodeError {
            get { return Resources.GetString("PublishSettingsRootNodeError", resourceCulture); }
        }
        internal static string RawZipFileDescription {
            get { return Resources.GetString("RawZipFileDescription", resourceCulture); }
        }
        internal static string ReceivedAgentResponse {
            get { return Resources.GetString("ReceivedAgentResponse", resourceCulture); }
        }
        internal static string ReceivedRequestEtwEvent {
            get { return Resources.GetString("ReceivedRequestEtwEvent", resourceCulture); }
        }
        internal static string RecursiveAddDetected {
            get { return Resources.GetString("RecursiveAddDetected", resourceCulture); }
        }
        internal static string RecycleAppNotSupported {
            get { return Resources.GetString("RecycleAppNotSupported", resourceCulture); }
        }
        internal static string RegexParameterValueValidationError {
            get { return Resources.GetString("RegexParameterValueValidationError", resourceCulture); }
        }
        internal static string RegKeyProviderDescription {
            get { return Resources.GetString("RegKeyProviderDescription", resourceCulture); }
        }
        internal static string RegKeyProviderPathDescription {
            get { return Resources.GetString("RegKeyProviderPathDescription", resourceCulture); }
        }
        internal static string RegValueProviderDescription {
            get { return Resources.GetString("RegValueProviderDescription", resourceCulture); }
        }
        internal static string RegValueProviderPathDescription {
            get { return Resources.GetString("RegValueProviderPathDescription", resourceCulture); }
        }
        internal static string RemoteDeploymentException {
            get { return Resources.GetString("RemoteDeploymentException", resourceCulture); }
        }
        internal static string ReplaceRuleValueRequired {
            get { return Resources.GetString("ReplaceRuleValueRequired", resourceCulture); }
        }
        internal static string RequestRemovedFromSharedTraceTable {
            get { return Resources.GetString("RequestRemovedFromSharedTraceTable", resourceCulture); }
        }
        internal static string RequiredDbExecutableNotFound {
            get { return Resources.GetString("RequiredDbExecutableNotFound", resourceCulture); }
        }
        internal static string RequiredDbExecutableNotFoundClient {
            get { return Resources.GetString("RequiredDbExecutableNotFoundClient", resourceCulture); }
        }
        internal static string RequiredFrameworkNotAvailable {
            get { return Resources.GetString("RequiredFrameworkNotAvailable", resourceCulture); }
        }
        internal static string ReservedSettingName {
            get { return Resources.GetString("ReservedSettingName", resourceCulture); }
        }
        internal static string RestartingSyncDueToError {
            get { return Resources.GetString("RestartingSyncDueToError", resourceCulture); }
        }
        internal static string RetreivedParameterValueFromFile {
            get { return Resources.GetString("RetreivedParameterValueFromFile", resourceCulture); }
        }
        internal static string RevertingFromImpersonation {
            get { return Resources.GetString("RevertingFromImpersonation", resourceCulture); }
        }
        internal static string RootWebConfig64ProviderDescription {
            get { return Resources.GetString("RootWebConfig64ProviderDescription", resourceCulture); }
        }
        internal static string RootWebConfigProviderDescription {
            get { return Resources.GetString("RootWebConfigProviderDescription", resourceCulture); }
        }
        internal static string RuleAlreadyExists {
            get { return Resources.GetString("RuleAlreadyExists", resourceCulture); }
        }
        internal static string RuleCannotBeDisabled {
            get { return Resources.GetString("RuleCannotBeDisabled", resourceCulture); }
        }
        internal static string RuleCannotBeEnabled {
            get { return Resources.GetString("RuleCannotBeEnabled", resourceCulture); }
        }
        internal static string RuleNameInUse {
            get { return Resources.GetString("RuleNameInUse", resourceCulture); }
        }
        internal static string RuleNotLoaded {
            get { return Resources.GetString("RuleNotLoaded", resourceCulture); }
        }
        internal static string RuleOverrideEquals {
            get { return Resources.GetString("RuleOverrideEquals", resourceCulture); }
        }
        internal static string RuleReplaceAttribute {
            get { return Resources.GetString("RuleReplaceAttribute", resourceCulture); }
        }
        internal static string RuleReplaceSource {
            get { return Resources.GetString("RuleReplaceSource", resourceCulture); }
        }
        internal static string RuleSkip {
            get { return Resources.GetString("RuleSkip", resourceCulture); }
        }
        internal static string RuleSkipDestObject {
            get { return Resources.GetString("RuleSkipDestObject", resourceCulture); }
        }
        internal static string RuleSkipDirective {
            get { return Resources.GetString("RuleSkipDirective", resourceCulture); }
        }
        internal static string RuleSkipSourceObject {
            get { return Resources.GetString("RuleSkipSourceObject", resourceCulture); }
        }
        internal static string RunCommandAsString {
            get { return Resources.GetString("RunCommandAsString", resourceCulture); }
        }
        internal static string RunningRemoteTempAgentCommandLine {
            get { return Resources.GetString("RunningRemoteTempAgentCommandLine", resourceCulture); }
        }
        internal static string SCMPhysicalPathMustBeUnderSiteContent {
            get { return Resources.GetString("SCMPhysicalPathMustBeUnderSiteContent", resourceCulture); }
        }
        internal static string ScriptDomNeededForSQLProvider {
            get { return Resources.GetString("ScriptDomNeededForSQLProvider", resourceCulture); }
        }
        internal static string SectionAddChildBlocked {
            get { return Resources.GetString("SectionAddChildBlocked", resourceCulture); }
        }
        internal static string SectionDefinitionAddChildBlockedIgnoringOverride {
            get { return Resources.GetString("SectionDefinitionAddChildBlockedIgnoringOverride", resourceCulture); }
        }
        internal static string SectionDeletionBlocked {
            get { return Resources.GetString("SectionDeletionBlocked", resourceCulture); }
        }
        internal static string SectionObjectInNeedOfName {
            get { return Resources.GetString("SectionObjectInNeedOfName", resourceCulture); }
        }
        internal static string SecurePropertyRequiresDecryptionPassword {
            get { return Resources.GetString("SecurePropertyRequiresDecryptionPassword", resourceCulture); }
        }
        internal static string SecurePropertyRequiresEncryptionPassword {
            get { return Resources.GetString("SecurePropertyRequiresEncryptionPassword", resourceCulture); }
        }
        internal static string SerializationException {
            get { return Resources.GetString("SerializationException", resourceCulture); }
        }
        internal static string ServerDoesNotSupportLanguage {
            get { return Resources.GetString("ServerDoesNotSupportLanguage", resourceCulture); }
        }
        internal static string ServerNameCannotBeEmpty {
            get { return Resources.GetString("ServerNameCannotBeEmpty", resourceCulture); }
        }
        internal static string ServerNameCannotBeExtraFiles {
            get { return Resources.GetString("ServerNameCannotBeExtraFiles", resourceCulture); }
        }
        internal static string ServerRegSettingsDescription {
            get { return Resources.GetString("ServerRegSettingsDescription", resourceCulture); }
        }
        internal static string ServerSideError {
            get { return Resources.GetString("ServerSideError", resourceCulture); }
        }
        internal static string SetAcl_AccessAttributeName {
            get { return Resources.GetString("SetAcl_AccessAttributeName", resourceCulture); }
        }
        internal static string SetAcl_UserNameAttributeName {
            get { return Resources.GetString("SetAcl_UserNameAttributeName", resourceCulture); }
        }
        internal static string SetAclAccessSettingDescription {
            get { return Resources.GetString("SetAclAccessSettingDescription", resourceCulture); }
        }
        internal static string SetAclProviderDescription {
            get { return Resources.GetString("SetAclProviderDescription", resourceCulture); }
        }
        internal static string SetAclResourceTypeSettingDescription {
            get { return Resources.GetString("SetAclResourceTypeSettingDescription", resourceCulture); }
        }
        internal static string SetAclUserSettingDescription {
            get { return Resources.GetString("SetAclUserSettingDescription", resourceCulture); }
        }
        internal static string SetAppPoolPropertyNotSupported {
            get { return Resources.GetString("SetAppPoolPropertyNotSupported", resourceCulture); }
        }
        internal static string SetAppPoolPropertyNotSupportedServer {
            get { return Resources.GetString("SetAppPoolPropertyNotSupportedServer", resourceCulture); }
        }
        internal static string SetAttributeMessage {
            get { return Resources.GetString("SetAttributeMessage", resourceCulture); }
        }
        internal static string SettingsAreNotCompatible {
            get { return Resources.GetString("SettingsAreNotCompatible", resourceCulture); }
        }
        internal static string SiteIdIsInvalid {
            get { return Resources.GetString("SiteIdIsInvalid", resourceCulture); }
        }
        internal static string SiteNameNullOrEmpty {
            get { return Resources.GetString("SiteNameNullOrEmpty", resourceCulture); }
        }
        internal static string SkippedObject {
            get { return Resources.GetString("SkippedObject", resourceCulture); }
        }
        internal static string SMONeededForSQLProvider {
            get { return Resources.GetString("SMONeededForSQLProvider", resourceCulture); }
        }
        internal static string SNIAndCCSBindingsNotSupportedError {
            get { return Resources.GetString("SNIAndCCSBindingsNotSupportedError", resourceCulture); }
        }
        internal static string Source64Dest32NotSupported {
            get { return Resources.GetString("Source64Dest32NotSupported", resourceCulture); }
        }
        internal static string SourceControlNotConfiguredClientMessage {
            get { return Resources.GetString("SourceControlNotConfiguredClientMessage", resourceCulture); }
        }
        internal static string SourceControlNotConfiguredServerMessage {
            get { return Resources.GetString("SourceControlNotConfiguredServerMessage", resourceCulture); }
        }
        internal static string SourceException {
            get { return Resources.GetString("SourceException", resourceCulture); }
        }
        internal static string SourceIncomplete {
            get { return Resources.GetString("SourceIncomplete", resourceCulture); }
        }
        internal static string SourceWebConfigAlreadyEncrypted {
            get { return Resources.GetString("SourceWebConfigAlreadyEncrypted", resourceCulture); }
        }
        internal static string SqlBatchParserUnSupportedCommand {
            get { return Resources.GetString("SqlBatchParserUnSupportedCommand", resourceCulture); }
        }
        internal static string SqlCeDatabaseProviderDescription {
            get { return Resources.GetString("SqlCeDatabaseProviderDescription", resourceCulture); }
        }
        internal static string SqlCeNotSupportedAsDestination {
            get { return Resources.GetString("SqlCeNotSupportedAsDestination", resourceCulture); }
        }
        internal static string SqlClrTypesNeededForSQLProvider {
            get { return Resources.GetString("SqlClrTypesNeededForSQLProvider", resourceCulture); }
        }
        internal static string SqlDacPacProviderDescription {
            get { return Resources.GetString("SqlDacPacProviderDescription", resourceCulture); }
        }
        internal static string SqlDatabaseProviderDescription {
            get { return Resources.GetString("SqlDatabaseProviderDescription", resourceCulture); }
        }
        internal static string SqliteDumpNotFound {
            get { return Resources.GetString("SqliteDumpNotFound", resourceCulture); }
        }
        internal static string SqliteProviderDescription {
            get { return Resources.GetString("SqliteProviderDescription", resourceCulture); }
        }
        internal static string SQLiteRequired {
            get { return Resources.GetString("SQLiteRequired", resourceCulture); }
        }
        internal static string SqlObjectListSettingDescription {
            get { return Resources.GetString("SqlObjectListSettingDescription", resourceCulture); }
        }
        internal static string SqlObjectNotFoundInDatabase {
            get { return Resources.GetString("SqlObjectNotFoundInDatabase", resourceCulture); }
        }
        internal static string SqlOrSqlCEOrMySqlTagRequired {
            get { return Resources.GetString("SqlOrSqlCEOrMySqlTagRequired", resourceCulture); }
        }
        internal static string SqlScripterNeededForSQLCEProvider {
            get { return Resources.GetString("SqlScripterNeededForSQLCEProvider", resourceCulture); }
        }
        internal static string SSLFlagsProviderSettingDescription {
            get { return Resources.GetString("SSLFlagsProviderSettingDescription", resourceCulture); }
        }
        internal static string SSLFlagsProviderSettingFriendlyName {
            get { return Resources.GetString("SSLFlagsProviderSettingFriendlyName", resourceCulture); }
        }
        internal static string StoreWritingFailed {
            get { return Resources.GetString("StoreWritingFailed", resourceCulture); }
        }
        internal static string StoreWritingFailedBecauseOfMutex {
            get { return Resources.GetString("StoreWritingFailedBecauseOfMutex", resourceCulture); }
        }
        internal static string SubPathSettingDescription {
            get { return Resources.GetString("SubPathSettingDescription", resourceCulture); }
        }
        internal static string SyncElementsNotCompatible {
            get { return Resources.GetString("SyncElementsNotCompatible", resourceCulture); }
        }
        internal static string SyncFromIIS7UsingMetabaseNotSupported {
            get { return Resources.GetString("SyncFromIIS7UsingMetabaseNotSupported", resourceCulture); }
        }
        internal static string SynchronizationCompleted {
            get { return Resources.GetString("SynchronizationCompleted", resourceCulture); }
        }
        internal static string SyncOverrideProviderNameMissing {
            get { return Resources.GetString("SyncOverrideProviderNameMissing", resourceCulture); }
        }
        internal static string SyncOverrideProviderTypeMissing {
            get { return Resources.GetString("SyncOverrideProviderTypeMissing", resourceCulture); }
        }
        internal static string SyncPackageTimeStampSettingDescription {
            get { return Resources.GetString("SyncPackageTimeStampSettingDescription", resourceCulture); }
        }
        internal static string SyncPass {
            get { return Resources.GetString("SyncPass", resourceCulture); }
        }
        internal static string SystemInfoProviderDescription {
            get { return Resources.GetString("SystemInfoProviderDescription", resourceCulture); }
        }
        internal static string SystemInfoProviderPathDescription {
            get { return Resources.GetString("SystemInfoProviderPathDescription", resourceCulture); }
        }
        internal static string TaskDelegationToProcessFailed {
            get { return Resources.GetString("TaskDelegationToProcessFailed", resourceCulture); }
        }
        internal static string TaskDelegationToUserFailed {
            get { return Resources.GetString("TaskDelegationToUserFailed", resourceCulture); }
        }
        internal static string TelemetrySetupSent {
            get { return Resources.GetString("TelemetrySetupSent", resourceCulture); }
        }
        internal static string TelemetrySyncSent {
            get { return Resources.GetString("TelemetrySyncSent", resourceCulture); }
        }
        internal static string TempAgentNeedsRunAsAdminOrNetUse {
            get { return Resources.GetString("TempAgentNeedsRunAsAdminOrNetUse", resourceCulture); }
        }
        internal static string TempAgentRetrying {
            get { return Resources.GetString("TempAgentRetrying", resourceCulture); }
        }
        internal static string TerminatingTempAgentProcess {
            get { return Resources.GetString("TerminatingTempAgentProcess", resourceCulture); }
        }
        internal static string TimeStampAndMessage {
            get { return Resources.GetString("TimeStampAndMessage", resourceCulture); }
        }
        internal static string TraceFinishedHandlingGetPackageRequest {
            get { return Resources.GetString("TraceFinishedHandlingGetPackageRequest", resourceCulture); }
        }
        internal static string TraceFinishedHandlingSyncRequest {
            get { return Resources.GetString("TraceFinishedHandlingSyncRequest", resourceCulture); }
        }
        internal static string TraceOpeningSqlConnection {
            get { return Resources.GetString("TraceOpeningSqlConnection", resourceCulture); }
        }
        internal static string TraceParsingRequestStreamIntoXml {
            get { return Resources.GetString("TraceParsingRequestStreamIntoXml", resourceCulture); }
        }
        internal static string TraceRunningSqlCommand {
            get { return Resources.GetString("TraceRunningSqlCommand", resourceCulture); }
        }
        internal static string TraceSerializingAsPackageToResponseStream {
            get { return Resources.GetString("TraceSerializingAsPackageToResponseStream", resourceCulture); }
        }
        internal static string TraceSkippingEmptySql {
            get { return Resources.GetString("TraceSkippingEmptySql", resourceCulture); }
        }
        internal static string TraceStartHandlingGetPackageRequest {
            get { return Resources.GetString("TraceStartHandlingGetPackageRequest", resourceCulture); }
        }
        internal static string TraceStartHandlingSyncRequest {
            get { return Resources.GetString("TraceStartHandlingSyncRequest", resourceCulture); }
        }
        internal static string TransactionNotSupported {
            get { return Resources.GetString("TransactionNotSupported", resourceCulture); }
        }
        internal static string TypeCouldNotBeLoaded {
            get { return Resources.GetString("TypeCouldNotBeLoaded", resourceCulture); }
        }
        internal static string TypeNotFoundInAssembly {
            get { return Resources.GetString("TypeNotFoundInAssembly", resourceCulture); }
        }
        internal static string UnableToCreateXmlNavigator {
            get { return Resources.GetString("UnableToCreateXmlNavigator", resourceCulture); }
        }
        internal static string UnableToRetrieveApppoolProperty {
            get { return Resources.GetString("UnableToRetrieveApppoolProperty", resourceCulture); }
        }
        internal static string UnauthorizedAccess_IODenied_NoPathName {
            get { return Resources.GetString("UnauthorizedAccess_IODenied_NoPathName", resourceCulture); }
        }
        internal static string UnauthorizedAccess_IODenied_Path {
            get { return Resources.GetString("UnauthorizedAccess_IODenied_Path", resourceCulture); }
        }
        internal static string UnexpectedDuplicateElement {
            get { return Resources.GetString("UnexpectedDuplicateElement", resourceCulture); }
        }
        internal static string UnexpectedElement {
            get { return Resources.GetString("UnexpectedElement", resourceCulture); }
        }
        internal static string UnexpectedEntryType {
            get { return Resources.GetString("UnexpectedEntryType", resourceCulture); }
        }
        internal static string UnexpectedObject {
            get { return Resources.GetString("UnexpectedObject", resourceCulture); }
        }
        internal static string UnexpectedReturnType {
            get { return Resources.GetString("UnexpectedReturnType", resourceCulture); }
        }
        internal static string UnknownAgentMethod {
            get { return Resources.GetString("UnknownAgentMethod", resourceCulture); }
        }
        internal static string UnknownAppName {
            get { return Resources.GetString("UnknownAppName", resourceCulture); }
        }
        internal static string UnknownAppPath {
            get { return Resources.GetString("UnknownAppPath", resourceCulture); }
        }
        internal static string UnknownAppPool {
            get { return Resources.GetString("UnknownAppPool", resourceCulture); }
        }
        internal static string UnknownDeclaredParameter {
            get { return Resources.GetString("UnknownDeclaredParameter", resourceCulture); }
        }
        internal static string UnknownDependencyCheck {
            get { return Resources.GetString("UnknownDependencyCheck", resourceCulture); }
        }
        internal static string UnknownElementType {
            get { return Resources.GetString("UnknownElementType", resourceCulture); }
        }
        internal static string UnknownError_Num {
            get { return Resources.GetString("UnknownError_Num", resourceCulture); }
        }
        internal static string UnknownFactory {
            get { return Resources.GetString("UnknownFactory", resourceCulture); }
        }
        internal static string UnknownLinkExtension {
            get { return Resources.GetString("UnknownLinkExtension", resourceCulture); }
        }
        internal static string UnknownMetadataDataType {
            get { return Resources.GetString("UnknownMetadataDataType", resourceCulture); }
        }
        internal static string UnknownMethod {
            get { return Resources.GetString("UnknownMethod", resourceCulture); }
        }
        internal static string UnknownParameterEntryKind {
            get { return Resources.GetString("UnknownParameterEntryKind", resourceCulture); }
        }
        internal static string UnknownParameterValidationKind {
            get { return Resources.GetString("UnknownParameterValidationKind", resourceCulture); }
        }
        internal static string UnknownRule {
            get { return Resources.GetString("UnknownRule", resourceCulture); }
        }
        internal static string UnknownSiteName {
            get { return Resources.GetString("UnknownSiteName", resourceCulture); }
        }
        internal static string UnrecognizedDependencyFailureLevel {
            get { return Resources.GetString("UnrecognizedDependencyFailureLevel", resourceCulture); }
        }
        internal static string UnrecognizedDeploymentObject {
            get { return Resources.GetString("UnrecognizedDeploymentObject", resourceCulture); }
        }
        internal static string UnrecognizedProviderSetting {
            get { return Resources.GetString("UnrecognizedProviderSetting", resourceCulture); }
        }
        internal static string UnrecognizedSection {
            get { return Resources.GetString("UnrecognizedSection", resourceCulture); }
        }
        internal static string UnrecognizedSectionPath {
            get { return Resources.GetString("UnrecognizedSectionPath", resourceCulture); }
        }
        internal static string UnsupportedCompressionMethod {
            get { return Resources.GetString("UnsupportedCompressionMethod", resourceCulture); }
        }
        internal static string UnsupportedFcgiExtVersion {
            get { return Resources.GetString("UnsupportedFcgiExtVersion", resourceCulture); }
        }
        internal static string UnsupportedIISVersion {
            get { return Resources.GetString("UnsupportedIISVersion", resourceCulture); }
        }
        internal static string UnsupportedUrlscanVersion {
            get { return Resources.GetString("UnsupportedUrlscanVersion", resourceCulture); }
        }
        internal static string UnsupportedZipFileFormat {
            get { return Resources.GetString("UnsupportedZipFileFormat", resourceCulture); }
        }
        internal static string UpdateDirectoryMessage {
            get { return Resources.GetString("UpdateDirectoryMessage", resourceCulture); }
        }
        internal static string UpdateElementErrorMessage {
            get { return Resources.GetString("UpdateElementErrorMessage", resourceCulture); }
        }
        internal static string UpdateFileMessage {
            get { return Resources.GetString("UpdateFileMessage", resourceCulture); }
        }
        internal static string UpdateNotSupported {
            get { return Resources.GetString("UpdateNotSupported", resourceCulture); }
        }
        internal static string UpdateObjectMessage {
            get { return Resources.GetString("UpdateObjectMessage", resourceCulture); }
        }
        internal static string UpdateSerializedObjectMessage {
            get { return Resources.GetString("UpdateSerializedObjectMessage", resourceCulture); }
        }
        internal static string UpdatingParameter {
            get { return Resources.GetString("UpdatingParameter", resourceCulture); }
        }
        internal static string UrlScanProviderDescription {
            get { return Resources.GetString("UrlScanProviderDescription", resourceCulture); }
        }
        internal static string UseLatestProviderSettingDescription {
            get { return Resources.GetString("UseLatestProviderSettingDescription", resourceCulture); }
        }
        internal static string UseLatestProviderSettingFriendlyName {
            get { return Resources.GetString("UseLatestProviderSettingFriendlyName", resourceCulture); }
        }
        internal static string UsingAdminShares {
            get { return Resources.GetString("UsingAdminShares", resourceCulture); }
        }
        internal static string UsingRequestIdForConnection {
            get { return Resources.GetString("UsingRequestIdForConnection", resourceCulture); }
        }
        internal static string VirtualAndPathPhysicalPathConflict {
            get { return Resources.GetString("VirtualAndPathPhysicalPathConflict", resourceCulture); }
        }
        internal static string VistaSP1Required {
            get { return Resources.GetString("VistaSP1Required", resourceCulture); }
        }
        internal static string WalkingCertRenewalChain {
            get { return Resources.GetString("WalkingCertRenewalChain", resourceCulture); }
        }
        internal static string WarningParameterizationOfObject {
            get { return Resources.GetString("WarningParameterizationOfObject", resourceCulture); }
        }
        internal static string WebApplicationProviderDescription {
            get { return Resources.GetString("WebApplicationProviderDescription", resourceCulture); }
        }
        internal static string WebConfigEncrypted {
            get { return Resources.GetString("WebConfigEncrypted", resourceCulture); }
        }
        internal static string WebDeployMultiTenantProviderNotFound {
            get { return Resources.GetString("WebDeployMultiTenantProviderNotFound", resourceCulture); }
        }
        internal static string WebSiteNameCannotContainSlash {
            get { return Resources.GetString("WebSiteNameCannotContainSlash", resourceCulture); }
        }
        internal static string WindowsTransactionsNotSupported {
            get { return Resources.GetString("WindowsTransactionsNotSupported", resourceCulture); }
        }
        internal static string WMSvcServiceName {
            get { return Resources.GetString("WMSvcServiceName", resourceCulture); }
        }
        internal static string XmlErrorMessage {
            get { return Resources.GetString("XmlErrorMessage", resourceCulture); }
        }
        internal static string XPathMustSelectElement {
            get { return Resources.GetString("XPathMustSelectElement", resourceCulture); }
        }
        internal static string ZipPackageProviderDescription {
            get { return Resources.GetString("ZipPackageProviderDescription", resourceCulture); }
        }
        internal static string ZipPackageTooLarge {
            get { return Resources.GetString("ZipPackageTooLarge", resourceCulture); }
        }
        internal static string ZipPackageTooLargeForDeflation {
            get { return Resources.GetString("ZipPackageTooLargeForDeflation", resourceCulture); }
        }
        internal static string ZipStreamNotFound {
            get { return Resources.GetString("ZipStreamNotFound", resourceCulture); }
        }
    }
}
