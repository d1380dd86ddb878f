/*
 * Tests what ParamProperty and ParamGroup show: value texts with decimal places, sign and unit,
 * the change event and SameAsDefault, the read-only rule, the index name, and names that follow
 * the thread culture. The culture is captured when xUnit constructs the instance and restored in
 * Dispose, because two tests change it.
 */
using System;
using System.Globalization;
using System.Threading;
using Pelleren.Support;
using Xunit;

namespace Pelleren.Tests
{
    /// <summary>
    /// What the parameter table shows of each parameter, and the languages it follows.
    /// </summary>
    public class ParamPropertyTests : IDisposable
    {
        private readonly CultureInfo savedCulture = Thread.CurrentThread.CurrentCulture;

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = this.savedCulture;
        }

        [Fact]
        public void TextsApplyDecimalPlacesSignAndUnit()
        {
            // The invariant culture makes the decimal separator a dot, matching the expected
            // strings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            ParamProperty param = new ParamProperty();
            param.ParamDecimalPlaces = 1;
            param.ParamUnit = "Hz";
            // Signed, 65535 as a 16-bit word is -1, and one decimal place gives -0.1. Likewise
            // 65534 gives -0.2, 65436 gives -100 and so -10.0, and 1000 gives 100.0.
            param.ParamValue = 65535;
            param.ParamDefValue = 65534;
            param.ParamMinValue = 65436;
            param.ParamMaxValue = 1000;

            param.IsSignedParam = true;
            Assert.Equal("-0.1 Hz", param.ParamValuePlusUnit);
            Assert.Equal("-0.1", param.ParamValueNoUnit);
            Assert.Equal("-0.2", param.ParamDefValueText);
            Assert.Equal("-10.0", param.ParamMinValueText);
            Assert.Equal("100.0", param.ParamMaxValueText);

            // On the same object, clearing the flag changes every text. Unsigned, 65535 / 10 gives
            // 6553.5 and 65436 / 10 gives 6543.6.
            param.IsSignedParam = false;
            Assert.Equal("6553.5 Hz", param.ParamValuePlusUnit);
            Assert.Equal("6553.5", param.ParamValueNoUnit);
            Assert.Equal("6553.4", param.ParamDefValueText);
            Assert.Equal("6543.6", param.ParamMinValueText);
        }

        [Fact]
        public void ChangeIsRaisedOnlyOnARealChangeAndEndsSameAsDefault()
        {
            ParamProperty param = new ParamProperty();
            // The value equals the default before the handler is attached. Assigning the same 5
            // again must raise nothing, while 6 raises once and clears SameAsDefault.
            param.ParamDefValue = 5;
            param.ParamValue = 5;
            int raised = 0;
            param.ParameterDataChanged += (sender, e) => raised++;

            param.ParamValue = 5;
            Assert.Equal(0, raised);
            Assert.True(param.SameAsDefault);

            param.ParamValue = 6;
            Assert.Equal(1, raised);
            Assert.False(param.SameAsDefault);
        }

        [Fact]
        public void PropertiesTwoAndThreeAreReadOnly()
        {
            ParamProperty param = new ParamProperty();
            // Each of the property values 0 to 3 is tried in turn. Only 2 and 3 are expected to
            // make the parameter read-only.
            bool[] readOnly = new bool[4];
            for (uint value = 0; value < 4; value++)
            {
                param.ParamPropertyValue = value;
                readOnly[value] = param.IsReadOnly;
            }

            Assert.Equal(new[] { false, false, true, true }, readOnly);
        }

        [Fact]
        public void IndexNameJoinsGroupAndTwoDigitIndex()
        {
            ParamProperty param = new ParamProperty();
            param.ParamGroupName = "U0";
            param.ParamIndex = 2;

            // Index 2 is padded to two digits and joined to the group name with " - ".
            Assert.Equal("U0 - 02", param.ParamIndexName);
        }

        [Fact]
        public void NamesFollowTheThreadCulture()
        {
            ParamProperty param = new ParamProperty();
            param.ParamNameShortZh = "频率";
            param.ParamNameShortEn = "Frequency";
            param.ParamDescriptionLongZh = "运行频率";
            param.ParamDescriptionLongEn = "Running frequency";
            ParamGroup group = new ParamGroup(null, "F0");
            group.GroupFullNameZh = "F0 - 基本";
            group.GroupFullNameEn = "F0 - Basic";

            // zh-CN selects the Zh fields, and en-GB below selects the En fields, for the
            // parameter and for the group alike.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            Assert.Equal(new[] { "频率", "运行频率", "F0 - 基本" },
                new[] { param.ParamNameShort, param.ParamDescriptionLong, group.GroupFullName });

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            Assert.Equal(new[] { "Frequency", "Running frequency", "F0 - Basic" },
                new[] { param.ParamNameShort, param.ParamDescriptionLong, group.GroupFullName });
        }
    }
}
