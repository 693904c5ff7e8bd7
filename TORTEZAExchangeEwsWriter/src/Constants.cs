/*
 * Declares empty nested classes inside one static holder class.
 */
using System;

namespace TORTEZA.ExchangeEwsWriter
{
    static class Constants
    {   
        public class General { }
        /// <summary>
        /// Inherits Exception, so this class can be thrown and caught.
        /// </summary>
        public class ExchangeExceptions : Exception { }
        public class LDAP { }
        public class UserProperties { }
    }
}
