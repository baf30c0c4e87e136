/*
 * An exception type carrying a return message and handled and silent flags.
 */
using System;

namespace Controller.Reports
{
    public class EReturnProcessedException : Exception
    {
        private readonly string returnMessage;
        private readonly bool isHandled;
        private readonly bool isSilent;
    }
}
