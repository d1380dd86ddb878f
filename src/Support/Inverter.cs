/*
 * Loads one drive model's parameter definitions from the .mdb library files under
 * Resources\Library Resources, arranges them into parameter groups, and can save the current
 * values to a compressed XML file. The constructor stores the model ID and calls LoadLibrary.
 * LoadLibrary picks a library by family code and version, fills ivtInfo and creates empty
 * ParamGroup slots. LoadParamProperty then fills those slots through AddParameterToGroup, and
 * LoadGroupName adds display names. Symbolic defaults and maxima in the parameter table are
 * resolved against the in-memory packages table, keyed by model ID, which also supplies the power
 * figure for InverterRatingInfo. Most load errors are shown in message boxes using texts from
 * application resources, and LibLoadResult tells the caller whether a library was loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Data.OleDb;
using System.Data;
using System.Collections;
using System.Windows;
using System.Linq;


namespace Pelleren.Support
{
    /// <summary>
    /// An instance cannot switch to another model or version, because LoadLibrary runs only from
    /// the constructor. A different family code or version needs a new Inverter.
    /// </summary>
    public class Inverter
    {
        private static string ERRLIBNAME = "ErrorList";
        /// <summary>
        /// These table names are placed inside square brackets in the SELECT text built by
        /// LoadLibrary, LoadParamProperty and LoadGroupName.
        /// </summary>
        private static string IVTINFOLIBNAME = "Info";
        private static string PARAMLIBNAME = "ParamList";
        private static string GROUPNAMELIBNAME = "GroupName";

        /// <summary>
        /// Path of the library file being examined. After LoadLibrary it holds the file that was
        /// loaded, or the last file scanned if none was chosen.
        /// </summary>
        private string DatabasePath;
        private DirectoryInfo libDirInfo;
        /// <summary>
        /// Row count of whichever table was read last. LoadParamProperty sets it and LoadGroupName
        /// overwrites it, so after a full load it holds the group-name row count.
        /// </summary>
        private int iTotalCount;
        private bool libLoadResult;
        private InvertInfo ivtInfo;
        private InvertSource ivtSource;
        private uint inverterCode;
        private uint ivtFirmwareVersion;
        /// <summary>
        /// Fixed-length array sized from the MaxGroup column. AddParameterToGroup fills its slots
        /// front to back, and it stays null until a library loads.
        /// </summary>
        private ParamGroup[] paramGroups;
        /// <summary>
        /// Only stored and returned through InverterCurrentGroupIndex. Nothing here checks it
        /// against the length of paramGroups.
        /// </summary>
        private int currentParamGroupIndex;
        private List<ParamProperty> ivtParams;
        /// <summary>
        /// Two-letter culture code captured when the instance is created and refreshed by
        /// ReloadLibrary.
        /// </summary>
        private string currentLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        /// <summary>
        /// Starts at 1 and is only stored and exposed through IvtAddress here.
        /// </summary>
        private int address = 1;

        /// <summary>
        /// Read here only by InverterRatingInfo, which uses it to choose the source label appended
        /// to the rating text.
        /// </summary>
        public enum InvertSource
        {
            DEFAULT,
            FROM_INVERTER,
            FROM_FILE,
        }

        /// <summary>
        /// One row of built-in values per model ID. Each F-named field is the value a parameter
        /// gets when its ParamDef or ParamMax column holds that field's name instead of a number.
        /// </summary>
        private class Package
        {
            /// <summary>
            /// Key matched against ivtInfo.u16_ivtID by FindParamDef and FindPower.
            /// </summary>
            public int IvtID;
            /// <summary>
            /// Power figure that FindPower returns and InverterRatingInfo prints followed by kW.
            /// </summary>
            public double IvtPower;
            /// <summary>
            /// The F-named fields are read only through FindParamDef, so a field is reachable only
            /// if one of its string branches names it.
            /// </summary>
            public int F004;
            public int F005;
            public int F013;
            public int F216;
            public int F311;
            public int F312;
            public int F319;
            public int F322;
            public int F323;
            public int F324;
            public int F800;
            public int F801;
            public int F802;
            public int F805;
            public int F811;
            public int F812;
            public int F813;
            public int F814;
            public int F815;
            public int F816;
            public int F817;
            public int F818;

            public Package() { }
        }

        /// <summary>
        /// Because this is a struct, IvtInfo hands out copies. Changing a field of the returned
        /// value has no effect unless the whole struct is assigned back through the setter.
        /// </summary>
        public struct InvertInfo
        {
            /// <summary>
            /// Set by LoadLibrary to the family code that was requested.
            /// </summary>
            public uint u16_ivtFamily;
            public string s_ivtName;
            public string s_ivtIcon;
            /// <summary>
            /// Model ID used for package lookups. The constructor sets it when positive; otherwise
            /// it stays 0 unless assigned through IvtInfo.
            /// </summary>
            public uint u16_ivtID;
            /// <summary>
            /// Set to the requested firmware version, even when the user accepts a library with a
            /// different version.
            /// </summary>
            public uint u16_ivtVersion;
            public uint u16_ivtRevision;
            /// <summary>
            /// Read from the MaxGroup column. It fixes how many ParamGroup slots exist, and so how
            /// many distinct groups AddParameterToGroup can place.
            /// </summary>
            public uint u16_ivtParamGroupCount;
            public uint u16_ivtFFGroupIndex;
            public uint u16_ivtU0GroupIndex;
            public uint u16_ivtFEGroupIndex;
            public uint u16_ivtDIAddr;
            public uint u16_ivtDOAddr;
        }

        public Inverter(uint ivtCode, uint ivtVersion, uint ivtID, InvertSource ivtSource)
        {
            inverterCode = ivtCode;
            ivtFirmwareVersion = ivtVersion;
            this.ivtSource = ivtSource;

            // The ID is stored before LoadLibrary runs because LoadParamProperty resolves symbolic
            // ParamDef and ParamMax entries with it. With ivtID 0 every such entry resolves to 0,
            // since no package has ID 0.
            if (ivtID > 0)
                ivtInfo.u16_ivtID = ivtID;

            // The whole scan runs during construction, including any modal message boxes it shows.
            libLoadResult = LoadLibrary(ivtCode, ivtVersion);
        }

        /// <summary>
        /// True only when a library was loaded: either the exact version, or a fallback the user
        /// accepted.
        /// </summary>
        public bool LibLoadResult { get { return libLoadResult; } }

        public InvertInfo IvtInfo
        {
            get { return ivtInfo; }
            set { ivtInfo = value; }
        }

        public InvertSource IvtSource
        {
            get { return ivtSource; }
            set { ivtSource = value; }
        }

        /// <summary>
        /// Returns the model ID held in ivtInfo, not the family code passed to the constructor.
        /// </summary>
        public uint IvtCode
        {
            get { return ivtInfo.u16_ivtID; }
        }

        public uint IvtFamilyCode
        {
            get { return ivtInfo.u16_ivtFamily; }
        }

        /// <summary>
        /// Reports ivtInfo.u16_ivtVersion, which holds the requested version rather than the
        /// version stored in the loaded library.
        /// </summary>
        public uint IvtFirmwareVersion
        {
            get { return ivtInfo.u16_ivtVersion; }
        }

        public int IvtAddress
        {
            get { return address; }
            set { address = value; }
        }

        /// <summary>
        /// Only refreshes currentLang from the current culture. It does not reopen any database or
        /// rebuild the groups.
        /// </summary>
        public void ReloadLibrary()
        {
            currentLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Built-in per-model table used for symbolic parameter values and ratings. IDs 201–207,
        /// 107–118 and 8–20 each appear once, so every lookup group built by FindParamDef or
        /// FindPower holds exactly one value.
        /// </summary>
        private Package[] packages =
        {
            new Package() { IvtID = 201, IvtPower = 0.2, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 2, F801 = 220, F802 = 170, F805 = 1700, F811 = 15330, F812 = 10440, F813 = 4700, F814 = 3720, F815 = 90, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 202, IvtPower = 0.55, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 5, F801 = 220, F802 = 230, F805 = 1700, F811 = 4007, F812 = 2462, F813 = 1358, F814 = 1821, F815 = 202, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 203, IvtPower = 0.75, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 7, F801 = 220, F802 = 400, F805 = 1700, F811 = 2963, F812 = 1697, F813 = 1008, F814 = 1472, F815 = 255, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 204, IvtPower = 1.5, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 15, F801 = 220, F802 = 700, F805 = 1700, F811 = 1534, F812 = 1043, F813 = 628, F814 = 1308, F815 = 292, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 205, IvtPower = 2.2, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 22, F801 = 220, F802 = 960, F805 = 1700, F811 = 1025, F812 = 680, F813 = 340, F814 = 885, F815 = 450, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 206, IvtPower = 3.0, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 30, F801 = 220, F802 = 1300, F805 = 1700, F811 = 804, F812 = 565, F813 = 304, F814 = 741, F815 = 518, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 207, IvtPower = 4.0, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 40, F801 = 220, F802 = 1600, F805 = 1700, F811 = 735, F812 = 450, F813 = 268, F814 = 598, F815 = 637, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 107, IvtPower = 0.4, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 4, F801 = 220, F802 = 210,  F805 = 1700, F811 = 9134, F812 = 4281, F813 = 3799, F814 = 4077, F815 = 155, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 108, IvtPower = 0.75, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 7, F801 = 220, F802 = 380,  F805 = 1700, F811 = 4421, F812 = 2813, F813 = 2065, F814 = 3457, F815 = 187, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 109, IvtPower = 1.1, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 11, F801 = 220, F802 = 510,  F805 = 1700, F811 = 2706, F812 = 1543, F813 = 1011, F814 = 2450, F815 = 267, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 110, IvtPower = 2.2, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 22, F801 = 220, F802 = 900,  F805 = 1700, F811 = 1204, F812 = 908,  F813 = 528,  F814 = 1586, F815 = 424, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 111, IvtPower = 3.0, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 30, F801 = 220, F802 = 1100, F805 = 1700, F811 = 1096, F812 = 808,  F813 = 501,  F814 = 1416, F815 = 518, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 112, IvtPower = 3.7, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 37, F801 = 220, F802 = 1300, F805 = 1700, F811 = 804,  F812 = 708,  F813 = 475,  F814 = 1206, F815 = 518, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 113, IvtPower = 5.5, F004 = 200, F005 = 200, F013 = 60, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 55, F801 = 220, F802 = 2500, F805 = 1700, F811 = 410,  F812 = 220,  F813 = 260,  F814 = 776,  F815 = 890, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 114, IvtPower = 7.5, F004 = 200, F005 = 200, F013 = 40, F216 = 3600, F311 = 200, F312 = 200, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 75, F801 = 220, F802 = 3200, F805 = 1700, F811 = 273,  F812 = 200,  F813 = 220,  F814 = 578,  F815 = 1160, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 115, IvtPower = 11.0, F004 = 220, F005 = 220, F013 = 40, F216 = 3600, F311 = 220, F312 = 220, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 110, F801 = 220, F802 = 4500, F805 = 1700, F811 = 152,  F812 = 138,  F813 = 115,  F814 = 342,  F815 = 1965, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 116, IvtPower = 15.0, F004 = 300, F005 = 300, F013 = 40, F216 = 3600, F311 = 300, F312 = 300, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 150, F801 = 220, F802 = 6000, F805 = 1700, F811 = 110,  F812 = 98,   F813 = 100,  F814 = 322,  F815 = 2070, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 117, IvtPower = 18.5, F004 = 370, F005 = 370, F013 = 40, F216 = 3600, F311 = 370, F312 = 370, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 185, F801 = 220, F802 = 7500, F805 = 1700, F811 = 69, F812 = 74, F813 = 60, F814 = 308, F815 = 2190, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 118, IvtPower = 22.0, F004 = 440, F005 = 440, F013 = 40, F216 = 3600, F311 = 440, F312 = 440, F319 = 3600, F322 = 2000, F323 = 1000, F324 = 100, F800 = 220, F801 = 220, F802 = 9000, F805 = 1700, F811 = 61, F812 = 66, F813 = 52, F814 = 223, F815 = 3020, F816 = 1, F817 = 1, F818 = 1 },

            new Package() { IvtID = 8, IvtPower = 0.75, F004 = 200, F005 = 200, F013 = 60, F216 = 7000, F311 = 200, F312 = 200, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 7, F801 = 380, F802 = 210, F805 = 3000, F811 = 9134, F812 = 4281, F813 = 3799, F814 = 4077, F815 = 155, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 9, IvtPower = 1.5, F004 = 200, F005 = 200, F013 = 60, F216 = 7000, F311 = 200, F312 = 200, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 15, F801 = 380, F802 = 380, F805 = 3000, F811 = 4421, F812 = 2813, F813 = 2065, F814 = 3457, F815 = 187, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 10, IvtPower = 2.2, F004 = 200, F005 = 200, F013 = 60, F216 = 7000, F311 = 200, F312 = 200, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 22, F801 = 380, F802 = 510, F805 = 3000, F811 = 2706, F812 = 1543, F813 = 1011, F814 = 2450, F815 = 267, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 11, IvtPower = 3.0, F004 = 200, F005 = 200, F013 = 60, F216 = 7000, F311 = 200, F312 = 200, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 30, F801 = 380, F802 = 700, F805 = 3000, F811 = 1637, F812 = 1235, F813 = 718, F814 = 2157, F815 = 424, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 12, IvtPower = 3.7, F004 = 200, F005 = 200, F013 = 60, F216 = 7000, F311 = 200, F312 = 200, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 37, F801 = 380, F802 = 900, F805 = 3000, F811 = 1204, F812 = 908, F813 = 528, F814 = 1586, F815 = 424, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 13, IvtPower = 5.5, F004 = 200, F005 = 200, F013 = 60, F216 = 7000, F311 = 200, F312 = 200, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 55, F801 = 380, F802 = 1300, F805 = 3000, F811 = 804,  F812 = 708,  F813 = 475,  F814 = 1206, F815 = 518, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 14, IvtPower = 7.5, F004 = 200, F005 = 200, F013 = 60, F216 = 7000, F311 = 200, F312 = 200, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 75, F801 = 380, F802 = 1700, F805 = 3000, F811 = 610,  F812 = 584,  F813 = 430,  F814 = 1069, F815 = 630, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 15, IvtPower = 11.0, F004 = 220, F005 = 220, F013 = 40, F216 = 7000, F311 = 220, F312 = 220, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 110, F801 = 380, F802 = 2500, F805 = 3000, F811 = 410,  F812 = 220, F813 = 260, F814 = 776,  F815 = 890, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 16, IvtPower = 15.0, F004 = 300, F005 = 300, F013 = 40, F216 = 7000, F311 = 300, F312 = 300, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 150, F801 = 380, F802 = 3200, F805 = 3000, F811 = 273,  F812 = 200, F813 = 220, F814 = 578,  F815 = 1160, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 17, IvtPower = 18.5, F004 = 370, F005 = 370, F013 = 40, F216 = 7000, F311 = 370, F312 = 370, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 185, F801 = 380, F802 = 3700, F805 = 3000, F811 = 200, F812 = 165, F813 = 150,  F814 = 537,  F815 = 1280, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 18, IvtPower = 22.0, F004 = 440, F005 = 440, F013 = 40, F216 = 7000, F311 = 440, F312 = 440, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 220, F801 = 380, F802 = 4500, F805 = 3000, F811 = 152, F812 = 138, F813 = 115, F814 = 342,  F815 = 1965, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 19, IvtPower = 30.0, F004 = 600, F005 = 600, F013 = 40, F216 = 7000, F311 = 600, F312 = 600, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 100, F800 = 300, F801 = 380, F802 = 6000, F805 = 3000, F811 = 110, F812 = 98,  F813 = 100, F814 = 322,  F815 = 2070, F816 = 1, F817 = 1, F818 = 1 },
            new Package() { IvtID = 20, IvtPower = 37.0, F004 = 740, F005 = 740, F013 = 40, F216 = 7000, F311 = 740, F312 = 740, F319 = 6800, F322 = 2000, F323 = 1000, F324 = 60,  F800 = 370, F801 = 380, F802 = 7500, F805 = 3000, F811 = 69, F812 = 74, F813 = 60, F814 = 308,  F815 = 2190, F816 = 1, F817 = 1, F818 = 1 },
        };

        /// <summary>
        /// Resolves a symbolic value name to the matching field of the package whose IvtID equals
        /// ivtID. The name selects a projection, ToLookup groups the projected values by ID, and
        /// the first value in the matching group is returned. Example: "F013" with ivtID 114
        /// returns 40, and with ivtID 14 returns 60.
        /// </summary>
        private int FindParamDef(string paramDef, uint ivtID)
        {
            IEnumerable<IGrouping<int, int>> lookup = null;
            // The comparisons are ordinal and case-sensitive, so "f013" or " F013" falls through
            // every branch and lookup stays null.
            if (paramDef == "F004")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F004);
            }
            else if (paramDef == "F005")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F005);
            }
            else if (paramDef == "F013")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F013);
            }
            else if (paramDef == "F216")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F216);
            }
            else if (paramDef == "F311")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F311);
            }
            else if (paramDef == "F312")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F312);
            }
            else if (paramDef == "F319")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F319);
            }
            else if (paramDef == "F322")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F322);
            }
            else if (paramDef == "F323")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F323);
            }
            else if (paramDef == "F324")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F324);
            }
            else if (paramDef == "F800")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F800);
            }
            else if (paramDef == "F801")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F801);
            }
            else if (paramDef == "F802")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F802);
            }
            else if (paramDef == "F805")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F805);
            }
            else if (paramDef == "F811")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F811);
            }
            else if (paramDef == "F812")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F812);
            }
            else if (paramDef == "F813")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F813);
            }
            else if (paramDef == "F814")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F814);
            }
            else if (paramDef == "F815")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F815);
            }
            else if (paramDef == "F816")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F816);
            }
            else if (paramDef == "F817")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F817);
            }
            else if (paramDef == "F818")
            {
                lookup = packages.ToLookup(p => p.IvtID, p => p.F818);
            }

            // Null only when the name matched no branch; an unknown name therefore skips straight
            // to returning 0.
            if (lookup != null)
            {
                foreach (var package in lookup)
                {
                    // Key is int and ivtID is uint. Both widen to long for this comparison, so no
                    // value wraps.
                    if (package.Key == ivtID)
                    {
                        foreach (var param in package)
                        {
                            return param;
                        }
                    }
                }
            }
            // Reached for an unknown name or an ID missing from packages, so the caller gets 0 as
            // the default or maximum in both cases.
            return 0;
        }

        /// <summary>
        /// Uses the same lookup pattern as FindParamDef but always projects IvtPower. Example: ID
        /// 12 and ID 112 both give 3.7, and an ID not in packages gives 0.
        /// </summary>
        private double FindPower(uint ivtID)
        {
            IEnumerable<IGrouping<int, double>> lookup = packages.ToLookup(p => p.IvtID, p => p.IvtPower);

            if (lookup != null)
            {
                foreach (var package in lookup)
                {
                    if (package.Key == ivtID)
                    {
                        foreach (var param in package)
                        {
                            return param;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Scans every .mdb file in the library folder, reads its Info table, and considers only
        /// files whose IvtID equals ivtCode. An exact IvtVersion match is loaded at once and ends
        /// the scan. Otherwise the highest version seen for that code is kept in iv, dtMatch and
        /// matchPath and offered to the user as a fallback. Returns true only when one of these
        /// paths loaded parameters.
        /// </summary>
        private bool LoadLibrary(uint ivtCode, uint ivtVersion)
        {
            // Highest library version seen for ivtCode so far. Because it starts at 0, a library
            // whose version is 0 never becomes the fallback. If iv is still 0 after the scan, no
            // file had the right code.
            uint iv = 0;
            DataTable dtMatch = new DataTable();
            string matchPath = "";
            bool reload = false;
            try
            {
                // This relative path resolves against the process's current directory. If the
                // folder is missing, GetFiles throws and control goes to the outer catch.
                libDirInfo = new DirectoryInfo(@"Resources\Library Resources\");
                // GetFiles gives no guaranteed order. When two files hold the same code and
                // version, the file met first wins, both for the exact match and, because the
                // version test is strictly greater, for the fallback.
                foreach (FileInfo fi in libDirInfo.GetFiles("*.mdb"))
                {
                    DatabasePath = fi.FullName;
                    DataTable dtInfo = new DataTable();
                    OleDbConnection Conn = null;
                    try
                    {
                        // Each candidate file gets its own connection. If the Jet 4.0 provider
                        // cannot open any file, every file is skipped by the catch below and the
                        // scan ends with the databaseNoMatch message.
                        Conn = new OleDbConnection("Provider = Microsoft.Jet.OLEDB.4.0; " 
                            + "Data Source=" + DatabasePath
                            + ";Jet OLEDB:Database Password=Pelleren" + DatabasePath.Substring(DatabasePath.Length - 10, 3) + DatabasePath.Substring(DatabasePath.Length - 6, 2));
                        Conn.Open();
                        OleDbCommand cmd = Conn.CreateCommand();
                        cmd.CommandText = "select * from [" + IVTINFOLIBNAME + "]";
                        OleDbDataReader dr = cmd.ExecuteReader();
                        // A table with no rows also leaves dtInfo without columns. The Rows.Count
                        // check below catches that before any column is read.
                        if (dr.HasRows)
                        {
                            // Columns added by name only are string-typed, which is why every
                            // field is later read with a (string) cast. A null field is stored as
                            // DBNull, and that cast then throws.
                            for (int i = 0; i < dr.FieldCount; i++) dtInfo.Columns.Add(dr.GetName(i));
                            dtInfo.Rows.Clear();
                            while (dr.Read())
                            {
                                DataRow drAdd = dtInfo.NewRow();
                                for (int i = 0; i < dr.FieldCount; i++)
                                {
                                    drAdd[i] = dr[i];
                                }
                                dtInfo.Rows.Add(drAdd);
                            }
                        }
                        cmd.Dispose();
                        Conn.Close();
                    }
                    catch
                    {
                        // A file that cannot be opened or has no Info table is closed and skipped.
                        // The scan then moves on to the next .mdb file.
                        if (Conn != null) Conn.Close();
                        continue;
                    }
                    // An Info table with no rows shows a message, and the scan continues with the
                    // next file.
                    if (dtInfo.Rows.Count == 0)
                        MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("databaseNoData"));
                    else
                    {
                        string ivtID, ivtVersion2;
                        // Only the first Info row is used. IvtID and IvtVersion are parsed as
                        // UInt16 outside the per-file try, so a non-numeric or out-of-range value,
                        // or a missing column, aborts the whole scan through the outer catch.
                        ivtID = (string)dtInfo.Rows[0]["IvtID"];
                        ivtVersion2 = (string)dtInfo.Rows[0]["IvtVersion"];

                        if (ivtCode == Convert.ToUInt16(ivtID))
                        {
                            // Example: asking for version 4 of a code whose files hold only
                            // versions 3 and 7 leaves iv at 7, so the version-7 file is the
                            // fallback offered.
                            if (Convert.ToUInt16(ivtVersion2) > iv)
                            {
                                iv = Convert.ToUInt16(ivtVersion2);
                                dtMatch = dtInfo;
                                matchPath = DatabasePath;
                            }
                            if (ivtVersion == Convert.ToUInt16(ivtVersion2))
                            {
                                ivtInfo.u16_ivtFamily = ivtCode;
                                ivtInfo.u16_ivtVersion = ivtVersion;
                                ivtInfo.s_ivtName = (string)dtInfo.Rows[0]["IvtName"];
                                ivtInfo.s_ivtIcon = (string)dtInfo.Rows[0]["IvtIcon"];
                                ivtInfo.u16_ivtRevision = Convert.ToUInt16((string)dtInfo.Rows[0]["IvtRevision"]);
                                ivtInfo.u16_ivtParamGroupCount = Convert.ToUInt16((string)dtInfo.Rows[0]["MaxGroup"]);

                                // Group slots start with empty names. AddParameterToGroup names
                                // each slot when a new ParamGroupID first appears, so slots end up
                                // in the order groups first occur in the ParamList table.
                                paramGroups = new ParamGroup[ivtInfo.u16_ivtParamGroupCount];
                                for (int i = 0; i < paramGroups.Length; i++)
                                {
                                    paramGroups[i] = new ParamGroup(this, "");
                                }

                                // LoadParamProperty catches its own errors, so reload becomes true
                                // even if reading the parameters stopped part-way.
                                LoadParamProperty(DatabasePath);
                                reload = true;
                                // Ends the file scan; any later files are not opened.
                                break;
                            }
                        }

                    }
                }
                if (!reload)
                {
                    // No file had the requested code at all, so there is nothing to offer.
                    if (iv == 0)
                    {
                        MessageBox.Show(Application.Current.MainWindow,
                        (string)Application.Current.FindResource("databaseNoMatch"));
                    }
                    else if (MessageBox.Show(Application.Current.MainWindow,
                        (string)Application.Current.FindResource("databaseNoVersionMatch"),
                        "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // dtMatch was stored under the same code check and with the version that
                        // set iv, so this test holds for it. It confirms the remembered table
                        // before its fields are copied.
                        string ivtID, ivtVersion2;
                        ivtID = (string)dtMatch.Rows[0]["IvtID"];
                        ivtVersion2 = (string)dtMatch.Rows[0]["IvtVersion"];
                        if ((ivtCode == Convert.ToUInt16(ivtID)) && (iv == Convert.ToUInt16(ivtVersion2)))
                        {
                            // DatabasePath is set back to the remembered file because the scan
                            // loop left it pointing at the last file it examined.
                            DatabasePath = matchPath;
                            ivtInfo.u16_ivtFamily = ivtCode;
                            ivtInfo.u16_ivtVersion = ivtVersion;
                            ivtInfo.s_ivtName = (string)dtMatch.Rows[0]["IvtName"];
                            ivtInfo.s_ivtIcon = (string)dtMatch.Rows[0]["IvtIcon"];
                            ivtInfo.u16_ivtRevision = Convert.ToUInt16((string)dtMatch.Rows[0]["IvtRevision"]);
                            ivtInfo.u16_ivtParamGroupCount = Convert.ToUInt16((string)dtMatch.Rows[0]["MaxGroup"]);

                            paramGroups = new ParamGroup[ivtInfo.u16_ivtParamGroupCount];
                            for (int i = 0; i < paramGroups.Length; i++)
                            {
                                paramGroups[i] = new ParamGroup(this, "");
                            }

                            LoadParamProperty(DatabasePath);
                            reload = true;
                        }
                    }

                }
                // Display names can be applied only after the groups exist. They are read from the
                // same file that supplied the parameters.
                if(reload) LoadGroupName(DatabasePath);
            }
            catch (Exception e)
            {
                string s1;
                s1 = (string)Application.Current.FindResource("databaseLoadFail");
                MessageBox.Show(Application.Current.MainWindow, s1 + e.Message);
            }
            return reload;
        }

        /// <summary>
        /// Reads the ParamList table, turns each row into a ParamProperty, and passes it to
        /// AddParameterToGroup under its ParamGroupID. Numeric columns are text parsed with
        /// Convert, while ParamDef and ParamMax may instead hold a package field name for
        /// FindParamDef. Everything sits in one try, so a bad row stops processing there and rows
        /// already added stay in their groups.
        /// </summary>
        private void LoadParamProperty(string databasePath)
        {
            try
            {
                OleDbConnection Conn = new OleDbConnection("Provider = Microsoft.Jet.OLEDB.4.0; " 
                    + "Data Source=" + databasePath 
                    + ";Jet OLEDB:Database Password=Pelleren" + databasePath.Substring(databasePath.Length - 10, 3) + databasePath.Substring(databasePath.Length - 6, 2));
                Conn.Open();
                OleDbCommand cmd = Conn.CreateCommand();
                cmd.CommandText = "select * from [" + PARAMLIBNAME + "]";
                OleDbDataReader dr = cmd.ExecuteReader();
                DataTable dtLog = new DataTable();
                if (dr.HasRows)
                {
                    for (int i = 0; i < dr.FieldCount; i++) dtLog.Columns.Add(dr.GetName(i));
                    dtLog.Rows.Clear();
                    while (dr.Read())
                    {
                        DataRow drAdd = dtLog.NewRow();
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            drAdd[i] = dr[i];
                        }
                        dtLog.Rows.Add(drAdd);
                    }
                }
                cmd.Dispose();
                Conn.Close();

                // An empty ParamList shows a message and leaves every group slot unnamed and
                // empty.
                if (dtLog.Rows.Count == 0)
                    MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("databaseNoData"));
                else
                {
                    iTotalCount = dtLog.Rows.Count;
                    for (int i = 0; i < iTotalCount; ++i)
                    {
                        ParamProperty newParam = new ParamProperty();
                        string groupname;

                        groupname = (string)dtLog.Rows[i]["ParamGroupID"];
                        newParam.ParamGroupName = groupname;
                        newParam.ParamIndex = Convert.ToInt16((string)dtLog.Rows[i]["ParamIndex"]);
                        newParam.ParamNameShortZh = (string)dtLog.Rows[i]["ParamNameShort"];
                        newParam.ParamNameShortEn = (string)dtLog.Rows[i]["ParamNameShortEn"];
                        newParam.ParamDescriptionLongZh = (string)dtLog.Rows[i]["ParamNameLong"];
                        newParam.ParamDescriptionLongEn = (string)dtLog.Rows[i]["ParamNameLongEn"];

                        string s1;
                        try
                        {
                            // ParamUnit is treated as optional. An empty cell holds DBNull, the
                            // cast throws, and the unit becomes empty text.
                            s1 = (string)dtLog.Rows[i]["ParamUnit"];
                        }
                        catch
                        {
                            s1 = "";
                        }
                        // A unit of "-" is also stored as empty text.
                        newParam.ParamUnit = s1 == "-" ? "" : s1;
               
                        // ParamDP is parsed as UInt16, so a negative or non-numeric entry throws
                        // and ends the load at this row.
                        newParam.ParamDecimalPlaces = Convert.ToUInt16((string)dtLog.Rows[i]["ParamDP"]);
                        // Any nonzero ParamSign marks the parameter as signed; 0 marks it
                        // unsigned.
                        newParam.IsSignedParam = (Convert.ToInt16((string)dtLog.Rows[i]["ParamSign"]) == 0 ? false : true);
                        newParam.ParamMinValue = Convert.ToInt32((string)dtLog.Rows[i]["ParamMin"]);

                        string defParamDef = (string)dtLog.Rows[i]["ParamDef"];
                        string maxParamDef = (string)dtLog.Rows[i]["ParamMax"];
                        int defparam;
                        int maxparam;

                        // A numeric string is used as-is, and any text that Convert.ToInt32
                        // rejects is treated as a package field name. Example: "F801" gives 380
                        // for model ID 12 and 220 for ID 112; an unlisted name gives 0.
                        try
                        {
                            defparam = Convert.ToInt32(defParamDef);
                        }
                        catch
                        {
                            defparam = FindParamDef(defParamDef, ivtInfo.u16_ivtID);
                        }

                        try
                        {
                            maxparam = Convert.ToInt32(maxParamDef);
                        }
                        catch
                        {
                            maxparam = FindParamDef(maxParamDef, ivtInfo.u16_ivtID);
                        }

                        // The current value starts at the default. Nothing here checks that the
                        // default lies between ParamMin and the resolved maximum.
                        newParam.ParamMaxValue = maxparam;
                        newParam.ParamDefValue = defparam;
                        newParam.ParamValue = defparam;
                        newParam.ParamPropertyValue = Convert.ToUInt16((string)dtLog.Rows[i]["ParamProperty"]);
                        newParam.ParamSpecialFormat = (string)dtLog.Rows[i]["ParamSpecial"];
                        newParam.ParamUpdateMessage = (string)dtLog.Rows[i]["ParamUpdate"];

                        // Which slot the parameter lands in depends on the order of rows in
                        // ParamList.
                        AddParameterToGroup(newParam, groupname);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("databaseLoadFail") + e.Message);
            }
        }

        /// <summary>
        /// Reads the GroupName table. For each row whose GroupIndex equals a loaded group's name,
        /// it builds GroupFullNameZh and GroupFullNameEn from the group name, a dash, and the
        /// GroupName or GroupName_EN text. Example: group "F0" with row text "Basic" becomes "F0 -
        /// Basic". Rows with no matching group are ignored, and groups without a row keep their
        /// original full names.
        /// </summary>
        private void LoadGroupName(string databasePath)
        {
            try
            {
                OleDbConnection Conn = new OleDbConnection("Provider = Microsoft.Jet.OLEDB.4.0; "
                    + "Data Source=" + databasePath
                    + ";Jet OLEDB:Database Password=Pelleren" + databasePath.Substring(databasePath.Length - 10, 3) + databasePath.Substring(databasePath.Length - 6, 2));
                Conn.Open();
                OleDbCommand cmd = Conn.CreateCommand();
                cmd.CommandText = "select * from [" + GROUPNAMELIBNAME + "]";
                OleDbDataReader dr = cmd.ExecuteReader();
                DataTable dtLog = new DataTable();
                if (dr.HasRows)
                {
                    for (int i = 0; i < dr.FieldCount; i++) dtLog.Columns.Add(dr.GetName(i));
                    dtLog.Rows.Clear();
                    while (dr.Read())
                    {
                        DataRow drAdd = dtLog.NewRow();
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            drAdd[i] = dr[i];
                        }
                        dtLog.Rows.Add(drAdd);
                    }
                }
                cmd.Dispose();
                Conn.Close();

                if (dtLog.Rows.Count == 0)
                    MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("databaseNoData"));
                else
                {
                    iTotalCount = dtLog.Rows.Count;
                    for (int i = 0; i < iTotalCount; ++i)
                    {
                        // Runs only after LoadLibrary has created paramGroups, so the array is
                        // non-null here. The search is linear over the slots for each row.
                        foreach (ParamGroup g in paramGroups)
                        {
                            if ((string)dtLog.Rows[i]["GroupIndex"] == g.GroupName)
                            {
                                g.GroupFullNameZh = g.GroupName + " - " + (string)dtLog.Rows[i]["GroupName"];
                                g.GroupFullNameEn = g.GroupName + " - " + (string)dtLog.Rows[i]["GroupName_EN"];
                                // Stops at the first group carrying that name.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("databaseLoadFail") + e.Message);
            }
        }

        /// <summary>
        /// Copies the model identity from ivtInfo, and every parameter of every group in slot
        /// order, into a ParamStruct, then writes it with XmlUtils. It needs a loaded library: if
        /// paramGroups is null the loop throws before the try, so only write failures reach the
        /// message box.
        /// </summary>
        public void SaveParam(string fileName)
        {
            ParamStruct ps = new ParamStruct();
            ps.SaveParameterList = new InverterSaveProperty();
            ps.SaveParameterList.InverterFamily = (int)ivtInfo.u16_ivtFamily;
            ps.SaveParameterList.InverterCode = (int)ivtInfo.u16_ivtID;
            ps.SaveParameterList.InverterVersion = (int)ivtInfo.u16_ivtVersion;
            ps.SaveParameterList.InverterName = ivtInfo.s_ivtName;

            List<ParamSaveProperty> pspList = new List<ParamSaveProperty>();
            foreach (ParamGroup group in InverterAllGroups)
                foreach (var param in group.ParamList)
                {
                    ParamSaveProperty psp = new ParamSaveProperty();
                    psp.groupNum = param.ParamGroupName;
                    psp.paramNum = param.ParamIndex;
                    psp.currentValue = param.ParamValue;
                    psp.defValue = param.ParamDefValue;
                    psp.maxValue = param.ParamMaxValue;
                    psp.minValue = param.ParamMinValue;
                    psp.units = param.ParamUnit;
                    // Decimal places are narrowed to byte in an unchecked cast, so values above
                    // 255 wrap.
                    psp.decimalPlace = (byte)param.ParamDecimalPlaces;
                    psp.isSign = param.IsSignedParam;
                    pspList.Add(psp);
                }
            ps.SaveParameterList.Items = pspList.ToArray();

            //将参数信息写入文件
            XmlUtils xu = new XmlUtils();
            try
            {
                xu.WriteCompressedXmlToFile(ps, typeof(ParamStruct), fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(Application.Current.MainWindow,
                    (string)Application.Current.FindResource("paramSaveFailInfo") + e.Message);
            }
        }

        /// <summary>
        /// Walks the slots in order. The first slot already carrying groupName receives the
        /// parameter, and the first unnamed slot is claimed for a new name. Example: ParamGroupIDs
        /// F0, F0, F1 put two parameters in slot 0 named F0 and one in slot 1 named F1. When every
        /// slot carries another name, the loop ends and the parameter is not stored.
        /// </summary>
        private void AddParameterToGroup(ParamProperty param, string groupName)
        {
            for (int i = 0; i < paramGroups.Length; i++)
            {
                if (paramGroups[i].GroupName == "")
                {
                    paramGroups[i].GroupName = groupName;
                    // A group whose name starts with uppercase U is marked read-only. The check is
                    // case-sensitive and is made only when the slot is first named.
                    if (groupName.StartsWith("U"))
                    {
                        paramGroups[i].GroupReadonly = true;
                    }
                    paramGroups[i].ParamList.Add(param);
                    break;
                }
                else if (paramGroups[i].GroupName == groupName)
                {
                    paramGroups[i].ParamList.Add(param);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a one-line label from four parts: the library's model name, a text chosen by
        /// model ID range, the FindPower value with kW, and the data source in parentheses. IDs of
        /// 200 and up use invert220V1PH, 100–199 use invert220V3PH, and lower IDs use
        /// invert380V3PH. Example: ID 113 gives the invert220V3PH text and 5.5kW, and an ID not in
        /// packages shows 0kW.
        /// </summary>
        public string InverterRatingInfo()
        {
            string s;
            s = ivtInfo.s_ivtName + "  ";
            if (ivtInfo.u16_ivtID >= 200)
            {
                s += (string)Application.Current.FindResource("invert220V1PH");
            }
            else if (ivtInfo.u16_ivtID >= 100)
            {
                s += (string)Application.Current.FindResource("invert220V3PH");
            }
            else
            {
                s += (string)Application.Current.FindResource("invert380V3PH");
            }
            // Convert.ToString(double) formats with the current culture, so the decimal separator
            // may be a comma.
            s += ", " + Convert.ToString(FindPower(ivtInfo.u16_ivtID)) + "kW";

            // DEFAULT, and any value other than the two checked below, keeps the invertSourceDef
            // text.
            string s1 = (string)Application.Current.FindResource("invertSourceDef");
            if (IvtSource == InvertSource.FROM_INVERTER)
            {
                s1 = (string)Application.Current.FindResource("invertSourceIvt");
            }
            else if (IvtSource == InvertSource.FROM_FILE)
            {
                s1 = (string)Application.Current.FindResource("invertSourceFile");
            }
            s += " (" + s1 + ")";
            return s;
        }

        /// <summary>
        /// Null until a library loads. The array itself is returned, so callers share these groups
        /// and any changes they make.
        /// </summary>
        public ParamGroup[] InverterAllGroups
        {
            get { return paramGroups; }
        }

        public int InverterCurrentGroupIndex
        {
            get { return currentParamGroupIndex; }
            set { currentParamGroupIndex = value; }
        }

        public List<ParamProperty> InverterParams
        {
            get { return ivtParams; }
        }
    }
}
