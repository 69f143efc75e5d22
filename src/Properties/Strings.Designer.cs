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
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AddCustomModSettingsButton {
            get {
                return ResourceManager.GetString("AddCustomModSettingsButton", resourceCulture);
            }
        }
        
        public static string AddMapButton {
            get {
                return ResourceManager.GetString("AddMapButton", resourceCulture);
            }
        }
        
        public static string AddModButton {
            get {
                return ResourceManager.GetString("AddModButton", resourceCulture);
            }
        }
        
        public static string AddModManuallyButton {
            get {
                return ResourceManager.GetString("AddModManuallyButton", resourceCulture);
            }
        }
        
        public static string AddNewCraftingCostEntryButton {
            get {
                return ResourceManager.GetString("AddNewCraftingCostEntryButton", resourceCulture);
            }
        }
        
        public static string AddNewItemButton {
            get {
                return ResourceManager.GetString("AddNewItemButton", resourceCulture);
            }
        }
        
        public static string AddNewOverrideItemAndSave {
            get {
                return ResourceManager.GetString("AddNewOverrideItemAndSave", resourceCulture);
            }
        }
        
        public static string AddNewOverrideItemButton {
            get {
                return ResourceManager.GetString("AddNewOverrideItemButton", resourceCulture);
            }
        }
        
        public static string AdvancedScheduleRadioButton {
            get {
                return ResourceManager.GetString("AdvancedScheduleRadioButton", resourceCulture);
            }
        }
        
        public static string AltSaveDirectoryNameBubble {
            get {
                return ResourceManager.GetString("AltSaveDirectoryNameBubble", resourceCulture);
            }
        }
        
        public static string AlwaysTickDedicatedSkeletalMeshesToolTip {
            get {
                return ResourceManager.GetString("AlwaysTickDedicatedSkeletalMeshesToolTip", resourceCulture);
            }
        }
        
        public static string APIInfoText {
            get {
                return ResourceManager.GetString("APIInfoText", resourceCulture);
            }
        }
        
        public static string ApiManagementTab {
            get {
                return ResourceManager.GetString("ApiManagementTab", resourceCulture);
            }
        }
        
        public static string AppManifestNotFound {
            get {
                return ResourceManager.GetString("AppManifestNotFound", resourceCulture);
            }
        }
        
        public static string AutoDestroyStructuresToolTip {
            get {
                return ResourceManager.GetString("AutoDestroyStructuresToolTip", resourceCulture);
            }
        }
        
        public static string AutoServerIPCheckBoxToolTip {
            get {
                return ResourceManager.GetString("AutoServerIPCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string AutoUpdateRadioButton {
            get {
                return ResourceManager.GetString("AutoUpdateRadioButton", resourceCulture);
            }
        }
        
        public static string BackButton {
            get {
                return ResourceManager.GetString("BackButton", resourceCulture);
            }
        }
        
        public static string BackupFilesToKeep {
            get {
                return ResourceManager.GetString("BackupFilesToKeep", resourceCulture);
            }
        }
        
        public static string BackupInfoLabel {
            get {
                return ResourceManager.GetString("BackupInfoLabel", resourceCulture);
            }
        }
        
        public static string BackupInterval {
            get {
                return ResourceManager.GetString("BackupInterval", resourceCulture);
            }
        }
        
        public static string BackupIntervalNote {
            get {
                return ResourceManager.GetString("BackupIntervalNote", resourceCulture);
            }
        }
        
        public static string BackupPlayerProfileInfoLabel {
            get {
                return ResourceManager.GetString("BackupPlayerProfileInfoLabel", resourceCulture);
            }
        }
        
        public static string BackupReminder {
            get {
                return ResourceManager.GetString("BackupReminder", resourceCulture);
            }
        }
        
        public static string BackupStatusStarted {
            get {
                return ResourceManager.GetString("BackupStatusStarted", resourceCulture);
            }
        }
        
        public static string BackupStatusStopped {
            get {
                return ResourceManager.GetString("BackupStatusStopped", resourceCulture);
            }
        }
        
        public static string BackupStatusUnknown {
            get {
                return ResourceManager.GetString("BackupStatusUnknown", resourceCulture);
            }
        }
        
        public static string BackupTransferPlayerDatasToolTip {
            get {
                return ResourceManager.GetString("BackupTransferPlayerDatasToolTip", resourceCulture);
            }
        }
        
        public static string BasicScheduleRadioButton {
            get {
                return ResourceManager.GetString("BasicScheduleRadioButton", resourceCulture);
            }
        }
        
        public static string CannotEditSavedObject {
            get {
                return ResourceManager.GetString("CannotEditSavedObject", resourceCulture);
            }
        }
        
        public static string CharacterRules {
            get {
                return ResourceManager.GetString("CharacterRules", resourceCulture);
            }
        }
        
        public static string Checkingupdate {
            get {
                return ResourceManager.GetString("Checkingupdate", resourceCulture);
            }
        }
        
        public static string Checkupdatefailed {
            get {
                return ResourceManager.GetString("Checkupdatefailed", resourceCulture);
            }
        }
        
        public static string CleanModsFolderButton {
            get {
                return ResourceManager.GetString("CleanModsFolderButton", resourceCulture);
            }
        }
        
        public static string ClearLogButton {
            get {
                return ResourceManager.GetString("ClearLogButton", resourceCulture);
            }
        }
        
        public static string CommandLineOptionsInstructions {
            get {
                return ResourceManager.GetString("CommandLineOptionsInstructions", resourceCulture);
            }
        }
        
        public static string CommandLineTab {
            get {
                return ResourceManager.GetString("CommandLineTab", resourceCulture);
            }
        }
        
        public static string converttostoreToolTip {
            get {
                return ResourceManager.GetString("converttostoreToolTip", resourceCulture);
            }
        }
        
        public static string CopyModListButton {
            get {
                return ResourceManager.GetString("CopyModListButton", resourceCulture);
            }
        }
        
        public static string CPUPriorityToolTip {
            get {
                return ResourceManager.GetString("CPUPriorityToolTip", resourceCulture);
            }
        }
        
        public static string CraftingCostsInstructions {
            get {
                return ResourceManager.GetString("CraftingCostsInstructions", resourceCulture);
            }
        }
        
        public static string CraftingCostsIntro {
            get {
                return ResourceManager.GetString("CraftingCostsIntro", resourceCulture);
            }
        }
        
        public static string CraftingCostsOutro {
            get {
                return ResourceManager.GetString("CraftingCostsOutro", resourceCulture);
            }
        }
        
        public static string CraftingCostTab {
            get {
                return ResourceManager.GetString("CraftingCostTab", resourceCulture);
            }
        }
        
        public static string CreateSaveMapFileNameExample {
            get {
                return ResourceManager.GetString("CreateSaveMapFileNameExample", resourceCulture);
            }
        }
        
        public static string CreateSaveMapFolderNameExample {
            get {
                return ResourceManager.GetString("CreateSaveMapFolderNameExample", resourceCulture);
            }
        }
        
        public static string CultureCheckBoxToolTip {
            get {
                return ResourceManager.GetString("CultureCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string CustomClusterPathButton {
            get {
                return ResourceManager.GetString("CustomClusterPathButton", resourceCulture);
            }
        }
        
        public static string CustomMapActivatedCheckBox {
            get {
                return ResourceManager.GetString("CustomMapActivatedCheckBox", resourceCulture);
            }
        }
        
        public static string CustomMapFolderEnabled {
            get {
                return ResourceManager.GetString("CustomMapFolderEnabled", resourceCulture);
            }
        }
        
        public static string CustomMapFolderWarning {
            get {
                return ResourceManager.GetString("CustomMapFolderWarning", resourceCulture);
            }
        }
        
        public static string CustomMapModInfo {
            get {
                return ResourceManager.GetString("CustomMapModInfo", resourceCulture);
            }
        }
        
        public static string CustomOverrideTab {
            get {
                return ResourceManager.GetString("CustomOverrideTab", resourceCulture);
            }
        }
        
        public static string DeleteBackupButton {
            get {
                return ResourceManager.GetString("DeleteBackupButton", resourceCulture);
            }
        }
        
        public static string DeleteModButton {
            get {
                return ResourceManager.GetString("DeleteModButton", resourceCulture);
            }
        }
        
        public static string DeleteSelectedMapButton {
            get {
                return ResourceManager.GetString("DeleteSelectedMapButton", resourceCulture);
            }
        }
        
        public static string DestroyWildDinoAfterShutdownCheckBox {
            get {
                return ResourceManager.GetString("DestroyWildDinoAfterShutdownCheckBox", resourceCulture);
            }
        }
        
        public static string DisableCharacterTrackerToolTip {
            get {
                return ResourceManager.GetString("DisableCharacterTrackerToolTip", resourceCulture);
            }
        }
        
        public static string DisableCustomCosmeticsToolTip {
            get {
                return ResourceManager.GetString("DisableCustomCosmeticsToolTip", resourceCulture);
            }
        }
        
        public static string DisableDinoNetRangeScalingToolTip {
            get {
                return ResourceManager.GetString("DisableDinoNetRangeScalingToolTip", resourceCulture);
            }
        }
        
        public static string DoCustomCosmeticValidationToolTip {
            get {
                return ResourceManager.GetString("DoCustomCosmeticValidationToolTip", resourceCulture);
            }
        }
        
        public static string DownloadSelectedModButton {
            get {
                return ResourceManager.GetString("DownloadSelectedModButton", resourceCulture);
            }
        }
        
        public static string DynamicConfigCheckBoxToolTip {
            get {
                return ResourceManager.GetString("DynamicConfigCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string EnableBackupCheckBox {
            get {
                return ResourceManager.GetString("EnableBackupCheckBox", resourceCulture);
            }
        }
        
        public static string EnableBackupPlayerProfileCheckBox {
            get {
                return ResourceManager.GetString("EnableBackupPlayerProfileCheckBox", resourceCulture);
            }
        }
        
        public static string EnableClusterCheckBox {
            get {
                return ResourceManager.GetString("EnableClusterCheckBox", resourceCulture);
            }
        }
        
        public static string EnableClusterCustomPathCheckBox {
            get {
                return ResourceManager.GetString("EnableClusterCustomPathCheckBox", resourceCulture);
            }
        }
        
        public static string EnableClusterCustomPathToolTip {
            get {
                return ResourceManager.GetString("EnableClusterCustomPathToolTip", resourceCulture);
            }
        }
        
        public static string EnableClusterToolTip {
            get {
                return ResourceManager.GetString("EnableClusterToolTip", resourceCulture);
            }
        }
        
        public static string EnableDestroyWildDinosCheckBox {
            get {
                return ResourceManager.GetString("EnableDestroyWildDinosCheckBox", resourceCulture);
            }
        }
        
        public static string EnableNoTransferFromFilteringToolTip {
            get {
                return ResourceManager.GetString("EnableNoTransferFromFilteringToolTip", resourceCulture);
            }
        }
        
        public static string ExclusiveJoinToolTip {
            get {
                return ResourceManager.GetString("ExclusiveJoinToolTip", resourceCulture);
            }
        }
        
        public static string FindModsTab {
            get {
                return ResourceManager.GetString("FindModsTab", resourceCulture);
            }
        }
        
        public static string FindPluginInstruction {
            get {
                return ResourceManager.GetString("FindPluginInstruction", resourceCulture);
            }
        }
        
        public static string FindVariableButton {
            get {
                return ResourceManager.GetString("FindVariableButton", resourceCulture);
            }
        }
        
        public static string ForceAllowCaveFlyersToolTip {
            get {
                return ResourceManager.GetString("ForceAllowCaveFlyersToolTip", resourceCulture);
            }
        }
        
        public static string ForceRespawnDinosToolTip {
            get {
                return ResourceManager.GetString("ForceRespawnDinosToolTip", resourceCulture);
            }
        }
        
        public static string forceuseperfthreadsCheckBoxToolTip {
            get {
                return ResourceManager.GetString("forceuseperfthreadsCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        public static string GBUsageToForceRestartToolTip {
            get {
                return ResourceManager.GetString("GBUsageToForceRestartToolTip", resourceCulture);
            }
        }
        
        public static string GenerateClusterIdButton {
            get {
                return ResourceManager.GetString("GenerateClusterIdButton", resourceCulture);
            }
        }
        
        public static string GenericError {
            get {
                return ResourceManager.GetString("GenericError", resourceCulture);
            }
        }
        
        public static string HideConsoleCheckBox {
            get {
                return ResourceManager.GetString("HideConsoleCheckBox", resourceCulture);
            }
        }
        
        public static string HTTPRequestError {
            get {
                return ResourceManager.GetString("HTTPRequestError", resourceCulture);
            }
        }
        
        public static string IgnoreDupedItemsToolTip {
            get {
                return ResourceManager.GetString("IgnoreDupedItemsToolTip", resourceCulture);
            }
        }
        
        public static string InstallOrUpdateAPIButton {
            get {
                return ResourceManager.GetString("InstallOrUpdateAPIButton", resourceCulture);
            }
        }
        
        public static string InstallServerButton {
            get {
                return ResourceManager.GetString("InstallServerButton", resourceCulture);
            }
        }
        
        public static string IpAddressSelectedForRCONToolTip {
            get {
                return ResourceManager.GetString("IpAddressSelectedForRCONToolTip", resourceCulture);
            }
        }
        
        public static string ItemStackSizeIntro {
            get {
                return ResourceManager.GetString("ItemStackSizeIntro", resourceCulture);
            }
        }
        
        public static string ItemStackSizeTab {
            get {
                return ResourceManager.GetString("ItemStackSizeTab", resourceCulture);
            }
        }
        
        public static string KillServerButton {
            get {
                return ResourceManager.GetString("KillServerButton", resourceCulture);
            }
        }
        
        public static string LanguageLabelText {
            get {
                return ResourceManager.GetString("LanguageLabelText", resourceCulture);
            }
        }
        
        public static string logPrintCosmeticCRCCheckBoxToolTip {
            get {
                return ResourceManager.GetString("logPrintCosmeticCRCCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string LogsReminder {
            get {
                return ResourceManager.GetString("LogsReminder", resourceCulture);
            }
        }
        
        public static string LogsTab {
            get {
                return ResourceManager.GetString("LogsTab", resourceCulture);
            }
        }
        
        public static string LogsTabCrash {
            get {
                return ResourceManager.GetString("LogsTabCrash", resourceCulture);
            }
        }
        
        public static string LogsTabDedicated {
            get {
                return ResourceManager.GetString("LogsTabDedicated", resourceCulture);
            }
        }
        
        public static string ManagementLogsExpander {
            get {
                return ResourceManager.GetString("ManagementLogsExpander", resourceCulture);
            }
        }
        
        public static string ManualBackupButton {
            get {
                return ResourceManager.GetString("ManualBackupButton", resourceCulture);
            }
        }
        
        public static string ManualModAddInstructions {
            get {
                return ResourceManager.GetString("ManualModAddInstructions", resourceCulture);
            }
        }
        
        public static string MapFileLabel {
            get {
                return ResourceManager.GetString("MapFileLabel", resourceCulture);
            }
        }
        
        public static string MapFolderLabel {
            get {
                return ResourceManager.GetString("MapFolderLabel", resourceCulture);
            }
        }
        
        public static string MapManagementTab {
            get {
                return ResourceManager.GetString("MapManagementTab", resourceCulture);
            }
        }
        
        public static string MemoryUsageError {
            get {
                return ResourceManager.GetString("MemoryUsageError", resourceCulture);
            }
        }
        
        public static string MemoryUsed {
            get {
                return ResourceManager.GetString("MemoryUsed", resourceCulture);
            }
        }
        
        public static string ModInfoText {
            get {
                return ResourceManager.GetString("ModInfoText", resourceCulture);
            }
        }
        
        public static string ModManagementTab {
            get {
                return ResourceManager.GetString("ModManagementTab", resourceCulture);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        public static string MoveDownButton {
            get {
                return ResourceManager.GetString("MoveDownButton", resourceCulture);
            }
        }
        
        public static string MoveTopButton {
            get {
                return ResourceManager.GetString("MoveTopButton", resourceCulture);
            }
        }
        
        public static string MoveUpButton {
            get {
                return ResourceManager.GetString("MoveUpButton", resourceCulture);
            }
        }
        
        public static string MultiHomeCheckBoxToolTip {
            get {
                return ResourceManager.GetString("MultiHomeCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string NextBackupPrefix {
            get {
                return ResourceManager.GetString("NextBackupPrefix", resourceCulture);
            }
        }
        
        public static string NextButton {
            get {
                return ResourceManager.GetString("NextButton", resourceCulture);
            }
        }
        
        public static string NoAIToolTip {
            get {
                return ResourceManager.GetString("NoAIToolTip", resourceCulture);
            }
        }
        
        public static string NoAntiSpeedHackToolTip {
            get {
                return ResourceManager.GetString("NoAntiSpeedHackToolTip", resourceCulture);
            }
        }
        
        public static string NoBattlEyeToolTip {
            get {
                return ResourceManager.GetString("NoBattlEyeToolTip", resourceCulture);
            }
        }
        
        public static string NoDinosExceptForcedSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptForcedSpawnToolTip", resourceCulture);
            }
        }
        
        public static string NoDinosExceptManualSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptManualSpawnToolTip", resourceCulture);
            }
        }
        
        public static string NoDinosExceptStreamingSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptStreamingSpawnToolTip", resourceCulture);
            }
        }
        
        public static string NoDinosExceptWaterSpawnToolTip {
            get {
                return ResourceManager.GetString("NoDinosExceptWaterSpawnToolTip", resourceCulture);
            }
        }
        
        public static string NoDinosToolTip {
            get {
                return ResourceManager.GetString("NoDinosToolTip", resourceCulture);
            }
        }
        
        public static string NoNextBackup {
            get {
                return ResourceManager.GetString("NoNextBackup", resourceCulture);
            }
        }
        
        public static string NoPerfThreadsCheckBoxToolTip {
            get {
                return ResourceManager.GetString("NoPerfThreadsCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string NoSoundCheckBoxToolTip {
            get {
                return ResourceManager.GetString("NoSoundCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string NoUnderMeshCheckingToolTip {
            get {
                return ResourceManager.GetString("NoUnderMeshCheckingToolTip", resourceCulture);
            }
        }
        
        public static string NoUnderMeshKillingToolTip {
            get {
                return ResourceManager.GetString("NoUnderMeshKillingToolTip", resourceCulture);
            }
        }
        
        public static string NoWildBabiesToolTip {
            get {
                return ResourceManager.GetString("NoWildBabiesToolTip", resourceCulture);
            }
        }
        
        public static string NPCReplacementsIntro {
            get {
                return ResourceManager.GetString("NPCReplacementsIntro", resourceCulture);
            }
        }
        
        public static string NPCReplacementsTab {
            get {
                return ResourceManager.GetString("NPCReplacementsTab", resourceCulture);
            }
        }
        
        public static string OlympicColorsToolTip {
            get {
                return ResourceManager.GetString("OlympicColorsToolTip", resourceCulture);
            }
        }
        
        public static string OneThreadCheckBoxToolTip {
            get {
                return ResourceManager.GetString("OneThreadCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string OpenApiFolderButton {
            get {
                return ResourceManager.GetString("OpenApiFolderButton", resourceCulture);
            }
        }
        
        public static string OpenBackupFolder {
            get {
                return ResourceManager.GetString("OpenBackupFolder", resourceCulture);
            }
        }
        
        public static string OpenIniFolderButton {
            get {
                return ResourceManager.GetString("OpenIniFolderButton", resourceCulture);
            }
        }
        
        public static string OpenMapFolderButton {
            get {
                return ResourceManager.GetString("OpenMapFolderButton", resourceCulture);
            }
        }
        
        public static string OpenModsFolderButton {
            get {
                return ResourceManager.GetString("OpenModsFolderButton", resourceCulture);
            }
        }
        
        public static string OpenSyncGusWindowButon {
            get {
                return ResourceManager.GetString("OpenSyncGusWindowButon", resourceCulture);
            }
        }
        
        public static string PerformUpdateCheckBox {
            get {
                return ResourceManager.GetString("PerformUpdateCheckBox", resourceCulture);
            }
        }
        
        public static string PerLevelStatsMultiplierTab {
            get {
                return ResourceManager.GetString("PerLevelStatsMultiplierTab", resourceCulture);
            }
        }
        
        public static string PersonalRCONMessageCheckbox {
            get {
                return ResourceManager.GetString("PersonalRCONMessageCheckbox", resourceCulture);
            }
        }
        
        public static string PlayerBaseStatMultipliersIntro {
            get {
                return ResourceManager.GetString("PlayerBaseStatMultipliersIntro", resourceCulture);
            }
        }
        
        public static string PlayerBaseStatMultipliersTab {
            get {
                return ResourceManager.GetString("PlayerBaseStatMultipliersTab", resourceCulture);
            }
        }
        
        public static string PlayerConnectedSingular {
            get {
                return ResourceManager.GetString("PlayerConnectedSingular", resourceCulture);
            }
        }
        
        public static string PlayerProfileBackupIntervalNote {
            get {
                return ResourceManager.GetString("PlayerProfileBackupIntervalNote", resourceCulture);
            }
        }
        
        public static string PlayerProfileFilterButon {
            get {
                return ResourceManager.GetString("PlayerProfileFilterButon", resourceCulture);
            }
        }
        
        public static string PlayerProfileFilterInfo {
            get {
                return ResourceManager.GetString("PlayerProfileFilterInfo", resourceCulture);
            }
        }
        
        public static string PlayersConnectedPlural {
            get {
                return ResourceManager.GetString("PlayersConnectedPlural", resourceCulture);
            }
        }
        
        public static string PrideColorsToolTip {
            get {
                return ResourceManager.GetString("PrideColorsToolTip", resourceCulture);
            }
        }
        
        public static string RefreshBackupButton {
            get {
                return ResourceManager.GetString("RefreshBackupButton", resourceCulture);
            }
        }
        
        public static string RefreshButton {
            get {
                return ResourceManager.GetString("RefreshButton", resourceCulture);
            }
        }
        
        public static string RefreshModListButton {
            get {
                return ResourceManager.GetString("RefreshModListButton", resourceCulture);
            }
        }
        
        public static string ReinstallSteamCmdbutton {
            get {
                return ResourceManager.GetString("ReinstallSteamCmdbutton", resourceCulture);
            }
        }
        
        public static string ReloadGameButton {
            get {
                return ResourceManager.GetString("ReloadGameButton", resourceCulture);
            }
        }
        
        public static string ReloadGusButton {
            get {
                return ResourceManager.GetString("ReloadGusButton", resourceCulture);
            }
        }
        
        public static string RemoveCustomMapPathButton {
            get {
                return ResourceManager.GetString("RemoveCustomMapPathButton", resourceCulture);
            }
        }
        
        public static string RemoveReadOnlyButton {
            get {
                return ResourceManager.GetString("RemoveReadOnlyButton", resourceCulture);
            }
        }
        
        public static string ResetServerConfigButton {
            get {
                return ResourceManager.GetString("ResetServerConfigButton", resourceCulture);
            }
        }
        
        public static string RestartAfterShutdownCheckBox {
            get {
                return ResourceManager.GetString("RestartAfterShutdownCheckBox", resourceCulture);
            }
        }
        
        public static string ReStartServerButton {
            get {
                return ResourceManager.GetString("ReStartServerButton", resourceCulture);
            }
        }
        
        public static string RestoreBackupButton {
            get {
                return ResourceManager.GetString("RestoreBackupButton", resourceCulture);
            }
        }
        
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        public static string SaveGameButton {
            get {
                return ResourceManager.GetString("SaveGameButton", resourceCulture);
            }
        }
        
        public static string SaveGusButton {
            get {
                return ResourceManager.GetString("SaveGusButton", resourceCulture);
            }
        }
        
        public static string SaveItemMaxButton {
            get {
                return ResourceManager.GetString("SaveItemMaxButton", resourceCulture);
            }
        }
        
        public static string SaveLogsExpander {
            get {
                return ResourceManager.GetString("SaveLogsExpander", resourceCulture);
            }
        }
        
        public static string SaveOverrideItemButton {
            get {
                return ResourceManager.GetString("SaveOverrideItemButton", resourceCulture);
            }
        }
        
        public static string SaveWorldButton {
            get {
                return ResourceManager.GetString("SaveWorldButton", resourceCulture);
            }
        }
        
        public static string ScheduledShutdownWarning {
            get {
                return ResourceManager.GetString("ScheduledShutdownWarning", resourceCulture);
            }
        }
        
        public static string ScheduleServerRestartButton {
            get {
                return ResourceManager.GetString("ScheduleServerRestartButton", resourceCulture);
            }
        }
        
        public static string SelectCustomMapPathButton {
            get {
                return ResourceManager.GetString("SelectCustomMapPathButton", resourceCulture);
            }
        }
        
        public static string SendRCONMessageButton {
            get {
                return ResourceManager.GetString("SendRCONMessageButton", resourceCulture);
            }
        }
        
        public static string ServerGameLogIncludeTribeLogsToolTip {
            get {
                return ResourceManager.GetString("ServerGameLogIncludeTribeLogsToolTip", resourceCulture);
            }
        }
        
        public static string ServerGameLogToolTip {
            get {
                return ResourceManager.GetString("ServerGameLogToolTip", resourceCulture);
            }
        }
        
        public static string ServerIPCheckBoxToolTip {
            get {
                return ResourceManager.GetString("ServerIPCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string ServerIsUpToDate {
            get {
                return ResourceManager.GetString("ServerIsUpToDate", resourceCulture);
            }
        }
        
        public static string ServerManagementTab {
            get {
                return ResourceManager.GetString("ServerManagementTab", resourceCulture);
            }
        }
        
        public static string ServerMemoryUsage {
            get {
                return ResourceManager.GetString("ServerMemoryUsage", resourceCulture);
            }
        }
        
        public static string ServerPathLabel {
            get {
                return ResourceManager.GetString("ServerPathLabel", resourceCulture);
            }
        }
        
        public static string ServerPIDLabel {
            get {
                return ResourceManager.GetString("ServerPIDLabel", resourceCulture);
            }
        }
        
        public static string ServerPIDText {
            get {
                return ResourceManager.GetString("ServerPIDText", resourceCulture);
            }
        }
        
        public static string ServerPlatformToolTip {
            get {
                return ResourceManager.GetString("ServerPlatformToolTip", resourceCulture);
            }
        }
        
        public static string ServerRCONOutputTribeLogsToolTip {
            get {
                return ResourceManager.GetString("ServerRCONOutputTribeLogsToolTip", resourceCulture);
            }
        }
        
        public static string ServerUpdateRequired {
            get {
                return ResourceManager.GetString("ServerUpdateRequired", resourceCulture);
            }
        }
        
        public static string ServerUptimeFormat {
            get {
                return ResourceManager.GetString("ServerUptimeFormat", resourceCulture);
            }
        }
        
        public static string ServerUptimeLabel {
            get {
                return ResourceManager.GetString("ServerUptimeLabel", resourceCulture);
            }
        }
        
        public static string ServerVersionLabel {
            get {
                return ResourceManager.GetString("ServerVersionLabel", resourceCulture);
            }
        }
        
        public static string ServerVersionText {
            get {
                return ResourceManager.GetString("ServerVersionText", resourceCulture);
            }
        }
        
        public static string ShowAPIConsoleCheckBox {
            get {
                return ResourceManager.GetString("ShowAPIConsoleCheckBox", resourceCulture);
            }
        }
        
        public static string ShutdownServerAt {
            get {
                return ResourceManager.GetString("ShutdownServerAt", resourceCulture);
            }
        }
        
        public static string StartBackupTimerButton {
            get {
                return ResourceManager.GetString("StartBackupTimerButton", resourceCulture);
            }
        }
        
        public static string StartServerButton {
            get {
                return ResourceManager.GetString("StartServerButton", resourceCulture);
            }
        }
        
        public static string StasisKeepControllersToolTip {
            get {
                return ResourceManager.GetString("StasisKeepControllersToolTip", resourceCulture);
            }
        }
        
        public static string StopBackupTimerButton {
            get {
                return ResourceManager.GetString("StopBackupTimerButton", resourceCulture);
            }
        }
        
        public static string StopServerButton {
            get {
                return ResourceManager.GetString("StopServerButton", resourceCulture);
            }
        }
        
        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        public static string SyncGusButon {
            get {
                return ResourceManager.GetString("SyncGusButon", resourceCulture);
            }
        }
        
        public static string SyncGusButonInfo {
            get {
                return ResourceManager.GetString("SyncGusButonInfo", resourceCulture);
            }
        }
        
        public static string SyncGusParameterInfo {
            get {
                return ResourceManager.GetString("SyncGusParameterInfo", resourceCulture);
            }
        }
        
        public static string SyncModListButton {
            get {
                return ResourceManager.GetString("SyncModListButton", resourceCulture);
            }
        }
        
        public static string SyncModsButon {
            get {
                return ResourceManager.GetString("SyncModsButon", resourceCulture);
            }
        }
        
        public static string SyncModsCheckBoxAll {
            get {
                return ResourceManager.GetString("SyncModsCheckBoxAll", resourceCulture);
            }
        }
        
        public static string SyncModsOptionInfo {
            get {
                return ResourceManager.GetString("SyncModsOptionInfo", resourceCulture);
            }
        }
        
        public static string SyncModsOptionMerge {
            get {
                return ResourceManager.GetString("SyncModsOptionMerge", resourceCulture);
            }
        }
        
        public static string SyncModsOptionReplace {
            get {
                return ResourceManager.GetString("SyncModsOptionReplace", resourceCulture);
            }
        }
        
        public static string SyncModsRadioMerge {
            get {
                return ResourceManager.GetString("SyncModsRadioMerge", resourceCulture);
            }
        }
        
        public static string SyncModsRadioReplace {
            get {
                return ResourceManager.GetString("SyncModsRadioReplace", resourceCulture);
            }
        }
        
        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        public static string ToggleExpandersButton {
            get {
                return ResourceManager.GetString("ToggleExpandersButton", resourceCulture);
            }
        }
        
        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        public static string UnableRetrieveServerVersion {
            get {
                return ResourceManager.GetString("UnableRetrieveServerVersion", resourceCulture);
            }
        }
        
        public static string UninstallAPIButton {
            get {
                return ResourceManager.GetString("UninstallAPIButton", resourceCulture);
            }
        }
        
        public static string UnstasisDinoObstructionToolTip {
            get {
                return ResourceManager.GetString("UnstasisDinoObstructionToolTip", resourceCulture);
            }
        }
        
        public static string UpdateAllModsButton {
            get {
                return ResourceManager.GetString("UpdateAllModsButton", resourceCulture);
            }
        }
        
        public static string UpdateArkServerButton {
            get {
                return ResourceManager.GetString("UpdateArkServerButton", resourceCulture);
            }
        }
        
        public static string UpdateDetailsExpander {
            get {
                return ResourceManager.GetString("UpdateDetailsExpander", resourceCulture);
            }
        }
        
        public static string UpdateStatusNotChecked {
            get {
                return ResourceManager.GetString("UpdateStatusNotChecked", resourceCulture);
            }
        }
        
        public static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
        
        public static string UseAPIForStartServerCheckBox {
            get {
                return ResourceManager.GetString("UseAPIForStartServerCheckBox", resourceCulture);
            }
        }
        
        public static string UseExternalIpButton {
            get {
                return ResourceManager.GetString("UseExternalIpButton", resourceCulture);
            }
        }
        
        public static string UseLocalIpButton {
            get {
                return ResourceManager.GetString("UseLocalIpButton", resourceCulture);
            }
        }
        
        public static string UseMultiHomeIpCheckBoxToolTip {
            get {
                return ResourceManager.GetString("UseMultiHomeIpCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string UseOldconsoleCheckBox {
            get {
                return ResourceManager.GetString("UseOldconsoleCheckBox", resourceCulture);
            }
        }
        
        public static string UsePelayoriAdvancedMessagesAscendedCheckBox {
            get {
                return ResourceManager.GetString("UsePelayoriAdvancedMessagesAscendedCheckBox", resourceCulture);
            }
        }
        
        public static string UseServerNetSpeedCheckToolTip {
            get {
                return ResourceManager.GetString("UseServerNetSpeedCheckToolTip", resourceCulture);
            }
        }
        
        public static string usestoreCheckBoxToolTip {
            get {
                return ResourceManager.GetString("usestoreCheckBoxToolTip", resourceCulture);
            }
        }
        
        public static string ValidateeArkServerButton {
            get {
                return ResourceManager.GetString("ValidateeArkServerButton", resourceCulture);
            }
        }
        
        public static string VerifyButton {
            get {
                return ResourceManager.GetString("VerifyButton", resourceCulture);
            }
        }
        
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        public static string WipeServerButton {
            get {
                return ResourceManager.GetString("WipeServerButton", resourceCulture);
            }
        }
        
        public static string WorldBackupTab {
            get {
                return ResourceManager.GetString("WorldBackupTab", resourceCulture);
            }
        }
    }
}
