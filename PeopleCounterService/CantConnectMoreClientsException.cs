/*
 * Defines an exception type that adds no fields or message of its own.
 */
using System;

namespace PeopleCounterService
{
    public class CantConnectMoreClientsException : Exception 
    {
        public CantConnectMoreClientsException() { }
    }
}
