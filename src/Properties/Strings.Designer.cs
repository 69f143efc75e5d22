namespace ASADedicatedManager.Properties {
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str, ou recréez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ASADedicatedManager.Properties.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddCustomModSettingsButton {
            get {
                return ResourceManager.GetString("AddCustomModSettingsButton", resourceCulture);
            }
        }
        
        internal static string AddMapButton {
            get {
                return ResourceManager.GetString("AddMapButton", resourceCulture);
            }
        }
        
        internal static string AddModButton {
            get {
                return ResourceManager.GetString("AddModButton", resourceCulture);
            }
        }
        
        internal static string AddModManuallyButton {
            get {
                return ResourceManager.GetString("AddModManuallyButton", resourceCulture);
            }
        }
        
        internal static string AddNewCraftingCostEntryButton {
            get {
                return ResourceManager.GetString("AddNewCraftingCostEntryButton", resourceCulture);
            }
        }
        
        internal static string AddNewItemButton {
            get {
                return ResourceManager.GetString("AddNewItemButton", resourceCulture);
            }
        }
        
        internal static string AddNewOverrideItemAndSave {
            get {
                return ResourceManager.GetString("AddNewOverrideItemAndSave", resourceCulture);
            }
        }
        
        internal static string AddNewOverrideItemButton {
            get {
                return ResourceManager.GetString("AddNewOverrideItemButton", resourceCulture);
            }
        }
        
        internal static string AdvancedScheduleRadioButton {
            get {
                return ResourceManager.GetString("AdvancedScheduleRadioButton", resourceCulture);
            }
        }
        
        internal static string AltSaveDirectoryNameBubble {
            get {
                return ResourceManager.GetString("AltSaveDirectoryNameBubble", resourceCulture);
            }
        }
        
        internal static string AlwaysTickDedicatedSkeletalMeshesToolTip {
            get {
                return ResourceManager.GetString("AlwaysTickDedicatedSkeletalMeshesToolTip", resourceCulture);
            }
        }
        
        internal static string APIInfoText {
            get {
                return ResourceManager.GetString("APIInfoText", resourceCulture);
            }
        }
        
        internal static string ApiManagementTab {
            get {
                return ResourceManager.GetString("ApiManagementTab", resourceCulture);
            }
        }
        
        internal static string AppManifestNotFound {
            get {
                return ResourceManager.GetString("AppManifestNotFound", resourceCulture);
            }
        }
        
        internal static string AutoDestroyStructuresToolTip {
            get {
                return ResourceManager.GetString("AutoDestroyStructuresToolTip", resourceCulture);
            }
        }
        
        internal static string AutoServerIPCheckBoxToolTip {
            get {
                return ResourceManager.GetString("AutoServerIPCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string AutoUpdateRadioButton {
            get {
                return ResourceManager.GetString("AutoUpdateRadioButton", resourceCulture);
            }
        }
        
        internal static string BackButton {
            get {
                return ResourceManager.GetString("BackButton", resourceCulture);
            }
        }
        
        internal static string BackupFilesToKeep {
            get {
                return ResourceManager.GetString("BackupFilesToKeep", resourceCulture);
            }
        }
        
        internal static string BackupInfoLabel {
            get {
                return ResourceManager.GetString("BackupInfoLabel", resourceCulture);
            }
        }
        
        internal static string BackupInterval {
            get {
                return ResourceManager.GetString("BackupInterval", resourceCulture);
            }
        }
        
        internal static string BackupIntervalNote {
            get {
                return ResourceManager.GetString("BackupIntervalNote", resourceCulture);
            }
        }
        
        internal static string BackupPlayerProfileInfoLabel {
            get {
                return ResourceManager.GetString("BackupPlayerProfileInfoLabel", resourceCulture);
            }
        }
        
        internal static string BackupReminder {
            get {
                return ResourceManager.GetString("BackupReminder", resourceCulture);
            }
        }
        
        internal static string BackupStatusStarted {
            get {
                return ResourceManager.GetString("BackupStatusStarted", resourceCulture);
            }
        }
        
        internal static string BackupStatusStopped {
            get {
                return ResourceManager.GetString("BackupStatusStopped", resourceCulture);
            }
        }
        
        internal static string BackupStatusUnknown {
            get {
                return ResourceManager.GetString("BackupStatusUnknown", resourceCulture);
            }
        }
        
        internal static string BackupTransferPlayerDatasToolTip {
            get {
                return ResourceManager.GetString("BackupTransferPlayerDatasToolTip", resourceCulture);
            }
        }
        
        internal static string BasicScheduleRadioButton {
            get {
                return ResourceManager.GetString("BasicScheduleRadioButton", resourceCulture);
            }
        }
        
        internal static string CannotEditSavedObject {
            get {
                return ResourceManager.GetString("CannotEditSavedObject", resourceCulture);
            }
        }
        
        internal static string CharacterRules {
            get {
                return ResourceManager.GetString("CharacterRules", resourceCulture);
            }
        }
        
        internal static string Checkingupdate {
            get {
                return ResourceManager.GetString("Checkingupdate", resourceCulture);
            }
        }
        
        internal static string Checkupdatefailed {
            get {
                return ResourceManager.GetString("Checkupdatefailed", resourceCulture);
            }
        }
        
        internal static string CleanModsFolderButton {
            get {
                return ResourceManager.GetString("CleanModsFolderButton", resourceCulture);
            }
        }
        
        internal static string ClearLogButton {
            get {
                return ResourceManager.GetString("ClearLogButton", resourceCulture);
            }
        }
        
        internal static string CommandLineOptionsInstructions {
            get {
                return ResourceManager.GetString("CommandLineOptionsInstructions", resourceCulture);
            }
        }
        
        internal static string CommandLineTab {
            get {
                return ResourceManager.GetString("CommandLineTab", resourceCulture);
            }
        }
        
        internal static string converttostoreToolTip {
            get {
                return ResourceManager.GetString("converttostoreToolTip", resourceCulture);
            }
        }
        
        internal static string CopyModListButton {
            get {
                return ResourceManager.GetString("CopyModListButton", resourceCulture);
            }
        }
        
        internal static string CPUPriorityToolTip {
            get {
                return ResourceManager.GetString("CPUPriorityToolTip", resourceCulture);
            }
        }
        
        internal static string CraftingCostsInstructions {
            get {
                return ResourceManager.GetString("CraftingCostsInstructions", resourceCulture);
            }
        }
        
        internal static string CraftingCostsIntro {
            get {
                return ResourceManager.GetString("CraftingCostsIntro", resourceCulture);
            }
        }
        
        internal static string CraftingCostsOutro {
            get {
                return ResourceManager.GetString("CraftingCostsOutro", resourceCulture);
            }
        }
        
        internal static string CraftingCostTab {
            get {
                return ResourceManager.GetString("CraftingCostTab", resourceCulture);
            }
        }
        
        internal static string CreateSaveMapFileNameExample {
            get {
                return ResourceManager.GetString("CreateSaveMapFileNameExample", resourceCulture);
            }
        }
        
        internal static string CreateSaveMapFolderNameExample {
            get {
                return ResourceManager.GetString("CreateSaveMapFolderNameExample", resourceCulture);
            }
        }
        
        internal static string CultureCheckBoxToolTip {
            get {
                return ResourceManager.GetString("CultureCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string CustomClusterPathButton {
            get {
                return ResourceManager.GetString("CustomClusterPathButton", resourceCulture);
            }
        }
        
        internal static string CustomMapActivatedCheckBox {
            get {
                return ResourceManager.GetString("CustomMapActivatedCheckBox", resourceCulture);
            }
        }
        
        internal static string CustomMapFolderEnabled {
            get {
                return ResourceManager.GetString("CustomMapFolderEnabled", resourceCulture);
            }
        }
        
        internal static string CustomMapFolderWarning {
            get {
                return ResourceManager.GetString("CustomMapFolderWarning", resourceCulture);
            }
        }
        
        internal static string CustomMapModInfo {
            get {
                return ResourceManager.GetString("CustomMapModInfo", resourceCulture);
            }
        }
        
        internal static string CustomOverrideTab {
            get {
                return ResourceManager.GetString("CustomOverrideTab", resourceCulture);
            }
        }
        
        internal static string DeleteBackupButton {
            get {
                return ResourceManager.GetString("DeleteBackupButton", resourceCulture);
            }
        }
        
        internal static string DeleteModButton {
            get {
                return ResourceManager.GetString("DeleteModButton", resourceCulture);
            }
        }
        
        internal static string DeleteSelectedMapButton {
            get {
                return ResourceManager.GetString("DeleteSelectedMapButton", resourceCulture);
            }
        }
        
        internal static string DestroyWildDinoAfterShutdownCheckBox {
            get {
                return ResourceManager.GetString("DestroyWildDinoAfterShutdownCheckBox", resourceCulture);
            }
        }
        
        internal static string DisableCharacterTrackerToolTip {
            get {
                return ResourceManager.GetString("DisableCharacterTrackerToolTip", resourceCulture);
            }
        }
        
        internal static string DisableCustomCosmeticsToolTip {
            get {
                return ResourceManager.GetString("DisableCustomCosmeticsToolTip", resourceCulture);
            }
        }
        
        internal static string DisableDinoNetRangeScalingToolTip {
            get {
                return ResourceManager.GetString("DisableDinoNetRangeScalingToolTip", resourceCulture);
            }
        }
        
        internal static string DoCustomCosmeticValidationToolTip {
            get {
                return ResourceManager.GetString("DoCustomCosmeticValidationToolTip", resourceCulture);
            }
        }
        
        internal static string DownloadSelectedModButton {
            get {
                return ResourceManager.GetString("DownloadSelectedModButton", resourceCulture);
            }
        }
        
        internal static string DynamicConfigCheckBoxToolTip {
            get {
                return ResourceManager.GetString("DynamicConfigCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string EnableBackupCheckBox {
            get {
                return ResourceManager.GetString("EnableBackupCheckBox", resourceCulture);
            }
        }
        
        internal static string EnableBackupPlayerProfileCheckBox {
            get {
                return ResourceManager.GetString("EnableBackupPlayerProfileCheckBox", resourceCulture);
            }
        }
        
        internal static string EnableClusterCheckBox {
            get {
                return ResourceManager.GetString("EnableClusterCheckBox", resourceCulture);
            }
        }
        
        internal static string EnableClusterCustomPathCheckBox {
            get {
                return ResourceManager.GetString("EnableClusterCustomPathCheckBox", resourceCulture);
            }
        }
        
        internal static string EnableClusterCustomPathToolTip {
            get {
                return ResourceManager.GetString("EnableClusterCustomPathToolTip", resourceCulture);
            }
        }
        
        internal static string EnableClusterToolTip {
            get {
                return ResourceManager.GetString("EnableClusterToolTip", resourceCulture);
            }
        }
        
        internal static string EnableDestroyWildDinosCheckBox {
            get {
                return ResourceManager.GetString("EnableDestroyWildDinosCheckBox", resourceCulture);
            }
        }
        
        internal static string EnableNoTransferFromFilteringToolTip {
            get {
                return ResourceManager.GetString("EnableNoTransferFromFilteringToolTip", resourceCulture);
            }
        }
        
        internal static string ExclusiveJoinToolTip {
            get {
                return ResourceManager.GetString("ExclusiveJoinToolTip", resourceCulture);
            }
        }
        
        internal static string FindModsTab {
            get {
                return ResourceManager.GetString("FindModsTab", resourceCulture);
            }
        }
        
        internal static string FindPluginInstruction {
            get {
                return ResourceManager.GetString("FindPluginInstruction", resourceCulture);
            }
        }
        
        internal static string FindVariableButton {
            get {
                return ResourceManager.GetString("FindVariableButton", resourceCulture);
            }
        }
        
        internal static string ForceAllowCaveFlyersToolTip {
            get {
                return ResourceManager.GetString("ForceAllowCaveFlyersToolTip", resourceCulture);
            }
        }
        
        internal static string ForceRespawnDinosToolTip {
            get {
                return ResourceManager.GetString("ForceRespawnDinosToolTip", resourceCulture);
            }
        }
        
        internal static string forceuseperfthreadsCheckBoxToolTip {
            get {
                return ResourceManager.GetString("forceuseperfthreadsCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        internal static string GBUsageToForceRestartToolTip {
            get {
                return ResourceManager.GetString("GBUsageToForceRestartToolTip", resourceCulture);
            }
        }
        
        internal static string GenerateClusterIdButton {
            get {
                return ResourceManager.GetString("GenerateClusterIdButton", resourceCulture);
            }
        }
        
        internal static string GenericError {
            get {
                return ResourceManager.GetString("GenericError", resourceCulture);
            }
        }
        
        internal static string HideConsoleCheckBox {
            get {
                return ResourceManager.GetString("HideConsoleCheckBox", resourceCulture);
            }
        }
        
        internal static string HTTPRequestError {
            get {
                return ResourceManager.GetString("HTTPRequestError", resourceCulture);
            }
        }
        
        internal static string IgnoreDupedItemsToolTip {
            get {
                return ResourceManager.GetString("IgnoreDupedItemsToolTip", resourceCulture);
            }
        }
        
        internal static string InstallOrUpdateAPIButton {
            get {
                return ResourceManager.GetString("InstallOrUpdateAPIButton", resourceCulture);
            }
        }
        
        internal static string InstallServerButton {
            get {
                return ResourceManager.GetString("InstallServerButton", resourceCulture);
            }
        }
        
        internal static string IpAddressSelectedForRCONToolTip {
            get {
                return ResourceManager.GetString("IpAddressSelectedForRCONToolTip", resourceCulture);
            }
        }
        
        internal static string ItemStackSizeIntro {
            get {
                return ResourceManager.GetString("ItemStackSizeIntro", resourceCulture);
            }
        }
        
        internal static string ItemStackSizeTab {
            get {
                return ResourceManager.GetString("ItemStackSizeTab", resourceCulture);
            }
        }
        
        internal static string KillServerButton {
            get {
                return ResourceManager.GetString("KillServerButton", resourceCulture);
            }
        }
        
        internal static string LanguageLabelText {
            get {
                return ResourceManager.GetString("LanguageLabelText", resourceCulture);
            }
        }
        
        internal static string logPrintCosmeticCRCCheckBoxToolTip {
            get {
                return ResourceManager.GetString("logPrintCosmeticCRCCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string LogsReminder {
            get {
                return ResourceManager.GetString("LogsReminder", resourceCulture);
            }
        }
        
        internal static string LogsTab {
            get {
                return ResourceManager.GetString("LogsTab", resourceCulture);
            }
        }
        
        internal static string LogsTabCrash {
            get {
                return ResourceManager.GetString("LogsTabCrash", resourceCulture);
            }
        }
        
        internal static string LogsTabDedicated {
            get {
                return ResourceManager.GetString("LogsTabDedicated", resourceCulture);
            }
        }
        
        internal static string ManagementLogsExpander {
            get {
                return ResourceManager.GetString("ManagementLogsExpander", resourceCulture);
            }
        }
        
        internal static string ManualBackupButton {
            get {
                return ResourceManager.GetString("ManualBackupButton", resourceCulture);
            }
        }
        
        internal static string ManualModAddInstructions {
            get {
                return ResourceManager.GetString("ManualModAddInstructions", resourceCulture);
            }
        }
        
        internal static string MapFileLabel {
            get {
                return ResourceManager.GetString("MapFileLabel", resourceCulture);
            }
        }
        
        internal static string MapFolderLabel {
            get {
                return ResourceManager.GetString("MapFolderLabel", resourceCulture);
            }
        }
        
        internal static string MapManagementTab {
            get {
                return ResourceManager.GetString("MapManagementTab", resourceCulture);
            }
        }
        
        internal static string MemoryUsageError {
            get {
                return ResourceManager.GetString("MemoryUsageError", resourceCulture);
            }
        }
        
        internal static string MemoryUsed {
            get {
                return ResourceManager.GetString("MemoryUsed", resourceCulture);
            }
        }
        
        internal static string ModInfoText {
            get {
                return ResourceManager.GetString("ModInfoText", resourceCulture);
            }
        }
        
        internal static string ModManagementTab {
            get {
                return ResourceManager.GetString("ModManagementTab", resourceCulture);
            }
        }
        
        internal static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        internal static string MoveDownButton {
            get {
                return ResourceManager.GetString("MoveDownButton", resourceCulture);
            }
        }
        
        internal static string MoveTopButton {
            get {
                return ResourceManager.GetString("MoveTopButton", resourceCulture);
            }
        }
        
        internal static string MoveUpButton {
            get {
                return ResourceManager.GetString("MoveUpButton", resourceCulture);
            }
        }
        
        internal static string MultiHomeCheckBoxToolTip {
            get {
                return ResourceManager.GetString("MultiHomeCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string NextBackupPrefix {
            get {
                return ResourceManager.GetString("NextBackupPrefix", resourceCulture);
            }
        }
        
        internal static string NextButton {
            get {
                return ResourceManager.GetString("NextButton", resourceCulture);
            }
        }
        
        internal static string NoAIToolTip {
            get {
                return ResourceManager.GetString("NoAIToolTip", resourceCulture);
            }
        }
        
        internal static string NoAntiSpeedHackToolTip {
            get {
                return ResourceManager.GetString("NoAntiSpeedHackToolTip", resourceCulture);
            }
        }
        
        internal static string NoBattlEyeToolTip {
            get {
                return ResourceManager.GetString("NoBattlEyeToolTip", resourceCulture);
            }
        }
        
        internal static string NoDinosExceptForcedSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptForcedSpawnToolTip", resourceCulture);
            }
        }
        
        internal static string NoDinosExceptManualSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptManualSpawnToolTip", resourceCulture);
            }
        }
        
        internal static string NoDinosExceptStreamingSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptStreamingSpawnToolTip", resourceCulture);
            }
        }
        
        internal static string NoDinosExceptWaterSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptWaterSpawnToolTip", resourceCulture);
            }
        }
        
        internal static string NoDinosToolTip {
            get {
                return ResourceManager.GetString("NoDinosToolTip", resourceCulture);
            }
        }
        
        internal static string NoNextBackup {
            get {
                return ResourceManager.GetString("NoNextBackup", resourceCulture);
            }
        }
        
        internal static string NoPerfThreadsCheckBoxToolTip {
            get {
                return ResourceManager.GetString("NoPerfThreadsCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string NoSoundCheckBoxToolTip {
            get {
                return ResourceManager.GetString("NoSoundCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string NoUnderMeshCheckingToolTip {
            get {
                return ResourceManager.GetString("NoUnderMeshCheckingToolTip", resourceCulture);
            }
        }
        
        internal static string NoUnderMeshKillingToolTip {
            get {
                return ResourceManager.GetString("NoUnderMeshKillingToolTip", resourceCulture);
            }
        }
        
        internal static string NoWildBabiesToolTip {
            get {
                return ResourceManager.GetString("NoWildBabiesToolTip", resourceCulture);
            }
        }
        
        internal static string NPCReplacementsIntro {
            get {
                return ResourceManager.GetString("NPCReplacementsIntro", resourceCulture);
            }
        }
        
        internal static string NPCReplacementsTab {
            get {
                return ResourceManager.GetString("NPCReplacementsTab", resourceCulture);
            }
        }
        
        internal static string OlympicColorsToolTip {
            get {
                return ResourceManager.GetString("OlympicColorsToolTip", resourceCulture);
            }
        }
        
        internal static string OneThreadCheckBoxToolTip {
            get {
                return ResourceManager.GetString("OneThreadCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string OpenApiFolderButton {
            get {
                return ResourceManager.GetString("OpenApiFolderButton", resourceCulture);
            }
        }
        
        internal static string OpenBackupFolder {
            get {
                return ResourceManager.GetString("OpenBackupFolder", resourceCulture);
            }
        }
        
        internal static string OpenIniFolderButton {
            get {
                return ResourceManager.GetString("OpenIniFolderButton", resourceCulture);
            }
        }
        
        internal static string OpenMapFolderButton {
            get {
                return ResourceManager.GetString("OpenMapFolderButton", resourceCulture);
            }
        }
        
        internal static string OpenModsFolderButton {
            get {
                return ResourceManager.GetString("OpenModsFolderButton", resourceCulture);
            }
        }
        
        internal static string OpenSyncGusWindowButon {
            get {
                return ResourceManager.GetString("OpenSyncGusWindowButon", resourceCulture);
            }
        }
        
        internal static string PerformUpdateCheckBox {
            get {
                return ResourceManager.GetString("PerformUpdateCheckBox", resourceCulture);
            }
        }
        
        internal static string PerLevelStatsMultiplierTab {
            get {
                return ResourceManager.GetString("PerLevelStatsMultiplierTab", resourceCulture);
            }
        }
        
        internal static string PersonalRCONMessageCheckbox {
            get {
                return ResourceManager.GetString("PersonalRCONMessageCheckbox", resourceCulture);
            }
        }
        
        internal static string PlayerBaseStatMultipliersIntro {
            get {
                return ResourceManager.GetString("PlayerBaseStatMultipliersIntro", resourceCulture);
            }
        }
        
        internal static string PlayerBaseStatMultipliersTab {
            get {
                return ResourceManager.GetString("PlayerBaseStatMultipliersTab", resourceCulture);
            }
        }
        
        internal static string PlayerConnectedSingular {
            get {
                return ResourceManager.GetString("PlayerConnectedSingular", resourceCulture);
            }
        }
        
        internal static string PlayerProfileBackupIntervalNote {
            get {
                return ResourceManager.GetString("PlayerProfileBackupIntervalNote", resourceCulture);
            }
        }
        
        internal static string PlayerProfileFilterButon {
            get {
                return ResourceManager.GetString("PlayerProfileFilterButon", resourceCulture);
            }
        }
        
        internal static string PlayerProfileFilterInfo {
            get {
                return ResourceManager.GetString("PlayerProfileFilterInfo", resourceCulture);
            }
        }
        
        internal static string PlayersConnectedPlural {
            get {
                return ResourceManager.GetString("PlayersConnectedPlural", resourceCulture);
            }
        }
        
        internal static string PrideColorsToolTip {
            get {
                return ResourceManager.GetString("PrideColorsToolTip", resourceCulture);
            }
        }
        
        internal static string RefreshBackupButton {
            get {
                return ResourceManager.GetString("RefreshBackupButton", resourceCulture);
            }
        }
        
        internal static string RefreshButton {
            get {
                return ResourceManager.GetString("RefreshButton", resourceCulture);
            }
        }
        
        internal static string RefreshModListButton {
            get {
                return ResourceManager.GetString("RefreshModListButton", resourceCulture);
            }
        }
        
        internal static string ReinstallSteamCmdbutton {
            get {
                return ResourceManager.GetString("ReinstallSteamCmdbutton", resourceCulture);
            }
        }
        
        internal static string ReloadGameButton {
            get {
                return ResourceManager.GetString("ReloadGameButton", resourceCulture);
            }
        }
        
        internal static string ReloadGusButton {
            get {
                return ResourceManager.GetString("ReloadGusButton", resourceCulture);
            }
        }
        
        internal static string RemoveCustomMapPathButton {
            get {
                return ResourceManager.GetString("RemoveCustomMapPathButton", resourceCulture);
            }
        }
        
        internal static string RemoveReadOnlyButton {
            get {
                return ResourceManager.GetString("RemoveReadOnlyButton", resourceCulture);
            }
        }
        
        internal static string ResetServerConfigButton {
            get {
                return ResourceManager.GetString("ResetServerConfigButton", resourceCulture);
            }
        }
        
        internal static string RestartAfterShutdownCheckBox {
            get {
                return ResourceManager.GetString("RestartAfterShutdownCheckBox", resourceCulture);
            }
        }
        
        internal static string ReStartServerButton {
            get {
                return ResourceManager.GetString("ReStartServerButton", resourceCulture);
            }
        }
        
        internal static string RestoreBackupButton {
            get {
                return ResourceManager.GetString("RestoreBackupButton", resourceCulture);
            }
        }
        
        internal static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        internal static string SaveGameButton {
            get {
                return ResourceManager.GetString("SaveGameButton", resourceCulture);
            }
        }
        
        internal static string SaveGusButton {
            get {
                return ResourceManager.GetString("SaveGusButton", resourceCulture);
            }
        }
        
        internal static string SaveItemMaxButton {
            get {
                return ResourceManager.GetString("SaveItemMaxButton", resourceCulture);
            }
        }
        
        internal static string SaveLogsExpander {
            get {
                return ResourceManager.GetString("SaveLogsExpander", resourceCulture);
            }
        }
        
        internal static string SaveOverrideItemButton {
            get {
                return ResourceManager.GetString("SaveOverrideItemButton", resourceCulture);
            }
        }
        
        internal static string SaveWorldButton {
            get {
                return ResourceManager.GetString("SaveWorldButton", resourceCulture);
            }
        }
        
        internal static string ScheduledShutdownWarning {
            get {
                return ResourceManager.GetString("ScheduledShutdownWarning", resourceCulture);
            }
        }
        
        internal static string ScheduleServerRestartButton {
            get {
                return ResourceManager.GetString("ScheduleServerRestartButton", resourceCulture);
            }
        }
        
        internal static string SelectCustomMapPathButton {
            get {
                return ResourceManager.GetString("SelectCustomMapPathButton", resourceCulture);
            }
        }
        
        internal static string SendRCONMessageButton {
            get {
                return ResourceManager.GetString("SendRCONMessageButton", resourceCulture);
            }
        }
        
        internal static string ServerGameLogIncludeTribeLogsToolTip {
            get {
                return ResourceManager.GetString("ServerGameLogIncludeTribeLogsToolTip", resourceCulture);
            }
        }
        
        internal static string ServerGameLogToolTip {
            get {
                return ResourceManager.GetString("ServerGameLogToolTip", resourceCulture);
            }
        }
        
        internal static string ServerIPCheckBoxToolTip {
            get {
                return ResourceManager.GetString("ServerIPCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string ServerIsUpToDate {
            get {
                return ResourceManager.GetString("ServerIsUpToDate", resourceCulture);
            }
        }
        
        internal static string ServerManagementTab {
            get {
                return ResourceManager.GetString("ServerManagementTab", resourceCulture);
            }
        }
        
        internal static string ServerMemoryUsage {
            get {
                return ResourceManager.GetString("ServerMemoryUsage", resourceCulture);
            }
        }
        
        internal static string ServerPathLabel {
            get {
                return ResourceManager.GetString("ServerPathLabel", resourceCulture);
            }
        }
        
        internal static string ServerPIDLabel {
            get {
                return ResourceManager.GetString("ServerPIDLabel", resourceCulture);
            }
        }
        
        internal static string ServerPIDText {
            get {
                return ResourceManager.GetString("ServerPIDText", resourceCulture);
            }
        }
        
        internal static string ServerPlatformToolTip {
            get {
                return ResourceManager.GetString("ServerPlatformToolTip", resourceCulture);
            }
        }
        
        internal static string ServerRCONOutputTribeLogsToolTip {
            get {
                return ResourceManager.GetString("ServerRCONOutputTribeLogsToolTip", resourceCulture);
            }
        }
        
        internal static string ServerUpdateRequired {
            get {
                return ResourceManager.GetString("ServerUpdateRequired", resourceCulture);
            }
        }
        
        internal static string ServerUptimeFormat {
            get {
                return ResourceManager.GetString("ServerUptimeFormat", resourceCulture);
            }
        }
        
        internal static string ServerUptimeLabel {
            get {
                return ResourceManager.GetString("ServerUptimeLabel", resourceCulture);
            }
        }
        
        internal static string ServerVersionLabel {
            get {
                return ResourceManager.GetString("ServerVersionLabel", resourceCulture);
            }
        }
        
        internal static string ServerVersionText {
            get {
                return ResourceManager.GetString("ServerVersionText", resourceCulture);
            }
        }
        
        internal static string ShowAPIConsoleCheckBox {
            get {
                return ResourceManager.GetString("ShowAPIConsoleCheckBox", resourceCulture);
            }
        }
        
        internal static string ShutdownServerAt {
            get {
                return ResourceManager.GetString("ShutdownServerAt", resourceCulture);
            }
        }
        
        internal static string StartBackupTimerButton {
            get {
                return ResourceManager.GetString("StartBackupTimerButton", resourceCulture);
            }
        }
        
        internal static string StartServerButton {
            get {
                return ResourceManager.GetString("StartServerButton", resourceCulture);
            }
        }
        
        internal static string StasisKeepControllersToolTip {
            get {
                return ResourceManager.GetString("StasisKeepControllersToolTip", resourceCulture);
            }
        }
        
        internal static string StopBackupTimerButton {
            get {
                return ResourceManager.GetString("StopBackupTimerButton", resourceCulture);
            }
        }
        
        internal static string StopServerButton {
            get {
                return ResourceManager.GetString("StopServerButton", resourceCulture);
            }
        }
        
        internal static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        internal static string SyncGusButon {
            get {
                return ResourceManager.GetString("SyncGusButon", resourceCulture);
            }
        }
        
        internal static string SyncGusButonInfo {
            get {
                return ResourceManager.GetString("SyncGusButonInfo", resourceCulture);
            }
        }
        
        internal static string SyncGusParameterInfo {
            get {
                return ResourceManager.GetString("SyncGusParameterInfo", resourceCulture);
            }
        }
        
        internal static string SyncModListButton {
            get {
                return ResourceManager.GetString("SyncModListButton", resourceCulture);
            }
        }
        
        internal static string SyncModsButon {
            get {
                return ResourceManager.GetString("SyncModsButon", resourceCulture);
            }
        }
        
        internal static string SyncModsCheckBoxAll {
            get {
                return ResourceManager.GetString("SyncModsCheckBoxAll", resourceCulture);
            }
        }
        
        internal static string SyncModsOptionInfo {
            get {
                return ResourceManager.GetString("SyncModsOptionInfo", resourceCulture);
            }
        }
        
        internal static string SyncModsOptionMerge {
            get {
                return ResourceManager.GetString("SyncModsOptionMerge", resourceCulture);
            }
        }
        
        internal static string SyncModsOptionReplace {
            get {
                return ResourceManager.GetString("SyncModsOptionReplace", resourceCulture);
            }
        }
        
        internal static string SyncModsRadioMerge {
            get {
                return ResourceManager.GetString("SyncModsRadioMerge", resourceCulture);
            }
        }
        
        internal static string SyncModsRadioReplace {
            get {
                return ResourceManager.GetString("SyncModsRadioReplace", resourceCulture);
            }
        }
        
        internal static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        internal static string ToggleExpandersButton {
            get {
                return ResourceManager.GetString("ToggleExpandersButton", resourceCulture);
            }
        }
        
        internal static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        internal static string UnableRetrieveServerVersion {
            get {
                return ResourceManager.GetString("UnableRetrieveServerVersion", resourceCulture);
            }
        }
        
        internal static string UninstallAPIButton {
            get {
                return ResourceManager.GetString("UninstallAPIButton", resourceCulture);
            }
        }
        
        internal static string UnstasisDinoObstructionToolTip {
            get {
                return ResourceManager.GetString("UnstasisDinoObstructionToolTip", resourceCulture);
            }
        }
        
        internal static string UpdateAllModsButton {
            get {
                return ResourceManager.GetString("UpdateAllModsButton", resourceCulture);
            }
        }
        
        internal static string UpdateArkServerButton {
            get {
                return ResourceManager.GetString("UpdateArkServerButton", resourceCulture);
            }
        }
        
        internal static string UpdateDetailsExpander {
            get {
                return ResourceManager.GetString("UpdateDetailsExpander", resourceCulture);
            }
        }
        
        internal static string UpdateStatusNotChecked {
            get {
                return ResourceManager.GetString("UpdateStatusNotChecked", resourceCulture);
            }
        }
        
        internal static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
        
        internal static string UseAPIForStartServerCheckBox {
            get {
                return ResourceManager.GetString("UseAPIForStartServerCheckBox", resourceCulture);
            }
        }
        
        internal static string UseExternalIpButton {
            get {
                return ResourceManager.GetString("UseExternalIpButton", resourceCulture);
            }
        }
        
        internal static string UseLocalIpButton {
            get {
                return ResourceManager.GetString("UseLocalIpButton", resourceCulture);
            }
        }
        
        internal static string UseMultiHomeIpCheckBoxToolTip {
            get {
                return ResourceManager.GetString("UseMultiHomeIpCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string UseOldconsoleCheckBox {
            get {
                return ResourceManager.GetString("UseOldconsoleCheckBox", resourceCulture);
            }
        }
        
        internal static string UsePelayoriAdvancedMessagesAscendedCheckBox {
            get {
                return ResourceManager.GetString("UsePelayoriAdvancedMessagesAscendedCheckBox", resourceCulture);
            }
        }
        
        internal static string UseServerNetSpeedCheckToolTip {
            get {
                return ResourceManager.GetString("UseServerNetSpeedCheckToolTip", resourceCulture);
            }
        }
        
        internal static string usestoreCheckBoxToolTip {
            get {
                return ResourceManager.GetString("usestoreCheckBoxToolTip", resourceCulture);
            }
        }
        
        internal static string ValidateeArkServerButton {
            get {
                return ResourceManager.GetString("ValidateeArkServerButton", resourceCulture);
            }
        }
        
        internal static string VerifyButton {
            get {
                return ResourceManager.GetString("VerifyButton", resourceCulture);
            }
        }
        
        internal static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        internal static string WipeServerButton {
            get {
                return ResourceManager.GetString("WipeServerButton", resourceCulture);
            }
        }
        
        internal static string WorldBackupTab {
            get {
                return ResourceManager.GetString("WorldBackupTab", resourceCulture);
            }
        }
    }
}
