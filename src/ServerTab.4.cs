/*
 * Defines the data models nested in ServerTab that WPF bindings and Newtonsoft JSON mapping work
 * against: backup and folder records, a paged API envelope with mod, logo and link types, bindable
 * mod, creature and item entries, grid row models, two stat calculators, and the defaults of the
 * UserProfile settings. Most bindable types raise PropertyChanged only when a setter stores a
 * different value. In StatMultiplierModel the output strings are stored and refreshed by the
 * setters that affect them, whereas PlayerBaseStatMultiplierModel computes its Output on each
 * read. Both calculators look names up in the static PlayerBaseStatAttributes table, which maps
 * indexes 0 to 11. Row models keep their option lists by reference and preselect the first entry,
 * or null when the list is empty.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Media;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using ASADedicatedManager;
using ASADedicatedManager.Properties;
using CoreRCON;
using CoreRCON.Parsers;
using Discord;
using Discord.WebSocket;
using Markdig.Wpf;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using MenuItem = System.Windows.Controls.MenuItem;

// ReSharper disable InconsistentNaming

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every ServerTab instance draws from this one generator instead of creating
        /// its own.
        /// </summary>
        private static readonly Random random = new Random();

        // Class to hold backup file information including creation time
        public class BackupFileInfo : INotifyPropertyChanged
        {
            /// <summary>
            /// Until the setters run, the names and path are null and the time is
            /// DateTime.MinValue.
            /// </summary>
            private DateTime _creationTime;
            private string _fileName;
            private string _fullPath;

            public string FileName
            {
                get => _fileName;
                set
                {
                    // The inequality check means assigning the same name again raises no
                    // PropertyChanged, so bound views do not refresh needlessly.
                    if (_fileName != value)
                    {
                        _fileName = value;
                        OnPropertyChanged(nameof(FileName));
                    }
                }
            }

            public DateTime CreationTime
            {
                get => _creationTime;
                set
                {
                    // DateTime equality compares ticks only, so two times that differ only in Kind
                    // count as equal and raise nothing.
                    if (_creationTime != value)
                    {
                        _creationTime = value;
                        OnPropertyChanged(nameof(CreationTime));
                    }
                }
            }

            public string FullPath
            {
                get => _fullPath;
                set
                {
                    // String inequality is ordinal, so a path that differs only in letter case
                    // counts as a change and notifies.
                    if (_fullPath != value)
                    {
                        _fullPath = value;
                        OnPropertyChanged(nameof(FullPath));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Virtual so a subclass can add behaviour around notifications; with no handler
            /// attached the null-conditional call does nothing.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Plain record without change notification, so updating a property after it is bound is
        /// not announced to WPF.
        /// </summary>
        public class FolderInfo
        {
            public string Name { get; set; }
            public DateTime CreationDate { get; set; }
        }

        /// <summary>
        /// Generic envelope for a paged JSON response: Newtonsoft fills Data from the "data" key
        /// and Pagination from "pagination" by the JsonProperty names rather than the C# names, so
        /// T decides the payload's shape, and a missing key leaves default(T), which is null for
        /// reference types.
        /// </summary>
        public class ApiResponse<T>
        {
            [JsonProperty("data")] public T Data { get; set; }

            [JsonProperty("pagination")] public Pagination Pagination { get; set; }
        }


        /// <summary>
        /// Maps one mod entry of the JSON payload; the nested links and logo objects become Links
        /// and Logo instances, and any key absent from the JSON leaves its property at 0 or null.
        /// </summary>
        public class Mod
        {
            [JsonProperty("id")] public int Id { get; set; }

            [JsonProperty("gameId")] public int GameId { get; set; }

            [JsonProperty("name")] public string Name { get; set; }

            [JsonProperty("slug")] public string Slug { get; set; }

            [JsonProperty("links")] public Links Links { get; set; }

            [JsonProperty("summary")] public string Summary { get; set; }

            [JsonProperty("logo")] public Logo Logo { get; set; }
        }

        /// <summary>
        /// Only the url key of the logo object is mapped; with Newtonsoft's default settings other
        /// keys are ignored.
        /// </summary>
        public class Logo
        {
            [JsonProperty("url")] public string Url { get; set; }
        }


        /// <summary>
        /// Four integer counters from the pagination object; a key missing from the JSON leaves its
        /// value at 0.
        /// </summary>
        public class Pagination
        {
            [JsonProperty("index")] public int Index { get; set; }

            [JsonProperty("pageSize")] public int PageSize { get; set; }

            [JsonProperty("resultCount")] public int ResultCount { get; set; }

            [JsonProperty("totalCount")] public int TotalCount { get; set; }
        }

        /// <summary>
        /// The URLs are kept as plain strings with no checking here, and absent keys stay null.
        /// </summary>
        public class Links
        {
            [JsonProperty("websiteUrl")] public string WebsiteUrl { get; set; }

            [JsonProperty("wikiUrl")] public string WikiUrl { get; set; }

            [JsonProperty("issuesUrl")] public string IssuesUrl { get; set; }

            [JsonProperty("sourceUrl")] public string SourceUrl { get; set; }
        }

        /// <summary>
        /// Bindable entry for a mod list. Only the three flags notify; the descriptive strings are
        /// plain auto-properties, so changing them after binding is not announced.
        /// </summary>
        public class ModInfo : INotifyPropertyChanged
        {
            private bool _isSelected;
            private bool _isPassiveMod;
            private bool _IsDevMod;

            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    // Unlike the other two flags, this setter raises PropertyChanged on every
                    // assignment, even when the value is unchanged.
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }

            public bool IsPassiveMod
            {
                get => _isPassiveMod;
                set
                {
                    if (_isPassiveMod != value)
                    {
                        _isPassiveMod = value;
                        OnPropertyChanged(nameof(IsPassiveMod));
                    }
                }
            }

            public bool IsDevMod
            {
                get => _IsDevMod;
                set
                {
                    if (_IsDevMod != value)
                    {
                        _IsDevMod = value;
                        OnPropertyChanged(nameof(IsDevMod));
                    }
                }
            }

            public string ModName { get; set; }

            public string ProjectId { get; set; }

            public string DownloadUrl { get; set; }


            public string Summary { get; set; }

            public string ImageUrl { get; set; }

            public string Url { get; set; }


            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Plain creature record. DisplayValue is rebuilt on every read, e.g. Name "Raptor" with
        /// EntityID "R1" shows as "Raptor (R1)", and a null part renders as empty text.
        /// </summary>
        public class CreatureInfo
        {
            public string Map { get; set; }
            public string Name { get; set; }
            public string Category { get; set; }
            public string NameTag { get; set; }
            public string EntityID { get; set; }

            public string BlueprintPath { get; set; }
            // Property to display in the ComboBox
            public string DisplayValue => $"{Name} ({EntityID})";
        }

        /// <summary>
        /// Pairs a source and a target creature, both picked from one shared list, for a
        /// replacement row.
        /// </summary>
        public class NpcReplacementModel
        {
            public CreatureInfo FromCreature { get; set; }
            public CreatureInfo ToCreature { get; set; }
            public ObservableCollection<CreatureInfo> AllCreatures { get; set; }

            public NpcReplacementModel(ObservableCollection<CreatureInfo> allCreatures)
            {
                // Keeps the caller's collection reference, so every row built from the same
                // collection sees later additions to it.
                AllCreatures = allCreatures;

                // Initialize with default selections
                FromCreature = AllCreatures.FirstOrDefault();
                // Both selections start on the same first entry, or null for an empty collection;
                // a null collection makes FirstOrDefault throw ArgumentNullException.
                ToCreature = AllCreatures.FirstOrDefault();
            }
        }

        /// <summary>
        /// DisplayValue joins Category and ClassName with " - ", e.g. "Armor" and "Helmet_C" give
        /// "Armor - Helmet_C"; Name is not part of it.
        /// </summary>
        public class ItemClassInfo
        {
            public string Name { get; set; }
            public string Category { get; set; }
            public string ClassName { get; set; }

            public string DisplayValue => $"{Category} - {ClassName}";
        }

        //DataGridItemClassStringRow
        public class DataGridRowModel
        {
            //ItemClassString
            public ItemClassInfo SelectedItemClass { get; set; }

            //Grant Items tab ComboBoxBaseItemsForSpawning
            public List<ItemClassInfo> ItemClassOptions { get; set; }

            //DataGridCraftingCost
            public ObservableCollection<CraftingRequirementRowModel> CraftingRequirements { get; set; }

            /// <summary>
            /// Stores the option list by reference and preselects its first entry, or null when it
            /// is empty. Each row gets its own empty CraftingRequirements collection, so
            /// requirement rows are never shared between item rows. A null list throws
            /// ArgumentNullException from FirstOrDefault.
            /// </summary>
            public DataGridRowModel(List<ItemClassInfo> itemClassOptions)
            {
                ItemClassOptions = itemClassOptions;
                SelectedItemClass = itemClassOptions.FirstOrDefault();
                CraftingRequirements = new ObservableCollection<CraftingRequirementRowModel>();
            }
        }

        //  DataGridCraftingRequirementRow
        //      ComboBoxCraftingResources
        //      TextBoxCraftingBaseRessourceRequiement
        //      TextBoxCraftingResourceRequirementMultiplier
        //      CheckBoxCraftingRequireExactResourceType
        public class CraftingRequirementRowModel
        {
            public ItemClassInfo SelectedResourceItem { get; set; }

            public List<ItemClassInfo> ResourceItemTypeOptions { get; set; }

            //CraftingRequiresBaseResource
            public string BaseResourceRequirement { get; set; } = "1.0";


            /// <summary>
            /// Same pattern as DataGridRowModel: the list is shared by reference and its first
            /// entry preselected, null if the list is empty.
            /// </summary>
            public CraftingRequirementRowModel(List<ItemClassInfo> resourceItemTypeOptions)
            {
                ResourceItemTypeOptions = resourceItemTypeOptions;
                SelectedResourceItem = resourceItemTypeOptions.FirstOrDefault();
            }

            /// <summary>
            /// Defaults to false. BaseResourceRequirement is the only member here with a
            /// non-default start, the text "1.0", kept as a string rather than parsed here.
            /// </summary>
            public bool CraftingRequireExactResourceType { get; set; }
        }

        /// <summary>
        /// Same fields and DisplayValue format as ItemClassInfo, but a separate type, so a list of
        /// one cannot be bound where the other is expected.
        /// </summary>
        public class ItemClassInfoItemMax
        {
            public string Name { get; set; }
            public string Category { get; set; }
            public string ClassName { get; set; }

            public string DisplayValue => $"{Category} - {ClassName}";
        }

        /// <summary>
        /// Row model for a maximum stack rule. The quantity starts as the text "50",
        /// IgnoreMultiplier starts true, and the item type starts on the first option.
        /// </summary>
        public class ItemMaxQuantityModel
        {
            public ItemClassInfoItemMax SelectedItemMaxType { get; set; }
            public ObservableCollection<ItemClassInfoItemMax> ItemClassInfoItemMax { get; set; }
            public string MaxItemQuantity { get; set; } = "50";
            public bool IgnoreMultiplier { get; set; } = true;

            /// <summary>
            /// The collection is held by reference; an empty one leaves SelectedItemMaxType null.
            /// </summary>
            public ItemMaxQuantityModel(ObservableCollection<ItemClassInfoItemMax> itemClassInfoItems)
            {
                ItemClassInfoItemMax = itemClassInfoItems;
                SelectedItemMaxType = itemClassInfoItems.FirstOrDefault();
            }
        }

        // Dictionary to map attribute indexes to names for Player
        public static readonly Dictionary<int, string> PlayerBaseStatAttributes = new Dictionary<int, string>
        {
            { 0, "Health" },
            { 1, "Stamina" },
            { 2, "Torpidity" },
            { 3, "Oxygen" },
            { 4, "Food" },
            { 5, "Water" },
            { 6, "Temperature" },
            { 7, "Weight" },
            { 8, "MeleeDamageMultiplier" },
            { 9, "SpeedMultiplier" },
            { 10, "TemperatureFortitude" },
            { 11, "CraftingSpeedMultiplier" }
        };

        // Model to handle the calculations and displayed output

        //DataGridPlayerBaseStatMultiplier
        public class PlayerBaseStatMultiplierModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Starts at 0, so a new row reports Health until another index is chosen.
            /// </summary>
            private int attributeIndex;

            public int AttributeIndex
            {
                get => attributeIndex;
                set
                {
                    if (attributeIndex != value)
                    {
                        attributeIndex = value;
                        // AttributeName and Output both derive from the index, so they are
                        // announced here as well. OnPropertyChanged adds its own Output
                        // notification for this name, so Output is raised twice per index change.
                        OnPropertyChanged(nameof(AttributeIndex));
                        OnPropertyChanged(nameof(AttributeName));
                        OnPropertyChanged(nameof(Output)); // Ensure Output updates
                    }
                }
            }

            public string AttributeName
            {
                get
                {
                    // Indexes outside 0 to 11 give "Unknown" instead of throwing
                    // KeyNotFoundException.
                    if (PlayerBaseStatAttributes.ContainsKey(AttributeIndex))
                    {
                        return PlayerBaseStatAttributes[AttributeIndex];
                    }
                    else
                    {
                        return "Unknown";
                    }
                }
            }
            /// <summary>
            /// Per-row copy of the attribute list, built in the constructor.
            /// </summary>
            private ObservableCollection<AttributeInfo> availableAttributes;
            private float multiplier;

            public float Multiplier
            {
                get => multiplier;
                set
                {
                    // Rounds to two decimals before comparing, so 1.234 is stored as 1.23 and a
                    // later 1.231 counts as no change and raises nothing. The float is widened to
                    // double for Math.Round and narrowed back, so the stored value is the nearest
                    // float to the rounded number.
                    float valueFix = (float)Math.Round(value, 2);
                    if (multiplier != valueFix)
                    {
                        multiplier = valueFix;
                        OnPropertyChanged(nameof(Multiplier));
                        OnPropertyChanged(nameof(Output)); // Ensure Output gets updated
                    }
                }
            }

            public ObservableCollection<AttributeInfo> AvailableAttributes
            {
                get => availableAttributes;
                set
                {
                    // Reference comparison: a new collection with equal contents still counts as a
                    // change and notifies.
                    if (availableAttributes != value)
                    {
                        availableAttributes = value;
                        OnPropertyChanged(nameof(AvailableAttributes));
                    }
                }
            }
            
            /// <summary>
            /// Each row gets its own ObservableCollection, filled in the dictionary's enumeration
            /// order; editing it does not touch PlayerBaseStatAttributes.
            /// </summary>
            public PlayerBaseStatMultiplierModel()
            {
                // Initialize available attributes
                AvailableAttributes = new ObservableCollection<AttributeInfo>(
                    PlayerBaseStatAttributes.Select(kvp => new AttributeInfo
                    {
                        Index = kvp.Key,
                        Name = kvp.Value
                    })
                );
            }
            
            //TextBoxPlayerBaseOutput
            public string Output => GetOutput();

            /// <summary>
            /// Scales Multiplier by a fixed base per attribute: 100 for Health, Stamina, Food,
            /// Water and Weight, 200 for Torpidity and 150 for Oxygen. For example, Multiplier 2.5
            /// at index 2 gives "Result = 500 Points of Torpidity". Index 6 and indexes 8 to 11
            /// return fixed text that ignores Multiplier, and anything outside 0 to 11 returns
            /// "Unknown".
            /// </summary>
            private string GetOutput()
            {
                // Assigned only in the numeric branches; the fixed-text branches return without
                // using it.
                var baseValue = 0.0f;
                switch (AttributeIndex)
                {
                    case 0:
                        baseValue = Multiplier * 100f;
                        return $"Result = {baseValue} Points of Health";
                    case 1:
                        baseValue = Multiplier * 100f;
                        return $"Result = {baseValue} Points of Stamina";
                    case 2:
                        baseValue = Multiplier * 200f;
                        return $"Result = {baseValue} Points of Torpidity";
                    case 3:
                        baseValue = Multiplier * 150f;
                        return $"Result = {baseValue} Points of Oxygen";
                    case 4:
                        baseValue = Multiplier * 100f;
                        return $"Result = {baseValue} Points of Food";
                    case 5:
                        baseValue = Multiplier * 100f;
                        return $"Result = {baseValue} Points of Water";
                    case 6:
                        // Index 6 is Temperature in the table, but the text it returns refers to
                        // Fortitude and does not use Multiplier.
                        return "(Affected by Fortitude)";
                    case 7:
                        baseValue = Multiplier * 100f;
                        return $"Result = {baseValue} Points of Weight";
                    case 8:
                        return "(Base cannot be increased)";
                    case 9:
                        return "(Base cannot be increased)";
                    case 10:
                        return "(Base cannot be increased)";
                    case 11:
                        return "(Base cannot be increased)";
                    default:
                        return "Unknown";
                }
            }

            /// <summary>
            /// Called for every property change; when the name is AttributeIndex it also raises
            /// Output.
            /// </summary>
            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                if (propertyName == "AttributeIndex")
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Output)));
                }
            }
        }

        /// <summary>
        /// Index and name pair for the attribute picker, filled from PlayerBaseStatAttributes.
        /// </summary>
        public class AttributeInfo
        {
            public int Index { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Per-level stat calculator row. Every multiplier starts at 1 and every Save flag starts
        /// true. Output and OutputDinoWild are stored strings that the affected setters refresh, so
        /// reading them never recomputes anything.
        /// </summary>
        public class StatMultiplierModel : INotifyPropertyChanged
        {
            private int attributeIndex;
            private double playerMultiplier = 1;
            private double dinoTamedMultiplier = 1;
            private double dinoTamedAddMultiplier = 1;
            private double dinoTamedAffinityMultiplier = 1;
            private double dinoWildMultiplier = 1;
            /// <summary>
            /// Set by UpdateOutput. OutputDinoWild stays null until UpdateOutputDinoWild first
            /// runs, because the constructor only calls UpdateOutput.
            /// </summary>
            private string output;
            private string outputDinoWild;
            private bool savePlayerMultiplier = true;
            private bool saveDinoWildMultiplier = true;
            private bool saveDinoTamedMultiplier = true;
            private bool saveDinoTamedAddMultiplier = true;
            private bool saveDinoTamedAffinityMultiplier = true;

            //DataGridSaveStatChanges
            public string Output
            {
                get => output;
                // SetField raises PropertyChanged for Output only when the text actually changes.
                set => SetField(ref output, value);
            }

            //TextBoxOutputDinoWildMultiplier
            public string OutputDinoWild
            {
                get => outputDinoWild;
                set => SetField(ref outputDinoWild, value);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private CreatureStats selectedCreature;

            //ComboBoxCreatureStatSelect
            public CreatureStats SelectedCreature
            {
                get => selectedCreature;
                // No equality check: assigning the same creature again still notifies and
                // recomputes OutputDinoWild, and a null selection turns it into the prompt text.
                set
                {
                    selectedCreature = value;
                    OnPropertyChanged(nameof(SelectedCreature));
                    UpdateOutputDinoWild();
                }
            }

            /// <summary>
            /// Multiplies the selected creature's wild base value for the current attribute by
            /// DinoWildMultiplier. With HealthWild 1000 and DinoWildMultiplier 0.5 at index 0 the
            /// text becomes "Result = 500 pts of Health (Base: 1000)". Indexes 5 and 9 give fixed
            /// text; 6, 10, 11 and any out-of-range index fall to "Attribute not supported.".
            /// </summary>
            public void UpdateOutputDinoWild()
            {
                // Checked first so that the switch never dereferences a null creature.
                if (SelectedCreature == null)
                {
                    OutputDinoWild = "Please select a creature.";
                    return;
                }

                // Used only by the numeric cases; the fixed-text cases leave both at 0.
                double baseValue = 0;
                double result = 0;

                switch (AttributeIndex)
                {
                    case 0: // Health
                        baseValue = SelectedCreature.HealthWild;
                        result = DinoWildMultiplier * baseValue;
                        OutputDinoWild = $"Result = {result} pts of Health (Base: {baseValue})";
                        break;
                    case 1: // Stamina
                        baseValue = SelectedCreature.StaminaWild;
                        result = DinoWildMultiplier * baseValue;
                        OutputDinoWild = $"Result = {result} pts of Stamina (Base: {baseValue})";
                        break;
                    case 2: // Torpidity
                        baseValue = SelectedCreature.TorpidityWild;
                        result = DinoWildMultiplier * baseValue;
                        OutputDinoWild = $"Result = {result} pts of Torpidity (Base: {baseValue})";
                        break;
                    case 3: // Oxygen
                        baseValue = SelectedCreature.OxygenWild;
                        result = DinoWildMultiplier * baseValue;
                        OutputDinoWild = $"Result = {result} pts of Oxygen (Base: {baseValue})";
                        break;
                    case 4: // Food
                        baseValue = SelectedCreature.FoodWild;
                        result = DinoWildMultiplier * baseValue;
                        OutputDinoWild = $"Result = {result} pts of Food (Base: {baseValue})";
                        break;
                    case 5: // Water (if applicable)
                        // Fixed text; none of the creature's values are read for Water.
                        OutputDinoWild = "Not applicable for wild dinos.";
                        break;
                    case 7: // Weight
                        baseValue = SelectedCreature.WeightWild;
                        result = DinoWildMultiplier * baseValue;
                        OutputDinoWild = $"Result = {result} pts of Weight (Base: {baseValue})";
                        break;
                    case 8: // Melee Damage
                        // The only case formatted with a percent sign, for both the result and the
                        // base.
                        baseValue = SelectedCreature.DamageWild;
                        result = DinoWildMultiplier * baseValue;
                        OutputDinoWild = $"Result = {result}% Damage (Base: {baseValue}%)";
                        break;
                    case 9: // Speed Multiplier
                        OutputDinoWild = "Speed does not increase per level in wild dinos.";
                        break;
                    default:
                        OutputDinoWild = "Attribute not supported.";
                        break;
                }

                // The OutputDinoWild setter already notifies when the text changes, but SetField
                // stays silent when it is identical. This call forces a notification either way,
                // so OutputDinoWild is announced once or twice.
                OnPropertyChanged(nameof(OutputDinoWild));
            }
            
            public string AttributeName
            {
                get
                {
                    // Same lookup as in PlayerBaseStatMultiplierModel, but here no setter raises
                    // AttributeName when the index changes.
                    if (PlayerBaseStatAttributes.ContainsKey(AttributeIndex))
                    {
                        return PlayerBaseStatAttributes[AttributeIndex];
                    }
                    else
                    {
                        return "Unknown";
                    }
                }
            }
            
            //DataGridPerLevelStatValue
            public int AttributeIndex
            {
                get => attributeIndex;
                set
                {
                    // Only an actual change recomputes both outputs, since the player and wild
                    // results both depend on the index.
                    if (SetField(ref attributeIndex, value))
                    {
                        UpdateOutput();
                        UpdateOutputDinoWild();
                    }
                }
            }

            //TextBoxMultiplierPlayer
            public double PlayerMultiplier
            {
                get => playerMultiplier;
                set
                {
                    // The player result depends only on this value and the index, so the wild
                    // output is left untouched.
                    if (SetField(ref playerMultiplier, value))
                    {
                        UpdateOutput();
                    }
                }
            }

            //TextBoxMultiplierDinoTamed
            public double DinoTamedMultiplier
            {
                get => dinoTamedMultiplier;
                // The three tamed multipliers only store and notify; no output text in this class
                // depends on them.
                set => SetField(ref dinoTamedMultiplier, value);
            }

            //TextBoxMultiplierDinoTameAdd
            public double DinoTamedAddMultiplier
            {
                get => dinoTamedAddMultiplier;
                set => SetField(ref dinoTamedAddMultiplier, value);
            }

            //TextBoxMultiplierDinoTameAffinity
            public double DinoTamedAffinityMultiplier
            {
                get => dinoTamedAffinityMultiplier;
                set => SetField(ref dinoTamedAffinityMultiplier, value);
            }

            //TextBoxMultiplierDinoWild
            public double DinoWildMultiplier
            {
                get => dinoWildMultiplier;
                set
                {
                    // Refreshes only the wild output, because UpdateOutput does not read this
                    // multiplier.
                    if (SetField(ref dinoWildMultiplier, value))
                    {
                        UpdateOutputDinoWild();
                    }
                }
            }

            //CheckBoxMultiplierPlayerSave
            public bool SavePlayerMultiplier
            {
                get => savePlayerMultiplier;
                // The Save flags only store and notify; nothing in this class reads them.
                set => SetField(ref savePlayerMultiplier, value);
            }

            //CheckBoxMultiplierDinoWildSave
            public bool SaveDinoWildMultiplier
            {
                get => saveDinoWildMultiplier;
                set => SetField(ref saveDinoWildMultiplier, value);
            }

            //CheckBoxMultiplierDinoTamedSave
            public bool SaveDinoTamedMultiplier
            {
                get => saveDinoTamedMultiplier;
                set => SetField(ref saveDinoTamedMultiplier, value);
            }

            //CheckBoxMultiplierDinoTamedAddSave
            public bool SaveDinoTamedAddMultiplier
            {
                get => saveDinoTamedAddMultiplier;
                set => SetField(ref saveDinoTamedAddMultiplier, value);
            }

            //CheckBoxMultiplierDinoTamedAffinitySave
            public bool SaveDinoTamedAffinityMultiplier
            {
                get => saveDinoTamedAffinityMultiplier;
                set => SetField(ref saveDinoTamedAffinityMultiplier, value);
            }

            /// <summary>
            /// Fills Output for the default state: index 0 with PlayerMultiplier 1 gives "Result =
            /// 10 pts of Health".
            /// </summary>
            public StatMultiplierModel()
            {
                UpdateOutput();
            }


            /// <summary>
            /// Per-level player gain: PlayerMultiplier times a fixed step of 10 for most stats, 20
            /// for Oxygen, 5 for Damage, 1.5 for Speed and 2 for Fortitude. PlayerMultiplier 2 at
            /// index 9 gives "Result = 3 pts of Speed". Indexes 2 and 6 read "Not used" and
            /// anything outside 0 to 11 reads "Unknown".
            /// </summary>
            private void UpdateOutput()
            {
                double baseValue = 0;
                switch (AttributeIndex)
                {
                    case 0:
                        baseValue = PlayerMultiplier * 10;
                        Output = $"Result = {baseValue} pts of Health";
                        break;
                    case 1:
                        baseValue = PlayerMultiplier * 10;
                        Output = $"Result = {baseValue} pts of Stamina";
                        break;
                    case 2:
                        Output = "Not used";
                        break;
                    case 3:
                        baseValue = PlayerMultiplier * 20;
                        Output = $"Result = {baseValue} pts of Oxygen";
                        break;
                    case 4:
                        baseValue = PlayerMultiplier * 10;
                        Output = $"Result = {baseValue} pts of Food";
                        break;
                    case 5:
                        baseValue = PlayerMultiplier * 10;
                        Output = $"Result = {baseValue} pts of Water";
                        break;
                    case 6:
                        Output = "Not used";
                        break;
                    case 7:
                        baseValue = PlayerMultiplier * 10;
                        Output = $"Result = {baseValue} pts of Weight";
                        break;
                    case 8:
                        baseValue = PlayerMultiplier * 5;
                        Output = $"Result = {baseValue} pts of Damage";
                        break;
                    case 9:
                        baseValue = PlayerMultiplier * 1.5;
                        Output = $"Result = {baseValue} pts of Speed";
                        break;
                    case 10:
                        baseValue = PlayerMultiplier * 2;
                        Output = $"Result = {baseValue} pts of Fortitude";
                        break;
                    case 11:
                        baseValue = PlayerMultiplier * 10;
                        Output = $"Result = {baseValue} pts of Crafting Speed";
                        break;
                    default:
                        Output = "Unknown";
                        break;
                }
            }


            /// <summary>
            /// Stores the value and raises PropertyChanged under the calling property's name, which
            /// CallerMemberName supplies. Returns false without notifying when
            /// EqualityComparer&lt;T&gt;.Default finds the values equal; for doubles that includes
            /// NaN replacing NaN. Setters use the returned bool to decide whether to recompute
            /// outputs.
            /// </summary>
            protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
            {
                if (EqualityComparer<T>.Default.Equals(field, value)) return false;
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }

            /// <summary>
            /// Does nothing when no handler is attached.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public partial class UserProfile
        {
            /// <summary>
            /// Settings holder whose constructor sets the default profile. Several numeric
            /// settings, such as BackupInterval, the ports and MaxPlayers, are assigned as string
            /// literals rather than numbers.
            /// </summary>
            public string MapFolder { get; set; }
            public string MapFile { get; set; }
            public string CustomCommand { get; set; }
            public bool BattlEye { get; set; }
            public bool RespawnDinos { get; set; }
            public bool NoWildBabies { get; set; }
            public bool ForceAllowCaveFlyers { get; set; }
            public bool MultiHome { get; set; }
            public string MultiHomeIp { get; set; }
            public bool UseMultiHomeIp { get; set; }
            public string BackupInterval { get; set; }

            /// <summary>
            /// Counts of backup files to keep; the constructor defaults them to 50 and 10.
            /// </summary>
            public int BackupFilesToKeep { get; set; }
            public int BackupPlayerProfileFilesToKeep { get; set; }
            public string ServerPlatform { get; set; }

            public string CutomMapPath { get; set; }

            public bool CutomMapActivated { get; set; }

            // Properties for Schedule settings
            public string ScheduleMode { get; set; }
            public bool ShutdownServer { get; set; }
            public bool Sunday { get; set; }
            public bool Monday { get; set; }
            public bool Tuesday { get; set; }
            public bool Wednesday { get; set; }
            public bool Thursday { get; set; }
            public bool Friday { get; set; }
            public bool Saturday { get; set; }
            public bool PerformUpdate { get; set; }
            public bool RestartAfterShutdown { get; set; }
            public bool ScheduleRconMessage { get; set; }

            public UserProfile()
            {
                // The default map file name is the folder name plus ".ark"; the two are set as a
                // pair.
                MapFolder = "TheIsland_WP";
                MapFile = "TheIsland_WP.ark";
                CustomCommand = "";
                BattlEye = false;
                RespawnDinos = false;
                NoWildBabies = false;
                ForceAllowCaveFlyers = false;
                MultiHome = false;
                MultiHomeIp = "";
                UseMultiHomeIp = false;
                // Kept as the text "10", not as a number.
                BackupInterval = "10";
                BackupFilesToKeep = 50;
                BackupPlayerProfileFilesToKeep = 10;
                ServerPlatform = "ALL";
                CutomMapPath = "";
                CutomMapActivated = false;
                ShutdownServer = false;
                Sunday = false;
                Monday = false;
                Tuesday = false;
                Wednesday = false;
                Thursday = false;
                Friday = false;
                Saturday = false;
                PerformUpdate = false;
                RestartAfterShutdown = false;
                ScheduleRconMessage = false;
                ScheduleRconMessageText = "";
                PersonaleScheduleRconMessageText = "";
                // The schedule starts in Basic mode with an empty advanced shutdown time and every
                // weekday flag false, so no day is selected.
                ScheduleMode = "Basic";
                AdvancedShutdownTime = "";
                // The constant product is 43,200,000, computed at compile time and below
                // int.MaxValue.
                TimerInterval = 60 * 60 * 1000 * 12;
                EnableCluster = false;
                EnableClusterCustomPath = false;
                ClutserId = "";
                ClutserPath = "";
                SelectedIPAddress = String.Empty;
                SelectedCpuPriority = "Normal";
                EnableAPI = false;
                UseDllInsteadApiloader = false;
                ShowAPIConsole = false;
                OverrideIniPorts = false;
                UseOldconsole = false;
                UsePelayoriAdvancedMessagesAscended = false;
                Culturelang = "en";
                Culture = false;
                EnableNoTransferFromFiltering = false;
                GBUsage = "0";
                DisableCustomCosmetics = false;
                Disablenoundermeshchecking = false;
                Disablenoundermeshkilling = false;
                servergamelog = false;
                servergamelogincludetribelogs = false;
                ServerRCONOutputTribeLogs = false;
                NoAI = false;
                NoDinos = false;
                NoDinosExceptForcedSpawn = false;
                NoDinosExceptStreamingSpawn = false;
                NoDinosExceptManualSpawn = false;
                NoDinosExceptWaterSpawn = false;
                onethread = false;
                forceuseperfthreads = false;
                noperfthreads = false;
                nosound = false;
                ServerIpstring = String.Empty;
                ServerIp = false;
                AutoServerIp = false;
                disabledinonetrangescaling = false;
                UnstasisDinoObstruction = false;
                AlwaysTickDedicatedSkeletalMeshes = false;
                ForceWipeTinkerExploitNoDinos = false;
                ForceClampItemQuality = false;
                ForceWipeTinkerExploit = false;
                ForceClearItemTraits = false;
                AutoDestroyStructures = false;
                StasisKeepControllers = false;
                disableCharacterTracker = false;
                UseServerNetSpeedCheck = false;
                exclusivejoin = false;
                ignoredupeditems = false;
                NoAntiSpeedHack = false;
                PrideColors = false;
                OlympicColors = false;
                HalloweenColors = false;
                DoCustomCosmeticValidation = false;
                logPrintCosmeticCRC = false;
                DestroyWildDinoAfterShutdown = false;
                ServerVersion = "Server Version";
                PersonalMessageRcon = false;
                AutoStartServer = false;
                EnableDestroyWildDinos = false;
                PreventHibernation = false;
                DestroyDinosInterval = 60;
                showSaveMessage = false;
                // The two backup switches and PerformFullBackup are the only flags assigned true
                // here.
                EnableBackupPlayerProfile = true;
                EnableBackup = true;
                DiscordUserId = string.Empty;
                DiscordBotToken = string.Empty;
                discordChannelId = string.Empty;
                EnableAffinity = false;
                ManualWarnPlayerTime = "30";
                StopWarnPlayer = false;
                Personalwarnmessage = "Attention the server stops in: ";
                SelectedUpdateInterval = "60";

                // The warn delay, player limit and ports are string literals, e.g. "7777" for
                // ServerPort and "27020" for RCONPort.
                WarnDelayMinutes = "10";
                MaxPlayers = "70";
                RCONPort = "27020";
                ServerPort = "7777";
                AutoCloseServerManagement = false;
                AutoCloseSearchMods = false;
                DynamicConfig = false;
                HideConsole = false;
                PerformFullBackup = true;
                converttostore = false;
                usestore = false;
                BackupTransferPlayerDatas = false;
                converttostoresucces = false;
                NoHangDetection = false;

                // Runs last, after every other default. CpuCoreStates already holds an empty
                // dictionary at this point because property initializers run before the
                // constructor body.
                InitializeDefaultCpuCoreStatesProfile();
            }

            /// <summary>
            /// The inline initializer makes it non-null from construction; each string key maps to
            /// an on/off flag.
            /// </summary>
            public Dictionary<string, bool> CpuCoreStates { get; set; } = new Dictionary<string, bool>();
        }
    }
}
