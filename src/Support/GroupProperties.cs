/*
 * Declares shared callback signatures for group, parameter and inverter-list change notifications,
 * and an IProgressBar contract through which code can drive a progress display and check for
 * cancellation.
 */
using System;

namespace Pelleren.Support
{
    #region GroupUpdatedHandler
    public delegate void GroupUpdatedHandler (object sender, EventArgs e);
    #endregion

    #region public delegate void ParameterUpdatedHandler (object sender, EventArgs e);
    public delegate void ParameterUpdatedHandler (object sender, EventArgs e);
    #endregion

    #region interface IProgressBar
    public interface IProgressBar
    {
        int Minimum { set; }
        int Maximum { set; }
        int Current { get; set; }
        String Message { set; }
        String Title { set; }
        /// <summary>
        /// Cancel has only a getter, so code can check for a cancel request but cannot set one.
        /// </summary>
        Boolean Cancel { get; }
        Boolean IsEnabled { get; set; }
        Boolean IsVisible { set; }
    }
    #endregion

    #region InverterListChangedHandler
    public delegate void InverterListChangedHandler ();
    #endregion
}
