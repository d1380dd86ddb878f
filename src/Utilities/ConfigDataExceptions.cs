using System;

namespace Pelleren.Utilities
{
    /// <summary>
    /// Parameter file can not be accessed
    /// </summary>
    public class ParameterFileAccessException : ApplicationException
    {
        /// <summary>
        /// Parameter file can not be accessed constructor
        /// </summary>
        /// <param name="message"></param>
        public ParameterFileAccessException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Scope file can not be accessed
    /// </summary>
    public class ScopeFileAccessException : ApplicationException
    {
        /// <summary>
        /// Scope file can not be accessed constructor
        /// </summary>
        /// <param name="message"></param>
        public ScopeFileAccessException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Update exceptions
    /// </summary>
    public class UpdateException : ApplicationException
    {
        /// <summary>
        /// Update exceptions constructor
        /// </summary>
        /// <param name="message"></param>
        public UpdateException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Plc file save exceptions
    /// </summary>
    public class PlcFileSaveException : ApplicationException
    {
        /// <summary>
        /// Plc file save exceptions constructor
        /// </summary>
        /// <param name="message"></param>
        public PlcFileSaveException(string message) : base(message)
        {
        }
        
    }


    /// <summary>
    /// Plc file load exceptions
    /// </summary>
    public class PlcFileLoadException : ApplicationException
    {
        /// <summary>
        /// Plc file load exceptions constructor
        /// </summary>
        /// <param name="message"></param>
        public PlcFileLoadException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Ddf file not available exceptions
    /// </summary>
    public class DdfNotAvailableException : ApplicationException
    {
        /// <summary>
        /// Ddf file not available exceptions constructor
        /// </summary>
        /// <param name="message"></param>
        public DdfNotAvailableException(string message) : base(message)
        {
        }
    }
}
