/*
 * A WPF control that shows one parameter's value and unit in a borderless text box and lets the
 * user edit it in place. Setting ParamProperty builds the text box and the highlight rectangle and
 * subscribes to the parameter's change event. Focus starts an edit and shows the bare value;
 * losing focus or pressing Return commits it through EndEdit, which scales the value, checks its
 * range and writes it back. Changes coming from the parameter are passed to the text box's
 * dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Pelleren.Support
{
    /// <summary>
    /// Interaction logic for TextboxEditControl.xaml
    /// </summary>
    ///
    public partial class TextboxEditControl : UserControl
    {
        /// <summary>
        /// Both take an object[] so that Dispatcher.Invoke can pass the target control and the new
        /// value together.
        /// </summary>
        private delegate void SetBrushDelegate(object[] arguments);
        private delegate void SetTextBoxDelegate(object[] arguments);

        public delegate void RequestUpdateColorEventHandler(int groupNumber);
        public event RequestUpdateColorEventHandler RequestUpdateColor;

        /// <summary>
        /// Foreground for values that differ from the parameter's default; matching values and
        /// read-only parameters are shown in black.
        /// </summary>
        Brush highlightBrush = Brushes.Blue;

        private ParamProperty paramProperty;
        private TextBox textBox;
        private Rectangle backgroundRectangle;

        /// <summary>
        /// True between StartEdit and EndEdit; the LostFocus and Return handlers check it so that
        /// each edit is committed once.
        /// </summary>
        private Boolean editing;

        public TextboxEditControl()
        {
            InitializeComponent();
        }

        public ParamProperty ParamProperty
        {
            get
            {
                return paramProperty;
            }
            set
            {
                paramProperty = value;

                paramProperty.ParameterDataChanged += new ParameterUpdatedHandler(OnParamDataChanged);

                backgroundRectangle = new Rectangle();
                backgroundRectangle.Fill = Brushes.LightGreen;
                backgroundRectangle.Stroke = Brushes.LightBlue;
                backgroundRectangle.StrokeThickness = 1;
                backgroundRectangle.RadiusX = 3;
                backgroundRectangle.RadiusY = 3;
                backgroundRectangle.IsHitTestVisible = false;
                // IsHitTestVisible false lets clicks reach the text box; Opacity 0 hides the
                // rectangle until StartEdit.
                backgroundRectangle.Opacity = 0;

                // Added before the text box, so the grid draws it behind the text box.
                mainGrid.Children.Add(backgroundRectangle);

                textBox = new TextBox();
                // FindResource throws if no transparenttextbox style exists in the application
                // resources.
                textBox.Style = (Style)Application.Current.FindResource("transparenttextbox");
                textBox.FontWeight = FontWeights.SemiBold;

                if (paramProperty.IsReadOnly == true)
                {
                    textBox.Foreground = Brushes.Black;
                }
                else
                { 
                    if (paramProperty.SameAsDefault)
                    {
                        textBox.Foreground = Brushes.Black;
                    }
                    else
                    {
                        textBox.Foreground = highlightBrush;
                    }
                }

                textBox.Background = Brushes.Transparent;
                textBox.BorderThickness = new Thickness(0, 0, 0, 0);
                textBox.VerticalContentAlignment = VerticalAlignment.Center;
                textBox.HorizontalContentAlignment = HorizontalAlignment.Center;
                textBox.Text = paramProperty.ParamValuePlusUnit;

                textBox.KeyDown += OnTextBoxKeyDown;

                // Read-only or locked parameters get a read-only box and no focus handlers, so
                // they never enter edit mode; the handlers are attached to the control, which
                // GotFocus and LostFocus reach by bubbling up from the text box.
                if (paramProperty.IsReadOnly == true || paramProperty.IsLocked == true)
                {
                    textBox.IsReadOnly = true;
                }
                else
                {
                    GotFocus += OnTextBoxGotFocus;
                    LostFocus += OnTextBoxLostFocus;
                }

                mainGrid.Children.Add(textBox);
            }
        }

        private void OnParamDataChanged(object sender, EventArgs eventArguments)
        {
            object[] theArguments = new object[2]
            {
                textBox,
                paramProperty.ParamValuePlusUnit
            };

            // Invoke runs synchronously on the text box's UI thread, so the parameter may raise
            // its change event from another thread, which then waits until the text is set.
            textBox.Dispatcher.Invoke(DispatcherPriority.Normal, new SetTextBoxDelegate(TextBoxUpdate), theArguments);

            object[] brushArguments = new object[2];

            brushArguments[0] = textBox;

            if (paramProperty.SameAsDefault)
            {
                brushArguments[1] = Brushes.Black;
            }
            else
            {
                brushArguments[1] = highlightBrush;
            }

            textBox.Dispatcher.Invoke(DispatcherPriority.Normal, new SetBrushDelegate(BrushUpdate), brushArguments);
        }


        private void OnTextBoxGotFocus(object sender, RoutedEventArgs eventArguments)
        {
            StartEdit();
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs eventArguments)
        {
            if (editing)
            {
                EndEdit();
            }
        }
        private void OnTextBoxKeyDown(object sender, KeyEventArgs eventArguments)
        {
            if (editing)
            {
                // Return commits the edit and then moves focus on; the LostFocus that follows sees
                // editing as false and does not commit again.
                if (eventArguments.Key == Key.Return)
                {
                    EndEdit();

                    TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);

                    textBox.MoveFocus(request);
                }
            }
        }


        private void StartEdit()
        {
            // Shows the value without its unit, so the user edits a plain number.
            textBox.Text = paramProperty.ParamValueNoUnit;

            backgroundRectangle.Opacity = 1;

            editing = true;
        }

        private void EndEdit()
        {
            try
            {
                // Unchanged text skips parsing, so moving focus through the field never shows a
                // validation message.
                if (paramProperty.ParamValueNoUnit != textBox.Text)
                {
                    // Turns the typed decimal into the stored scaled integer: with 2 decimal
                    // places, 12.34 * 100 gives 1234, and the cast drops extra digits, so 12.345
                    // also gives 1234.
                    Int32 newValue = (Int32)(Convert.ToDecimal(textBox.Text) * (Decimal)Math.Pow(10, paramProperty.ParamDecimalPlaces));

                    Int32 minValue = paramProperty.ParamMinValue;
                    Int32 maxValue = paramProperty.ParamMaxValue;

                    // For signed parameters the limits are read as 16-bit two's complement, so a
                    // stored maximum of 65535 becomes -1 and 32768 becomes -32768.
                    if (paramProperty.IsSignedParam)
                    {
                        minValue = (Int16)paramProperty.ParamMinValue;
                        maxValue = (Int16)paramProperty.ParamMaxValue;
                    }

                    if (newValue < minValue || newValue > maxValue)
                    {
                        MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource("paramValueOutRange"));
                    }
                    else
                    {
                        paramProperty.ParamValue = newValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse and overflow errors land here, and the exception text is inserted into the
                // paramValueInvalidInput format.
                MessageBox.Show(Application.Current.MainWindow, String.Format((string)Application.Current.FindResource("paramValueInvalidInput"), ex.Message));
            }

            // Whether the value was stored, rejected or invalid, the box returns to the
            // parameter's formatted value with its unit, so rejected input is discarded.
            textBox.Text = paramProperty.ParamValuePlusUnit;

            if (paramProperty.IsReadOnly == true)
            {
                textBox.Foreground = Brushes.Black;
            }
            else
            { 
                if (paramProperty.SameAsDefault)
                {
                    textBox.Foreground = Brushes.Black;
                }
                else
                {
                    textBox.Foreground = highlightBrush;
                }
            }

            backgroundRectangle.Opacity = 0;

            editing = false;
        }

        /// <summary>
        /// Calls whose arguments are not a TextBox and a string are ignored, so a null value leaves
        /// the text unchanged.
        /// </summary>
        private void TextBoxUpdate(object[] arguments)
        {
            if ((arguments.Length == 2) && (arguments[0] is TextBox) && (arguments[1] is String))
            {
                ((TextBox)arguments[0]).Text = arguments[1] as string;
            }
        }

        private void BrushUpdate(object[] arguments)
        {
            if (arguments.Length == 2)
            {
                if ((arguments[0] is TextBox) && (arguments[1] is Brush))
                {
                    ((TextBox)arguments[0]).Foreground = arguments[1] as Brush;
                }
                else if ((arguments[0] is ComboBox) && (arguments[1] is Brush))
                {
                    ((ComboBox)arguments[0]).Foreground = arguments[1] as Brush;
                }
            }
        }
    }
}
