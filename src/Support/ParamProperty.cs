using System;
using System.Xml.Serialization;

namespace Pelleren.Support
{
    /// <summary>
    /// Definition for each param item
    /// </summary>
    public class ParamProperty
    {
        protected String paramDescriptionLongZh;
        protected String paramDescriptionLongEn;
        protected String paramNameShortEn;
        protected String paramNameShortZh;
        protected int paramIndex;
        protected String paramGroupName;
        protected String paramIndexName; // = PAA
        protected int paramModbusIndex;

        protected bool isSignedParam;

        protected int decimalPlaces;
        protected bool isSelected;
        protected bool isLocked;

        protected string paramUnit;
        /// <summary>
        /// 0 : R/W
        /// 1 : RW with no default value in software, if the range not known, use dfeault value
        /// 2 : R/o
        /// 3 : R/O, displayed in BCD hex
        /// </summary>
        protected uint paramProperty;
        /// <summary>
        /// These hold raw 16-bit words as read from the drive (0 to 65535), before sign handling or
        /// decimal scaling.
        /// </summary>
        protected int paramDefValue;
        protected int paramValue;
        protected int paramMaxValue;
        protected int paramMinValue;

        public event ParameterUpdatedHandler ParameterDataChanged;
		
        /// <summary>
        /// 显示参数附带的特殊信息，如果为空(Length=0), 按值的方式显示
        /// 
        /// ˂param special_def˃ ::=
        ///       ˂item_def_list˃
        ///     | ˂bitset_def_list˃
        ///     | ˂numeric_def˃
        ///     | ˂label_def˃
        ///
        ///     
        /// ----------------------------定义列表类型，用分号隔开
        ///
        ///  ˂item_def_list˃ ::= [ ˂item_disp˃ { ";"  ˂item_disp˃ } ]
        ///
        ///  ˂bitset_def_list˃ ::= [ ˂bitset_disp˃ { ";"  ˂bitset_disp˃ } ]  
        ///
        ///  ˂label_def˃ ::= {˂string˃} 
        ///  
        /// ----------------------------定义简单类型
        ///
        ///  ˂numeric_def˃ ::=  "DISP:" ˂numeric_format˃ [":" ˂unit˃ ]
        ///  支持格式：
        ///     一般格式
        ///       十进制                      "D" | "DEC" | "d" | "dec"
        ///       十六进制                    "x" | "X" | "H" | "HEX" | "h" | "hex" | "H2L4"
        ///       显示十进制小数              "F" [ precision]   eg: F2:A 显示小数点两位, 增加A自动增加10%
        ///       NEI Format*                "NEI4"
        ///     特殊角度数格式
        ///           0.1 deg                   "DTD1"
        ///           0.01 deg                  "DTD2"
        ///           0.001 deg                 "DTD3"
        ///           0.0001 deg                "DTD4"  (Not used for this technology)
        ///     特殊时间格式
        ///           Minutes and Seconds       "TMS"
        ///        秒、分、时、天                   "s" | "SEC" | "sec" |  "min" | "MIN" | "HA" | "HOUR" | "hour" | "ha" | "day" | "DAY" | "dd"
        ///     IP地址
        ///        IP Address                   "IAD" (Not used for this technology)
        ///     
        ///     Unit
        /// </summary>
        protected String paramSpecialFormat = "";
        /// <summary>
        /// 如果定义了粗这个字串，则表示 更新参数时，需要提示附带的注释信息，然后在更新。
        /// 例如修改 Up5:01 时，需要提示TAP FOR REF ON UP-2 AT STOP
        /// </summary>
        protected String paramUpdateMessage = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public ParamProperty()
        {
        }

        #region Public methods
        /// <summary>
        /// 上层界面不需要关心多国语言
        /// </summary>
        public String ParamDescriptionLong
        {
            get
            {
                if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "zh")
                {
                    return ParamDescriptionLongZh;
                }
                else
                {
                    return ParamDescriptionLongEn;
                }
            }
        }

        /// <summary>
        /// Get & Set the long description of param for Chinese environment
        /// </summary>
        public String ParamDescriptionLongZh
        {
            get
            {
                return paramDescriptionLongZh;
            }
            set
            {
                paramDescriptionLongZh = value;
            }
        }
        /// <summary>
        /// Get & Set the long description of param for English environment
        /// </summary>
        public String ParamDescriptionLongEn
        {
            get
            {
                return paramDescriptionLongEn;
            }
            set
            {
                paramDescriptionLongEn = value;
            }
        }

        /// <summary>
        /// 不需要关心界面的多国语言
        /// </summary>
        public String ParamNameShort
        {
            get
            {
                if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "zh")
                {
                    return ParamNameShortZh;
                }
                else
                {
                    return ParamNameShortEn;
                }
            }
        }
        /// <summary>
        /// Get & Set the short name of param for English environment
        /// </summary>
        public String ParamNameShortEn
        {
            get
            {
                return paramNameShortEn ?? "";
            }
            set
            {
                paramNameShortEn = value;
            }
        }
        /// <summary>
        /// Get & Set the short name of param for Chinese environment
        /// </summary>
        public String ParamNameShortZh
        {
            get
            {
                return paramNameShortZh ?? "";
            }
            set
            {
                paramNameShortZh = value;
            }
        }

        /// <summary>
        /// Get & Set param index ( "PAA" in "Parameter Name Tag")
        /// </summary>
        public int ParamIndex
        {
            get
            {
                return paramIndex;
            }
            set
            {
                paramIndex = value;
            }
        }
        /// <summary>
        /// Get & Set the name of group as same as u0.1 item name, shortcut of group index
        /// </summary>
        public String ParamGroupName
        {
            get
            {
                return paramGroupName;
            }
            set
            {
                paramGroupName = value;
            }
        }
        /// <summary>
        /// Mix name ParamGroupName with 2-digit ParamIndex, PAA in "Parameter Name Tag", E.g. U0 - 02, PC00 - 03
        /// </summary>
        public String ParamIndexName
        {
            get
            {
                // paramIndex is padded to two digits; for example group "U0" with index 2 gives
                // "U0 - 02".
                return paramGroupName + " - " + paramIndex.ToString("D2");
            }
        }

        /// <summary>
        /// Used for record added parameter comparing with default value
        /// </summary>
        public bool SameAsDefault
        {
            get
            {
                // Compares raw values, so equality does not depend on decimal places or the sign
                // flag.
                if (paramDefValue==paramValue)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Get & Set param Modbus index for register addressing
        /// </summary>
        public int ParamModbusIndex
        {
            get
            {
                return paramModbusIndex;
            }
            set
            {
                paramModbusIndex = value;
            }
        }

        /// <summary>
        /// Get & Set whether the param is signed
        /// </summary>
        public bool IsSignedParam
        {
            get
            {
                return isSignedParam;
            }
            set
            {
                isSignedParam = value;
            }
        }
        /// <summary>
        /// Get & Set the decimal number of param, e.g. EPS=0.06, decimal_value = 2
        /// </summary>
        public int ParamDecimalPlaces
        {
            get
            {
                return decimalPlaces;
            }
            set
            {
                decimalPlaces = value;
            }
        }

        /// <summary>
        /// Returns whether the param is read only or r/w
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (paramProperty == 0x02) || (paramProperty == 0x03);
            }
        }
        /// <summary>
        /// Get & Set whether the parameter is to be multi-select or not
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                isLocked = value;
            }
        }
        /// <summary>
        /// Get & Set the unit of param, e.g. Hz, A, V
        /// </summary>
        public String ParamUnit
        {
            get
            {
                return paramUnit;
            }
            set
            {
                paramUnit = value;
            }
        }
        /// <summary>
        /// Get & Set the property of param, e.g. 2 means read only
        /// </summary>
        public uint ParamPropertyValue
        {
            get
            {
                return paramProperty;
            }
            set
            {
                paramProperty = value;
            }
        }
        /// <summary>
        /// Get & Set the special formats of param
        /// </summary>
        public String ParamSpecialFormat
        {
            get
            {
                return paramSpecialFormat;
            }
            set
            {
                paramSpecialFormat = value;
            }
        }
        /// <summary>
        /// Get & Set the reminder when first update the param, should response "OK" to do parameter writing
        /// </summary>
        public String ParamUpdateMessage
        {
            get
            {
                return paramUpdateMessage;
            }
            set
            {
                paramUpdateMessage = value;
            }
        }
        /// <summary>
        /// Get & Set the default value of param, e.g. DEF value for Up1:35 is 110 means 110V
        /// </summary>
        public int ParamDefValue
        {
            get
            {
                return paramDefValue;
            }
            set
            {
                paramDefValue = value;
            }
        }
        /// <summary>
        /// Get & Set the current value of param
        /// </summary>
        public int ParamValue
        {
            get
            {
                return paramValue;
            }
            set
            {
                // The change event fires only when the value actually differs, so setting the same
                // value again notifies nobody.
                if (paramValue != value)
                {
                    paramValue = value;

                    NotifyParameterChanged();
                }
            }
        }
        /// <summary>
        /// Get & Set the max value of param
        /// </summary>
        public int ParamMaxValue
        {
            get
            {
                return paramMaxValue;
            }
            set
            {
                paramMaxValue = value;
            }
        }
        /// <summary>
        /// Get & Set the min value of param
        /// </summary>
        public int ParamMinValue
        {
            get
            {
                return paramMinValue;
            }
            set
            {
                paramMinValue = value;
            }
        }

        /// <summary>
        /// Get current param value with the unit
        /// </summary>
        public String ParamValuePlusUnit
        {
            get
            {
                // Builds a format such as "{0:F2}". A negative decimalPlaces gives an invalid
                // format string and String.Format throws.
                String formatStr = "{0:F" + decimalPlaces.ToString() + "}";

                float displayValue;
                if (IsSignedParam)
                {
                    // The short cast reinterprets the 16-bit word as signed: raw 65535 with 1
                    // decimal place displays as "-0.1", while the unsigned branch would show
                    // "6553.5".
                    displayValue = (short)paramValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                else
                {
                    // Division is done in float, so large raw values with many decimals can show
                    // rounding in the last digits.
                    displayValue = paramValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                // Formats with the current culture, so the decimal separator follows the user's
                // locale.
                return String.Format(formatStr, displayValue)
                    + " " + paramUnit;
            }
        }

        /// <summary>
        /// Get current param value without the unit
        /// </summary>
        public String ParamValueNoUnit
        {
            get
            {
                String formatStr = "{0:F" + decimalPlaces.ToString() + "}";

                float displayValue;
                if (IsSignedParam)
                {
                    displayValue = (short)paramValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                else
                {
                    displayValue = paramValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                return String.Format(formatStr, displayValue);
            }
        }
        /// <summary>
        /// Get default param value without the unit
        /// </summary>
        public String ParamDefValueText
        {
            get
            {
                String formatStr = "{0:F" + decimalPlaces.ToString() + "}";

                float displayValue;
                if (IsSignedParam)
                {
                    displayValue = (short)paramDefValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                else
                {
                    displayValue = paramDefValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                return String.Format(formatStr, displayValue);
            }
        }
        /// <summary>
        /// Get the max param value without the unit
        /// </summary>
        public String ParamMaxValueText
        {
            get
            {
                String formatStr = "{0:F" + decimalPlaces.ToString() + "}";

                float displayValue;
                if (IsSignedParam)
                {
                    displayValue = (short)paramMaxValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                else
                {
                    displayValue = paramMaxValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                return String.Format(formatStr, displayValue);
            }
        }
        /// <summary>
        /// Get the min value of param without the unit
        /// </summary>
        public String ParamMinValueText
        {
            get
            {
                String formatStr = "{0:F" + decimalPlaces.ToString() + "}";

                float displayValue;
                if (IsSignedParam)
                {
                    displayValue = (short)paramMinValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                else
                {
                    displayValue = paramMinValue / (float)Math.Pow(10.0, decimalPlaces);
                }
                return String.Format(formatStr, displayValue);
            }
        }
        #endregion

        /// <summary>
        /// Raise the change event of the param value
        /// </summary>
        protected void NotifyParameterChanged()
        {
            // Copies the event to a local first, so a handler removed between the null check and
            // the call cannot cause a null invocation.
            ParameterUpdatedHandler handler = ParameterDataChanged;
            if (handler != null)
            {
                // Handlers receive null event arguments and must not dereference them.
                handler(this, null);
            }
        }
       
        /// <summary>
        /// Raw fields of a parameter read; ReadUGroupParameter fills only property and current and
        /// leaves the rest 0.
        /// </summary>
        public struct ParamInfo
        {
            public int i16_paramCurrent;
            public int i16_paramMin;
            public int i16_paramMax;
            public int i16_paramDef;
            public uint u16_paramProperty;
        }
    }
}
