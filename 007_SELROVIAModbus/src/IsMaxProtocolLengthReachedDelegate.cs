/*
 * Declares a delegate that takes a start time and returns a bool.
 */
using System;

namespace SELROVIA.Modbus
{
    public delegate bool MaxProtocolLengthReached(DateTime startTime);
}
