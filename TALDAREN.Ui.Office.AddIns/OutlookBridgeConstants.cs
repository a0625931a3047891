/*
 * Reads a pipe name and a URI from user-level environment variables and holds the pattern for the
 * email reference tag searched for in message text.
 */
using System;

namespace TALDAREN.Ui.Office.AddIns
{
    public class OutlookBridgeConstants
    {
        public static string PIPENAME
        {
            // Read from the user environment on each access; returns null when the variable is
            // unset.
            get { return Environment.GetEnvironmentVariable(PIPEENV, EnvironmentVariableTarget.User); }
        }

        public static string URI
        {
            get { return Environment.GetEnvironmentVariable(URIENV, EnvironmentVariableTarget.User); }
        }

        public static readonly string PIPEENV = "OEOutlookPipe";
        public static readonly string URIENV = "OEOutlookUri";
        /// <summary>
        /// Matches text such as "#emailref:12:345#"; ToMailData keeps the first whole match.
        /// </summary>
        public static readonly string EMAIL_ID_EXPRESSION = @"#emailref:([0-9])+:([0-9])+#";

    } // class OutlookBridgeConstants
} // namespace TALDAREN.Ui.Office.AddIns
