/*
 * Main window of a WPF tool that reads, edits, writes, loads and saves drive parameter sets over a
 * serial link through one shared ModbusComms object. It keeps a list of Inverter objects, one of
 * them current. The side pane shows one tree per inverter, and the right pane shows a table of the
 * current inverter's selected parameter group, which CreateTableTitle and CreateTableContents
 * rebuild from nothing after most changes. Each device action first reads drive information and
 * then either compares it with the current inverter or builds a new inverter from it. It then maps
 * the group name to a group index: when reading, FE, FF and U groups use indices the drive
 * reports, and writes cover only the other F groups, whose names are parsed as hex. Language, the
 * text dictionary and the optional start-up library download are settled in the constructor before
 * the tables are built.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Data.Common;
using Microsoft.Win32;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;
using System.Data;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;


namespace Pelleren.Support
{
    public partial class Main : System.Windows.Window
    {

        /// <summary>
        /// Folder of the text resource files, set by InitialiseTextsResources; like the library
        /// folder path used later it is relative, so it resolves against the process's current
        /// directory rather than the program folder.
        /// </summary>
        DirectoryInfo directoryInfo;
        /// <summary>
        /// Stays null until the first UpdateLanguage call; UpdateLanguage uses that null to tell
        /// the silent start-up call from a later user change that needs confirmation and a
        /// relaunch.
        /// </summary>
        CultureInfo cultureInfo;
        /// <summary>
        /// Language choice as stored in settings: 0 follows the system language, 1 is zh-CN and 2
        /// is en-GB; UpdateLanguage, UpdateLanguageMenu and the three menu handlers all use these
        /// codes.
        /// </summary>
        private int languageSaved;
        /// <summary>
        /// The one communication object used by every read and write handler and handed to the
        /// ModbusSetup dialog; OnClosing closes its serial port.
        /// </summary>
        private ModbusComms modbusComms;
        /// <summary>
        /// Inverter shown in the parameter table; it is also an element of AllInverters, which
        /// OnDelInverterMenuClicked relies on when it removes it and falls back to the first entry.
        /// </summary>
        private Inverter currentInverter;

        /// <summary>
        /// Name of the table that CheckLibraryVersions queries in every library database file.
        /// </summary>
        private const string IVTINFOLIBNAME = "Info";


        /// <summary>
        /// Every inverter shown in the side pane, in the order added; the constructor seeds it with
        /// one default inverter, later ones are appended by reads, loads and demos, and the delete
        /// handler never lets it drop below one entry.
        /// </summary>
        List<Inverter> AllInverters = new List<Inverter>();
        /// <summary>
        /// Display label to rating code pairs, filled once by UpdateInverterTypeAndPowerList; the
        /// whole list goes to AddDemoWindow and the label chosen there is turned back into its code
        /// by exact string match.
        /// </summary>
        List<KeyValuePair<string, uint>> InverterRatingList = new List<KeyValuePair<string, uint>>();
        /// <summary>
        /// Family label to family code pairs, used the same way as the rating list when a demo
        /// inverter is added.
        /// </summary>
        List<KeyValuePair<string, uint>> InverterFamilyList = new List<KeyValuePair<string, uint>>();
        bool b_EditValue;
        /// <summary>
        /// Order matters here: the thread culture is set before the text dictionary is merged,
        /// because InitialiseTextsResources picks its file from that culture, and both come before
        /// every FindResource call below; the default inverter is created before the table is built
        /// because CreateTableContents reads currentInverter.
        /// </summary>
        public Main()
        {
            #region Read languange settings

            // Two-letter code of the system culture, taken before UpdateLanguage can replace the
            // thread culture; the follow-system choice (code 0) compares it only with "zh".
            systemLanguage = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            languageSaved = Pelleren.Support.Properties.Settings.Default.LanguageSaved;
            // On this first call cultureInfo is still null, so the stored choice is applied and
            // saved without a prompt and without a relaunch.
            UpdateLanguage(languageSaved);
            this.InitialiseTextsResources();
            #endregion

            #region The main window initial
            
            // Builds the controls declared in markup; every statement below that touches a named
            // control has to come after it.
            InitializeComponent();
            // Only fills the two lookup lists and touches no control.
            this.UpdateInverterTypeAndPowerList();
            this.UpdateDisplayMode();
            this.searchTextBox.PreviewKeyDown += OnParamSearchTextBoxKeyDown;
            this.searchButton.Click += OnParamSearchButtonClicked;
            // Reads the persisted start-up update flag; when it is set, the server library list is
            // fetched and missing files downloaded synchronously here, before the window first
            // shows.
            bool updateLibStart = Properties.Settings.Default.libUpdate;
            this.updateStartupMenuItem.IsChecked = updateLibStart;
            if(updateLibStart == true)
            {
                this.UpdateLibrary();
            }
            // Menu items, toolbar buttons and table buttons share handlers, so one operation can
            // be reached from several controls; OnLoadParamMenuClicked, for instance, serves the
            // menu item and both read-from-file buttons.
            this.updateStartupMenuItem.Click += OnUpdateStartupMenuItemClicked;
            this.updateConfirmMenuItem.Click += OnUpdateMenuItemClicked;
            // Ticks the language menu entry that matches the stored code, after UpdateLanguage has
            // settled it.
            this.UpdateLanguageMenu(this.languageSaved);
            this.autoLanguageMenuItem.Click += OnAutoLanguageMenuItemClicked;
            this.enLanguageMenuItem.Click += OnEnLanguageMenuItemClicked;
            this.zhLanguageMenuItem.Click += OnZhLanguageMenuItemClicked;
            this.appListMenuItem.Click += OnAppCasesMenuItemClicked;
            this.appInfoMenuItem.Click += OnAppHelpMenuItemClicked;
            #endregion


            #region Communication and inverter initial

            this.modbusComms = new ModbusComms();
            // The start-up inverter uses family code 900, the value listed for "V900" in
            // InverterFamilyList, and becomes current so the first table build has groups to show.
            this.currentInverter = new Inverter(900, 288, DEFIVTID, Inverter.InvertSource.DEFAULT);
            this.AllInverters.Add(this.currentInverter);
            // Closing runs OnClosing, which releases the serial port; RelaunchApp relies on this
            // when it closes the window before starting a new process.
            this.Closing += this.OnClosing;
            this.commsSetupMenuItem.Click += this.OnCommsSetupMenuClicked;
            this.loadParamMenuItem.Click += this.OnLoadParamMenuClicked;
            this.saveParamMenuItem.Click += this.OnSaveParamMenuClicked;
            this.addDemoMenuItem.Click += this.OnAddDemoMenuClicked;
            this.delInverterMenuItem.Click += this.OnDelInverterMenuClicked;
            this.appUpdateMenuItem.Click += this.OnAppUpdateMenuClicked;
            this.aboutMenuItem.Click += this.OnAboutBoxClick;
            this.restartMenuItem.Click += this.OnRestartMenuClicked;
            this.connectButton.Click += this.OnConnectButtonClicked;
            this.readParamButton.Click += this.OnReadParamButtonClicked;
            this.writeParamButton.Click += this.OnWriteParamButtonClicked;
            this.writeGroupButton.Click += this.OnWriteGroupButtonClicked;
            this.readFromFileButton.Click += this.OnLoadParamMenuClicked;
            this.writeToFileButton.Click += this.OnSaveParamMenuClicked;
            this.addDemoMenuButton.Click += this.OnAddDemoMenuClicked;
            this.removeDemoMenuButton.Click += this.OnDelInverterMenuClicked;
            this.paramReadAllButton.Click += this.OnReadParamButtonClicked;
            this.paramReadSelectedButton.Click += this.OnReadSelectedParamButtonClicked;
            this.paramWriteAllButton.Click += this.OnWriteParamButtonClicked;
            this.paramWriteGroupButton.Click += this.OnWriteGroupButtonClicked;
            this.paramWriteSelectedButton.Click += this.OnWriteSelectedParamButtonClicked;
            this.paramReadFileButton.Click += this.OnLoadParamMenuClicked;
            this.paramWriteFileButton.Click += this.OnSaveParamMenuClicked;
            this.addDemoButton.Click += this.OnAddDemoMenuClicked;
            this.delInverterButton.Click += this.OnDelInverterMenuClicked;
            this.paramAllCheckBox.Click += this.OnSelectAllCheckBoxClicked;
            #endregion

            #region Main content initial

            // The header grid has to exist before the contents, because CreateTableContents copies
            // its column definitions and OnTitleLabelSizeChanged indexes the body columns by the
            // header label Tags.
            this.CreateInverterList();
            this.CreateTableTitle();
            this.CreateTableContents();
            #endregion
        }



        #region Form.Main subroutines

        /// <summary>
        /// Update and read the inverter type and power library.
        /// </summary>
        private void UpdateInverterTypeAndPowerList()
        {
            // Entries are appended without clearing either list, so a second call would list every
            // label twice. Each pair links the text shown in AddDemoWindow with the numeric code
            // passed to the Inverter constructor.
            InverterFamilyList.Add(new KeyValuePair<string, uint>("V900", 900));

            // Codes differ by supply group: single-phase 220V entries use 201 to 207, three-phase
            // 220V entries 107 to 118 and 380V entries 8 to 20. Labels need to stay unique because
            // OnAddDemoMenuClicked takes the first exact match.
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (1PH) 0.2kW", 201));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (1PH) 0.55kW", 202));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (1PH) 0.75kW", 203));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (1PH) 1.5kW", 204));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (1PH) 2.2kW", 205));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (1PH) 3.0kW", 206));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (1PH) 4.0kW", 207));

            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 0.4kW", 107));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 0.75kW", 108));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 1.1kW", 109));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 2.2kW", 110));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 3.0kW", 111));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 3.7kW", 112));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 5.5kW", 113));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 7.5kW", 114));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 11kW", 115));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 15kW", 116));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 18.5kW", 117));
            InverterRatingList.Add(new KeyValuePair<string, uint>("220V (3PH) 22kW", 118));

            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 0.75kW", 8));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 1.5kW", 9));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 2.2kW", 10));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 3.0kW", 11));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 3.7kW", 12));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 5.5kW", 13));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 7.5kW", 14));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 11kW", 15));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 15kW", 16));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 18.5kW", 17));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 22kW", 18));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 30kW", 19));
            InverterRatingList.Add(new KeyValuePair<string, uint>("380V (3PH) 37kW", 20));
        }

        /// <summary>
        /// Update the display mode combobox and can select the display mode.
        /// </summary>
        private void UpdateDisplayMode()
        {
            // Cleared first so the three entries are not doubled; the order of the Add calls fixes
            // the index mapping used by OnDisplayModeSelectionChanged and SearchParam: 0 shows
            // all, 1 shows values that differ from their defaults, 2 shows search results.
            this.displayModeComboBox.Items.Clear();
            this.displayModeComboBox.Items.Add((string)this.FindResource("paramDisplayModeAllText"));
            this.displayModeComboBox.Items.Add((string)this.FindResource("paramDisplayModeDiffText"));
            this.displayModeComboBox.Items.Add((string)this.FindResource("paramDisplayModeSearchText"));
            // Selection and mode are set before the handler is attached, so this first selection
            // does not trigger CreateTableContents while currentInverter is still null in the
            // constructor.
            this.displayModeComboBox.SelectedIndex = 0;
            this.paramDisplayMode = DisplayMode.ShowAll;
            this.displayModeComboBox.SelectionChanged += OnDisplayModeSelectionChanged;
        }

        /// <summary>
        /// Create the inverter list in main interface
        /// </summary>
        private void CreateInverterList()
        {
            // Rebuilds the whole side pane from AllInverters, one TreeView per inverter in list
            // order, so a newly added inverter appears last.
            this.inverterGrid.Children.Clear();
            foreach (Inverter ivt in this.AllInverters)
            {
                this.inverterGrid.Children.Add(this.CreateInverterTree(ivt));
            }
        }

        /// <summary>
        /// Structure the inverter tree.
        /// </summary>
        /// <param name="inverter">Inverter information</param>
        /// <returns></returns>
        private TreeView CreateInverterTree(Inverter inverter)
        {
            #region settings

            // Only the current inverter's tree is expanded, and only its first group item is
            // preselected.
            bool isCurrent = false;
            if (inverter == this.currentInverter)
            {
                isCurrent = true;
            }
            Brush mainBrush = (Brush)this.FindResource("ivtTree1TextBrush");
            Brush childBrush = (Brush)this.FindResource("ivtTree2TextBrush");
            Brush bgBrush = (Brush)this.FindResource("SideBarBackground");
            #endregion

            #region Structure tree

            TreeView ivtTree = new TreeView();
            ivtTree.Margin = new Thickness(0, 12, 0, 0);
            ivtTree.Background = bgBrush;
            ivtTree.BorderThickness = new Thickness(0);
            // The Tag carries the inverter, so OnInverterSelectChanged can switch to it on a
            // mouse-up anywhere in this tree.
            ivtTree.Tag = inverter;
            ivtTree.MouseLeftButtonUp += this.OnInverterSelectChanged;

            TreeViewItem tvType = new TreeViewItem();
            tvType.Foreground = mainBrush;
            tvType.FontWeight = FontWeights.Bold;
            tvType.FontSize = 11;
            tvType.Header = inverter.InverterRatingInfo();
            tvType.IsExpanded = isCurrent;
            tvType.Margin = new Thickness(0, 5, 0, 5);

            tvType.UpdateLayout();

            TreeViewItem tvGroup = new TreeViewItem();
            // The group node header is the localized parameter caption followed by the firmware
            // version; with IvtFirmwareVersion 288 it ends in "  (V288)".
            tvGroup.Header = (string)this.FindResource("invertParameter") + "  (V" + String.Format("{0}", inverter.IvtFirmwareVersion) + ")";
            tvGroup.Foreground = mainBrush;
            tvGroup.Margin = new Thickness(0, 5, 0, 5);

            int groupInnerIndex = 0;
            // One child item per parameter group. Each item is tagged with its inverter and is
            // later matched by header text in OnParamGroupTreeSelectChanged, so group full names
            // need to be unique within one inverter.
            foreach (ParamGroup paramGroup in inverter.InverterAllGroups)
            {
                TreeViewItem tvParamGroup = new TreeViewItem();
                tvParamGroup.Header = paramGroup.GroupFullName;
                // groupInnerIndex counts the groups, and only position 0 of the current inverter
                // is marked selected.
                if ((groupInnerIndex == 0) && (isCurrent))
                {
                    tvParamGroup.IsSelected = true;
                }
                tvParamGroup.Foreground = childBrush;
                tvParamGroup.Margin = new Thickness(0, 4, 0, 4);
                tvParamGroup.Tag = inverter;
                tvParamGroup.Selected += this.OnParamGroupTreeSelectChanged;
                tvGroup.Items.Add(tvParamGroup);
                groupInnerIndex++;
            }

            tvGroup.IsExpanded = true;
            tvType.Items.Add(tvGroup);

            ivtTree.Items.Add(tvType);

            #endregion

            return ivtTree;
        }

        /// <summary>
        /// Create parameter table header.
        /// </summary>
        private void CreateTableTitle()
        {
            // Both header children and column definitions are cleared, because CreateTitleColumn
            // appends and takes each new column index from the current count.
            this.parameterTitleGrid.Children.Clear();
            this.parameterTitleGrid.ColumnDefinitions.Clear();       // Clear the title (both all cloumns and settings)

            // Eleven columns in fixed order. The first three headings, the operation caption and
            // two blank ones, sit over the read button, write button and checkbox. They are
            // followed by index, description, info, value, default, minimum, maximum and
            // attribute. CreateTableContents places its cells in the same positions 0 to 10, and
            // its row background spans 11.
            this.CreateTitleColumn((string)Application.Current.FindResource("paramOperationTitleName"), "", 37, 37, true);                                  // Operation
            this.CreateTitleColumn("", "", 37, 37, false);                                                               // Read single para
            this.CreateTitleColumn("", "", 37, 37, false);                                                               // Write single para               
            this.CreateTitleColumn((string)Application.Current.FindResource("paramIndexTitleName"), "", 95, 95, true);          // Index ID
            // Arguments are heading, tooltip, star weight, minimum width and centring; the
            // description column has the largest weight, 370, and may shrink to 200 pixels.
            this.CreateTitleColumn((string)Application.Current.FindResource("paramDescriptionTitleName"), (string)Application.Current.FindResource("paramInfoTitleTooltip"), 370, 200, false);     // Shortname
            this.CreateTitleColumn((string)Application.Current.FindResource("paramInfoTitleName"), (string)Application.Current.FindResource("paramInfoTitleTooltip"), 45, 45, false);           // Description
            this.CreateTitleColumn((string)Application.Current.FindResource("paramValueTitleName"), "", 210, 100, true);        // Current value
            this.CreateTitleColumn((string)Application.Current.FindResource("paramDefTitleName"), "", 143, 60, true);         // Default value
            this.CreateTitleColumn((string)Application.Current.FindResource("paramMinTitleName"), "", 143, 60, true);        // Minimum
            this.CreateTitleColumn((string)Application.Current.FindResource("paramMaxTitleName"), "", 143, 60, true);        // Maximum
            this.CreateTitleColumn((string)Application.Current.FindResource("paramPropertyTitleName"), "", 157, 60, true); // Para. Attributes

            // Adds a thin splitter to every column except the first and the last; with eleven
            // columns, i runs from 1 to 9.
            for (int i = 0; i < this.parameterTitleGrid.ColumnDefinitions.Count - 1; i++)
            {
                if (i != 0)
                {
                    GridSplitter columnSeparation = new GridSplitter();
                    columnSeparation.SetValue(Grid.ColumnProperty, i);
                    columnSeparation.Width = 3;
                    columnSeparation.Opacity = 0.3;

                    this.parameterTitleGrid.Children.Add(columnSeparation);
                }
            }
        }

        /// <summary>
        /// Create a title for table cloumn.
        /// </summary>
        private void CreateTitleColumn(string name, string tooltip, double width, double minWidth, bool atMiddle)
        {
            // The index is taken before the definition is added, so the first call gets 0 and the
            // eleventh gets 10; the label Tag keeps this index for OnTitleLabelSizeChanged.
            int columnIndex = this.parameterTitleGrid.ColumnDefinitions.Count;

            ColumnDefinition column = new ColumnDefinition();
            // Width is a star weight, so columns share the header width in proportion to these
            // numbers. The cap is 1.5 times the weight in pixels: weight 370 gives a MaxWidth of
            // 555, and weight 37 gives 55.5.
            column.Width = new GridLength(width, GridUnitType.Star);
            column.MinWidth = minWidth;
            column.MaxWidth = width * 1.5;
            this.parameterTitleGrid.ColumnDefinitions.Add(column);

            Label label = new Label();
            label.Style = (Style)this.FindResource("disablelessLabel");
            label.Foreground = Brushes.White;
            label.Background = (Brush)this.FindResource("ivtParameterHeaderBrush");
            label.SetValue(Grid.ColumnProperty, columnIndex);
            label.Content = name;
            // An empty tooltip argument falls back to the heading text, so every heading has a
            // tooltip.
            label.ToolTip = (tooltip == "") ? name : tooltip;
            label.Height = 36;
            if (atMiddle)
            {
                label.HorizontalContentAlignment = HorizontalAlignment.Center;
            }
            label.VerticalContentAlignment = VerticalAlignment.Center;
            this.parameterTitleGrid.Children.Add(label);
            label.Tag = columnIndex;
            // Each resize copies the label's actual pixel width to the body column with the same
            // index, which keeps the body columns under their headings.
            label.SizeChanged += this.OnTitleLabelSizeChanged;      // Marked for setting the Grid which is relationship with title.
        }

        /// <summary>
        /// Create the parameter table with title name and specific data.
        /// </summary>
        private void CreateTableContents()
        {
            // The table is rebuilt from nothing on every call; all three collections are cleared
            // so that new rows and columns are not added after old ones.
            this.parameterGrid.Children.Clear();
            this.parameterGrid.ColumnDefinitions.Clear();
            this.parameterGrid.RowDefinitions.Clear();

            #region Create the well structured table header co-responding with title

            // Body columns start with the header's star weights. OnTitleLabelSizeChanged later
            // replaces them with fixed pixel widths as the header labels are measured.
            foreach (ColumnDefinition column in this.parameterTitleGrid.ColumnDefinitions)
            {
                ColumnDefinition newColumn = new ColumnDefinition();
                newColumn.Width = column.Width;
                this.parameterGrid.ColumnDefinitions.Add(newColumn);
            }

            // First pass: one Auto-height row and one background border for every parameter of the
            // current group, before any filtering. Odd rows get the highlight brush and even rows
            // stay transparent, which gives alternate striping.
            int paramIndex = 0;
            foreach (ParamProperty param in this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex].ParamList)
            {
                RowDefinition newParam = new RowDefinition();
                newParam.Height = GridLength.Auto;
                this.parameterGrid.RowDefinitions.Add(newParam);

                Border paramBack = new Border();
                Brush backBrush = (Brush)this.FindResource("ivtSelectBackgroundBrush");
                paramBack.Background = ((paramIndex % 2) == 0) ? Brushes.Transparent : backBrush;
                paramBack.SetValue(Grid.RowProperty, paramIndex);
                // Spanning 11 columns covers the whole header width, so the stripe runs behind
                // every cell of the row.
                paramBack.SetValue(Grid.ColumnSpanProperty, 11);
                this.parameterGrid.Children.Add(paramBack);

                paramIndex++;
            }
            #endregion

            #region parameter item
            // Second pass places the cells. paramIndex advances only for parameters that pass the
            // filter, so visible ones fill rows 0, 1, 2 and onward in order and keep the striping.
            // Surplus rows then hold only an empty border.
            paramIndex = 0;
            ParamGroup iGroup = this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex];
            foreach (ParamProperty param in iGroup.ParamList)
            {
                // In difference mode a parameter equal to its default is hidden, but a read-only
                // parameter is always listed; in search mode a parameter stays only if its short
                // name contains the search text, compared case-sensitively.
                if (this.paramDisplayMode == DisplayMode.ShowDiff)
                {
                    if ((param.SameAsDefault == true) && (param.IsReadOnly == false))
                    {
                        continue;
                    }
                }
                else if (this.paramDisplayMode == DisplayMode.ShowSearch)
                {
                    if (!param.ParamNameShort.Contains(this.searchTextBox.Text))
                    {
                        continue;
                    }
                }

                // Cells are placed left to right by this counter, which ends at 11 to match the
                // header columns.
                int columnIndex = 0;

                #region Read single data button
                Button REbutton = new Button();
                REbutton.Width = 20;
                REbutton.Height = 20;
                REbutton.ToolTip = (string)this.FindResource("paramReadSingleHelpInfo");
                ToolTipService.SetShowDuration(REbutton, 100000);  // tooltips display duration is 100 seconds

                Uri readUri = new Uri(@"/Resources/Picture Resources/UpArrow.png", UriKind.Relative);
                Image readImg = new Image();    
                readImg.Source = new BitmapImage(readUri);      // Create image of Button contents
                readImg.Width = 12;
                readImg.Height = 12;
                readImg.Stretch = Stretch.Fill; // The whole image can be scaled

                REbutton.Content = readImg;
                // The Tag carries the parameter object itself, so the click handler reads into the
                // same instance that the inverter and this table hold.
                REbutton.Tag = param;
                REbutton.Click += OnReadSingleParamButtonClicked;     // Add listening events

                REbutton.SetValue(Grid.ColumnProperty, columnIndex);    // column 0
                REbutton.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(REbutton);

                columnIndex++;
                #endregion

                #region Write single data button
                Button WRbutton = new Button();
                WRbutton.Width = 20;
                WRbutton.Height = 20;
                WRbutton.ToolTip = (string)this.FindResource("paramWriteSingleHelpInfo");
                ToolTipService.SetShowDuration(WRbutton, 100000);

                Uri writeUri = new Uri(@"/Resources/Picture Resources/DownArrow.png", UriKind.Relative);
                Image writeImg = new Image();
                writeImg.Width = 12;
                writeImg.Height = 12;
                writeImg.Source = new BitmapImage(writeUri);
                writeImg.Stretch = Stretch.Fill;

                WRbutton.Content = writeImg;

                // The write button follows the parameter's own read-only flag, while the value
                // editor further down follows the group's read-only flag.
                if (param.IsReadOnly == true)
                {
                    WRbutton.IsEnabled = false;
                    WRbutton.Opacity = 0.2;
                }
                else
                {
                    WRbutton.IsEnabled = true;
                    WRbutton.Opacity = 1;
                }

                WRbutton.Tag = param;
                WRbutton.Click += OnWriteSingleParamButtonClicked;

                WRbutton.SetValue(Grid.ColumnProperty, columnIndex);    // column 1
                WRbutton.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(WRbutton);

                columnIndex++;
                #endregion

                #region Checkbox - The minimum unit of description

                CheckBox paramCheckBox = new CheckBox();
                // IsChecked is set before the Checked and Unchecked handlers are attached, so
                // building a row fires neither of them and does not touch the select-all box.
                paramCheckBox.IsChecked = param.IsSelected;
                paramCheckBox.Tag = param;
                paramCheckBox.Checked += OnParamCheckBoxChecked;
                paramCheckBox.Unchecked += OnParamCheckBoxUnchecked;
                paramCheckBox.FontSize = 20;
                paramCheckBox.HorizontalAlignment = HorizontalAlignment.Center;
                paramCheckBox.VerticalAlignment = VerticalAlignment.Center;

                paramCheckBox.SetValue(Grid.ColumnProperty, columnIndex);    // column 2
                paramCheckBox.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(paramCheckBox);
                columnIndex++;

                #endregion

                #region Parameter index "PXxx"
                
                Label paramIndexLabel = new Label();
                paramIndexLabel.Style = (Style)this.FindResource("disablelessLabel");
                paramIndexLabel.Content = param.ParamIndexName;

                paramIndexLabel.SetValue(Grid.ColumnProperty, columnIndex);   // column 3
                paramIndexLabel.SetValue(Grid.RowProperty, paramIndex);
                paramIndexLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                this.parameterGrid.Children.Add(paramIndexLabel);

                columnIndex++;
                #endregion

                #region Parameter description name

                Label paramDisplayLabel = new Label();
                paramDisplayLabel.Style = (Style)this.FindResource("disablelessLabel");
                paramDisplayLabel.Content = param.ParamNameShort;
                paramDisplayLabel.ToolTip = param.ParamNameShort;
                ToolTipService.SetShowDuration(paramDisplayLabel, 100000);
                paramDisplayLabel.SetValue(Grid.ColumnProperty, columnIndex);    // column 4
                paramDisplayLabel.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(paramDisplayLabel);

                columnIndex++;

                #endregion

                #region Help icon "?"

                Image paramHelpImage = new Image();
                paramHelpImage.Width = 25;
                paramHelpImage.Height = 25;
                // The long description appears with no initial delay and stays up to 100 seconds.
                paramHelpImage.ToolTip = param.ParamDescriptionLong;
                ToolTipService.SetInitialShowDelay(paramHelpImage, 0);
                ToolTipService.SetShowDuration(paramHelpImage, 100000); // tooltips display duration is 100 seconds
                BitmapImage parameterHelpImageBitmap = new BitmapImage(new Uri("/Resources/Picture Resources/Question.ico", UriKind.Relative));
                paramHelpImage.Source = parameterHelpImageBitmap;

                paramHelpImage.SetValue(Grid.ColumnProperty, columnIndex);    // column 5
                paramHelpImage.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(paramHelpImage);

                columnIndex++;
                #endregion

                #region Writable text

                // Value editor bound to the parameter object; it is disabled for a read-only group
                // whatever the parameter's own read-only flag says.
                TextboxEditControl upDownControl = new TextboxEditControl();
                upDownControl.ParamProperty = param;
                upDownControl.SetValue(Grid.ColumnProperty, columnIndex);    // column 6
                upDownControl.SetValue(Grid.RowProperty, paramIndex);
                upDownControl.Opacity = 1.0;
                if (iGroup.GroupReadonly)
                {
                    upDownControl.IsEnabled = false;
                }
                else
                {
                    upDownControl.IsEnabled = true;
                }

                this.parameterGrid.Children.Add(upDownControl);

                columnIndex++;

                #endregion

                #region Defvalue

                Label defvalueLabel = new Label();
                defvalueLabel.Style = (Style)this.FindResource("disablelessLabel");
                // For a read-only group the default, minimum and maximum cells are left blank.
                // Otherwise each shows its text form, a space and the unit, for example "50.00
                // Hz".
                if(iGroup.GroupReadonly)
                {
                    defvalueLabel.Content = "";
                }
                else
                {
                    defvalueLabel.Content = param.ParamDefValueText + " " + param.ParamUnit;
                }
                
                defvalueLabel.HorizontalContentAlignment = HorizontalAlignment.Center;

                defvalueLabel.SetValue(Grid.ColumnProperty, columnIndex);    // column 7
                defvalueLabel.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(defvalueLabel);

                columnIndex++;
                #endregion

                #region Minvalue

                Label minvalueLabel = new Label();
                minvalueLabel.Style = (Style)this.FindResource("disablelessLabel");
                if (iGroup.GroupReadonly)
                {
                    minvalueLabel.Content = "";
                }
                else
                {
                    minvalueLabel.Content = param.ParamMinValueText + " " + param.ParamUnit;
                }
                minvalueLabel.HorizontalContentAlignment = HorizontalAlignment.Center;

                minvalueLabel.SetValue(Grid.ColumnProperty, columnIndex);    // column 8
                minvalueLabel.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(minvalueLabel);

                columnIndex++;
                #endregion

                #region Maxvalue

                Label maxvalueLabel = new Label();
                maxvalueLabel.Style = (Style)this.FindResource("disablelessLabel");
                if (iGroup.GroupReadonly)
                {
                    maxvalueLabel.Content = "";
                }
                else
                {
                    maxvalueLabel.Content = param.ParamMaxValueText + " " + param.ParamUnit;
                }
                maxvalueLabel.HorizontalContentAlignment = HorizontalAlignment.Center;

                maxvalueLabel.SetValue(Grid.ColumnProperty, columnIndex);    // column 9
                maxvalueLabel.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(maxvalueLabel);

                columnIndex++;
                #endregion

                #region ParamProperty

                Label paramPropertyValueLabel = new Label();
                paramPropertyValueLabel.Style = (Style)this.FindResource("disablelessLabel");
                // Attribute text: a read-only parameter shows the read-only caption. Otherwise
                // attribute code 1, taken from bits 11 to 12 of the property word when read, shows
                // the read-at-run caption, and any other code shows the normal caption.
                paramPropertyValueLabel.Content = (param.IsReadOnly == true) ? (string)this.FindResource("paramPropertyReadOnly") :
                                                (param.ParamPropertyValue == 1) ? (string)this.FindResource("paramPropertyReadAtRun") :
                                                (string)this.FindResource("paramPropertyNormal");

                paramPropertyValueLabel.HorizontalContentAlignment = HorizontalAlignment.Center;

                paramPropertyValueLabel.SetValue(Grid.ColumnProperty, columnIndex);  // column 10
                paramPropertyValueLabel.SetValue(Grid.RowProperty, paramIndex);
                this.parameterGrid.Children.Add(paramPropertyValueLabel);

                columnIndex++;
                #endregion

                // Only parameters that passed the filter move on to the next row.
                paramIndex++;
            }
            #endregion
        }

        /// <summary>
        /// Read single parameter thought modbus communication.
        /// </summary>
        private void OnReadSingleParamButtonClicked(object sender, RoutedEventArgs e)
        {
            // The button Tag was set to its parameter in CreateTableContents.
            Button button = sender as Button;
            ParamProperty param = (ParamProperty)button.Tag;

            #region Invert type detect
            // Drive information is read before the parameter. Its family and version are compared
            // with the current inverter, and its FE, FF and U0 group indices are needed to address
            // those groups.
            Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
            ModbusComms.CommStatus result = this.modbusComms.ReadDriveInfo(1, out invInfo);

            #endregion

            #region Invert type judge
            if (result == ModbusComms.CommStatus.NO_ERR)
            {
                // A different family aborts. A different version only warns, and the read goes
                // ahead if the user answers Yes.
                if (this.currentInverter.IvtInfo.u16_ivtFamily != invInfo.u16_ivtFamily)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsIvtTypeMismatch"));
                    return;
                }
                else if (this.currentInverter.IvtInfo.u16_ivtVersion != invInfo.u16_ivtVersion)
                {
                    MessageBoxResult mbRet = MessageBox.Show(Application.Current.MainWindow,
                                            (string)Application.Current.FindResource("commsIvtVersionMismatch"),
                                            (string)Application.Current.FindResource("warnMessageBoxTitle"),
                                            MessageBoxButton.YesNo);
                    if (mbRet == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                #region Check group 
                // Prefixes are tested from most to least specific. "FE" and "FF" have to come
                // before "F" because they would also parse as hex (0xFE = 254, 0xFF = 255) instead
                // of taking the indices the drive reports. U groups switch to the separate U-group
                // read. Any other F group uses its name as a hex index, so "F1" gives 0xF1 = 241.
                bool isNormalGroup = true;
                uint groupIndex = 0;
                if (param.ParamGroupName.StartsWith("FE"))
                {
                    groupIndex = invInfo.u16_ivtFEGroupIndex;
                }
                else if (param.ParamGroupName.StartsWith("FF"))
                {
                    groupIndex = invInfo.u16_ivtFFGroupIndex;
                }
                else if (param.ParamGroupName.StartsWith("U"))
                {
                    groupIndex = invInfo.u16_ivtU0GroupIndex;
                    isNormalGroup = false;
                }
                else if (param.ParamGroupName.StartsWith("F"))
                {
                    int tempGroupIndex;
                    if (Int32.TryParse(param.ParamGroupName, System.Globalization.NumberStyles.HexNumber, null, out tempGroupIndex))
                    {
                        groupIndex = (uint)tempGroupIndex;
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                                (string)Application.Current.FindResource("commsWrongGroupName"));
                    }
                }
                #endregion

                if (isNormalGroup == true)
                {
                    #region Read F-group parameter
                    ParamProperty.ParamInfo paramInfo = new ParamProperty.ParamInfo();
                    result = this.modbusComms.ReadNormalParameter(groupIndex, (ushort)param.ParamIndex, out paramInfo);
                    if (result == ModbusComms.CommStatus.NO_ERR)
                    {
                        #region Signed parameter values
                        // Property word layout used here: bit 13 marks a signed value, bits 11 to
                        // 12 hold the attribute code, and bits 0 to 2 hold the decimal places.
                        // Example: 0x2802 is signed, has attribute (0x2802 >> 11) & 3 = 1 and has
                        // 2 decimal places.
                        param.IsSignedParam = ((paramInfo.u16_paramProperty >> 13) & 0x01) == 1 ? true : false;

                        if (param.IsSignedParam)
                        {
                            // For a signed parameter the raw fields go through a short cast, so a
                            // 16-bit pattern such as 0xFFFF ends up as -1 rather than 65535.
                            param.ParamMaxValue = (short)paramInfo.i16_paramMax;
                            param.ParamMinValue = (short)paramInfo.i16_paramMin;
                            param.ParamValue = (short)paramInfo.i16_paramCurrent;
                            param.ParamDefValue = (short)paramInfo.i16_paramDef;

                        }
                        else
                        {
                            param.ParamMaxValue = paramInfo.i16_paramMax;
                            param.ParamMinValue = paramInfo.i16_paramMin;
                            param.ParamValue = paramInfo.i16_paramCurrent;
                            param.ParamDefValue = paramInfo.i16_paramDef;

                        }

                        param.ParamDecimalPlaces = (int)paramInfo.u16_paramProperty & 0x07;
                        param.ParamPropertyValue = (paramInfo.u16_paramProperty >> 11) & 0x03;
                        #endregion
                        // Success is only reported by a message box; the table is not rebuilt
                        // here.
                        MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsIvtReadSingleOk"));
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtParamFailed"));
                    }
                    #endregion
                }
                else
                {
                    #region Read U0 parmeter
                    // A U-group read updates only the current value and the attribute code;
                    // limits, default and decimal places keep their previous values.
                    ParamProperty.ParamInfo paramInfo = new ParamProperty.ParamInfo();
                    result = this.modbusComms.ReadUGroupParameter((ushort)param.ParamIndex, out paramInfo);
                    if (result == ModbusComms.CommStatus.NO_ERR)
                    {
                        param.ParamValue = paramInfo.i16_paramCurrent;

                        param.ParamPropertyValue = (paramInfo.u16_paramProperty >> 11) & 0x03;
                        MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsIvtReadSingleOk"));
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtParamFailed"));
                    }
                    #endregion
                }

                #endregion
            }
            else
            {
                // Reached when ReadDriveInfo does not return NO_ERR; nothing else is attempted.
                MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtInfoFailed"));
            }
        }

        /// <summary>
        /// Write Single parameter thought modbus communication.
        /// </summary>
        private void OnWriteSingleParamButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            ParamProperty param = (ParamProperty)button.Tag;

            #region Invert type detect
            Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
            ModbusComms.CommStatus result = this.modbusComms.ReadDriveInfo(1, out invInfo);

            #endregion

            #region Judge invert type
            if (result == ModbusComms.CommStatus.NO_ERR)
            {
                if (this.currentInverter.IvtInfo.u16_ivtFamily != invInfo.u16_ivtFamily)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsIvtTypeMismatch"));
                    return;
                }
                else if (this.currentInverter.IvtInfo.u16_ivtVersion != invInfo.u16_ivtVersion)
                {
                    MessageBoxResult mbRet = MessageBox.Show(Application.Current.MainWindow,
                                            (string)Application.Current.FindResource("commsIvtVersionMismatch"),
                                            (string)Application.Current.FindResource("warnMessageBoxTitle"),
                                            MessageBoxButton.YesNo);
                    if (mbRet == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                #region Check group
                // Unlike the read path, FE, FF and U groups are not written: isNormalGroup turns
                // false and the method ends without sending anything or showing a message. Other F
                // groups parse their name as hex, as the read handler does.
                uint groupIndex = 0;
                bool isNormalGroup = true;
                if (param.ParamGroupName.StartsWith("FE"))
                {
                    isNormalGroup = false;
                }
                else if (param.ParamGroupName.StartsWith("FF"))
                {
                    isNormalGroup = false;
                }
                else if (param.ParamGroupName.StartsWith("U"))
                {
                    isNormalGroup = false;
                }
                else if (param.ParamGroupName.StartsWith("F"))
                {
                    int tempGroupIndex;
                    if (Int32.TryParse(param.ParamGroupName, NumberStyles.HexNumber, null, out tempGroupIndex))
                    {
                        groupIndex = (uint)tempGroupIndex;
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                                (string)Application.Current.FindResource("commsWrongGroupName"));
                    }
                }
                #endregion

                #region write parameter
                if (isNormalGroup == true)
                {
                    ModbusComms.CommErrMsg commErrMsg = ModbusComms.CommErrMsg.NO_ERR;
                    // The write sends the first argument 1, the group index, the parameter index
                    // and the current value cast to ushort. When the status is ERR_MSG, the
                    // drive's rejection reason comes back in commErrMsg.
                    result = this.modbusComms.WriteParameter(1, groupIndex, 
                        (ushort)param.ParamIndex, (ushort)param.ParamValue, out commErrMsg);
                    if (result == ModbusComms.CommStatus.ERR_MSG)
                    {
                        #region Error message filted

                        // Maps the seven known rejection codes to localized texts, and the message
                        // format receives the parameter index name and that text. A code outside
                        // these seven leaves the string empty, and then no message appears.
                        string strErrmsg = "";
                        if (commErrMsg == ModbusComms.CommErrMsg.PASSWORD_ERR)
                        {
                            strErrmsg = (string)Application.Current.FindResource("commsIvtPasswordWrong");
                        }
                        else if (commErrMsg == ModbusComms.CommErrMsg.CMD_ERR)
                        {
                            strErrmsg = (string)Application.Current.FindResource("commsIvtCommandWrong");
                        }
                        else if (commErrMsg == ModbusComms.CommErrMsg.CRC_ERR)
                        {
                            strErrmsg = (string)Application.Current.FindResource("commsIvtCRCWrong");
                        }
                        else if (commErrMsg == ModbusComms.CommErrMsg.ADDR_ERR)
                        {
                            strErrmsg = (string)Application.Current.FindResource("commsIvtAddrWrong");
                        }
                        else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_ERR)
                        {
                            strErrmsg = (string)Application.Current.FindResource("commsIvtParamValueWrong");
                        }
                        else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_LOCK)
                        {
                            strErrmsg = (string)Application.Current.FindResource("commsIvtParamNoEdit");
                        }
                        else if (commErrMsg == ModbusComms.CommErrMsg.SYS_LOCK)
                        {
                            strErrmsg = (string)Application.Current.FindResource("commsIvtSystemLock");
                        }

                        if (strErrmsg != "")
                        {
                            MessageBox.Show(Application.Current.MainWindow,
                                            String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, strErrmsg));
                        }
                        #endregion
                    }
                    else if (result != ModbusComms.CommStatus.NO_ERR)
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                                            String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, (string)Application.Current.FindResource("commsIvtCommsLoss")));
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsIvtWriteSingleOk"));
                    }
                }
                #endregion
                #endregion
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtInfoFailed"));
            }
        }

        /// <summary>
        /// Checkbox event of single parameter.
        /// </summary>
        private void OnParamCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            ParamProperty param = (ParamProperty)check.Tag;
            // Stores the tick on the parameter object, which outlives table rebuilds, then
            // recomputes the select-all box for the current group.
            param.IsSelected = true;


            this.UpdateSelectAllCheckBox(this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex].ParamList);
        }

        /// <summary>
        /// Uncheck event of single parameter.
        /// </summary>
        private void OnParamCheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            ParamProperty param = (ParamProperty)check.Tag;
            param.IsSelected = false;

            this.UpdateSelectAllCheckBox(this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex].ParamList);
        }

        /// <summary>
        /// Check all event of specific inverter parameter group.
        /// </summary>
        private void OnSelectAllCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            // Applies the box's new state to every parameter of the current group, including rows
            // hidden by the display filter. The table is then rebuilt so each row's checkbox shows
            // the new state.
            CheckBox paramAllCheckBox = sender as CheckBox;
            bool check = paramAllCheckBox.IsChecked.Value;

            foreach (ParamProperty param in this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex].ParamList)
            {
                param.IsSelected = check;
            }
            this.CreateTableContents();
        }

        /// <summary>
        /// close event of modbus communcation.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs eventArguments)
        {
            // Releases the serial port when the window closes, including the close that
            // RelaunchApp performs before starting the new process.
            if (this.modbusComms.SerialPort != null && this.modbusComms.SerialPort.IsOpen)
            {
                this.modbusComms.SerialPort.Close();
            }
        }

        /// <summary>
        /// Open connection of serial communcation client is clicked.
        /// </summary>
        private void OnConnectButtonClicked(object sender, RoutedEventArgs e)
        {
            // The modal setup dialog is given this window's modbusComms instance, the same object
            // later reads and writes go through.
            ModbusSetup commForm = new ModbusSetup(this.modbusComms);
            commForm.Owner = Application.Current.MainWindow;

            commForm.ShowDialog();
            
        }

        /// <summary>
        /// Read parameter from inverter to PELLEREN PC Tool through serial port when the client is clicked.
        /// </summary>
        private void OnReadParamButtonClicked(object sender, RoutedEventArgs e)
        {
            #region Read drive info

            // Reads the whole parameter set into a new inverter built from the drive's reported
            // identity. Nothing is compared with the current inverter, which is replaced only if
            // every read succeeds.
            Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
            ModbusComms.CommStatus invResult = this.modbusComms.ReadDriveInfo(1, out invInfo);
            bool isErrOccur = false;
            #endregion

            #region Inverter information process
            if (invResult == ModbusComms.CommStatus.NO_ERR)
            {
                // The new inverter's constructor loads its library data. LibLoadResult false means
                // no matching library was found, which is reported as a type mismatch.
                Inverter newInverter = new Inverter(invInfo.u16_ivtFamily, invInfo.u16_ivtVersion, invInfo.u16_ivtParamGroupCount, Inverter.InvertSource.FROM_INVERTER);
                if (!newInverter.LibLoadResult)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsIvtTypeMismatch"));
                    return;
                }

                // Name and icon come from the library and everything else comes from the drive, so
                // the merged information is stored back on the inverter.
                invInfo.s_ivtIcon = newInverter.IvtInfo.s_ivtIcon;
                invInfo.s_ivtName = newInverter.IvtInfo.s_ivtName;
                newInverter.IvtInfo = invInfo;

                #region Progress bar settings
                // A non-modal progress window. The loop below runs on the calling thread and
                // checks CancelProgressBar before each parameter.
                ProgressBarWindow progressBarForm = new ProgressBarWindow((string)Application.Current.FindResource("progressBarWindowReadParam"));
                progressBarForm.Owner = Application.Current.MainWindow;
                progressBarForm.Show();
                //Progress bar settings end here.
                #endregion


                ParamProperty.ParamInfo paramInfo = new ParamProperty.ParamInfo();
                #region Parameter read
                // The total across all groups is the percentage base. Example: after 37 of 120
                // parameters the bar shows (int)(37 * 100.0 / 120) = 30.
                int totalCount = 0;
                foreach (ParamGroup iGroup in newInverter.InverterAllGroups)
                {
                    totalCount += iGroup.ParamList.Count;
                }

                int currentCount = 0;
                foreach (ParamGroup iGroup in newInverter.InverterAllGroups)
                {

                    #region Check group
                    // Same prefix order as the single read: FE and FF before F, and U switches to
                    // the U-group read. An F name that is not valid hex stops the whole read.
                    uint groupIndex = 0;
                    bool isNormalGroup = true;
                    if (iGroup.GroupName.StartsWith("FE"))
                    {
                        groupIndex = invInfo.u16_ivtFEGroupIndex;
                    }
                    else if (iGroup.GroupName.StartsWith("FF"))
                    {
                        groupIndex = invInfo.u16_ivtFFGroupIndex;
                    }
                    else if (iGroup.GroupName.StartsWith("U"))
                    {
                        groupIndex = invInfo.u16_ivtU0GroupIndex;
                        isNormalGroup = false;
                    }
                    else if (iGroup.GroupName.StartsWith("F"))
                    {
                        int tempGroupIndex;
                        if (Int32.TryParse(iGroup.GroupName, System.Globalization.NumberStyles.HexNumber, null, out tempGroupIndex))
                        {
                            groupIndex = (uint)tempGroupIndex;
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow,
                                (string)Application.Current.FindResource("commsWrongGroupName"));
                            isErrOccur = true;
                            break;
                        }

                    }
                    #endregion

                    foreach (ParamProperty param in iGroup.ParamList)
                    {
                        // The percentage is computed before the read, so it reflects the
                        // parameters already finished.
                        int percentage = (int)((currentCount * 100.00) / totalCount);
                        progressBarForm.UpdateProgressBarPercentage(percentage);
                        // A cancel closes the progress window, leaves the parameter loop and sets
                        // the error flag, so the partial read counts as failed.
                        if (progressBarForm.CancelProgressBar == true)
                        {
                            progressBarForm.Close();
                            isErrOccur = true;
                            break;
                        }
                        if (isNormalGroup == true)
                        {
                            #region read normal parameter
                            // The bulk read stores the raw limits and values without the short
                            // cast used by the single read, and sets IsSignedParam from bit 13.
                            invResult = this.modbusComms.ReadNormalParameter(groupIndex, (ushort)param.ParamIndex, out paramInfo);
                            if (invResult == ModbusComms.CommStatus.NO_ERR)
                            {
                                param.ParamMaxValue = paramInfo.i16_paramMax;
                                param.ParamMinValue = paramInfo.i16_paramMin;
                                param.ParamValue = paramInfo.i16_paramCurrent;
                                param.ParamDefValue = paramInfo.i16_paramDef;
                                param.ParamDecimalPlaces = (int)paramInfo.u16_paramProperty & 0x07;

                                param.ParamPropertyValue = (paramInfo.u16_paramProperty >> 11) & 0x03;
                                param.IsSignedParam = ((paramInfo.u16_paramProperty >> 13) & 0x01) == 1 ? true : false;
                            }
                            else
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsReadIvtParamFailed"));
                                isErrOccur = true;
                                break;
                            }
                            #endregion
                        }
                        else
                        {
                            #region read U group parameter
                            invResult = this.modbusComms.ReadUGroupParameter((ushort)param.ParamIndex, out paramInfo);
                            if (invResult == ModbusComms.CommStatus.NO_ERR)
                            {
                                param.ParamValue = paramInfo.i16_paramCurrent;
                                param.ParamPropertyValue = (paramInfo.u16_paramProperty >> 11) & 0x03;
                            }
                            else
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsReadIvtParamFailed"));
                                isErrOccur = true;
                                break;
                            }
                            #endregion
                        }
                        currentCount++;
                    }

                    // A break inside the parameter loop only leaves that loop; this check carries
                    // the stop out to the group loop.
                    if (isErrOccur == true)
                    {
                        break;
                    }
                }
                #endregion

                // Closes the progress window on every path that reaches this point, including
                // after a cancel that already closed it.
                if(progressBarForm != null)
                {
                    progressBarForm.Close();
                }

                // Only a complete read replaces the current inverter: the new one is appended to
                // AllInverters and made current, and the tree, header and table are rebuilt. After
                // a failure or cancel the partly read inverter is dropped.
                if (isErrOccur == false)
                {
                    #region Display the current inverter paramters in main display 
                    this.currentInverter = newInverter;
                    this.AllInverters.Add(this.currentInverter);
                    this.CreateInverterList();
                    this.CreateTableTitle();
                    this.CreateTableContents();
                    #endregion
                }
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtInfoFailed"));
            }

            #endregion
        }

        /// <summary>
        /// Read selected parameter from inverter to PELLEREN PC Tool through serial port when the client is clicked.
        /// </summary>
        private void OnReadSelectedParamButtonClicked(object sender, RoutedEventArgs e)
        {
            #region Read drive info

            Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
            ModbusComms.CommStatus invResult = this.modbusComms.ReadDriveInfo(1, out invInfo);
            #endregion

            #region Inverter information process
            if (invResult == ModbusComms.CommStatus.NO_ERR)
            {
                #region Check ivt type
                // Stricter than the other handlers: family, version and ID all have to match, and
                // there is no option to continue anyway.
                if ((this.currentInverter.IvtInfo.u16_ivtFamily != invInfo.u16_ivtFamily)
                    || (this.currentInverter.IvtInfo.u16_ivtVersion != invInfo.u16_ivtVersion)
                    || (this.currentInverter.IvtInfo.u16_ivtID != invInfo.u16_ivtID))
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("paramInvMismatchInfo"));
                    return;
                }
                #endregion

                #region Progress bar settings
                ProgressBarWindow progressBarForm = new ProgressBarWindow((string)Application.Current.FindResource("progressBarWindowReadParam"));
                progressBarForm.Owner = Application.Current.MainWindow;
                progressBarForm.Show();
                //Progress bar settings end here.
                #endregion


                ParamProperty.ParamInfo paramInfo = new ParamProperty.ParamInfo();
                #region Parameter read
                // The number of ticked parameters in the current group is the percentage base.
                int totalCount = 0;
                ParamGroup iGroup = this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex];
                foreach (ParamProperty param in iGroup.ParamList)
                {
                    if (param.IsSelected == true)
                    {
                        totalCount++;
                    }
                }

                bool isNormalGroup = true;
                int currentCount = 0;
                uint groupIndex = 0;
                #region group
                // U groups need no index, because ReadUGroupParameter takes only the parameter
                // index. An F name that is not valid hex ends the method before any parameter is
                // read.
                if (iGroup.GroupName.StartsWith("FE"))
                {
                    groupIndex = invInfo.u16_ivtFEGroupIndex;
                }
                else if (iGroup.GroupName.StartsWith("FF"))
                {
                    groupIndex = invInfo.u16_ivtFFGroupIndex;
                }
                else if (iGroup.GroupName.StartsWith("U"))
                {
                    isNormalGroup = false;
                }
                else if (iGroup.GroupName.StartsWith("F"))
                {
                    int tempGroupIndex;
                    if (!Int32.TryParse(iGroup.GroupName, System.Globalization.NumberStyles.HexNumber, null, out tempGroupIndex))
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                            (string)Application.Current.FindResource("commsWrongGroupName"));
                        return;
                    }
                    groupIndex = (uint)tempGroupIndex;
                }
                #endregion

                // Values are read into the current inverter's parameter objects in place. A
                // failure or cancel stops the loop but keeps what was read so far, and the table
                // is rebuilt either way.
                foreach (ParamProperty param in this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex].ParamList)
                {
                    if (param.IsSelected == true)
                    {
                        int percentage = (int)((currentCount * 100.00) / totalCount);
                        progressBarForm.UpdateProgressBarPercentage(percentage);
                        if (progressBarForm.CancelProgressBar == true)
                        {
                            progressBarForm.Close();
                            break;
                        }
                        if (isNormalGroup == true)
                        {
                            #region F group
                            invResult = this.modbusComms.ReadNormalParameter(groupIndex, (ushort)param.ParamIndex, out paramInfo);
                            if (invResult == ModbusComms.CommStatus.NO_ERR)
                            {
                                param.ParamMaxValue = paramInfo.i16_paramMax;
                                param.ParamMinValue = paramInfo.i16_paramMin;
                                param.ParamValue = paramInfo.i16_paramCurrent;
                                param.ParamDefValue = paramInfo.i16_paramDef;
                                param.ParamDecimalPlaces = (int)paramInfo.u16_paramProperty & 0x07;

                                param.ParamPropertyValue = (paramInfo.u16_paramProperty >> 11) & 0x03;
                                param.IsSignedParam = ((paramInfo.u16_paramProperty >> 13) & 0x01) == 1 ? true : false;
                            }
                            else
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsReadIvtParamFailed"));
                                break;
                            }
                            #endregion
                        }
                        else
                        {
                            #region U group
                            invResult = this.modbusComms.ReadUGroupParameter((ushort)param.ParamIndex, out paramInfo);
                            if (invResult == ModbusComms.CommStatus.NO_ERR)
                            {
                                param.ParamValue = paramInfo.i16_paramCurrent;
                                param.ParamPropertyValue = (paramInfo.u16_paramProperty >> 11) & 0x03;
                            }
                            else
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsReadIvtParamFailed"));
                                break;
                            }
                            #endregion
                        }
                        currentCount++;
                    }
                }
                #endregion

                if (progressBarForm != null)
                {
                    progressBarForm.Close();
                }
                this.CreateTableContents();
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtInfoFailed"));
            }

            #endregion
        }

        /// <summary>
        /// Write parameter from PELLEREN PC Tool to inverter through serial port when the client is clicked.
        /// </summary>
        private void OnWriteParamButtonClicked(object sender, RoutedEventArgs e)
        {
            #region Read drive info

            Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
            ModbusComms.CommStatus invResult = this.modbusComms.ReadDriveInfo(1, out invInfo);
            bool isErrOccur = false;
            #endregion

            #region Inverter information process

            if (invResult == ModbusComms.CommStatus.NO_ERR)
            {
                #region Invert type detect and judge

                // Same identity check as the single write: a family mismatch aborts and a version
                // mismatch asks the user.
                if (this.currentInverter.IvtInfo.u16_ivtFamily != invInfo.u16_ivtFamily)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsIvtTypeMismatch"));
                    return;
                }
                else if (this.currentInverter.IvtInfo.u16_ivtVersion != invInfo.u16_ivtVersion)
                {
                    MessageBoxResult mbRet = MessageBox.Show(Application.Current.MainWindow,
                                            (string)Application.Current.FindResource("commsIvtVersionMismatch"),
                                            (string)Application.Current.FindResource("warnMessageBoxTitle"),
                                            MessageBoxButton.YesNo);
                    if (mbRet == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                #endregion

                #region Progress bar settings
                // The progress window is opened only after the identity check has passed.
                ProgressBarWindow progressBarForm = new ProgressBarWindow((string)Application.Current.FindResource("progressBarWindowWriteParam"));
                progressBarForm.Owner = Application.Current.MainWindow;
                progressBarForm.Show();
                //Progress bar settings end here.
                #endregion


                #region Parameter write
                int totalCount = 0;
                // The percentage base counts every parameter of writable groups, including
                // read-only ones that the loop skips without advancing currentCount.
                foreach (ParamGroup iGroup in this.currentInverter.InverterAllGroups)
                {
                    if (iGroup.GroupReadonly == false)
                    {
                        totalCount += iGroup.ParamList.Count;
                    }
                }

                int currentCount = 0;

                // Goes through all groups, but only F groups other than FE and FF are written; FE,
                // FF and U groups are passed over without a message.
                foreach (ParamGroup iGroup in this.currentInverter.InverterAllGroups)
                {
                    uint groupIndex = 0;
                    bool isNormalGroup = true;
                    #region Group
                    if (iGroup.GroupName.StartsWith("FE"))
                    {
                        isNormalGroup = false;
                    }
                    else if (iGroup.GroupName.StartsWith("FF"))
                    {
                        isNormalGroup = false;
                    }
                    else if (iGroup.GroupName.StartsWith("U"))
                    {
                        isNormalGroup = false;
                    }
                    else if (iGroup.GroupName.StartsWith("F"))
                    {
                        int tempGroupIndex;
                        if (Int32.TryParse(iGroup.GroupName, System.Globalization.NumberStyles.HexNumber, null, out tempGroupIndex))
                        {
                            groupIndex = (uint)tempGroupIndex;
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow,
                                (string)Application.Current.FindResource("commsWrongGroupName"));
                            isErrOccur = true;
                            break;
                        }
                    }
                    #endregion

                    if (isNormalGroup == true)
                    {
                        #region F Group para
                        // Read-only parameters are skipped, and every other one is written with
                        // its current value. The first rejection, communication failure or cancel
                        // stops the whole write.
                        foreach (ParamProperty param in iGroup.ParamList)
                        {
                            if (param.IsReadOnly == true)
                            {
                                continue;
                            }
                            int percentage = (int)((currentCount * 100.00) / totalCount);
                            progressBarForm.UpdateProgressBarPercentage(percentage);
                            if (progressBarForm.CancelProgressBar == true)
                            {
                                progressBarForm.Close();
                                isErrOccur = true;
                                break;
                            }

                            ModbusComms.CommErrMsg commErrMsg = ModbusComms.CommErrMsg.NO_ERR;
                            invResult = this.modbusComms.WriteParameter(1, groupIndex, (ushort)param.ParamIndex, (ushort)param.ParamValue, out commErrMsg);
                            // An ERR_MSG whose code is none of the seven mapped ones shows no
                            // message and counts as written, so the loop goes on.
                            if (invResult == ModbusComms.CommStatus.ERR_MSG)
                            {
                                #region Error message filted
                                string strErrmsg = "";
                                if (commErrMsg == ModbusComms.CommErrMsg.PASSWORD_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtPasswordWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.CMD_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtCommandWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.CRC_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtCRCWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.ADDR_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtAddrWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtParamValueWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_LOCK)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtParamNoEdit");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.SYS_LOCK)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtSystemLock");
                                }

                                if (strErrmsg != "")
                                {
                                    MessageBox.Show(Application.Current.MainWindow,
                                                    String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, strErrmsg));
                                    isErrOccur = true;
                                    break;
                                }
                                #endregion
                            }
                            else if (invResult != ModbusComms.CommStatus.NO_ERR)
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                                    String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, (string)Application.Current.FindResource("commsIvtCommsLoss")));
                                isErrOccur = true;
                                break;
                            }
                            currentCount++;
                        }
                        #endregion
                    }

                    if (isErrOccur == true)
                    {
                        break;
                    }
                }
                #endregion

                // The table is not rebuilt afterwards, because writing does not change any
                // parameter object.
                if (progressBarForm != null)
                {
                    progressBarForm.Close();
                }
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtInfoFailed"));
            }
            #endregion
        }

        /// <summary>
        /// Write selected parameters from PELLEREN PC Tool to inverter' port when the client is clicked.
        /// </summary>
        private void OnWriteSelectedParamButtonClicked(object sender, RoutedEventArgs e)
        {
            #region Read drive info

            Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
            ModbusComms.CommStatus invResult = this.modbusComms.ReadDriveInfo(1, out invInfo);
            bool isErrOccur = false;
            #endregion

            #region Inverter information process

            if (invResult == ModbusComms.CommStatus.NO_ERR)
            {
                #region Check ivt type

                if (this.currentInverter.IvtInfo.u16_ivtFamily != invInfo.u16_ivtFamily)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsIvtTypeMismatch"));
                    return;
                }
                else if (this.currentInverter.IvtInfo.u16_ivtVersion != invInfo.u16_ivtVersion)
                {
                    MessageBoxResult mbRet = MessageBox.Show(Application.Current.MainWindow,
                                            (string)Application.Current.FindResource("commsIvtVersionMismatch"),
                                            (string)Application.Current.FindResource("warnMessageBoxTitle"),
                                            MessageBoxButton.YesNo);
                    if (mbRet == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                ParamGroup iGroup = this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex];
                // A read-only current group is refused before the progress window opens.
                if (iGroup.GroupReadonly == true)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("paramIGroupReadOnlyInfo"));
                    return;
                }
                #endregion 

                #region Progress bar settings
                ProgressBarWindow progressBarForm = new ProgressBarWindow((string)Application.Current.FindResource("progressBarWindowWriteParam"));
                progressBarForm.Owner = Application.Current.MainWindow;
                progressBarForm.Show();
                //Progress bar settings end here.
                #endregion


                #region Parameter write
                int totalCount = 0;
                // Counts ticked parameters, including read-only ones that the write loop skips.
                foreach (ParamProperty param in iGroup.ParamList)
                {
                    if (param.IsSelected == true)
                    {
                        totalCount++;
                    }
                }

                int currentCount = 0;
                uint groupIndex = 0;
                bool isNormalGroup = true;
                #region Group

                if (iGroup.GroupName.StartsWith("FE"))
                {
                    isNormalGroup = false;
                }
                else if (iGroup.GroupName.StartsWith("FF"))
                {
                    isNormalGroup = false;
                }
                else if (iGroup.GroupName.StartsWith("U"))
                {
                    isNormalGroup = false;
                }
                else if (iGroup.GroupName.StartsWith("F"))
                {
                    int tempGroupIndex;
                    if (Int32.TryParse(iGroup.GroupName, System.Globalization.NumberStyles.HexNumber, null, out tempGroupIndex))
                    {
                        groupIndex = (uint)tempGroupIndex;
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                            (string)Application.Current.FindResource("commsWrongGroupName"));
                        return;
                    }
                }
                #endregion

                // Writes the parameters of the current group that are both ticked and not
                // read-only. For FE, FF and U groups the loop runs but sends nothing.
                foreach (ParamProperty param in iGroup.ParamList)
                {
                    if (isNormalGroup == true)
                    {
                        if ((param.IsSelected == true) && (param.IsReadOnly == false))
                        {
                            int percentage = (int)((currentCount * 100.00) / totalCount);
                            progressBarForm.UpdateProgressBarPercentage(percentage);
                            if (progressBarForm.CancelProgressBar == true)
                            {
                                progressBarForm.Close();
                                isErrOccur = true;
                                break;
                            }

                            ModbusComms.CommErrMsg commErrMsg = ModbusComms.CommErrMsg.NO_ERR;
                            invResult = this.modbusComms.WriteParameter(1, groupIndex, (ushort)param.ParamIndex, (ushort)param.ParamValue, out commErrMsg);
                            if (invResult == ModbusComms.CommStatus.ERR_MSG)
                            {
                                #region Error message filted
                                string strErrmsg = "";
                                if (commErrMsg == ModbusComms.CommErrMsg.PASSWORD_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtPasswordWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.CMD_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtCommandWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.CRC_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtCRCWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.ADDR_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtAddrWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_ERR)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtParamValueWrong");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_LOCK)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtParamNoEdit");
                                }
                                else if (commErrMsg == ModbusComms.CommErrMsg.SYS_LOCK)
                                {
                                    strErrmsg = (string)Application.Current.FindResource("commsIvtSystemLock");
                                }

                                if (strErrmsg != "")
                                {
                                    MessageBox.Show(Application.Current.MainWindow,
                                                    String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, strErrmsg));
                                    isErrOccur = true;
                                    break;
                                }
                                #endregion
                            }
                            else if (invResult != ModbusComms.CommStatus.NO_ERR)
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                                    String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, (string)Application.Current.FindResource("commsIvtCommsLoss")));
                                isErrOccur = true;
                                break;
                            }
                            currentCount++;
                        }
                    }
                    if (isErrOccur == true)
                    {
                        break;
                    }
                }
                #endregion

                if (progressBarForm != null)
                {
                    progressBarForm.Close();
                }
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtInfoFailed"));
            }
            #endregion
        }

        /// <summary>
        /// Write specific group of parameters from PELLEREN PC Tool to inverter' port when the client is clicked.
        /// </summary>
        private void OnWriteGroupButtonClicked(object sender, RoutedEventArgs e)
        {
            #region Read drive info

            Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
            ModbusComms.CommStatus invResult = this.modbusComms.ReadDriveInfo(1, out invInfo);
            bool isErrOccur = false;
            #endregion

            #region Inverter information process

            if (invResult == ModbusComms.CommStatus.NO_ERR)
            {
                #region Check ivt
                if (this.currentInverter.IvtInfo.u16_ivtFamily != invInfo.u16_ivtFamily)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsIvtTypeMismatch"));
                    return;
                }
                else if (this.currentInverter.IvtInfo.u16_ivtVersion != invInfo.u16_ivtVersion)
                {
                    MessageBoxResult mbRet = MessageBox.Show(Application.Current.MainWindow,
                                            (string)Application.Current.FindResource("commsIvtVersionMismatch"),
                                            (string)Application.Current.FindResource("warnMessageBoxTitle"),
                                            MessageBoxButton.YesNo);
                    if (mbRet == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                #endregion

                #region Progress bar settings
                ProgressBarWindow progressBarForm = new ProgressBarWindow((string)Application.Current.FindResource("progressBarWindowWriteParam"));
                progressBarForm.Owner = Application.Current.MainWindow;
                progressBarForm.Show();
                //Progress bar settings end here.
                #endregion

                #region Parameter write

                ParamGroup iGroup = this.currentInverter.InverterAllGroups[this.currentInverter.InverterCurrentGroupIndex];
                // The percentage base is the whole group, read-only parameters included.
                int totalCount = iGroup.ParamList.Count;
                int currentCount = 0;
                uint groupIndex = 0;
                bool isNormalGroup = true;
                #region Group
                
                if (iGroup.GroupName.StartsWith("FE"))
                {
                    isNormalGroup = false;
                }
                else if (iGroup.GroupName.StartsWith("FF"))
                {
                    isNormalGroup = false;
                }
                else if (iGroup.GroupName.StartsWith("U"))
                {
                    isNormalGroup = false;
                }
                else if (iGroup.GroupName.StartsWith("F"))
                {
                    int tempGroupIndex;
                    if (Int32.TryParse(iGroup.GroupName, System.Globalization.NumberStyles.HexNumber, null, out tempGroupIndex))
                    {
                        groupIndex = (uint)tempGroupIndex;
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                            (string)Application.Current.FindResource("commsWrongGroupName"));
                        isErrOccur = true;
                    }

                }
                #endregion
                if (isNormalGroup == true)
                {
                    // Writes every non-read-only parameter of the current group. A cancel leaves
                    // the loop quietly, while a rejection or communication failure shows its
                    // message first.
                    foreach (ParamProperty param in iGroup.ParamList)
                    {
                        if (param.IsReadOnly == true)
                        {
                            continue;
                        }
                        int percentage = (int)((currentCount * 100.00) / totalCount);
                        progressBarForm.UpdateProgressBarPercentage(percentage);
                        if (progressBarForm.CancelProgressBar == true)
                        {
                            progressBarForm.Close();
                            break;
                        }

                        ModbusComms.CommErrMsg commErrMsg = ModbusComms.CommErrMsg.NO_ERR;
                        

                        invResult = this.modbusComms.WriteParameter(1, groupIndex, (ushort)param.ParamIndex, (ushort)param.ParamValue, out commErrMsg);
                        if (invResult == ModbusComms.CommStatus.ERR_MSG)
                        {
                            #region Error message filter

                            string strErrmsg = "";
                            if (commErrMsg == ModbusComms.CommErrMsg.PASSWORD_ERR)
                            {
                                strErrmsg = (string)Application.Current.FindResource("commsIvtPasswordWrong");
                            }
                            else if (commErrMsg == ModbusComms.CommErrMsg.CMD_ERR)
                            {
                                strErrmsg = (string)Application.Current.FindResource("commsIvtCommandWrong");
                            }
                            else if (commErrMsg == ModbusComms.CommErrMsg.CRC_ERR)
                            {
                                strErrmsg = (string)Application.Current.FindResource("commsIvtCRCWrong");
                            }
                            else if (commErrMsg == ModbusComms.CommErrMsg.ADDR_ERR)
                            {
                                strErrmsg = (string)Application.Current.FindResource("commsIvtAddrWrong");
                            }
                            else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_ERR)
                            {
                                strErrmsg = (string)Application.Current.FindResource("commsIvtParamValueWrong");
                            }
                            else if (commErrMsg == ModbusComms.CommErrMsg.PARAM_LOCK)
                            {
                                strErrmsg = (string)Application.Current.FindResource("commsIvtParamNoEdit");
                            }
                            else if (commErrMsg == ModbusComms.CommErrMsg.SYS_LOCK)
                            {
                                strErrmsg = (string)Application.Current.FindResource("commsIvtSystemLock");
                            }

                            if (strErrmsg != "")
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                                String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, strErrmsg));
                                isErrOccur = true;
                                break;
                            }
                            #endregion
                        }
                        else if (invResult != ModbusComms.CommStatus.NO_ERR)
                        {
                            MessageBox.Show(Application.Current.MainWindow,
                                                String.Format((string)Application.Current.FindResource("commsIvtWriteErrorMsg"), param.ParamIndexName, (string)Application.Current.FindResource("commsIvtCommsLoss")));
                            isErrOccur = true;
                            break;
                        }
                        currentCount++;
                    }
                }
                #endregion

                if (progressBarForm != null)
                {
                    progressBarForm.Close();
                }
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow,
                                        (string)Application.Current.FindResource("commsReadIvtInfoFailed"));
            }
            #endregion
        }

        /// <summary>
        /// Load XML file to read parameter when the client is clicked.
        /// </summary>
        private void OnLoadParamMenuClicked(object sender, RoutedEventArgs eventArguments)
        {
            // The file dialog starts with an empty name, so ShowDialog returning true with an
            // empty FileName is also treated as no choice.
            XmlUtils xmlOps = new XmlUtils();
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.FileName = "";   // default file name, not show

            ofd.DefaultExt = ".xml";
            // The filter string becomes " (.xml)|*.xml", so only XML files are offered.
            ofd.Filter = " (" + ofd.DefaultExt + ")|*" + ofd.DefaultExt;
            bool? result = ofd.ShowDialog();
            if ((result == true) && (ofd.FileName != ""))
            {
                try
                {
                    // The result is cast with as, so a null return and an object of another type
                    // both end in the failure message.
                    ParamStruct loadParamStruct = xmlOps.LoadXml(ofd.FileName, "ParamStruct.xsd", "Pelleren.Support.ParamStruct.xsd", typeof(ParamStruct)) as ParamStruct;
                    if (loadParamStruct == null)
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                                            (string)this.FindResource("paramLoadFailInfo"));
                        return;
                    }

                    // The inverter is rebuilt from the library using the family, version and code
                    // saved in the file. If no library matches, the method returns without a
                    // message.
                    Inverter loadInverter = new Inverter((uint)loadParamStruct.SaveParameterList.InverterFamily, (uint)loadParamStruct.SaveParameterList.InverterVersion,
                                                            (uint)loadParamStruct.SaveParameterList.InverterCode, Inverter.InvertSource.FROM_FILE);
                    if (loadInverter.LibLoadResult == false)
                    {
                        return;
                    }

                    // New information built from the saved identity plus the library's name. Other
                    // fields stay as a new InvertInfo has them.
                    Inverter.InvertInfo invInfo = new Inverter.InvertInfo();
                    invInfo.u16_ivtFamily = (uint)loadParamStruct.SaveParameterList.InverterFamily;
                    invInfo.u16_ivtID = (uint)loadParamStruct.SaveParameterList.InverterCode;
                    invInfo.u16_ivtVersion = (uint)loadParamStruct.SaveParameterList.InverterVersion;
                    invInfo.s_ivtName = loadInverter.IvtInfo.s_ivtName;

                    loadInverter.IvtInfo = invInfo;



                    foreach (ParamGroup group in loadInverter.InverterAllGroups)
                    {
                        // Only plain F group names are checked for hex form, and FE, FF and U
                        // groups go straight to the value copy. An F name that is not valid hex
                        // shows a message and ends the group loop, so later groups keep their
                        // library values.
                        if (group.GroupName.StartsWith("FE") ||
                            group.GroupName.StartsWith("FF") ||
                            group.GroupName.StartsWith("U"))
                        {
                        }
                        else if (group.GroupName.StartsWith("F"))
                        {
                            int tempGroupIndex;
                            if (!Int32.TryParse(group.GroupName, System.Globalization.NumberStyles.HexNumber, null, out tempGroupIndex))
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                    (string)Application.Current.FindResource("commsWrongGroupName"));
                                break;
                            }
                        }
                        // Each library parameter takes its values from the first saved item with
                        // the same parameter number and group name. Parameters with no saved item
                        // keep the library values. The saved items are scanned in full for every
                        // parameter.
                        foreach (ParamProperty param in group.ParamList)
                        {
                            foreach (ParamSaveProperty paramItem in loadParamStruct.SaveParameterList.Items)
                            {
                                if ((paramItem.paramNum == param.ParamIndex) && (paramItem.groupNum == group.GroupName))
                                {
                                    param.ParamMaxValue = paramItem.maxValue;
                                    param.ParamMinValue = paramItem.minValue;
                                    param.ParamValue = paramItem.currentValue;
                                    param.ParamDefValue = paramItem.defValue;
                                    param.ParamDecimalPlaces = paramItem.decimalPlace;
                                    param.IsSignedParam = paramItem.isSign;
                                    break;
                                }
                            }
                        }
                    }

                    // On success the loaded inverter is appended and made current, and the whole
                    // user interface is rebuilt.
                    this.currentInverter = loadInverter;
                    this.AllInverters.Add(this.currentInverter);

                    this.CreateInverterList();
                    this.CreateTableTitle();
                    this.CreateTableContents();

                }
                catch (Exception ex)
                {
                    // Any exception from reading, parsing or building is shown with its message
                    // instead of leaving the handler.
                    MessageBox.Show(Application.Current.MainWindow, (string)this.FindResource("paramLoadExceptionInfo") + "\r\n\r\n" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Save inverter parameter to XML file when the command is dispathced.
        /// </summary>
        private void OnSaveParamMenuClicked(object sender, RoutedEventArgs eventArguments)
        {
            SaveFileDialog sfd = new SaveFileDialog();

            // With ValidateNames off, the dialog does not check that the name is a valid file
            // name; SaveParam writes only the current inverter, and any exception it throws is
            // shown.
            sfd.ValidateNames = false;
            sfd.DefaultExt = ".xml";
            sfd.Filter = " (" + sfd.DefaultExt + ")|*" + sfd.DefaultExt;

            bool? result = sfd.ShowDialog();

            if ((result == true) && (sfd.FileName != ""))
            {
                try
                {
                    this.currentInverter.SaveParam(sfd.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, (string)this.FindResource("paramSaveFailInfo") + "\r\n\r\n" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Create a demo to show when the command is dispathced.
        /// </summary>
        private void OnAddDemoMenuClicked(object sender, RoutedEventArgs eventArguments)
        {
            List<string> all_ivtFamilyList = new List<string>();
            List<string> all_ivtVersionList = new List<string>();
            // Family and version lists come from the library files on disk, so the dialog offers
            // only what those files contain; ratings come from the fixed list.
            this.CheckLibraryVersions(out all_ivtFamilyList, out all_ivtVersionList);

            AddDemoWindow addDemoForm = new AddDemoWindow(all_ivtFamilyList, all_ivtVersionList, this.InverterRatingList);
            addDemoForm.Owner = Application.Current.MainWindow;
            addDemoForm.ShowDialog();

            bool? addDemoResult = addDemoForm.DialogResult;
            if (addDemoResult == true)
            {
                // The chosen family and rating labels are mapped back to codes by exact match, and
                // no match leaves the code at 0. Convert.ToUInt16 throws if the chosen version
                // text is not a whole number from 0 to 65535.
                string selectedFamily = addDemoForm.IvtType.ToString();
                ushort selectedVersion = Convert.ToUInt16(addDemoForm.IvtVersion);
                string selectedPowerRating = addDemoForm.IvtPowerRating.ToString();

                uint srcFamily = 0;

                foreach (KeyValuePair<string, uint> ivtFamily in this.InverterFamilyList)
                {
                    if (ivtFamily.Key == selectedFamily)
                    {
                        srcFamily = ivtFamily.Value;
                        break;
                    }
                }

                uint srcPowerRating = 0;
                foreach (KeyValuePair<string, uint> ivtPower in this.InverterRatingList)
                {
                    if (ivtPower.Key == selectedPowerRating)
                    {
                        srcPowerRating = ivtPower.Value;
                        break;
                    }

                }

                // The new default inverter becomes current and is appended, and the tree, header
                // and table are rebuilt.
                this.currentInverter = new Inverter(srcFamily, selectedVersion, srcPowerRating, Inverter.InvertSource.DEFAULT);
                this.AllInverters.Add(this.currentInverter);

                this.CreateInverterList();
                this.CreateTableTitle();
                this.CreateTableContents();
            }
        }
        /// <summary>
        /// Delete the demonstration of inverter when the menu item is clicked.
        /// </summary>
        private void OnDelInverterMenuClicked(object sender, RoutedEventArgs eventArguments)
        {
            // At least one inverter has to remain. Example: with A, B and C listed and B current,
            // B is removed and A becomes current.
            if (this.AllInverters.Count == 1)
            {
                MessageBox.Show(Application.Current.MainWindow,
                                    (string)this.FindResource("ivtListEmptyWarnMessage"));
                return;
            }

            this.AllInverters.Remove(this.currentInverter);
            this.currentInverter = this.AllInverters[0];
            this.CreateInverterList();
            this.CreateTableTitle();
            this.CreateTableContents();
        }

        /// <summary>
        /// Open the configuration of update menu item when the menu item is clicked.
        /// </summary>
        private void OnUpdateStartupMenuItemClicked(object sender, RoutedEventArgs eventArguments)
        {
            // Stores the menu tick at once; the constructor reads it on the next start.
            Properties.Settings.Default.libUpdate = this.updateStartupMenuItem.IsChecked == true ? true : false;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Update library when the menu item is clicked.
        /// </summary>
        private void OnUpdateMenuItemClicked(object sender, RoutedEventArgs eventArguments)
        {
            this.UpdateLibrary();
        }

        /// <summary>
        /// Select the automatic language when the menu item is clicked.
        /// </summary>
        private void OnAutoLanguageMenuItemClicked(object sender, RoutedEventArgs eventArguments)
        {
            // After the attempt the menu is ticked from languageSaved, which changes only when the
            // new language was accepted, so a declined prompt puts the tick back on the old entry.
            this.UpdateLanguage(0);
            this.UpdateLanguageMenu(this.languageSaved);
        }
        /// <summary>
        /// Update Chinese language when the menu item is clicked.
        /// </summary>
        private void OnZhLanguageMenuItemClicked(object sender, RoutedEventArgs eventArguments)
        {
            this.UpdateLanguage(1);
            this.UpdateLanguageMenu(this.languageSaved);
        }
        /// <summary>
        /// update English language when the menu item is clicked.
        /// </summary>
        private void OnEnLanguageMenuItemClicked(object sender, RoutedEventArgs eventArguments)
        {
            this.UpdateLanguage(2);
            this.UpdateLanguageMenu(this.languageSaved);
        }

        /// <summary>
        /// Update the application language.
        /// </summary>
        /// <param name="index">Language requirement by user.</param>

        private void UpdateLanguage(int index)
        {

            // cultureInfo is null only on the first call, from the constructor, and that call
            // applies the choice silently. Later calls need a different index and a Yes to the
            // prompt; they then save the choice and relaunch so the whole interface loads the new
            // texts.
            if (cultureInfo != null)
            {
                if ((languageSaved != index) &&
                    (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, (string)this.FindResource("changeLanguageWarnMessage"),
                                    "", MessageBoxButton.YesNo)))
                {
                    // Index 2 is en-GB and 1 is zh-CN. Any other value follows the system: zh-CN
                    // when the system language is "zh", otherwise en-GB.
                    if (index == 2)
                    {
                        cultureInfo = new CultureInfo("en-GB");

                    }
                    else if (index == 1)
                    {
                        cultureInfo = new CultureInfo("zh-CN");

                    }
                    else
                    {
                        if (systemLanguage == "zh")
                        {
                            cultureInfo = new CultureInfo("zh-CN");

                        }
                        else
                        {
                            cultureInfo = new CultureInfo("en-GB");

                        }
                    }
                    // Both the formatting culture and the UI culture are set;
                    // InitialiseTextsResources later reads CurrentCulture to pick its text file.
                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                    languageSaved = index;
                    // Saved before the relaunch so the new process starts in the chosen language.
                    Pelleren.Support.Properties.Settings.Default.LanguageSaved = languageSaved;
                    Pelleren.Support.Properties.Settings.Default.Save();

                    // Closes this window and starts a new process; nothing after this call affects
                    // the new instance.
                    this.RelaunchApp();
                }
            }
            else
            {
                if (index == 2)
                {
                    cultureInfo = new CultureInfo("en-GB");

                }
                else if (index == 1)
                {
                    cultureInfo = new CultureInfo("zh-CN");

                }
                else
                {
                    if (systemLanguage == "zh")
                    {
                        cultureInfo = new CultureInfo("zh-CN");

                    }
                    else
                    {
                        cultureInfo = new CultureInfo("en-GB");

                    }
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                // Written back to settings on every start, even when it is the value just read
                // from them.
                languageSaved = index;
                Pelleren.Support.Properties.Settings.Default.LanguageSaved = languageSaved;
                Pelleren.Support.Properties.Settings.Default.Save();

            }

        }

        /// <summary>
        /// Update language menu icon.
        /// </summary>
        /// <param name="index">Language requirement by user.</param>
        private void UpdateLanguageMenu(int index)
        {
            // Exactly one of the three entries ends up ticked; any index other than 1 or 2 ticks
            // the automatic entry.
            if (index == 2)
            {
                this.enLanguageMenuItem.IsChecked = true;
                this.zhLanguageMenuItem.IsChecked = false;
                this.autoLanguageMenuItem.IsChecked = false;
            }
            else if (index == 1)
            {
                this.enLanguageMenuItem.IsChecked = false;
                this.zhLanguageMenuItem.IsChecked = true;
                this.autoLanguageMenuItem.IsChecked = false;
            }
            else
            {
                this.enLanguageMenuItem.IsChecked = false;
                this.zhLanguageMenuItem.IsChecked = false;
                this.autoLanguageMenuItem.IsChecked = true;
            }
        }

        /// <summary>
        /// Open the application cases link when the menu item is clicked.
        /// </summary>
        private void OnAppCasesMenuItemClicked(object sender, RoutedEventArgs eventArguments)
        {
            try
            {
                // The resource string is handed to the shell to open, and any failure is ignored.
                Process.Start((string)this.FindResource("applicationCasesWeblink"));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Open the help menu item when the menu item is clicked.
        /// </summary>
        private void OnAppHelpMenuItemClicked(object sender, RoutedEventArgs eventArguments)
        {
            try
            {
                Process.Start((string)this.FindResource("appDownloadWeblink"));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Open the Comms setup window to choose serial port when the menu item is clicked.
        /// </summary>
        private void OnCommsSetupMenuClicked(object sender, RoutedEventArgs eventArguments)
        {
            // Same modal setup dialog and the same shared communication object as the connect
            // button.
            ModbusSetup commForm = new ModbusSetup(this.modbusComms);
            commForm.Owner = Application.Current.MainWindow;

            commForm.ShowDialog();

        }

        /// <summary>
        /// Update PELLEREN PC Tool when the menu item is clicked.
        /// </summary>
        private void OnAppUpdateMenuClicked(object sender, RoutedEventArgs eventArguments)
        {
            // The list address is built from the updateServerUrl setting by filling "{0}" with the
            // file name.
            string systemPath = Properties.Settings.Default.updateServerUrl + "/Resources/Application/{0}";
            string listFileName = "ApplicationList.conf";

            string url = string.Format(systemPath, listFileName);
            WebRequestHelper webreader = new WebRequestHelper(url);     // Download the code in version txt file

            if (webreader.responseFlag == true)
            {
                // The response is a comma-separated list. One trailing comma is trimmed, and only
                // the first entry is used as the server's version.
                string newversion = webreader.GetArr();
                if (newversion.EndsWith(","))
                {
                    newversion = newversion.Substring(0, newversion.Length - 1);
                }
                string[] separatingStrings = { "," };
                string[] newv = newversion.Split(separatingStrings, StringSplitOptions.None);

                char[] sArray = { '.' };
                // Versions are compared part by part as numbers. If the server's first part is
                // larger the download page opens; otherwise the second part decides, then the
                // third. Example: server "1.4.0" against current "1.3.9" opens the page at the
                // second part, and equal versions end with the no-update message.
                string[] newVersionParts = newv[0].Split(sArray);
                string[] currentVersionParts = ((string)this.FindResource("softwareVersionNumber")).Split(sArray);
                // Missing parts or non-numeric text throw inside the try and are reported as a
                // failed check with the exception text.
                try
                {
                    string appDownloadLink = (string)this.FindResource("appDownloadWeblink");

                    if (System.Convert.ToInt16(newVersionParts[0]) > System.Convert.ToInt16(currentVersionParts[0]))
                    {
                        Process.Start(appDownloadLink);
                    }
                    else
                    {
                        if (System.Convert.ToInt16(newVersionParts[1]) > System.Convert.ToInt16(currentVersionParts[1]))
                        {
                            Process.Start(appDownloadLink);
                        }
                        else
                        {
                            if (System.Convert.ToInt16(newVersionParts[2]) > System.Convert.ToInt16(currentVersionParts[2]))
                            {
                                Process.Start(appDownloadLink);
                            }
                            else
                            {
                                MessageBox.Show(Application.Current.MainWindow,
                                                    (string)this.FindResource("noUpdateMessage"));
                            }
                        }
                    }
                }
                catch (Exception er)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                        (string)this.FindResource("updateCheckFailMessage") + er.Message);
                }
            }
            else
            {
                // responseFlag false means the list could not be fetched.
                MessageBox.Show(Application.Current.MainWindow,
                                    (string)this.FindResource("serverLinkFailWarnMessage"));
            }


        }


        /// <summary>
        /// Open the about pelleren pc tool menu item when the menu item is clicked.
        /// </summary>
        private void OnAboutBoxClick(object sender, RoutedEventArgs eventArguments)
        {
            About aboutForm = new About();                  // Open the AboutForm
            aboutForm.Owner = Application.Current.MainWindow;
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Restart pelleren pc tool when the menu item is clicked.
        /// </summary>
        private void OnRestartMenuClicked(object sender, RoutedEventArgs eventArguments)
        {
            this.RelaunchApp();
        }

        /// <summary>
        /// Search parameters when the button is clicked.
        /// </summary>
        private void OnParamSearchButtonClicked(object sender, RoutedEventArgs eventArguments)
        {
            this.SearchParam();
        }

        /// <summary>
        /// Search parameters when the key down.
        /// </summary>
        private void OnParamSearchTextBoxKeyDown(object sender, KeyEventArgs eventArguments)
        {

            // Key.Enter and Key.Return are the same value in WPF, so both tests match the same
            // key.
            if ((eventArguments.Key == Key.Enter) || (Key.Return == eventArguments.Key))
            {
                this.SearchParam();
            }
        }

        /// <summary>
        /// Relaunch pelleren pc tool.
        /// </summary>
        private void RelaunchApp()
        {
            try
            {
                // Closing first runs OnClosing, which releases the serial port before the second
                // instance starts. A failure in either step is swallowed.
                this.Close();

                string applicationLocation = Assembly.GetExecutingAssembly().Location;
                Process.Start(applicationLocation);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Search parameters to show.
        /// </summary>
        private void SearchParam()
        {
            // Empty text switches back to showing all parameters, and any other text selects
            // search mode. Changing SelectedIndex raises OnDisplayModeSelectionChanged, which sets
            // the mode and rebuilds the table. The extra rebuild here applies a new search text
            // when the index was already 2, since no selection change fires then.
            if (this.searchTextBox.Text == null)
            {
                MessageBox.Show(Application.Current.MainWindow,
                                    (string)this.FindResource("paramSearchErrorMessage"));
                return;
            }
            if (this.searchTextBox.Text == "")
            {
                this.displayModeComboBox.SelectedIndex = 0;
            }
            else
            {
                this.displayModeComboBox.SelectedIndex = 2;
            }
            this.CreateTableContents();
        }

        /// <summary>
        /// Inverter selection changed event.
        /// </summary>
        /// <param name="eventArguments">RoutedEventArgs</param>
        private void OnInverterSelectChanged(object sender, RoutedEventArgs eventArguments)
        {
            // A mouse-up on any part of an inverter's tree makes that inverter current. The header
            // and table are rebuilt only when a different inverter was clicked, and the side tree
            // is left as it is.
            TreeView tv = sender as TreeView;
            Inverter selectedInverter = tv.Tag as Inverter;

            if (selectedInverter != this.currentInverter)
            {
                this.currentInverter = selectedInverter;
                this.CreateTableTitle();
                this.CreateTableContents();
            }
        }

        /// <summary>
        /// Inverter' paramter groups selected.
        /// </summary>
        /// <param name="eventArguments">evented user data</param>
        private void OnParamGroupTreeSelectChanged(object sender, RoutedEventArgs eventArguments)
        {
            // The header text is compared with the group full names of the inverter in the item's
            // Tag, and indexInner ends as the position of the match.
            TreeViewItem selectedGroupItem = sender as TreeViewItem;
            string groupName = (string)selectedGroupItem.Header;
            Inverter inverter = selectedGroupItem.Tag as Inverter;
            int indexInner = 0;
            List<ParamProperty> plist = null;

            foreach (ParamGroup group in inverter.InverterAllGroups)
            {
                if (group.GroupFullName == groupName)
                {
                    // The group-write and selected-write buttons follow the group's read-only
                    // flag.
                    if (group.GroupReadonly == true)
                    {
                        this.paramWriteGroupButton.IsEnabled = false;
                        this.paramWriteSelectedButton.IsEnabled = false;
                    }
                    else
                    {
                        this.paramWriteGroupButton.IsEnabled = true;
                        this.paramWriteSelectedButton.IsEnabled = true;
                    }
                    plist = group.ParamList;
                    break;
                }
                indexInner++;

            }
            // The group index, the select-all box and the table change only when a different group
            // was picked.
            if (indexInner != inverter.InverterCurrentGroupIndex)
            {
                inverter.InverterCurrentGroupIndex = indexInner;
                if (plist != null)
                {
                    this.UpdateSelectAllCheckBox(plist);
                }
                this.CreateTableTitle();
                this.CreateTableContents();
            }
        }

        /// <summary>
        /// Group selection changed.
        /// </summary>
        private void OnGroupListSelectionChanged(object sender, RoutedEventArgs eventArguments)
        {
            // SelectedIndex is -1 when the box has no selection, for example while its items are
            // being replaced, so that case is ignored.
            ComboBox paramListBox = sender as ComboBox;
            int selectedIndex = paramListBox.SelectedIndex;

            if (selectedIndex < 0)
            {
                return;
            }
            if (selectedIndex != this.currentInverter.InverterCurrentGroupIndex)
            {
                this.currentInverter.InverterCurrentGroupIndex = selectedIndex;
                this.CreateTableTitle();
                this.CreateTableContents();
            }
        }

        /// <summary>
        /// Select to display different modes parameters.
        /// </summary>
        /// <param name="eventArguments">User's dispatched parameters</param>
        private void OnDisplayModeSelectionChanged(object sender, RoutedEventArgs eventArguments)
        {
            // Indices match the order of the items added in UpdateDisplayMode, and the table is
            // rebuilt on every change.
            if (displayModeComboBox.SelectedIndex == 1)
            {
                this.paramDisplayMode = DisplayMode.ShowDiff;
            }
            else if (displayModeComboBox.SelectedIndex == 2)
            {
                this.paramDisplayMode = DisplayMode.ShowSearch;
            }
            else
            {
                this.paramDisplayMode = DisplayMode.ShowAll;
            }

            this.CreateTableContents();
        }

        /// <summary>
        /// Set the size of title specificly.
        /// </summary>
        private void OnTitleLabelSizeChanged(object sender, SizeChangedEventArgs eventArguments)
        {
            // The Tag holds the column index set in CreateTitleColumn. The body column takes the
            // header label's pixel width as a fixed width, so it follows the header instead of
            // sizing as a star column.
            Label titleLabel = sender as Label;
            int columnIndex = (int)titleLabel.Tag;
            double titleLabelWidth = titleLabel.ActualWidth;
            this.parameterGrid.ColumnDefinitions[columnIndex].Width = new GridLength(titleLabelWidth);
        }

        /// <summary>
        /// Update library 
        /// </summary>
        private void UpdateLibrary()
        {
            // Fetches LibraryList.conf from the server's library folder. The list is a
            // comma-separated set of file names, with one trailing comma trimmed.
            string systemPath = Properties.Settings.Default.updateServerUrl + "/Resources/Library/{0}";
            string listFileName = "LibraryList.conf";

            string url = string.Format(systemPath, listFileName);
            WebRequestHelper webreader = new WebRequestHelper(url);     // Download the code in version txt file

            if (webreader.responseFlag == true)
            {
                string newLibrary = webreader.GetArr();
                if (newLibrary.EndsWith(","))
                {
                    newLibrary = newLibrary.Substring(0, newLibrary.Length - 1);
                }
                string[] separatingStrings = { "," };
                string[] nlArray = newLibrary.Split(separatingStrings, StringSplitOptions.None);

                // The local library folder is relative to the current directory. Its .mdb list is
                // taken once, before any download, so files fetched in this run are not in it.
                DirectoryInfo libraryDirectory = new DirectoryInfo("Resources\\Library Resources\\");
                FileInfo[] libraryFileinfo = libraryDirectory.GetFiles("*.mdb");


                bool isLibraryExist = false;
                foreach (string nl in nlArray)
                {
                    // Entries with a directory part are skipped, so every download goes straight
                    // into the library folder under its bare name.
                    if (Path.GetFileName(nl) != nl)
                    {
                        continue;
                    }
                    // A name already present locally is not downloaded again.
                    foreach (FileInfo fo in libraryFileinfo)
                    {
                        if (nl == fo.Name)
                        {
                            isLibraryExist = true;
                            break;
                        }
                    }
                    if (isLibraryExist == false)
                    {
                        url = string.Format(systemPath, nl);
                        webreader = new WebRequestHelper(url);
                        if (webreader.responseFlag)
                        {
                            // After a successful download, older local files whose names match the
                            // new one except for the last six characters are deleted. Example:
                            // downloading "LibA13.mdb" removes "LibA12.mdb", since both read
                            // "LibA" once the last six characters are cut.
                            webreader.DownloadFile(url, libraryDirectory.FullName + nl);


                            #region Delete one old version library.

                            foreach (FileInfo info in libraryFileinfo)
                            {
                                if ((nl != info.Name) && 
                                    (info.Name.Substring(0, info.Name.Length - 6) == nl.Substring(0, nl.Length - 6)))
                                {
                                    File.Delete(info.FullName);
                                }
                            }
                            #endregion
                        }
                    }
                    // Reset for the next entry, because the flag is set only inside the inner
                    // loop.
                    isLibraryExist = false;

                }
            }
            else
            {
                // The helper's error text, if any, is appended to the localized message, and the
                // request is aborted before the message shows.
                string message = (string)Application.Current.FindResource("serverConnectionFail");
                if(webreader.webErrorMessage != "")
                {
                    message = message + "\r\n\r\n" + webreader.webErrorMessage;
                }
                webreader.AbortWeb();
                
                MessageBox.Show(Application.Current.MainWindow, message);
            }

        }

        /// <summary>
        /// Update select all checkbox for parameter list.
        /// </summary>
        private void UpdateSelectAllCheckBox(List<ParamProperty> paramList)
        {
            // The select-all box is ticked only when every parameter in the list is selected; an
            // empty list counts as all selected.
            bool isSelectAll = true;

            foreach (ParamProperty param in paramList)
            {
                if (param.IsSelected == false)
                {
                    isSelectAll = false;
                    break;
                }
            }

            if (isSelectAll)
            {
                this.paramAllCheckBox.IsChecked = true;
            }
            else
            {
                this.paramAllCheckBox.IsChecked = false;
            }
            return;
        }

       

        

        /// <summary>
        /// Implement the version of library.
        /// </summary>
        /// <param name="family">Inverter's name</param>
        /// <param name="versions">Inverter's version.</param>
        private void CheckLibraryVersions(out List<string> family, out List<string> versions)
        {
            // Both lists start empty and stay empty if the folder holds no readable library. Each
            // .mdb file contributes the IvtName and IvtVersion of the first row of its info table,
            // and each is added only when not already listed.
            versions = new List<string>();
            family = new List<string>();

            #region Read the library
            
            try
            {
                DirectoryInfo directory = new DirectoryInfo("Resources\\Library Resources\\");
                foreach (FileInfo afile in directory.GetFiles("*.mdb"))
                {
                    string mdbfileName = afile.FullName;
                    System.Data.DataTable dt = new System.Data.DataTable();
                    OleDbConnection oleConn = null;

                    try
                    {
                        // Each file is opened through the Jet OLE DB provider, and the whole info
                        // table is read with a reader.
                        oleConn = new OleDbConnection(@"Provider = Microsoft.Jet.OLEDB.4.0; Data Source="
                        + mdbfileName + ";Jet OLEDB:Database Password=Pelleren" + mdbfileName.Substring(mdbfileName.Length - 10, 3) + mdbfileName.Substring(mdbfileName.Length - 6, 2));
                        oleConn.Open();
                        OleDbCommand oleComm = oleConn.CreateCommand();
                        oleComm.CommandText = "select * from [" + IVTINFOLIBNAME + "]";
                        OleDbDataReader oleReader = oleComm.ExecuteReader();

                        // Columns are created from the reader's field names only when rows exist;
                        // each row is then copied value by value into the DataTable.
                        if (oleReader.HasRows)
                        {
                            for (int i = 0; i < oleReader.FieldCount; i++)
                            {
                                dt.Columns.Add(oleReader.GetName(i));
                            }
                            dt.Rows.Clear();
                        }

                        while (oleReader.Read())
                        {
                            DataRow row = dt.NewRow();

                            for (int j = 0; j < oleReader.FieldCount; j++)
                            {
                                row[j] = oleReader[j];
                            }

                            dt.Rows.Add(row);
                        }

                        oleComm.Dispose();
                        oleConn.Close();
                    }
                    catch
                    {
                        // A file that cannot be opened or queried is closed if needed and skipped,
                        // so one bad file does not stop the scan.
                        if (oleConn != null)
                        {
                            oleConn.Close();
                        }
                        continue;
                    }
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row is used. Both fields are cast straight to string, so
                        // a non-text value throws, and the outer handler then ends the scan with
                        // the load-failure message.
                        string ivtName = (string) dt.Rows[0]["IvtName"];
                        if (family.Count == 0)
                        {
                            family.Add(ivtName);
                        }
                        else if (family.Contains(ivtName) == false)
                        {
                            family.Add(ivtName);
                        }

                        string ivtVer = (string) dt.Rows[0]["IvtVersion"];
                        if(versions.Count == 0)
                        {
                            versions.Add(ivtVer);
                        }
                        else if(versions.Contains(ivtVer) == false)
                        {
                            versions.Add(ivtVer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-file handling, such as a missing library folder, are
                // reported with the exception text appended.
                string message = (string)Application.Current.FindResource("databaseLoadFail");
                MessageBox.Show(Application.Current.MainWindow,
                                    message + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Read texts resources from xaml file.
        /// </summary>
        private void InitialiseTextsResources()
        {
            // Picks the text dictionary from the thread culture set by UpdateLanguage:
            // "Texts.xaml" for culture names starting with "zh-", otherwise "Texts - En.xaml". The
            // file is merged into the application resources so FindResource can look up the
            // captions.
            directoryInfo = new DirectoryInfo("Resources\\Text Resources\\");
            ResourceDictionary resource = new ResourceDictionary();

            if (resource.Count == 0)  // Did not read the xaml file firstly.
            {
                if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("zh-"))
                {
                    foreach (FileInfo afile in directoryInfo.GetFiles("Texts.xaml"))
                    {
                        if (afile.Name == "Texts.xaml")
                        {
                            resource.Source = new Uri(afile.FullName, UriKind.Absolute);
                            Application.Current.Resources.MergedDictionaries.Remove(resource);
                            Application.Current.Resources.MergedDictionaries.Add(resource);

                        }
                    }
                }
                else
                {
                    foreach (FileInfo afile in directoryInfo.GetFiles("Texts - En.xaml"))
                    {
                        if (afile.Name == "Texts - En.xaml")
                        {
                            resource.Source = new Uri(afile.FullName, UriKind.Absolute);
                            Application.Current.Resources.MergedDictionaries.Remove(resource);
                            Application.Current.Resources.MergedDictionaries.Add(resource);

                        }
                    }
                }
            }
            else        // Not the first time open xaml file.
            {
                FileInfo afile = directoryInfo.GetFiles("Texts.xaml")[0];
                resource.Source = new Uri(afile.FullName, UriKind.Absolute);
                Application.Current.Resources.MergedDictionaries.Remove(resource);
                Application.Current.Resources.MergedDictionaries.Add(resource);
            }
        }

        #endregion

        private FileStream fileStream;
        /// <summary>
        /// Table filters: all parameters; only those differing from their default, with read-only
        /// ones always shown; or those whose short name contains the search text.
        /// </summary>
        public enum DisplayMode
        {
            ShowAll,
            ShowDiff,
            ShowSearch
        }

        /// <summary>
        /// Current filter, set by UpdateDisplayMode and OnDisplayModeSelectionChanged and read by
        /// CreateTableContents.
        /// </summary>
        private DisplayMode paramDisplayMode;
        /// <summary>
        /// Third constructor argument of the start-up default inverter.
        /// </summary>
        private const uint DEFIVTID = 9;
        /// <summary>
        /// Two-letter code of the system culture, taken in the constructor; only "zh" is tested
        /// against it.
        /// </summary>
        private string systemLanguage;
    }

}
